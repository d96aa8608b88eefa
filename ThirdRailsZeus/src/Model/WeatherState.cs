namespace ThirdRailsZeus.Model
{
    /// <summary>
    /// The weather values sent to the simulator: temperature in °C, every other value from 0 to 1.
    /// </summary>
    public class WeatherState
    {
        public double Temperature { get; set; }
        public double Cloudiness { get; set; }
        public double Precipitation { get; set; }
        public double Wetness { get; set; }
        public double GroundSnow { get; set; }
        public double PiledSnow { get; set; }
        public double FogDensity { get; set; }
    }
}
