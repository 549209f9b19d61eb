/*
 * Enums in the MediaInfoLib namespace for stream kinds, info kinds and options; InfoFileOptions
 * and Status use power-of-two values so their members combine as bit flags, while the rest count
 * from zero.
 */
namespace MediaInfoLib
{
    public enum StreamKind
    {
        General,
        Video,
        Audio,
        Text,
        Other,
        Image,
        Menu,
    };

    public enum InfoKind
    {
        Name,
        Text,
        Measure,
        Options,
        NameText,
        MeasureText,
        Info,
        HowTo,
    };

    public enum InfoOptions
    {
        ShowInInform,
        Support,
        ShowInSupported,
        TypeOfValue,

    };

    public enum InfoFileOptions
    {
        FileOption_Nothing = 0x00,
        FileOption_NoRecursive = 0x01,
        FileOption_CloseAll = 0x02,
        FileOption_Max = 0x04,
    };

    /// <summary>
    /// Flags OR together, e.g. Accepted | Filled is 0x03.
    /// </summary>
    public enum Status
    {
        None = 0x00,
        Accepted = 0x01,
        Filled = 0x02,
        Updated = 0x04,
        Finalized = 0x08,
    };
}
