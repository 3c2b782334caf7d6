namespace SubHubWpf.Support
{
    /// <summary>
    /// progress state of a background thread
    /// </summary>
    public enum ThreadWrapperStatusState
    {
        /// <summary>
        /// Unstarted, then InProgress, then Completed.
        /// </summary>
        Unstarted,
        InProgress,
        Completed
    }
}
