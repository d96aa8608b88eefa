/*
 * Represents one timetable stop whose scheduled and real arrival times are held as text. Delay
 * turns those two times into a short early/late code, and Operation gives a label for the stop
 * action. ToString builds the display line, and Clone, ClearScoring and Empty copy a row or wipe
 * some or all of its times.
 */
using System;
using System.Collections.Concurrent;
using ThirdRailsCore.Helpers;

namespace ThirdRailsCore.Classes
{
    [Serializable]
    public class TimeTableRow
    {
        /// <summary>
        /// New rows default to LoadingPassenger, which has no Operation label, so a row with no
        /// explicit action reads as a plain stop.
        /// </summary>
        private ActionType _action = ActionType.LoadingPassenger;

        public ActionType Action
        {
            get { return _action; }
            set { _action = value; }
        }

        public string Operation
        {
            get
            {
                // Only four actions have a label; LoadingPassenger, Default, Other and
                // FreightServiceStart all fall through to the empty string.
                switch (Action)
                {
                    case ActionType.AddToFront:
                        return "Add cars to the front";
                    case ActionType.AddToBack:
                        return "Add cars to the back";
                    case ActionType.DropOffRailVehicle:
                        return "Drop off rail vehicles";
                    case ActionType.FreightServiceFinished:
                        return "Freight Operation Finished";
                    default:
                        return string.Empty;
                }
            }
        }

        public string Destination { get; set; }

        public string StationCode { get; set; }

        public string Arrival { get; set; }

        public string Departure { get; set; }

        public string RealArrival { get; set; }

        public double ArrivalSeconds { get; set; }

        public string Delay
        {
            get
            {
                string output = string.Empty;
                // When either the scheduled or the real arrival is missing, Delay is the empty
                // string.
                if (!string.IsNullOrEmpty(Arrival) && !string.IsNullOrEmpty(RealArrival))
                {
                    // Both times pass through CommonUtils.GetFormattedTime and then
                    // GetDateTimeFromTime, so both are compared as DateTime values built by the
                    // same helpers.
                    DateTime schedArrival = CommonUtils.GetDateTimeFromTime(CommonUtils.GetFormattedTime(Arrival));
                    DateTime arrival = CommonUtils.GetDateTimeFromTime(CommonUtils.GetFormattedTime(RealArrival));

                    // Scheduled minus real, rounded to whole minutes, so a positive value means an
                    // early arrival. For example, scheduled 10:05 and real 10:02 give 3, shown as
                    // "3E", while real 10:09 gives -4, shown as "4L". Math.Round rounds halves to
                    // even, so 2.5 minutes becomes 2.
                    int delayMinutes = (int)Math.Round(schedArrival.Subtract(arrival).TotalMinutes, 0);
                    string delayType = delayMinutes > 0 ? "E" : "L";
                    delayMinutes = Math.Abs(delayMinutes);
                    // A delay of zero after rounding gives "RT"; 100 minutes or more in either
                    // direction collapses to ">100" with the E or L suffix.
                    if (delayMinutes == 0)
                    {
                        output = "RT";
                    }
                    else if (delayMinutes < 100)
                    {
                        output = $"{delayMinutes}{delayType}";
                    }
                    else
                    {
                        output = $">100{delayType}";
                    }
                }
                return output;
            }
        }
        public string Platform { get; set; }

        public override string ToString()
        {
            string platformArrival = Destination;
            // The " @ " part is added when either Arrival or Platform is set, so a row with only a
            // platform reads "Dest @  P3", with an empty time between the two spaces.
            if (!string.IsNullOrEmpty(Arrival) || !string.IsNullOrEmpty(Platform))
            {
                platformArrival += $" @ {Arrival}";
                if (!string.IsNullOrEmpty(Platform))
                {
                    platformArrival += $" P{Platform}";
                }
            }

            return platformArrival;
        }
        public TimeTableRow Clone()
        {
            // MemberwiseClone makes a shallow copy, but every field is a string, a double or an
            // enum, and strings are immutable, so the copy can be changed without affecting the
            // original.
            return (TimeTableRow)this.MemberwiseClone();
        }
        internal void ClearScoring()
        {
            // Only the real arrival is cleared and the scheduled times stay, so Delay returns the
            // empty string afterwards.
            RealArrival = string.Empty;
        }

        /// <summary>
        /// Clears all three time fields but keeps Destination, StationCode, Platform, Action and
        /// ArrivalSeconds.
        /// </summary>
        public void Empty()
        {
            this.Arrival = string.Empty;
            this.Departure = string.Empty;
            this.RealArrival = string.Empty;
        }

        /// <summary>
        /// Builds a row with only a destination and a platform; its time strings stay null and
        /// Action stays LoadingPassenger.
        /// </summary>
        public static TimeTableRow CreateEmptyRow(string destination, string platform)
        {
            TimeTableRow timeTableRow = new TimeTableRow
            {
                Destination = destination,
                Platform = platform
            };
            return timeTableRow;
        }
    }
}
