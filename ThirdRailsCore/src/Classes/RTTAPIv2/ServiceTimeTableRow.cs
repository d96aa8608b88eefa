/*
 * Holds one stop of a service timetable; times are kept as text beside a numeric arrival offset,
 * and the stop's action comes from ActionType.
 */
using System;

namespace ThirdRailsCore.Classes.RTTAPIv2
{
    public class ServiceTimeTableRow
    {
        public string Destination { get; set; }

        public string Arrival { get; set; }

        public string Departure { get; set; }

        public string RealArrival { get; set; }

        public double ArrivalSeconds { get; set; }

        public string Platform { get; set; }
        public ActionType Action { get; set; }

        public string StationCode { get; set; }
    }
}
