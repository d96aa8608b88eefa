/*
 * Builds an Activity from a simulator broadcast and the locations recorded during the run.
 * CreateActivity copies the broadcast fields, then calls GetTimetable, which takes the live
 * timetable or one read from a file. The activity type and distance are then worked out from the
 * timetable and location lists. LocoTotal is a plain pair of loco name and count.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ThirdRailsCore.Classes;
using ThirdRailsCore.Helpers;
using ThirdRailsLogbook.Classes;

namespace ThirdRailsLogbook.Helpers
{
    /// <summary>
    /// Create Activity from BCInfo and Locations
    /// </summary>
    public static class ActivityHelper
    {
        /// <summary>
        /// Create activity.
        /// </summary>
        public static Activity CreateActivity(BroadCastInfo broadCastInfo, List<Location> locations)
        {
            Activity activity = new Activity();

            activity.Date = System.DateTime.Now;
            // A fixed label takes the place of missing rolling stock, so Loco is never null or
            // empty.
            activity.Loco = string.IsNullOrEmpty(broadCastInfo.RollingStock) ? "Unkown Loco" : broadCastInfo.RollingStock;
            activity.Description = broadCastInfo.TagName;
            activity.Origin = broadCastInfo.Origin;
            activity.Destination = broadCastInfo.Destination;
            activity.Driver = broadCastInfo.PersonalName;
            activity.Stock = broadCastInfo.StockInfo;
            activity.TOC = broadCastInfo.TOC;
            activity.RealDriveType = broadCastInfo.RealDriveType;
            activity.Simulator = broadCastInfo.SimulatorType.ToString();

            List<TimeTableRow> timeTable = GetTimetable(broadCastInfo);
            // Both branches set the type, so the Freight default never survives here. With any
            // timetable row, RealDriveType.None gives Passenger and any other drive type gives
            // RealDrive.
            if (timeTable.Count > 0)
            {
                activity.ActivityType = broadCastInfo.RealDriveType == ThirdRailsCore.Enums.RealDriveType.None ? ActivityType.Passenger : ActivityType.RealDrive;
            }
            else
            {
                activity.ActivityType = ActivityType.NotSet;
            }

            activity.TimeTable.AddRange(timeTable);
            activity.Locations.AddRange(locations);
            // Distance is the Distance of the last location, or 0 when no locations were recorded.
            activity.Distance = locations.Count > 0 ? locations.Last().Distance : 0;

            return activity;
        }

        /// <summary>
        /// Get Timetable
        /// </summary>
        public static List<TimeTableRow> GetTimetable(BroadCastInfo broadCastInfo)
        {
            List<TimeTableRow> timetable = new List<TimeTableRow>();
            // The live timetable wins over the file, and that same list is returned.
            if (broadCastInfo.LiveTimeTable != null)
            {
                timetable = broadCastInfo.LiveTimeTable;
            }
            else
            {
                // The file is read only when a path is set and exists; otherwise the empty list is
                // returned.
                if (!string.IsNullOrEmpty(broadCastInfo.TimeTableFilePath) && System.IO.File.Exists(broadCastInfo.TimeTableFilePath))
                {
                    string error = string.Empty;
                    // If the file does not hold a list of rows or can't be read, the timetable is empty.
                    timetable = PersistentHelper.OpenObject(broadCastInfo.TimeTableFilePath, ref error) as List<TimeTableRow> ?? new List<TimeTableRow>();
                }
            }

            return timetable;
        }
    }

    /// <summary>
    /// Simple query response
    /// </summary>
    public class LocoTotal
    {
        public string Loco { get; set; }
        public int Total { get; set; }

        public LocoTotal()
        {

        }
    }
}
