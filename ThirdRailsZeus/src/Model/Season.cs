namespace ThirdRailsZeus.Model
{
    /// <summary>
    /// The season of a story; Auto takes it from the simulator's date.
    /// </summary>
    public enum Season
    {
        Spring,
        Summer,
        Autumn,
        Winter,
        Auto
    }
}
