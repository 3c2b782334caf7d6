namespace SubHubWpf
{
    /// <summary>
    /// fires when a background load thread has finished
    /// </summary>
    public delegate void BackgroundLoadThreadCompletedEventHandler(object sender, BackgroundLoadHelperThreadCompletedEventArgs e);
}
