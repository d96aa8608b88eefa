/*
 * Unit tests for the core helpers and models: announcement phrase lookup, string encryption,
 * timetable rows and timetable helpers, time and text utilities, TimeSpan extensions, the word
 * filter, weekly ranking, drive models, route images and two scenario-file editors. File-based
 * tests write their input into a fresh folder from TestFiles.NewFolder, run the code under test,
 * then read the files back. Some tests depend on the machine: they use DateTime.Today and Now, the
 * Europe/London time zone and the current user's registry. ThreeStops and Times are shared between
 * tests, so whole timetables can be compared as one string.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using ThirdRailsAnnouncements.Classes;
using ThirdRailsCore.Classes;
using ThirdRailsCore.Classes.RTT;
using ThirdRailsCore.Classes.RTTAPIv2;
using ThirdRailsCore.Enums;
using ThirdRailsCore.Extension;
using ThirdRailsCore.Helpers;
using Xunit;

namespace ThirdRails.Tests
{
    public class CoreTests
    {
        [Fact]
        public void Announcements_TableByLanguage_VoiceConfigurationAnswersInstead()
        {
            // Lookup ignores case ("next stop" and "NEXT STOP"), and changing ActiveLanguage
            // switches the table in place.
            var repository = new AnnouncementRepository(AnnouncementLanguage.German);
            Assert.Equal("Nächste Station", repository.GetLocalization("next stop"));
            repository.ActiveLanguage = AnnouncementLanguage.Dutch;
            Assert.Equal("Volgende station", repository.GetLocalization("NEXT STOP"));
            // With NotSupported, and for any phrase that is not in the table, the key itself comes
            // back and hasParameter is false.
            repository.ActiveLanguage = AnnouncementLanguage.NotSupported;
            Assert.Equal("next stop", repository.GetLocalization("next stop"));
            Assert.Equal("Unknown phrase", repository.GetLocalization("Unknown phrase", out bool hasParameter));
            Assert.False(hasParameter);

            var voice = new AnnouncementConfiguration();
            voice.SetText("Next Stop", "The next stop is ${station}");
            // Once a voice Configuration is set, its text wins over the language table; this text
            // holds a ${station} placeholder, and hasParameter is expected to be true for it.
            repository.Configuration = voice;
            Assert.Equal("The next stop is ${station}", repository.GetLocalization("NEXT STOP", out hasParameter));
            Assert.True(hasParameter);
            // A phrase the configuration has no text for comes back unchanged, since the active
            // language is still NotSupported.
            Assert.Equal("Platform", repository.GetLocalization("Platform"));

            var otherVoice = new AnnouncementConfiguration();
            otherVoice.SetText("Next Stop", "Next");
            // Configuration must be cleared for the random pick among VoiceConfigurations to take
            // effect; 50 lookups are expected to surface both configured texts.
            repository.Configuration = null;
            repository.UseRandomConfiguration = true;
            repository.VoiceConfigurations = new List<AnnouncementConfiguration> { voice, otherVoice };
            var seen = Enumerable.Range(0, 50).Select(n => repository.GetLocalization("Next Stop")).Distinct().ToList();
            Assert.Equal(2, seen.Count);
        }

        [Fact]
        public void Encryption_RoundTripsWithBuiltInKeyAndPassPhrase()
        {
            // Without a pass phrase a built-in one is used; a different phrase must give different
            // ciphertext that only that phrase decrypts.
            string encrypted = EncryptUtils.EncryptString("view-42");
            Assert.NotEqual("view-42", encrypted);
            Assert.Equal("view-42", EncryptUtils.DecryptString(encrypted));

            string withPhrase = EncryptUtils.EncryptString("view-42", "other phrase");
            Assert.NotEqual(encrypted, withPhrase);
            Assert.Equal("view-42", EncryptUtils.DecryptString(withPhrase, "other phrase"));
            // Input that is not valid ciphertext comes back unchanged instead of throwing, and an
            // empty string stays empty.
            Assert.Equal("not base64!", EncryptUtils.DecryptString("not base64!"));
            Assert.Equal(string.Empty, EncryptUtils.EncryptString(string.Empty));
            // Non-ASCII text must survive the round trip, so the text encoding is checked as well.
            Assert.Equal("Zürich Hbf – Genève", EncryptUtils.DecryptString(EncryptUtils.EncryptString("Zürich Hbf – Genève")));
        }

        /// <summary>
        /// Fixture: the first row has no arrival and the last no departure, so the journey runs
        /// from 08:00 to 08:50 with a two-minute dwell at Reading.
        /// </summary>
        private static List<TimeTableRow> ThreeStops()
        {
            return new List<TimeTableRow>
            {
                new TimeTableRow { Destination = "London", Arrival = "", Departure = "08:00", Platform = "1" },
                new TimeTableRow { Destination = "Reading", Arrival = "08:25", Departure = "08:27", Platform = "4" },
                new TimeTableRow { Destination = "Swindon", Arrival = "08:50", Departure = "", Platform = "2" }
            };
        }

        /// <summary>
        /// Renders rows as "Destination/Arrival/Departure" separated by spaces, so whole timetables
        /// compare as one string.
        /// </summary>
        private static string Times(IEnumerable<TimeTableRow> rows)
        {
            return string.Join(" ", rows.Select(n => n.Destination + "/" + n.Arrival + "/" + n.Departure));
        }

        [Fact]
        public void TimeTableRow_OperationDelayTextAndEmpty()
        {
            // Delay compares RealArrival with Arrival: 10:02 against 10:05 is 3 minutes early
            // ("3E"); "1020" without a colon is also accepted and is 15 minutes late.
            var row = new TimeTableRow { Destination = "Reading", Arrival = "10:05", RealArrival = "10:02", Platform = "4" };
            Assert.Equal("3E", row.Delay);
            row.RealArrival = "1020";
            Assert.Equal("15L", row.Delay);
            row.RealArrival = "10:05";
            Assert.Equal("RT", row.Delay);
            // 12:00 is 115 minutes late, which is capped in the text as ">100L"; ToString shows
            // "Destination @ Arrival P" plus the platform.
            row.RealArrival = "12:00";
            Assert.Equal(">100L", row.Delay);
            Assert.Equal("Reading @ 10:05 P4", row.ToString());

            Assert.Equal(string.Empty, row.Operation);
            row.Action = ActionType.AddToFront;
            Assert.Equal("Add cars to the front", row.Operation);

            // Empty clears the times, so Delay becomes empty and ToString leaves a blank time; a
            // row made with a null platform prints only its name.
            row.Empty();
            Assert.Equal(string.Empty, row.Delay);
            Assert.Equal("Reading @  P4", row.ToString());
            Assert.Equal("Bath", TimeTableRow.CreateEmptyRow("Bath", null).ToString());
        }

        [Fact]
        public void Timetables_ReadValidateCorrectAndCopy()
        {
            // Whistleboard format: quoted records joined by '|', with fields split by a literal
            // backslash-n and "-" for no time. The two-field record "bad\nrow" is skipped, and
            // everything after the first real newline is ignored.
            string folder = TestFiles.NewFolder();
            string whistleboard = Path.Combine(folder, "board.txt");
            File.WriteAllText(whistleboard, "\"London\\n-\\n08:00\\n1\\n0\"|\"Reading\\n08:25\\n08:27\\n4\\n0\"|\"bad\\nrow\"|\"Swindon\\n08:50\\n-\\n2\\n0\"\nignored");
            List<TimeTableRow> rows = TimetableHelper.GetTimetableRowsFromWhistleboad(whistleboard);
            Assert.Equal(Times(ThreeStops()), Times(rows));
            Assert.Equal("1", rows[0].Platform);
            Assert.True(TimetableHelper.ValidateTimetable(rows));
            // 08:00 departure to 08:50 arrival gives 50 minutes.
            Assert.Equal(TimeSpan.FromMinutes(50), TimetableHelper.GetTotalDuration(rows));

            string csv = Path.Combine(folder, "timetable.csv");
            // The CSV holds times that are not yet in HH:mm form: a blank arrival, "800", "8:25",
            // a value with seconds, and a row with no departure. Validation fails until
            // CorrectTimetable turns them all into HH:mm or empty.
            File.WriteAllLines(csv, new[] { "London; ;800;1", "Reading;8:25;08:27:30;4", "Swindon;0850" });
            rows = TimetableHelper.ImportFromCSV(csv, ';');
            Assert.False(TimetableHelper.ValidateTimetable(rows));
            TimetableHelper.CorrectTimetable(rows);
            Assert.Equal("London//08:00 Reading/08:25/08:27 Swindon/08:50/", Times(rows));
            Assert.True(TimetableHelper.ValidateTimetable(rows));

            // Each of these fails validation: a blank departure at a middle stop, "7:05"
            // (single-digit hour and earlier than the 08:25 arrival), and an hour of 25.
            rows[1].Departure = "";
            Assert.False(TimetableHelper.ValidateTimetable(rows));
            rows[1].Departure = "7:05";
            Assert.False(TimetableHelper.ValidateTimetable(rows));
            rows[1].Departure = "25:00";
            Assert.False(TimetableHelper.ValidateTimetable(rows));

            rows = ThreeStops();
            rows[1].RealArrival = "08:26";
            rows[1].Action = ActionType.AddToBack;
            // The copy keeps times and Action but not RealArrival, whereas
            // ClearScoringsOnTimeTable clears RealArrival to an empty string and leaves the
            // scheduled Arrival alone.
            List<TimeTableRow> copy = TimetableHelper.GetTimetableCopy(rows);
            Assert.Equal(Times(rows), Times(copy));
            Assert.Equal(ActionType.AddToBack, copy[1].Action);
            Assert.Null(copy[1].RealArrival);
            TimetableHelper.ClearScoringsOnTimeTable(rows);
            Assert.Equal(string.Empty, rows[1].RealArrival);
            Assert.Equal("08:25", rows[1].Arrival);
        }

        [Fact]
        public void Timetables_ShiftReverseAndReturnRun()
        {
            List<TimeTableRow> rows = ThreeStops();
            DateTime today = DateTime.Today;
            // 9.25 hours is 09:15, so every time moves 75 minutes later: 08:25 becomes 09:40.
            Assert.Equal("London//09:15 Reading/09:40/09:42 Swindon/10:05/", Times(TimetableHelper.RecalculateTimeTable(rows, today.AddHours(9.25))));
            // Reversing keeps the running and dwell times: Swindon departs at the old last arrival
            // 08:50, Reading arrives 23 minutes later at 09:13 and departs 09:15, and London
            // follows 25 minutes after that at 09:40.
            Assert.Equal("Swindon//08:50 Reading/09:13/09:15 London/09:40/", Times(TimetableHelper.ReverseWorkingTimetable(rows)));
            // The return run starts at 10:00 from Swindon, whose row gains that departure, and is
            // appended after the outward rows.
            Assert.Equal("London//08:00 Reading/08:25/08:27 Swindon/08:50/10:00 Reading/10:23/10:25 London/10:50/",
                Times(TimetableHelper.AddRetourTimetable(rows, today.AddHours(10))));
            // None of the three calls above may change the input list.
            Assert.Equal("London//08:00 Reading/08:25/08:27 Swindon/08:50/", Times(rows));
            // An arrival 5 minutes before the first departure keeps that gap after the shift:
            // 09:10 against 09:15.
            rows[0].Arrival = "07:55";
            Assert.Equal("London/09:10/09:15", Times(TimetableHelper.RecalculateTimeTable(rows, today.AddHours(9.25)).Take(1)));

            // Entries take the form "Name # platform"; blank entries are dropped and an entry
            // without '#' gets a null platform.
            List<TimeTableRow> empty = TimetableHelper.CreateEmptyTimetable(new List<string> { "London # 1", " ", "Reading" });
            Assert.Equal(2, empty.Count);
            Assert.Equal("1", empty[0].Platform);
            Assert.Equal("London", empty[0].Destination);
            Assert.Null(empty[1].Platform);
            Assert.True(TimetableHelper.IsEmptyTimetable(empty));
            Assert.False(TimetableHelper.IsEmptyTimetable(rows));
            Assert.Null(TimetableHelper.GetTotalDuration(empty));

            // The total duration is null when the last arrival is before the first departure, or
            // when that arrival is missing.
            rows[2].Arrival = "07:50";
            Assert.Null(TimetableHelper.GetTotalDuration(rows));
            rows[0].Departure = "00:00";
            rows[2].Arrival = null;
            Assert.Null(TimetableHelper.GetTotalDuration(rows));
        }

        [Fact]
        public void CommonUtils_TimesAndTexts()
        {
            // The first argument is the current time and the second the start, and the span wraps
            // past midnight: from 23:50 to 00:10 is 20 minutes.
            Assert.Equal("00:20:00", CommonUtils.GetTimeFromStart("00:10:00", "23:50:00"));
            Assert.Equal("01:02:03", CommonUtils.GetTimeFromStart("11:02:03", "10:00:00"));
            // Short inputs are padded: "930" becomes 09:30 and "5" becomes 00:05.
            Assert.Equal("09:30", CommonUtils.GetFormattedTime("930"));
            Assert.Equal("00:05", CommonUtils.GetFormattedTime("5"));
            // Spoken form: the hour loses its leading zero, hour 00 reads as 12, a minute with a
            // leading zero uses the letter O, and ":00" minutes are replaced by the given word.
            Assert.Equal("8:O5", CommonUtils.GetSpeakableTime("0805", "o'clock"));
            Assert.Equal("14:o'clock", CommonUtils.GetSpeakableTime("14:00", "o'clock"));
            Assert.Equal("12:O4", CommonUtils.GetSpeakableTime("00:04", "o'clock"));
            // 30.9 seconds moves up to 10:16 while 29 seconds drops back to 10:15.
            Assert.Equal(new DateTime(2024, 3, 5, 10, 16, 0), CommonUtils.RoundUpTimeToNearestMinute(new DateTime(2024, 3, 5, 10, 15, 30, 900)));
            Assert.Equal(new DateTime(2024, 3, 5, 10, 15, 0), CommonUtils.RoundUpTimeToNearestMinute(new DateTime(2024, 3, 5, 10, 15, 29)));
            Assert.Equal(DateTime.Today.AddHours(16.5), CommonUtils.GetDateTimeFromTime("16:30"));
            Assert.Equal(56f, CommonUtils.GetRoundedSpeed(55.67f));
            // -1.239 gives -1.23, so digits are cut, not rounded; the expected text is built with
            // the current culture's decimal separator.
            Assert.Equal(string.Format("{0:0.00}", -1.23), CommonUtils.GetRoundedTwoDigitsDouble(-1.239));
            // The tolerance is inclusive: a difference of exactly 0.5 counts as equal.
            Assert.True(CommonUtils.AlmostEquals(1.0, 1.5, 0.5));
            Assert.False(CommonUtils.AlmostEquals(1.0, 1.6, 0.5));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CommonUtils.GetUniqueName("abc"));
            // Only the text after '|' is kept, including its leading space; text with no '|' is
            // returned whole.
            Assert.Equal(" Hag Centraal", CommonUtils.GetRidOfPipelineInAnnouncement("Naar| Hag Centraal"));
            Assert.Equal("Bath", CommonUtils.GetRidOfPipelineInAnnouncement("Bath"));
            Assert.Equal(new[] { "mph", "kph" }, CommonUtils.GetLiterals<SpeedUnit>());
            Assert.Equal("1.0.0", CommonUtils.ProductVersion);
        }

        [Fact]
        public void CommonUtils_UKTimeAndBrowserVersion()
        {
            // The comparison with the system's Europe/London conversion allows 5 seconds of drift
            // between the two calls.
            DateTime expected = TimeZoneInfo.ConvertTime(DateTime.Now, TimeZoneInfo.FindSystemTimeZoneById("Europe/London"));
            Assert.True(Math.Abs((CommonUtils.GetCurrentUKTime() - expected).TotalSeconds) < 5);

            const string emulation = @"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
            string exe = System.Diagnostics.Process.GetCurrentProcess().ProcessName + ".exe";
            // Deleting the value first means the test starts from no setting; it writes to the
            // real current-user registry.
            Registry.CurrentUser.CreateSubKey(emulation).DeleteValue(exe, false);
            CommonUtils.SetWebbrowserVersion(10);
            CommonUtils.SetWebbrowserVersion(11);
            // After asking for version 10 and then 11, the stored value is expected to be 10001.
            Assert.Equal(10001, Registry.CurrentUser.OpenSubKey(emulation).GetValue(exe));
        }

        [Fact]
        public void TimeSpans_RoundAndPrettyText()
        {
            // Quarter-minute rounding rounds midpoints to even by default: 7.5 s is 0.5 of a
            // quarter and goes to 0, while 22.5 s is 1.5 and goes to 2 quarters, which is 30 s.
            Assert.Equal(TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(37).Round(TimeSpanRoundingType.QuarterMinute));
            Assert.Equal(TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(22.5).Round(TimeSpanRoundingType.QuarterMinute));
            Assert.Equal(TimeSpan.Zero, TimeSpan.FromSeconds(7.5).Round(TimeSpanRoundingType.QuarterMinute));
            // With AwayFromZero, the 7.5 s midpoint goes up to 15 s instead.
            Assert.Equal(TimeSpan.FromSeconds(15), TimeSpan.FromSeconds(7.5).Round(TimeSpanRoundingType.QuarterMinute, MidpointRounding.AwayFromZero));
            // 95 minutes is about 1.58 hours, which rounds to 2 hours.
            Assert.Equal(TimeSpan.FromHours(2), TimeSpan.FromMinutes(95).Round(TimeSpanRoundingType.Hour));

            var span = new TimeSpan(1, 7, 1, 37, 250);
            // The default depth stops at seconds, and singular units are used where the count is 1
            // ("1 day", "1 minute").
            Assert.Equal("1 day 7 hours 1 minute 37 seconds", span.ToPrettyString());
            Assert.Equal("1 day 7 hours 1 minute 37 seconds 250 milliseconds", span.ToPrettyString(TimeSpanPrettyDepth.Milliseconds));
            Assert.Equal("1 day 7 hours", span.ToPrettyString(TimeSpanPrettyDepth.Hours));
            // "no time" covers a zero span, a span smaller than the chosen depth, and a negative
            // span.
            Assert.Equal("no time", TimeSpan.Zero.ToPrettyString());
            Assert.Equal("no time", TimeSpan.FromSeconds(20).ToPrettyString(TimeSpanPrettyDepth.Minutes));
            Assert.Equal("no time", TimeSpan.FromMinutes(-5).ToPrettyString());
        }

        [Fact]
        public void WordFilter_FiltersAndFindsWords()
        {
            // Matching is whole-word and ignores case: a listed word becomes "*" and a kept "ing"
            // suffix stays, while words that only contain a listed word, such as "Dickens", are
            // untouched.
            Assert.Equal("what the *ing *, Dickens", WordFilter.FilterWords("what the Fucking dick, Dickens"));
            // The first listed word found is returned, or an empty string when there is none.
            Assert.Equal("suck", WordFilter.HasInappropiateWords("you suck at driving"));
            Assert.Equal(string.Empty, WordFilter.HasInappropiateWords("Dickens on the cockpit"));
        }

        [Fact]
        public void WeekRanking_CountsAddedAndDeletedRides()
        {
            var ranking = new WeekRanking();
            var driver = new WebUser { Guid = "g1", Username = "anna" };
            // Stats build up per user: two rides of 10 and 5 miles give 2 rides and 15 miles, and
            // DistanceKm is miles times 1.609344.
            ranking.UpdateStats(driver, 10);
            ranking.UpdateStats(driver, 5);
            Assert.Single(ranking.Users);
            Assert.Equal(2, ranking.Users[0].Rides);
            Assert.Equal(15, ranking.Users[0].Distance);
            Assert.Equal(15 * 1.609344, ranking.Users[0].DistanceKm, 6);

            // Deleting a 20-mile ride takes one ride off and leaves distance at 0 instead of -5.
            ranking.UpdateStats(driver, 20, true);
            Assert.Equal(1, ranking.Users[0].Rides);
            Assert.Equal(0, ranking.Users[0].Distance);

            // Deleting for an unknown user still adds that user, with 0 rides.
            ranking.UpdateStats(new WebUser { Guid = "g2", Username = "ben" }, 3, true);
            Assert.Equal(0, ranking.Users[1].Rides);
            Assert.Equal("ben", ranking.Users[1].Username);
        }

        [Fact]
        public void DriveModels_FiguresRulesAndTexts()
        {
            // A NaN speed reads back as 0.
            var location = new Location { Lat = 51.5, Long = -0.1, Speed = float.NaN, Distance = 10, TimeFromStart = "00:12:30" };
            Assert.Equal(0f, location.Speed);
            location.Speed = 50;
            // 50 mph times 1.609344 gives 80.4672 km/h.
            Assert.Equal(80.4672, location.SpeedKm, 4);
            Assert.Equal(16.09344, location.DistanceKm, 6);
            // The text is distance with two decimals, then the time from start with zero hours
            // dropped (12:30); once hours are nonzero the full 01:12:30 is kept.
            Assert.Equal(string.Format("{0:0.00}", 10.0) + "/12:30", location.DistanceAtStartMi);
            Assert.Equal(string.Format("{0:0.00}", 16.09) + "/12:30", location.DistanceAtStartKm);
            location.TimeFromStart = "01:12:30";
            Assert.EndsWith("/01:12:30", location.DistanceAtStartMi);
            Assert.True(location.IsValid());
            Assert.False(location.IsEmpty);
            Assert.True(Location.Empty.IsEmpty);
            // A latitude beyond 90 or a NaN longitude makes a location invalid.
            Assert.False(new Location { Lat = 91 }.IsValid());
            Assert.False(new Location { Long = double.NaN }.IsValid());

            var info = new BroadCastInfo();
            // RollingStock starts as "Unknown", and a value starting with "unknown" does not
            // replace a known one; after an empty value is set, "Unknown Loco" is accepted.
            Assert.Equal("Unknown", info.RollingStock);
            info.RollingStock = "Class 66";
            info.RollingStock = "unknown loco";
            Assert.Equal("Class 66", info.RollingStock);
            info.RollingStock = "";
            info.RollingStock = "Unknown Loco";
            Assert.Equal("Unknown Loco", info.RollingStock);
            Assert.False(info.HasAnyTimetable);
            info.TimeTableFilePath = "timetable.bin";
            Assert.True(info.HasAnyTimetable);
            Assert.False(info.HasLiveTimetable);
            info.LiveTimeTable = ThreeStops();
            Assert.True(info.HasLiveTimetable);
            // The clone is a new object but shares the same LiveTimeTable list.
            BroadCastInfo clone = info.Clone();
            Assert.NotSame(info, clone);
            Assert.Equal("Unknown Loco", clone.RollingStock);
            Assert.Same(info.LiveTimeTable, clone.LiveTimeTable);

            // Departure is parsed as an ISO date-time, and text that cannot be parsed gives null.
            Assert.Equal(new DateTime(2024, 3, 5, 14, 7, 0), new LocationService { Departure = "2024-03-05T14:07:00" }.DepartureDateTime);
            Assert.Null(new LocationService { Departure = "soon" }.DepartureDateTime);
            Assert.Equal("Southern [SN]", new TOC { Name = "Southern", Code = "SN" }.ToString());
            Assert.Equal("Brighton", new QDDestination { Destination = "Brighton", FriendlyName = "To Brighton" }.ToString());
            Assert.Equal("Morning run", new QDScenario { Name = "Morning run" }.ToString());
            Assert.Equal("1A00 (Player Train)", new PlayerDriverInfo { ServiceName = "1A00", IsPlayerTrain = true }.ToString());
            Assert.Equal("2B00", new PlayerDriverInfo { ServiceName = "2B00" }.ToString());
        }

        [Fact]
        public void Route_LoadsImageFromFileAndDisposesIt()
        {
            // Writes a real 40×20 PNG for the route to load.
            string imageFile = Path.Combine(TestFiles.NewFolder(), "route.png");
            using (var bitmap = new Bitmap(40, 20))
            {
                bitmap.Save(imageFile, System.Drawing.Imaging.ImageFormat.Png);
            }

            var route = new Route { Name = "Kent Main Lines", ImageFilePath = imageFile };
            // Image is loaded from ImageFilePath on first read and the same instance is returned
            // after that; without a path it is null.
            Assert.Equal(new Size(40, 20), route.Image.Size);
            Assert.Same(route.Image, route.Image);
            route.Dispose();
            Assert.Null(new Route().Image);
            Assert.Equal("Kent Main Lines", route.ToString());
        }

        /// <summary>
        /// Spawn point entity template: {0} is the blueprint path and {1} the start name; its one
        /// destination has id 11, a non-ASCII friendly name and AlwaysGoVia 0.
        /// </summary>
        private const string SpawnPoint =
            "<cOwnedEntity><BlueprintID><iBlueprintLibrary-cAbsoluteBlueprintID><BlueprintID d:type=\"cDeltaString\">{0}</BlueprintID></iBlueprintLibrary-cAbsoluteBlueprintID></BlueprintID>"
            + "<Component><Network-cSpawnPointComponent><FriendlyStartName d:type=\"cDeltaString\">{1}</FriendlyStartName><Destination>"
            + "<Network-cSpawnPointDestination d:id=\"11\"><EntityTargetName d:type=\"cDeltaString\">Platform 1</EntityTargetName>"
            + "<FriendlyName d:type=\"cDeltaString\">Bath Spa 🚆</FriendlyName><AlwaysGoVia d:type=\"bool\">0</AlwaysGoVia></Network-cSpawnPointDestination>"
            + "</Destination></Network-cSpawnPointComponent></Component></cOwnedEntity>";

        [Fact]
        public void QuickDrive_ReadsAndWritesDestinations()
        {
            string file = Path.Combine(TestFiles.NewFolder(), "ScenarioNetworkProperties.xml");
            string entities = string.Format(SpawnPoint, @"RailNetwork\Markers\Player Spawn Marker.xml", "Bristol start")
                + string.Format(SpawnPoint, @"RailNetwork\Markers\Other Marker.xml", "Not a spawn");
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><cRecordSet xmlns:d=\"http://www.kuju.com/TnT/2003/Delta\"><Record><cScenarioNetworkProperties><Property>"
                + "<cScenarioNetworkProperties-cUnlinkedPropertyPair><Property><Network-cSpawnPointProperty><Entity>" + entities
                + "</Entity></Network-cSpawnPointProperty></Property></cScenarioNetworkProperties-cUnlinkedPropertyPair></Property></cScenarioNetworkProperties></Record></cRecordSet>\u0001");

            List<QDScenario> scenarios = new QDReaderWriter(file).Read();
            QDScenario scenario = Assert.Single(scenarios);
            Assert.Equal("Bristol start", scenario.Name);
            QDDestination destination = Assert.Single(scenario.Destinations);
            Assert.Equal("11", destination.Id);
            Assert.Equal("Platform 1", destination.Destination);
            Assert.Equal("Bath Spa 🚆", destination.FriendlyName);
            Assert.False(destination.Via);

            // A destination added without an Id is written back with Id "-1" and its Via flag. The
            // "&" in its name and the existing non-ASCII name must both survive the round trip.
            scenario.Destinations.Add(new QDDestination { Destination = "Platform 2", FriendlyName = "Chippenham & Swindon", Via = true });
            Assert.True(new QDReaderWriter(file).Write(scenario, out string error), error);
            QDScenario written = new QDReaderWriter(file).Read().Single();
            Assert.Equal(new[] { "11", "-1" }, written.Destinations.Select(n => n.Id));
            Assert.Equal("Chippenham & Swindon", written.Destinations[1].FriendlyName);
            Assert.Equal(new[] { false, true }, written.Destinations.Select(n => n.Via));
            Assert.Equal("Bath Spa 🚆", written.Destinations[0].FriendlyName);

            // Writing a scenario whose name matches no player spawn point fails and reports its
            // reason through the error out parameter.
            Assert.False(new QDReaderWriter(file).Write(new QDScenario { Name = "Missing" }, out error));
            Assert.Equal("Player Spawn point not found", error);
        }

        /// <summary>
        /// Builds a driver element with a localised service name and a PlayerDriver flag of "1" or
        /// "0".
        /// </summary>
        private static string Driver(string element, string service, string player)
        {
            return $"<{element}><ServiceName><Localisation-cUserLocalisedString><English>{service}</English></Localisation-cUserLocalisedString></ServiceName><PlayerDriver>{player}</PlayerDriver></{element}>";
        }

        [Fact]
        public void Multiplayer_SwitchesPlayerDriverAndStartTime()
        {
            string folder = TestFiles.NewFolder();
            // The start time is in seconds (3600), and 1A00 starts out as the player driver in
            // both XML files.
            File.WriteAllText(Path.Combine(folder, "ScenarioProperties.xml"), "<cScenarioProperties><StartTime>3600</StartTime><FrontEndDriverList>"
                + Driver("sDriverFrontEndDetails", "1A00", "1") + Driver("sDriverFrontEndDetails", "2B00", "0") + "</FrontEndDriverList></cScenarioProperties>");
            File.WriteAllText(Path.Combine(folder, "Scenario.xml"), "<cRecordSet><Record><cConsist><Driver>" + Driver("cDriver", "1A00", "1")
                + "</Driver></cConsist><cConsist><Driver>" + Driver("cDriver", "2B00", "0") + "</Driver></cConsist></Record></cRecordSet>");
            File.WriteAllText(Path.Combine(folder, "Scenario.bin"), "binary");

            var multiplayer = new MultiplayerScenario(new Scenario { ScenarioFilePath = folder });
            // Switching to 2B00 sets the start time to 7200 and swaps the PlayerDriver flags in
            // both XML files. It also leaves ".3r.bak" copies of the properties file, holding the
            // old 3600, and of Scenario.bin.
            Assert.True(multiplayer.SwitchPlayer("2B00", 7200, out string error), error);

            string properties = File.ReadAllText(multiplayer.ScenarioPropertiesXMLFile);
            Assert.Contains("<StartTime>7200</StartTime>", properties);
            Assert.Equal(new[] { "0", "1" }, System.Xml.Linq.XDocument.Parse(properties).Descendants("PlayerDriver").Select(n => n.Value));
            Assert.Equal(new[] { "0", "1" }, System.Xml.Linq.XDocument.Load(multiplayer.ScenarioXMLFile).Descendants("PlayerDriver").Select(n => n.Value));
            Assert.Contains("<StartTime>3600</StartTime>", File.ReadAllText(multiplayer.ScenarioPropertiesXMLFile + ".3r.bak"));
            Assert.True(File.Exists(multiplayer.ScenarioBinFile + ".3r.bak"));

            // A start time of 0 leaves the existing 7200 in place, and the backup from the first
            // switch is not overwritten.
            Assert.True(multiplayer.SwitchPlayer("1A00", 0, out error));
            Assert.Contains("<StartTime>7200</StartTime>", File.ReadAllText(multiplayer.ScenarioPropertiesXMLFile));
            Assert.Contains("<StartTime>3600</StartTime>", File.ReadAllText(multiplayer.ScenarioPropertiesXMLFile + ".3r.bak"));

            // An unreadable Scenario.xml makes the switch return false with a non-empty error
            // instead of throwing.
            File.WriteAllText(multiplayer.ScenarioXMLFile, "<broken");
            Assert.False(multiplayer.SwitchPlayer("2B00", 0, out error));
            Assert.NotEmpty(error);
        }
    }
}
