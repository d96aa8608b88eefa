/*
 * Holds one point of interest with its type, description, coordinates, time stamps and extra text.
 * It is marked serializable.
 */
using System;
using ThirdRailsCore.Enums;

namespace ThirdRailsCore.Classes
{
    [Serializable]
    public class POI
    {
        public int Id { get; set; }
        public POIType POIType { get; set; }
        public string Description { get; set; }
        public double Lat { get; set; }
        public double Long { get; set; }
        public string TimeStamp { get; set; }
        /// <summary>
        /// Holds elapsed time as hours, minutes and seconds, as in the inline example.
        /// </summary>
        public string TimeFromStart { get; set; }//00:09:05 format
        public string ExtraInfo { get; set; }
    }
}
