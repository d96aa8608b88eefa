/*
 * Data shapes for sending a recorded activity as an ordered list of track points with distance,
 * source and simulator, and for the returned track id and detection counts.
 */
using System;

namespace ThirdRailsCore.Models
{
    public class RouteXActivityRequest
    {
        public System.Collections.Generic.List<RouteXTrackPointModel> Points { get; set; }
        public double Distance { get; set; }
        public string Source { get; set; }
        public string Simulator { get; set; }
    }

    public class RouteXTrackPointModel
    {
        public double Lat { get; set; }
        public double Lon { get; set; }
        public DateTime Time { get; set; }
        /// <summary>
        /// Nullable, so a point may carry no speed reading at all.
        /// </summary>
        public double? Speed { get; set; }
    }

    public class RouteXActivityResponse
    {
        public int RideTrackId { get; set; }
        public int StationsDetected { get; set; }
        public int SegmentsCreated { get; set; }
    }
}
