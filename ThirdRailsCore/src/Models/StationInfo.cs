using ThirdRailsCore.Helpers;

namespace ThirdRailsCore.Models
{
    /// <summary>
    /// One station as sent to the radar.
    /// </summary>
    public class StationInfo : IGeoStation
    {
        public double Lat { get; set; }
        public double Lon { get; set; }
        public int VerifiedCount { get; set; }
        public int? AliasGroup { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
    }
}
