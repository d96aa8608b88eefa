namespace ThirdRailsZeus.Model
{
    /// <summary>
    /// What moves a story on: seconds from the start, or metres from the start.
    /// </summary>
    public enum WeatherTriggerMode
    {
        Time,
        Distance
    }
}
