namespace TORBENIX.TS
{
    // ReSharper disable once InconsistentNaming
    public enum AudioPesMode
    {
        // nicht untersucht
        NOT_CHECKED,
        // die alte methode, abhängig vom neusten PTS_Video
        STRICT_PTS,
        // einfach ein Paket zu einem Audio PTS mappen - neue methode
        RELAXE_PTS
    }
}
