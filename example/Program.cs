/*
 * Builds one drive from a three-stop timetable and three tracked locations, turns it into an
 * activity through ActivityHelper, and stores that activity in the logbook file named by the only
 * argument. It then lists what the logbook holds. The exit code is 1 when the argument count is
 * wrong and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using ThirdRailsCore.Classes;
using ThirdRailsCore.Enums;
using ThirdRailsLogbook.Classes;
using ThirdRailsLogbook.Helpers;

namespace ThirdRailsExample
{
    /// <summary>
    /// Records one short drive in the logbook file named on the command line and prints what the
    /// logbook then holds.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Both no argument and two arguments print the usage line and return 1 before anything
            // is written.
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: mono ThirdRailsExample.exe <logbook file>");
                return 1;
            }

            var info = new BroadCastInfo
            {
                TagName = "Morning run",
                Origin = "London Paddington",
                Destination = "Reading",
                PersonalName = "Driver",
                TOC = "GWR",
                RollingStock = "Class 387",
                SimulatorType = SimulatorType.TSW,
                LiveTimeTable = new List<TimeTableRow>
                {
                    new TimeTableRow { Destination = "London Paddington", Departure = "08:00", Platform = "9" },
                    new TimeTableRow { Destination = "Slough", Arrival = "08:17", Departure = "08:18", Platform = "3" },
                    new TimeTableRow { Destination = "Reading", Arrival = "08:32", Platform = "8" }
                }
            };
            // Each location lines up with a timetable stop. Distance rises 0, 18.5, 35.9 and
            // TimeFromStart is hh:mm:ss text, with the last one matching the 08:32 arrival.
            var locations = new List<Location>
            {
                new Location { Lat = 51.5154, Long = -0.1755, Speed = 0, Distance = 0, TimeFromStart = "00:00:00" },
                new Location { Lat = 51.5118, Long = -0.5915, Speed = 72, Distance = 18.5, TimeFromStart = "00:17:00" },
                new Location { Lat = 51.4589, Long = -0.9718, Speed = 0, Distance = 35.9, TimeFromStart = "00:32:00" }
            };

            Activity activity = ActivityHelper.CreateActivity(info, locations);
            // These assignments come after CreateActivity, so they overwrite any times it set. The
            // 32 minutes between them match the last location's TimeFromStart.
            activity.StartDateTime = DateTime.Today.AddHours(8);
            activity.EndDateTime = DateTime.Today.AddHours(8).AddMinutes(32);

            var logbook = new LocalLogbook(args[0]);
            logbook.AddActivity(activity);

            Console.WriteLine($"Logbook {logbook.FileName} holds {logbook.ActivityCount} activities:");
            foreach (Activity stored in logbook.GetActivities(0, 10))
            {
                // The date prints as yyyy-MM-dd HH:mm, distance with one decimal and top speed
                // rounded to a whole number.
                Console.WriteLine($"#{stored.Id} {stored.Date:yyyy-MM-dd HH:mm} {stored.Description}: {stored.Origin} -> {stored.Destination}, "
                    + $"{stored.Loco}, {stored.ActivityType}, {stored.DistanceKm:0.0} km in {stored.Duration}, max {stored.MaxSpeedKm:0} km/h, {stored.TimeTable.Count} stops");
            }

            return 0;
        }
    }
}
