namespace ThirdRailsZeus.Playback
{
    /// <summary>
    /// Severity of a Zeus log entry.
    /// </summary>
    public enum ZeusLogLevel
    {
        Info,
        Warning,
        Error
    }
}
