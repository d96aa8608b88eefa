/*
 * Represents one recorded track point: position, speed, elapsed time, cumulative distance and
 * elevation data. It offers kilometre conversions and chart axis labels that combine distance with
 * elapsed time. An all-zero instance serves as a blank marker, and IsValid checks coordinate
 * ranges.
 */
using System;
using ThirdRailsCore.Helpers;

namespace ThirdRailsCore.Classes
{
    public class Location
    {
        public double Lat { get; set; }
        public double Long { get; set; }
        public string TimeStamp { get; set; }

        private float _speed;

        public float Speed
        {
            get
            {
                return _speed;
            }
            set
            {
                // NaN is stored as 0, so Speed never holds NaN.
                _speed = float.IsNaN(value) ? 0 : value;
            }
        }

        public float SpeedKm { get { return (float)TRGeoUtils.MilesToKilometer(Speed); } }

        public string TimeFromStart { get; set; }
        public double Distance { get; set; }
        public double DistanceKm { get { return TRGeoUtils.MilesToKilometer(Distance); } }

        public string DistanceAtStartMi
        {
            get { return GetFormattedXAxisLabel(Distance); }
        }

        /// <summary>
        /// Joins the distance from CommonUtils.GetRoundedTwoDigitsDouble with TimeFromStart,
        /// separated by "/". A leading "00:" hour part is dropped, so "00:09:05" shows as "09:05"
        /// while "01:09:05" stays whole. TimeFromStart must be set before either label property is
        /// read.
        /// </summary>
        private string GetFormattedXAxisLabel(double distance)
        {
            var roundedDistance = CommonUtils.GetRoundedTwoDigitsDouble(distance);
            var time = TimeFromStart;
            if (TimeFromStart.StartsWith("00:"))
            {
                time = time.Substring(3);
            }
            return roundedDistance + "/" + time;
        }

        public string DistanceAtStartKm
        {
            get { return GetFormattedXAxisLabel(DistanceKm); }
        }
        
        public string Announcement { get; set; }
        public float Elevation { get; set; }
        public double DeltaHeight { get; set; }

        public string Tag { get; set; }

        public static Location Empty
        {
            get { return new Location() { Lat = 0, Long = 0, Speed = 0 }; }
        }

        //To check if blank/marker
        public bool IsEmpty
        {
            get
            {
                // A genuine point at latitude 0, longitude 0 with zero speed is also reported as
                // empty.
                return this.Lat == 0 && this.Long == 0 && this.Speed == 0;
            }
        }

        public bool IsValid()
        {
            // Latitude must lie within -90 to 90 and longitude within -180 to 180, bounds
            // included.
            var isValidLat = !double.IsNaN(this.Lat) && this.Lat >= -90 && this.Lat <= 90;
            var isValidLong = !double.IsNaN(this.Long) && this.Long >= -180 && this.Long <= 180;
            var isValidSpeed = !double.IsNaN(this.Speed); // additional validation will be done before adding
            return isValidLat && isValidLong && isValidSpeed;
        }
    }
}
