namespace ThirdRailsZeus.Model
{
    /// <summary>
    /// One point of a story where its weather is reached. TriggerValue is in seconds from the start
    /// for Time and in metres from the start for Distance.
    /// </summary>
    public class WeatherAnchor
    {
        public int Sequence { get; set; }
        public WeatherTriggerMode TriggerMode { get; set; }
        public double TriggerValue { get; set; }
        public WeatherProfileType WeatherProfile { get; set; }
        public FogMode FogMode { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
