namespace ThirdRailsZeus.Model
{
    /// <summary>
    /// The kinds of weather an anchor can hold.
    /// </summary>
    public enum WeatherProfileType
    {
        Clear,
        Cloudy,
        Rain,
        Storm,
        Snow
    }
}
