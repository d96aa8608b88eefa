/*
 * Data shapes for a route briefing that summarises ride counts, distance and minimum, average and
 * maximum durations, plus per-station stops with the same three arrival statistics and distances
 * from the start.
 */
using System.Collections.Generic;

namespace ThirdRailsCore.Models
{
    public class RouteXBriefingModel
    {
        public int RouteId { get; set; }
        public string RouteKey { get; set; }
        public string DisplayName { get; set; }
        public int SampleCount { get; set; }
        public int StationCount { get; set; }
        public double DistanceKm { get; set; }
        public int ObservedRides { get; set; }
        public double MinDurationSeconds { get; set; }
        public double AvgDurationSeconds { get; set; }
        public double MaxDurationSeconds { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new briefing never has a null Stops unless it is set to
        /// null.
        /// </summary>
        public List<RouteXBriefingStop> Stops { get; set; } = new List<RouteXBriefingStop>();
    }

    public class RouteXBriefingStop
    {
        public int StationId { get; set; }
        public string StationName { get; set; }
        public double DistanceFromStartKm { get; set; }
        /// <summary>
        /// Arrival times are held as seconds in double values, like the route-level durations.
        /// </summary>
        public double MinArrivalSeconds { get; set; }
        public double AvgArrivalSeconds { get; set; }
        public double MaxArrivalSeconds { get; set; }
        public double AvgSegmentDurationSeconds { get; set; }
    }
}
