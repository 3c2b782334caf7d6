namespace SubHubWpf
{
    /// <summary>
    /// overall state of a loaded subtitle file
    /// </summary>
    public enum SubtitleStatus
    {
        /// <summary>
        /// Ranges from a file that could not be loaded at all to one edited since loading.
        /// </summary>
        SrtUnloadable,
        SrtFileModifiedAfterLoad,
        SrtFormatErrors,
        TimingProblems,
        OK,
        Modified
    }
}
