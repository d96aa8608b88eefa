namespace TSWData.Services
{
    /// <summary>
    /// The scenario's clock as the simulator reports it.
    /// </summary>
    public class TimeOfDay
    {
        public string LocalTimeISO8601 { get; set; }
    }
}
