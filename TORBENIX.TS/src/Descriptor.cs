using System.Text;

namespace TORBENIX.TS
{
    /// <summary>
    /// A descriptor of a PSI section: tag and length, the body follows.
    /// </summary>
    public class Descriptor
    {
        public Descriptor()
        {
        }

        public Descriptor(byte[] tp, int offset)
        {
            Tag = tp[offset];
            Length = tp[offset + 1];
        }

        public int Tag { get; set; }

        public int Length { get; set; }
    }

    /// <summary>
    /// A descriptor that starts with an ISO 639 language code (ISO 639, subtitling, teletext).
    /// </summary>
    public class LanguageDescriptor : Descriptor
    {
        public LanguageDescriptor(byte[] tp, int offset) : base(tp, offset)
        {
            Language = Length >= 3 ? Encoding.ASCII.GetString(tp, offset + 2, 3) : "";
        }

        public string Language { get; private set; }
    }
}
