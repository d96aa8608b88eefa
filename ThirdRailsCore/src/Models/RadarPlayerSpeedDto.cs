using System;

namespace ThirdRailsCore.Models
{
    /// <summary>
    /// Record of a named speed reading with its unit and service. LastUpdateUtc is a plain
    /// DateTime, so nothing here enforces a Utc Kind.
    /// </summary>
    public class RadarPlayerSpeedDto
    {
        public string UniqueName { get; set; }
        public string Name { get; set; }
        public string Service { get; set; }
        public double Speed { get; set; }
        public string Unit { get; set; }
        public DateTime LastUpdateUtc { get; set; }
    }
}
