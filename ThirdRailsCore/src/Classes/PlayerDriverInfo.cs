/*
 * Holds one service in a scenario: its name, whether the player drives it, its locomotive and its
 * timetable rows. The timetable starts as an empty list.
 */
using System.Collections.Generic;

namespace ThirdRailsCore.Classes
{
    public class PlayerDriverInfo
    {
        public string ServiceName { get; set; }
        public bool IsPlayerTrain { get; set; }
        public List<TimeTableRow> TimeTable { get; set; } = new List<TimeTableRow>();
        public string Loco { get; set; }

        public bool HandledFreightServiceTimetable;

        /// <summary>
        /// Example: ServiceName "1A23" with IsPlayerTrain set gives "1A23 (Player Train)".
        /// </summary>
        public override string ToString()
        {
            var ret = ServiceName;
            if (IsPlayerTrain)
            {
                ret += " (Player Train)";
            }
            return ret;
        }
    }
}
