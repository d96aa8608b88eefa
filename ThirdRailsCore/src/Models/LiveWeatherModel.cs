/*
 * Holds a numeric temperature plus weather profile and fog mode as text.
 */
namespace ThirdRailsCore.Models
{
    public class LiveWeatherModel
    {
        public double Temperature { get; set; }
        public string WeatherProfile { get; set; }
        public string FogMode { get; set; }
    }
}
