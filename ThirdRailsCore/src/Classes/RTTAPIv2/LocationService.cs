/*
 * Describes one service found at a location; the departure time is kept as raw text and is only
 * parsed into a date and time when DepartureDateTime is read.
 */
using System;

namespace ThirdRailsCore.Classes.RTTAPIv2
{
    public class LocationService
    {
        public string UniqueIdentity { get; set; }

        public string TrainReportingIdentity { get; set; }

        public string Departure { get; set; }

        public string Platform { get; set; }

        public RTT.TOC TOC { get; set; }

        public bool IsCancelled { get; set; }

        public DateTime? DepartureDateTime
        {
            get
            {
                // Parsing uses the invariant culture, so the result does not depend on the
                // machine's regional settings; text that fails to parse, null included, gives null
                // rather than an exception.
                if (DateTime.TryParse(Departure, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime departure))
                {
                    return departure;
                }

                return null;
            }
        }

        public string Origin { get; set; }

        public string Destination { get; set; }
    }
}
