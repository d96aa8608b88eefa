/*
 * Groups the services found between a from-station and a to-station within a time window; Services
 * starts as an empty list, so callers can add to it without a null check.
 */
using System;
using System.Collections.Generic;

namespace ThirdRailsCore.Classes.RTTAPIv2
{
    public class LocationServicesResult
    {
        public string FromStationCode { get; set; }

        public string FromStationName { get; set; }

        public string ToStationCode { get; set; }

        public string ToStationName { get; set; }

        public DateTimeOffset TimeFrom { get; set; }

        public DateTimeOffset TimeTo { get; set; }

        public List<LocationService> Services { get; set; } = new List<LocationService>();
    }
}
