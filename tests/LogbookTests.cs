/*
 * Exercises the LiteDB-backed logbook. It covers storing, updating, upserting, deleting and
 * shrinking activities, SPAD and comment bookkeeping, paged and filtered queries, single-user
 * storage, and building activities from drive data and timetable files. xUnit creates a new
 * LogbookTests for each test, so the _logbook field gives every test its own empty database in a
 * fresh folder. That is why the id assertions can expect ids to start at 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using ThirdRailsCore.Classes;
using ThirdRailsCore.Enums;
using ThirdRailsLogbook.Classes;
using ThirdRailsLogbook.Helpers;
using Xunit;

namespace ThirdRails.Tests
{
    public class LogbookTests
    {
        private readonly LocalLogbook _logbook = new LocalLogbook(Path.Combine(TestFiles.NewFolder(), "logbook.db"));

        /// <summary>
        /// Stores a new activity and returns what AddActivity returns, which the tests use for its
        /// assigned Id; guid stays null unless a test needs GetActivityByGuid to find the row.
        /// </summary>
        private Activity Add(string driver, DateTime date, string route = "", string guid = null)
        {
            return _logbook.AddActivity(new Activity { Driver = driver, Date = date, Route = route, Guid = guid });
        }

        [Fact]
        public void Store_AddsUpdatesUpsertsDeletesAndShrinks()
        {
            Activity activity = Add("anna", new DateTime(2024, 3, 5));
            // The location is added to the in-memory object after it was stored; the later
            // read-back of Distance 2 shows that Update writes the nested Locations list as well.
            activity.Locations.Add(new Location { Lat = 51.5, Long = -0.1, Speed = 40, Distance = 2, TimeFromStart = "00:02:00" });
            // The first insert into an empty logbook gets id 1, and ActivityCount reports the
            // count as a string rather than a number.
            Assert.Equal(1, activity.Id);
            Assert.Equal("1", _logbook.ActivityCount);
            // An activity whose id is already stored is refused: Insert returns false and
            // AddActivity returns null rather than adding a copy.
            Assert.False(_logbook.Insert(activity));
            Assert.Null(_logbook.AddActivity(activity));

            activity.Description = "Morning run";
            Assert.True(_logbook.Update(activity));
            Activity stored = _logbook.GetActivityById<Activity>(1);
            Assert.Equal("Morning run", stored.Description);
            Assert.Equal(2, stored.Locations.Single().Distance);
            // Update reports true only for ids already present; id 42 was never stored.
            Assert.False(_logbook.Update(new Activity { Id = 42 }));

            // UpSert returns true when it inserts id 7 and false when it replaces it; afterwards
            // the stored driver is the second one and the count is 2.
            Assert.True(_logbook.UpSert(new Activity { Id = 7, Driver = "ben" }));
            Assert.False(_logbook.UpSert(new Activity { Id = 7, Driver = "carl" }));
            Assert.Equal("carl", _logbook.GetActivityById<Activity>(7).Driver);
            Assert.Equal("2", _logbook.ActivityCount);

            // A second delete of the same id finds nothing and returns false.
            Assert.True(_logbook.Delete(activity));
            Assert.False(_logbook.Delete(activity));
            Assert.Equal("1", _logbook.ActivityCount);

            // GetInfo is cast to a BsonDocument whose name entry holds just the file name of the
            // database path.
            Assert.Equal(new LiteDB.BsonValue(Path.GetFileName(_logbook.FileName)), ((LiteDB.BsonDocument)_logbook.GetInfo())["name"]);
            // Under Mono, LiteDB 5.0.20's Rebuild now and then reads its temporary log before the
            // writer thread has flushed the last page (Mono buffers page-sized writes) and throws
            // "ReadFull must read PAGE_SIZE bytes"; the logbook is left as it was, so try again.
            for (int attempt = 1; ; attempt++)
            {
                // The attempt < 3 filter swallows at most two matching failures; a third one, or
                // any other exception, escapes and fails the test.
                try
                {
                    _logbook.Shrink();
                    break;
                }
                catch (LiteDB.LiteException e) when (attempt < 3 && e.Message.StartsWith("ReadFull must read PAGE_SIZE"))
                {
                }
            }
            // After shrinking, the one remaining activity (id 7) must still read back intact.
            Assert.Equal("carl", _logbook.GetAllActivities<Activity>().Single().Driver);
        }

        [Fact]
        public void Social_RegistersSpadsOncePerUserAndPostsComments()
        {
            int id = Add("anna", DateTime.Now).Id;
            // The same user registering twice counts once: SpadCount is 1 after two calls by ben,
            // and GetSPADs lists users in the order they first registered.
            _logbook.RegisterSPAD(id, "ben");
            Activity activity = _logbook.RegisterSPAD(id, "ben");
            Assert.Equal(1, activity.SpadCount);
            _logbook.RegisterSPAD(id, "carl");
            Assert.Equal(new[] { "ben", "carl" }, _logbook.GetSPADs(id));

            // PostComment returns the updated activity, whose CommentCount includes the new
            // comment.
            activity = _logbook.PostComment(id, "ben", "Nice run");
            Assert.Equal(1, activity.CommentCount);
            Comment comment = _logbook.GetComments(id).Single();
            Assert.Equal("Nice run", comment.Text);
            // Each posted comment gets a 32-character Guid.
            Assert.Equal(32, comment.Guid.Length);
            // DateAsString joins day-month-year and 24-hour hour:minute with " at "; the fixed
            // example at 14:07 checks the zero-padded form without depending on the current clock.
            Assert.Equal(comment.Date.ToString("dd-MM-yyyy") + " at " + comment.Date.ToString("HH:mm"), comment.DateAsString);
            Assert.Equal("05-03-2024 at 14:07", new Comment { Date = new DateTime(2024, 3, 5, 14, 7, 0) }.DateAsString);

            // Unknown ids are not errors: the mutators return null and the getters return empty
            // sequences.
            Assert.Null(_logbook.PostComment(99, "ben", "lost"));
            Assert.Null(_logbook.RegisterSPAD(99, "ben"));
            Assert.Empty(_logbook.GetSPADs(99));
            Assert.Empty(_logbook.GetComments(99));
        }

        [Fact]
        public void Queries_PageFilterAndFindActivities()
        {
            // Ids follow insertion order 1 to 6. Rows 1–4 are relative to now so the week query
            // has recent rows, while 5 and 6 lie half a second apart across a year boundary.
            DateTime now = DateTime.Now;
            Add("anna", now.AddDays(-1), "Kent", "g1");
            Add("ben", now.AddDays(-2), "Kent");
            Add("anna", now.AddDays(-3), "Bath");
            Add("carl", now.AddDays(-10));
            Add("anna", new DateTime(2020, 12, 31, 23, 59, 59, 500));
            Add("anna", new DateTime(2021, 1, 1));

            // Results come newest first, so the fixed-date rows follow the recent ones, with 6
            // before 5. The first argument is how many rows to skip and the second how many to
            // take. For example, (1, 2) gives 2, 3; with driver anna, whose order is 1, 3, 6, 5,
            // it gives 3, 6.
            Assert.Equal(new[] { 1, 2, 3, 4, 6, 5 }, _logbook.GetActivities(0, 10).Select(n => n.Id));
            Assert.Equal(new[] { 2, 3 }, _logbook.GetActivities(1, 2).Select(n => n.Id));
            Assert.Equal(new[] { 3, 6 }, _logbook.GetActivities(1, 2, "anna").Select(n => n.Id));
            // Following filters by a list of drivers, keeping the same newest-first order; an
            // empty list yields nothing rather than everything.
            Assert.Equal(new[] { 2, 4 }, _logbook.GetFollowingActivities(0, 10, new List<string> { "ben", "carl" }).Select(n => n.Id));
            Assert.Equal(new[] { 4 }, _logbook.GetFollowingActivities(0, 10, new List<string> { "carl" }).Select(n => n.Id));
            Assert.Empty(_logbook.GetFollowingActivities(0, 10, new List<string>()));

            // ActivitySummary can be requested in place of Activity as the result type of the
            // generic queries.
            Assert.Equal(6, _logbook.GetAllActivities<ActivitySummary>().Count);
            Assert.Equal(4, _logbook.GetActivitiesByDriver<ActivitySummary>("anna").Count);
            Assert.Equal(new[] { 1, 2 }, _logbook.GetActivitiesByRoute<Activity>("Kent").Select(n => n.Id));
            Assert.Equal(1, _logbook.GetActivityByGuid("g1").Id);
            Assert.Null(_logbook.GetActivityByGuid("g9"));
            Assert.Equal("ben", _logbook.GetActivityById<Activity>(2).Driver);
            // Activity 5, half a second before its year ends, counts for that year, while 6 at the
            // following midnight does not.
            Assert.Equal(new[] { 5 }, _logbook.GetActivitiesByYear<Activity>(2020).Select(n => n.Id));
            // Only the rows from the last three days are expected, not the ten-day-old one;
            // OrderBy makes the check independent of the order the query returns.
            Assert.Equal(new[] { 1, 2, 3 }, _logbook.GetThisWeekActivities<Activity>().Select(n => n.Id).OrderBy(n => n));
        }

        [Fact]
        public void UserStorage_KeepsOnlyTheLastUser()
        {
            // UserStorage uses its own database file, and GetUser is null until a user is stored.
            var storage = new UserStorage(Path.Combine(TestFiles.NewFolder(), "user.db"));
            Assert.Null(storage.GetUser());
            storage.StoreUser(new User { Username = "anna", Guid = "g1" });
            // The second StoreUser replaces the first rather than adding to it, and its
            // Active=false is kept.
            storage.StoreUser(new User { Username = "ben", Guid = "g2", Active = false });
            User user = storage.GetUser();
            Assert.Equal("ben", user.Username);
            Assert.False(user.Active);
        }

        [Fact]
        public void ActivityHelper_CreatesActivityFromDriveAndTimetable()
        {
            // RollingStock is empty and no timetable path is set, so the activity falls back to
            // the NotSet type and the default loco text.
            var info = new BroadCastInfo { TagName = "Morning run", Origin = "London", Destination = "Bath", PersonalName = "anna", TOC = "GWR", SimulatorType = SimulatorType.TSW, RollingStock = "" };
            var locations = new List<Location>
            {
                new Location { Lat = 51.5, Long = -0.1, Speed = 20, Distance = 0, TimeFromStart = "00:00:00" },
                new Location { Lat = 51.4, Long = -1.1, Speed = -60, Distance = 50, TimeFromStart = "00:40:00" }
            };

            Activity activity = ActivityHelper.CreateActivity(info, locations);
            Assert.Equal(ActivityType.NotSet, activity.ActivityType);
            Assert.Equal("Unkown Loco", activity.Loco);
            Assert.Equal("TSW", activity.Simulator);
            Assert.Equal("anna", activity.Driver);
            // Distance is taken from the last location; the Km values scale miles by 1.609344, so
            // 50 gives 80.4672 and the top speed of 60 gives 96.56064.
            Assert.Equal(50, activity.Distance);
            Assert.Equal(80.4672, activity.DistanceKm, 4);
            // The top speed of 60 comes from the -60 sample, so the sign of Speed is ignored; with
            // no locations it is 0.
            Assert.Equal(60, activity.MaxSpeed);
            Assert.Equal(96.56064, activity.MaxSpeedKm, 5);
            Assert.Equal(0, ActivityHelper.CreateActivity(info, new List<Location>()).MaxSpeed);

            // A binary-serialized list of TimeTableRow at the path makes the drive a Passenger
            // activity, with its rows kept in file order.
            info.TimeTableFilePath = Path.Combine(TestFiles.NewFolder(), "timetable.bin");
            using (FileStream stream = File.Create(info.TimeTableFilePath))
            {
                new BinaryFormatter().Serialize(stream, new List<TimeTableRow> { new TimeTableRow { Destination = "London", Departure = "08:00" }, new TimeTableRow { Destination = "Bath", Arrival = "09:30" } });
            }

            activity = ActivityHelper.CreateActivity(info, locations);
            Assert.Equal(ActivityType.Passenger, activity.ActivityType);
            Assert.Equal(new[] { "London", "Bath" }, activity.TimeTable.Select(n => n.Destination));

            // A file that can't be deserialized is not an error: the type falls back to NotSet and
            // the timetable is empty.
            File.WriteAllText(info.TimeTableFilePath, "not a timetable");
            activity = ActivityHelper.CreateActivity(info, locations);
            Assert.Equal(ActivityType.NotSet, activity.ActivityType);
            Assert.Empty(activity.TimeTable);

            // With Realtime set, the live timetable is used and the type becomes RealDrive, even
            // though the file on disk is still unreadable.
            info.LiveTimeTable = new List<TimeTableRow> { new TimeTableRow { Destination = "Reading" } };
            info.RealDriveType = RealDriveType.Realtime;
            activity = ActivityHelper.CreateActivity(info, locations);
            Assert.Equal(ActivityType.RealDrive, activity.ActivityType);
            Assert.Equal("Reading", activity.TimeTable.Single().Destination);

            // Duration is end minus start, 90 minutes here, and the same value is expected after a
            // round trip through the logbook.
            activity.StartDateTime = new DateTime(2024, 3, 5, 8, 0, 0);
            activity.EndDateTime = new DateTime(2024, 3, 5, 9, 30, 0);
            Assert.Equal(TimeSpan.FromMinutes(90), activity.Duration);
            _logbook.AddActivity(activity);
            Assert.Equal(TimeSpan.FromMinutes(90), _logbook.GetActivityById<Activity>(activity.Id).Duration);
        }
    }
}
