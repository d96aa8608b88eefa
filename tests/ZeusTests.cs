/*
 * Drives the Zeus weather story engine both through ZeusController directly and through
 * ZeusRuntimeBridge. The bridge wraps a controller, keeps a log, raises anchor events and can push
 * each weather state to a TSW simulator over HTTP. Stories are built from tuples of trigger value,
 * profile and fog mode. Positions are passed as Locations whose Distance is in miles, and the
 * bridge reports them back in metres. Time stories read an injected clock, and the async tests run
 * a local simulator stub and read the pushed values back through its GET endpoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using ThirdRailsCore.Classes;
using ThirdRailsCore.Classes.Zeus;
using ThirdRailsStubs;
using ThirdRailsZeus.Model;
using ThirdRailsZeus.Runtime;
using TSWData.Services;
using Xunit;

namespace ThirdRails.Tests
{
    public class ZeusTests
    {
        /// <summary>
        /// Each anchor takes its index as Sequence and the story's trigger mode, which is what
        /// Prepare validates; InvalidStories breaks one of these at a time.
        /// </summary>
        private static WeatherStory Story(WeatherTriggerMode mode, Season season, params (double Trigger, WeatherProfileType Profile, FogMode Fog)[] anchors)
        {
            return new WeatherStory
            {
                Season = season,
                TriggerMode = mode,
                Anchors = anchors.Select((a, i) => new WeatherAnchor { Sequence = i, TriggerMode = mode, TriggerValue = a.Trigger, WeatherProfile = a.Profile, FogMode = a.Fog }).ToList()
            };
        }

        private static WeatherStory ThreeAnchorDistanceStory(Season season = Season.Summer)
        {
            return Story(WeatherTriggerMode.Distance, season,
                (0, WeatherProfileType.Clear, FogMode.NoFog),
                (2000, WeatherProfileType.Rain, FogMode.LightFog),
                (5000, WeatherProfileType.Storm, FogMode.HeavyFog));
        }

        /// <summary>
        /// Converts metres to miles at 1609.344 m per mile because Location.Distance is in miles;
        /// At(3500) is about 2.175 miles and the bridge reports the position as 3500.
        /// </summary>
        private static Location At(double metres)
        {
            return new Location { Lat = 51.5, Long = -0.1, Speed = 40, Distance = metres / 1609.344 };
        }

        private static List<string> Messages(ZeusRuntimeBridge bridge)
        {
            return bridge.GetLogEntries().Select(n => n.Message).ToList();
        }

        [Fact]
        public void Bridge_PlaysDistanceStoryThroughAnchorsToCompletion()
        {
            var bridge = new ZeusRuntimeBridge(new ZeusController());
            var anchorsSeen = new List<int>();
            bridge.WeatherAnchorChanged += (sender, e) => anchorsSeen.Add(e.CurrentAnchorIndex);
            // The first anchor counts as a change too, so index 0 and a log line naming only Clear
            // appear before any transition.
            bridge.Prepare(ThreeAnchorDistanceStory());

            Assert.Equal(0.1, bridge.Update(At(0)).Cloudiness, 6);
            // Weather is interpolated by position within a segment. 1000 m is halfway from the 0 m
            // Clear anchor to the 2000 m Rain anchor, so cloudiness sits midway between Clear's
            // 0.1 and Rain's value, and fog sits midway between NoFog and LightFog's 0.3, at 0.15.
            WeatherState halfway = bridge.Update(At(1000));
            Assert.Equal(0.5, halfway.Cloudiness, 6);
            Assert.Equal(0.3, halfway.Precipitation, 6);
            Assert.Equal(0.15, halfway.FogDensity, 6);
            Assert.Equal(22, halfway.Temperature, 6);

            // 3500 m is halfway from 2000 to 5000, giving SegmentProgress 0.5 and fog 0.6, midway
            // between LightFog's 0.3 and HeavyFog's 0.9.
            WeatherState second = bridge.Update(At(3500));
            Assert.Equal(0.95, second.Cloudiness, 6);
            Assert.Equal(0.6, second.FogDensity, 6);
            Assert.Equal(0.5, bridge.GetCurrentState().SegmentProgress, 6);
            Assert.Equal(3500, bridge.GetCurrentState().Position, 3);

            // Past the last anchor the story completes and the Storm and HeavyFog values hold,
            // unchanged at 7000 m.
            WeatherState last = bridge.Update(At(6000));
            Assert.Equal(1, last.Precipitation, 6);
            Assert.Equal(0.9, last.FogDensity, 6);
            Assert.Equal(0.9, bridge.Update(At(7000)).FogDensity, 6);

            Assert.Equal(new[] { 0, 1, 2 }, anchorsSeen);
            // HeavyFog is logged under the label Dense Fog, and Story completed is logged once,
            // carrying the 6000 m position of the update that passed the last anchor.
            Assert.Equal(new[]
            {
                "Zeus prepared / started",
                "Anchor changed: Clear",
                "Anchor changed: Clear -> Rain",
                "Fog mode changed: NoFog -> LightFog",
                "Anchor changed: Rain -> Storm",
                "Fog mode changed: LightFog -> Dense Fog",
                "Story completed"
            }, Messages(bridge));
            Assert.Equal(6000, bridge.GetLogEntries().Last().Position.Value, 3);
        }

        [Fact]
        public void Bridge_TimeStoryFollowsClockAndHoldFreezesWeather()
        {
            // The clock delegate replaces real time, so the test moves story time by assigning
            // clock; story time counts from 100.
            double clock = 100;
            var bridge = new ZeusRuntimeBridge(new ZeusController(), () => clock);
            bridge.Prepare(Story(WeatherTriggerMode.Time, Season.Winter,
                (0, WeatherProfileType.Clear, FogMode.NoFog),
                (60, WeatherProfileType.Snow, FogMode.NoFog),
                (120, WeatherProfileType.Cloudy, FogMode.NoFog)));

            bridge.Update(At(10));
            // At clock 130, 30 s is halfway to the Snow anchor at 60 s, so ground snow is 0.4,
            // half of Snow's 0.8; Winter gives temperature 1.
            clock = 130;
            Assert.Equal(0.4, bridge.Update(At(10)).GroundSnow, 6);
            Assert.Equal(1, bridge.CurrentWeatherState.Temperature, 6);

            // While the weather is held, advancing the clock changes nothing, and the held time is
            // left out afterwards. Holding at 130 and resuming at 150 drops 20 s, so clock 180 is
            // 60 s of story time. That lands exactly on the Snow anchor: full ground snow, current
            // anchor 1 and next anchor 2.
            bridge.HoldWeather();
            clock = 150;
            Assert.Equal(0.4, bridge.Update(At(10)).GroundSnow, 6);
            Assert.True(bridge.GetCurrentState().IsWeatherHeld);
            bridge.ResumeWeather();
            clock = 180;
            Assert.Equal(0.8, bridge.Update(At(10)).GroundSnow, 6);
            Assert.Equal(1, bridge.GetCurrentState().CurrentAnchorIndex);
            Assert.Equal(2, bridge.GetCurrentState().NextAnchorIndex);
            Assert.Equal(60, bridge.GetCurrentState().Position, 6);

            // GetLiveWeatherInfo reports the current anchor's profile and fog mode together with
            // the interpolated temperature.
            var info = bridge.GetLiveWeatherInfo();
            Assert.Equal(WeatherProfileType.Snow, info.WeatherProfile);
            Assert.Equal(FogMode.NoFog, info.FogMode);
            Assert.Equal(1, info.Temperature, 6);
            Assert.Equal(3, bridge.GetCurrentState().Story.Anchors.Count);

            // Reset clears the prepared story and the log, after which there is no live info.
            bridge.Reset();
            Assert.Null(bridge.GetLiveWeatherInfo());
            Assert.Empty(bridge.GetLogEntries());
        }

        /// <summary>
        /// Each case breaks one rule Prepare checks and carries a fragment its error message must
        /// contain. The cases are no anchors, a Sequence that differs from the anchor's position, a
        /// trigger value that doesn't rise above the previous one, and an anchor whose trigger mode
        /// differs from the story's.
        /// </summary>
        public static IEnumerable<object[]> InvalidStories()
        {
            yield return new object[] { new WeatherStory(), "no anchors" };
            WeatherStory story = ThreeAnchorDistanceStory();
            story.Anchors[1].Sequence = 5;
            yield return new object[] { story, "Sequence 5" };
            story = ThreeAnchorDistanceStory();
            story.Anchors[2].TriggerValue = 2000;
            yield return new object[] { story, "doesn't rise" };
            story = ThreeAnchorDistanceStory();
            story.Anchors[2].TriggerMode = WeatherTriggerMode.Time;
            yield return new object[] { story, "triggered by Time" };
        }

        [Theory]
        [MemberData(nameof(InvalidStories))]
        public void Bridge_RefusesInvalidStoryAndLogsIt(WeatherStory story, string reason)
        {
            var bridge = new ZeusRuntimeBridge(new ZeusController());
            // A refused story throws, leaves the bridge unprepared and leaves exactly one log line
            // carrying the same message.
            var error = Assert.Throws<InvalidOperationException>(() => bridge.Prepare(story));
            Assert.Contains(reason, error.Message);
            Assert.Equal("Zeus Prepare failed: " + error.Message, Messages(bridge).Single());
            Assert.False(bridge.IsPrepared);
        }

        [Fact]
        public void Controller_RaisesOneSegmentChangePerAnchorPassed()
        {
            // Here Update is given seconds and distance directly; the ElapsedSeconds check shows
            // the seconds accumulate across calls.
            var controller = new ZeusController();
            var passed = new List<int>();
            controller.SegmentChanged += (sender, e) => passed.Add(e.FromAnchor.Sequence);
            controller.Prepare(Story(WeatherTriggerMode.Distance, Season.Autumn,
                (100, WeatherProfileType.Clear, FogMode.NoFog),
                (200, WeatherProfileType.Cloudy, FogMode.NoFog),
                (300, WeatherProfileType.Rain, FogMode.NoFog),
                (400, WeatherProfileType.Storm, FogMode.NoFog),
                (500, WeatherProfileType.Snow, FogMode.NoFog)));

            // Before the first anchor at 100, the Clear values apply and progress is 0.
            Assert.Equal(0.1, controller.Update(50, 50).Cloudiness, 6);
            Assert.Equal(0, controller.SegmentProgress);
            // The assertions match a running distance total. Adding 300 to the earlier 50 gives
            // 350, halfway between the 300 and 400 anchors, hence progress 0.5 and next anchor 3.
            // One SegmentChanged fires per segment entered, named by its starting anchor: 1, then
            // 2.
            controller.Update(0, 300);
            Assert.Equal(new[] { 1, 2 }, passed);
            Assert.Equal(3, controller.NextAnchor.Sequence);
            Assert.Equal(0.5, controller.SegmentProgress, 6);
            Assert.Equal(50, controller.ElapsedSeconds);

            // Passing the last anchor completes the story without a further segment event: the
            // list gains only 3, the current anchor is the last one and there is no next anchor.
            controller.Update(0, 1000);
            Assert.Equal(new[] { 1, 2, 3 }, passed);
            Assert.True(controller.IsCompleted);
            Assert.Equal(4, controller.CurrentAnchor.Sequence);
            Assert.Null(controller.NextAnchor);
            Assert.Equal(0.8, controller.CurrentWeatherState.GroundSnow, 6);

            // A single-anchor story is complete as soon as it is prepared, so its Rain and
            // LightFog values apply at once, with Spring's temperature of 12.
            controller.Prepare(Story(WeatherTriggerMode.Time, Season.Spring, (0, WeatherProfileType.Rain, FogMode.LightFog)));
            Assert.True(controller.IsCompleted);
            Assert.Equal(0.3, controller.CurrentWeatherState.FogDensity, 6);
            Assert.Equal(12, controller.Update(10, 0).Temperature, 6);
        }

        /// <summary>
        /// Reads one WeatherManager value back from the simulator's GET endpoint, sending the key
        /// the stub was started with in the DTGCommKey header.
        /// </summary>
        private static async Task<double> ReadBack(string baseAddress, string name)
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Add("DTGCommKey", "key");
                return (double)JObject.Parse(await client.GetStringAsync(baseAddress + "get/WeatherManager." + name))["Values"]["Value"];
            }
        }

        [Fact]
        public async Task Bridge_SendsWeatherToSimulatorAndResolvesAutoSeason()
        {
            // The stub listens on a free loopback port, accepts the given key and reports the
            // given scenario time, which falls in summer.
            using (var simulator = new TswSimulatorStub(TestFiles.FreePort(), "key", "2025-07-15T09:30:00"))
            {
                var bridge = new ZeusRuntimeBridge(new ZeusController());
                bridge.SetTSWDataService(new TSWDataService(simulator.BaseAddress, "key"));
                var story = ThreeAnchorDistanceStory(Season.Auto);
                // With Season.Auto, Prepare leaves the bridge waiting until the season can be read
                // from the simulator.
                bridge.Prepare(story);
                Assert.True(bridge.IsWaitingForSeason);

                // The first async update resolves Auto from the simulator's date and logs it, but
                // the story object itself keeps Season.Auto.
                await bridge.UpdateAsync(At(0));
                Assert.Contains("Season Auto resolved to Summer (sim date 15-07)", Messages(bridge));
                Assert.Equal(Season.Auto, story.Season);
                // After each update, every pushed value must match the computed state when read
                // back from the simulator.
                foreach (double metres in new[] { 1000, 1500, 3500, 6000 })
                {
                    WeatherState state = await bridge.UpdateAsync(At(metres));
                    Assert.Equal(state.Temperature, await ReadBack(simulator.BaseAddress, "Temperature"), 6);
                    Assert.Equal(state.Cloudiness, await ReadBack(simulator.BaseAddress, "Cloudiness"), 6);
                    Assert.Equal(state.Precipitation, await ReadBack(simulator.BaseAddress, "Precipitation"), 6);
                    Assert.Equal(state.Wetness, await ReadBack(simulator.BaseAddress, "Wetness"), 6);
                    Assert.Equal(state.GroundSnow, await ReadBack(simulator.BaseAddress, "GroundSnow"), 6);
                    Assert.Equal(state.PiledSnow, await ReadBack(simulator.BaseAddress, "PiledSnow"), 6);
                    Assert.Equal(state.FogDensity, await ReadBack(simulator.BaseAddress, "FogDensity"), 6);
                }

                // Summer's temperature of 22 confirms that Auto resolved to summer.
                Assert.Equal(22, bridge.CurrentWeatherState.Temperature);
                Assert.Contains("Story completed", Messages(bridge));
            }
        }

        [Fact]
        public async Task Bridge_LogsRefusedAndTimedOutWeatherOutput()
        {
            using (var simulator = new TswSimulatorStub(TestFiles.FreePort(), "key", "2025-01-15T09:30:00"))
            {
                var bridge = new ZeusRuntimeBridge(new ZeusController());
                // With a wrong key the simulator refuses the date request, so the season stays
                // unresolved after an update.
                bridge.SetTSWDataService(new TSWDataService(simulator.BaseAddress, "wrong key"));
                bridge.Prepare(ThreeAnchorDistanceStory(Season.Auto));
                await bridge.UpdateAsync(At(0));
                Assert.True(bridge.IsWaitingForSeason);

                // A fixed-season story needs no date, but each weather patch is refused, which is
                // logged as a failed output to be retried on a later update.
                bridge.Prepare(ThreeAnchorDistanceStory());
                await bridge.UpdateAsync(At(0));
                await bridge.UpdateAsync(At(500));
                Assert.Equal("Weather output failed; next normal update may retry", Messages(bridge).Last());

                var service = new TSWDataService(simulator.BaseAddress, "key");
                var timedOut = new List<string>();
                service.WeatherPatchTimedOut += timedOut.Add;
                bridge.SetTSWDataService(service);
                // With patches unanswered, the first value, Temperature, times out; the event
                // carries its full WeatherManager name, and no other value is reported as timing
                // out in that update.
                simulator.AnswerPatches = false;
                await bridge.UpdateAsync(At(1000));
                Assert.Equal(new[] { "WeatherManager.Temperature" }, timedOut);
                Assert.Equal(new[] { "Weather PATCH timed out: Temperature", "Weather output failed; next normal update may retry" }, Messages(bridge).Skip(Messages(bridge).Count - 2));

                simulator.AnswerPatches = true;
                Assert.True(await service.ApplyWeatherAsync(5, 0.5, 0, 0, 0, 0, 0));
                Assert.Equal(0.5, await ReadBack(simulator.BaseAddress, "Cloudiness"));
                // ApplyWeatherAsync skips values equal to the last ones sent, so repeating the
                // same call succeeds even while patches go unanswered; only after ResetPatchCache
                // does it send again, time out and return false.
                simulator.AnswerPatches = false;
                Assert.True(await service.ApplyWeatherAsync(5, 0.5, 0, 0, 0, 0, 0));
                service.ResetPatchCache();
                Assert.False(await service.ApplyWeatherAsync(5, 0.5, 0, 0, 0, 0, 0));
                // Scenario time is null when the key is refused; otherwise it carries the
                // simulator's local time string unchanged.
                Assert.Null(await new TSWDataService(simulator.BaseAddress, "wrong key").GetScenarioTimeOfDayAsync());
                Assert.Equal("2025-01-15T09:30:00", (await service.GetScenarioTimeOfDayAsync()).LocalTimeISO8601);
            }
        }
    }
}
