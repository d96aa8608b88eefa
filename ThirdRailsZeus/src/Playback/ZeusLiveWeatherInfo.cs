using ThirdRailsZeus.Model;

namespace ThirdRailsZeus.Playback
{
    /// <summary>
    /// The weather being played now: temperature with the current anchor's profile and fog mode.
    /// </summary>
    public class ZeusLiveWeatherInfo
    {
        public ZeusLiveWeatherInfo(double temperature, WeatherProfileType weatherProfile, FogMode fogMode)
        {
            Temperature = temperature;
            WeatherProfile = weatherProfile;
            FogMode = fogMode;
        }

        public double Temperature { get; }
        public WeatherProfileType WeatherProfile { get; }
        public FogMode FogMode { get; }
    }
}
