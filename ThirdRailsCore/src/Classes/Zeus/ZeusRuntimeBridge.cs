/*
 * Drives a ZeusController weather story from the running simulator. Each UpdateAsync call turns
 * the latest distance and clock reading into deltas, advances the controller, and sends the
 * resulting weather through TSWDataService. Prepare must run first; a story whose season is Auto
 * is copied and held back until the simulator's local date has been read, and it is then prepared
 * with the season taken from that month. The _writeInProgress flag makes a call that arrives while
 * another is still awaiting return the current state instead. Anchor changes and problems go into
 * a capped log, which GetCurrentState returns together with copies of the state and story.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using ThirdRailsCore.Helpers;
using ThirdRailsZeus.Model;
using ThirdRailsZeus.Playback;
using ThirdRailsZeus.Runtime;
using TSWData.Services;

namespace ThirdRailsCore.Classes.Zeus
{
    public sealed class ZeusRuntimeBridge
    {
        private readonly ZeusController _controller;
        /// <summary>
        /// Supplies the clock reading; when no delegate is given it reads _stopwatch, which Update
        /// starts on its first accepted location.
        /// </summary>
        private readonly Func<double> _elapsedSeconds;
        private readonly Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// Stays false until Update has stored a first distance and time; the first reading after
        /// Prepare or a reset only sets this baseline and advances nothing.
        /// </summary>
        private bool _hasBaseline;
        private double _previousKm;
        private double _previousSeconds;
        private TSWDataService _tswDataService;
        /// <summary>
        /// Set for the whole of UpdateAsync, across its awaits; a second call made meanwhile
        /// returns CurrentWeatherState, and timeout warnings are only logged while the flag is set.
        /// </summary>
        private bool _writeInProgress;
        /// <summary>
        /// Fog mode of the last announced anchor, used to detect fog changes; it is null after a
        /// reset, so the first announcement never logs a fog change.
        /// </summary>
        private FogMode? _previousFogMode;
        /// <summary>
        /// Copy of an Auto-season story waiting for the simulator date; while it is set IsPrepared
        /// is false and UpdateAsync keeps trying to resolve it.
        /// </summary>
        private WeatherStory _pendingStory;

        /// <summary>
        /// Splits the year by month: 3 to 5 give spring, 6 to 8 summer, 9 to 11 autumn, and
        /// everything else winter. For example, month 2 gives Winter and month 9 gives Autumn.
        /// </summary>
        private static Season ResolveSeasonFromMonth(int month)
        {
            if (month >= 3 && month <= 5) return Season.Spring;
            if (month >= 6 && month <= 8) return Season.Summer;
            if (month >= 9 && month <= 11) return Season.Autumn;
            return Season.Winter;  // 12, 1, 2
        }

        /// <summary>
        /// True while an Auto-season story waits for the simulator date; IsPrepared stays false for
        /// that whole time.
        /// </summary>
        public bool IsWaitingForSeason => _pendingStory != null;

        public ZeusRuntimeBridge(ZeusController controller)
            : this(controller, null)
        {
        }

        /// <summary>
        /// A null delegate falls back to the internal stopwatch; a null controller throws at once.
        /// </summary>
        public ZeusRuntimeBridge(ZeusController controller, Func<double> elapsedSeconds)
        {
            _controller = controller ?? throw new ArgumentNullException(nameof(controller));
            _elapsedSeconds = elapsedSeconds ?? (() => _stopwatch.Elapsed.TotalSeconds);
            // A segment change is only announced once the bridge is prepared and has a baseline;
            // the Sequence of the event's FromAnchor is what gets passed on as the anchor index.
            _controller.SegmentChanged += (sender, e) =>
            {
                if (IsPrepared && _hasBaseline)
                {
                    RaiseWeatherAnchorChanged(e.FromAnchor.Sequence);
                }
            };
        }

        public event EventHandler<WeatherAnchorChangedEventArgs> WeatherAnchorChanged;

        /// <summary>
        /// The log keeps at most this many entries, and the oldest one is dropped first.
        /// </summary>
        private const int MaxLogEntries = 200;
        private readonly object _logLock = new object();
        private readonly List<ZeusLogEntry> _logEntries = new List<ZeusLogEntry>();

        public IReadOnlyList<ZeusLogEntry> GetLogEntries()
        {
            // Returns a copy taken under the lock, so callers can read it while new entries keep
            // arriving.
            lock (_logLock)
                return _logEntries.ToList().AsReadOnly();
        }

        private void AddLog(ZeusLogLevel level, string message)
        {
            // Each entry records the story's trigger mode and its progress at that moment, in
            // elapsed seconds for time-triggered stories and in metres travelled otherwise; both
            // are null before Prepare.
            WeatherStory story = IsPrepared ? _controller.Story : null;
            ZeusLogEntry entry = new ZeusLogEntry(DateTime.UtcNow, level, message,
                story?.TriggerMode,
                story != null ? story.TriggerMode == WeatherTriggerMode.Time
                    ? _controller.ElapsedSeconds
                    : _controller.DistanceMeters : (double?)null);
            lock (_logLock)
            {
                _logEntries.Add(entry);
                // Removing index 0 holds the list at MaxLogEntries; with a cap of 200, the 201st
                // entry pushes out the first.
                if (_logEntries.Count > MaxLogEntries)
                    _logEntries.RemoveAt(0);
            }
        }

        private void WeatherPatchTimedOut(string endpoint)
        {
            // Timeouts reported by the data service are ignored unless a prepared bridge is in the
            // middle of a write.
            if (!IsPrepared || !_writeInProgress)
                return;
            // Keeps the text after the last dot, so "x.y.z" gives "z"; an endpoint with no dot is
            // kept whole, because LastIndexOf then returns -1.
            var shortName = endpoint.Substring(endpoint.LastIndexOf('.') + 1);
            AddLog(ZeusLogLevel.Warning, "Weather PATCH timed out: " + shortName);
        }

        public WeatherState CurrentWeatherState { get; private set; }

        public bool IsPrepared { get; private set; }

        /// <summary>
        /// Holding and resuming do nothing before Prepare; otherwise the call passes straight to
        /// the controller.
        /// </summary>
        public void HoldWeather()
        {
            if (!IsPrepared)
                return;
            _controller.HoldWeather();
        }

        public void ResumeWeather()
        {
            if (!IsPrepared)
                return;
            _controller.ResumeWeather();
        }

        public ZeusLiveWeatherInfo GetLiveWeatherInfo()
        {
            if (!IsPrepared)
                return null;
            var state = _controller.CurrentWeatherState;
            var anchor = _controller.CurrentAnchor;
            var anchors = _controller.Story?.Anchors;
            // Returns null rather than partial data when any piece is missing, when the current
            // anchor is not in the story, or when the anchor holds a profile or fog value outside
            // its enum.
            if (state == null || anchor == null || anchors == null || !anchors.Contains(anchor)
                || !Enum.IsDefined(typeof(WeatherProfileType), anchor.WeatherProfile)
                || !Enum.IsDefined(typeof(FogMode), anchor.FogMode))
                return null;
            return new ZeusLiveWeatherInfo(state.Temperature, anchor.WeatherProfile, anchor.FogMode);
        }

        /// <summary>
        /// The weather state, the story and every anchor are copied into new objects, so the
        /// snapshot does not share them with the controller.
        /// </summary>
        public ZeusState GetCurrentState()
        {
            if (!IsPrepared) return null;
            var ws = _controller.CurrentWeatherState;
            var story = _controller.Story;
            return new ZeusState(
                new WeatherState
                {
                    Temperature = ws.Temperature,
                    Cloudiness = ws.Cloudiness,
                    Precipitation = ws.Precipitation,
                    Wetness = ws.Wetness,
                    GroundSnow = ws.GroundSnow,
                    PiledSnow = ws.PiledSnow,
                    FogDensity = ws.FogDensity
                },
                new WeatherStory
                {
                    Season = story.Season,
                    TriggerMode = story.TriggerMode,
                    Anchors = story.Anchors.Select(a => new WeatherAnchor
                    {
                        Sequence = a.Sequence,
                        TriggerMode = a.TriggerMode,
                        TriggerValue = a.TriggerValue,
                        WeatherProfile = a.WeatherProfile,
                        FogMode = a.FogMode,
                        Latitude = a.Latitude,
                        Longitude = a.Longitude
                    }).ToList()
                },
                _controller.CurrentAnchor.Sequence,
                _controller.NextAnchor?.Sequence,
                _controller.SegmentProgress,
                story.TriggerMode == WeatherTriggerMode.Time
                    ? _controller.ElapsedSeconds
                    : _controller.DistanceMeters,
                GetLogEntries(),
                _controller.IsWeatherHeld
            );
        }

        public void SetTSWDataService(TSWDataService service)
        {
            // Setting the same service again does nothing; switching moves the timeout
            // subscription from the old service to the new one and then clears the new service's
            // patch cache.
            if (ReferenceEquals(_tswDataService, service))
                return;
            if (_tswDataService != null)
                _tswDataService.WeatherPatchTimedOut -= WeatherPatchTimedOut;
            _tswDataService = service;
            if (_tswDataService != null)
                _tswDataService.WeatherPatchTimedOut += WeatherPatchTimedOut;
            _tswDataService?.ResetPatchCache();
        }

        public async Task<WeatherState> UpdateAsync(Location location)
        {
            TSWDataService service = _tswDataService;
            // Because && binds before ||, nothing runs when there is no service, when a call is
            // still in progress, or when the bridge is neither prepared nor waiting for a season;
            // the last known state is returned instead.
            if (!IsPrepared && !IsWaitingForSeason || service == null || _writeInProgress)
                return CurrentWeatherState;

            // Set before the first await and cleared in finally even when an exception is thrown,
            // so a failed call does not block later ones.
            _writeInProgress = true;
            try
            {
                if (IsWaitingForSeason)
                {
                    var pending = _pendingStory;
                    TimeOfDay timeOfDay = await service.GetScenarioTimeOfDayAsync();
                    // Prepare or Reset may replace the pending story during the await; if that
                    // happened, this date belongs to an older story and is dropped.
                    if (pending != _pendingStory)
                        return CurrentWeatherState;

                    // An empty or unparsable simulator time leaves the story pending, so the next
                    // call asks for it again.
                    if (string.IsNullOrWhiteSpace(timeOfDay?.LocalTimeISO8601)
                        || !DateTimeOffset.TryParse(timeOfDay.LocalTimeISO8601,
                            CultureInfo.InvariantCulture,
                            DateTimeStyles.None,
                            out var localTime))
                    {
                        return CurrentWeatherState;
                    }

                    pending.Season = ResolveSeasonFromMonth(localTime.Month);
                    // Cleared before preparing so IsWaitingForSeason turns false; the same copied
                    // story, now holding a concrete season, goes to the controller.
                    _pendingStory = null;
                    PrepareResolvedStory(pending);
                    AddLog(ZeusLogLevel.Info, "Season Auto resolved to " + pending.Season + " (sim date " + localTime.ToString("dd-MM") + ")");
                }

                bool advanced;
                // Weather is sent to the simulator only when Update really advanced the
                // controller, and not for baseline or rejected readings.
                var stateAfterUpdate = Update(location, out advanced);
                if (advanced)
                {
                    bool applied = await service.ApplyWeatherAsync(
                        stateAfterUpdate.Temperature,
                        stateAfterUpdate.Cloudiness,
                        stateAfterUpdate.Precipitation,
                        stateAfterUpdate.Wetness,
                        stateAfterUpdate.GroundSnow,
                        stateAfterUpdate.PiledSnow,
                        stateAfterUpdate.FogDensity
                    );
                    if (!applied)
                    {
                        // A failed write is only logged here; the next update that advances sends
                        // fresh values.
                        AddLog(ZeusLogLevel.Warning, "Weather output failed; next normal update may retry");
                        Console.WriteLine("[ZeusRuntimeBridge] Weather output failed; the next normal update may retry.");
                    }
                }

                return CurrentWeatherState;
            }
            catch (Exception ex)
            {
                // Any error from the date read, the update or the weather write is logged and then
                // rethrown to the caller.
                AddLog(ZeusLogLevel.Error, "Zeus update/output error: " + ex.Message);
                throw;
            }
            finally
            {
                _writeInProgress = false;
            }
        }

        public void Prepare(WeatherStory story)
        {
            // Every Prepare begins from a cleared runtime state, without baseline, pending story
            // or hold state, but the log is kept.
            ResetRuntimeState();
            if (story != null && story.Season == Season.Auto)
            {
                // Validate runs before the copy, and each anchor is copied, so later changes to
                // the caller's story do not reach the pending one; the controller is not prepared
                // until UpdateAsync learns the date.
                story.Validate();
                _pendingStory = new WeatherStory
                {
                    Season = Season.Auto,
                    TriggerMode = story.TriggerMode,
                    Anchors = story.Anchors.Select(a => new WeatherAnchor
                    {
                        Sequence = a.Sequence,
                        TriggerMode = a.TriggerMode,
                        TriggerValue = a.TriggerValue,
                        WeatherProfile = a.WeatherProfile,
                        FogMode = a.FogMode,
                        Latitude = a.Latitude,
                        Longitude = a.Longitude
                    }).ToList()
                };
                return;
            }
            PrepareResolvedStory(story);
        }

        private void PrepareResolvedStory(WeatherStory story)
        {
            try
            {
                // If the controller rejects the story, the failure is logged and rethrown, and
                // IsPrepared stays false.
                _controller.Prepare(story);
            }
            catch (Exception ex)
            {
                AddLog(ZeusLogLevel.Error, "Zeus Prepare failed: " + ex.Message);
                throw;
            }
            // The starting weather is read from the controller straight after its Prepare.
            CurrentWeatherState = _controller.CurrentWeatherState;
            IsPrepared = true;
            AddLog(ZeusLogLevel.Info, "Zeus prepared / started");
        }

        /// <summary>
        /// Public form for callers that do not need to know whether the controller advanced; it
        /// sends nothing to the simulator.
        /// </summary>
        public WeatherState Update(Location location)
        {
            return Update(location, out _);
        }

        private WeatherState Update(Location location, out bool advanced)
        {
            advanced = false;
            // Readings are ignored before Prepare, for a null or empty location, and, just below,
            // for a distance that is not finite or is negative.
            if (!IsPrepared || location == null || location.IsEmpty)
            {
                return CurrentWeatherState;
            }

            double currentKm = location.DistanceKm;
            if (!Finite(currentKm) || currentKm < 0)
            {
                return CurrentWeatherState;
            }

            if (!_hasBaseline)
            {
                // The default clock starts on the first accepted location rather than at
                // construction or Prepare, so time before then is not counted.
                _stopwatch.Start();
            }

            double currentSeconds = _elapsedSeconds();
            if (!Finite(currentSeconds) || currentSeconds < 0)
            {
                return CurrentWeatherState;
            }

            // The first valid reading only records the baseline and announces the current anchor,
            // because there is no earlier reading to take a delta from.
            if (!_hasBaseline)
            {
                _previousKm = currentKm;
                _previousSeconds = currentSeconds;
                _hasBaseline = true;
                RaiseWeatherAnchorChanged(_controller.CurrentAnchor.Sequence);
                return CurrentWeatherState;
            }

            // A clock running backwards counts as zero seconds, and a distance going backwards
            // counts as zero metres. For example, 12.300 km after 12.250 km gives 50 metres, while
            // 12.100 km after 12.250 km gives 0.
            double elapsedSeconds = Math.Max(0, currentSeconds - _previousSeconds);
            double progressDeltaMeters = currentKm < _previousKm
                ? 0
                : (currentKm - _previousKm) * 1000.0;

            if (!Finite(elapsedSeconds) || !Finite(progressDeltaMeters))
            {
                return CurrentWeatherState;
            }

            // The baseline moves to this reading, so after a drop in distance later progress is
            // measured from the lower value.
            _previousKm = currentKm;
            _previousSeconds = currentSeconds;

            // Completion is compared across this single step, so the final anchor and "Story
            // completed" are logged once, on the step where the story finishes.
            bool wasCompleted = _controller.IsCompleted;
            CurrentWeatherState = _controller.Update(elapsedSeconds, progressDeltaMeters);
            advanced = true;
            if (!wasCompleted && _controller.IsCompleted)
            {
                RaiseWeatherAnchorChanged(_controller.CurrentAnchor.Sequence);
                AddLog(ZeusLogLevel.Info, "Story completed");
            }

            return CurrentWeatherState;
        }

        public void Reset()
        {
            // Differs from ResetRuntimeState only in also clearing the log.
            ResetRuntimeState();
            lock (_logLock)
            {
                _logEntries.Clear();
            }
        }

        private void ResetRuntimeState()
        {
            // After this the bridge returns null state and ignores updates until Prepare runs
            // again.
            _controller.ResetHoldState();
            _previousFogMode = null;
            _pendingStory = null;
            _tswDataService?.ResetPatchCache();
            _stopwatch.Reset();
            _hasBaseline = false;
            _previousKm = 0;
            _previousSeconds = 0;
            CurrentWeatherState = null;
            IsPrepared = false;
        }

        private void RaiseWeatherAnchorChanged(int index)
        {
            WeatherStory story = _controller.Story;
            // The index is used directly as a position in story.Anchors; index 0 logs just its
            // profile, and any other index logs the previous anchor's profile first, as in "A ->
            // B".
            WeatherProfileType profile = story.Anchors[index].WeatherProfile;
            string fromPart = index == 0
                ? profile.ToString()
                : story.Anchors[index - 1].WeatherProfile + " -> " + profile;
            AddLog(ZeusLogLevel.Info, "Anchor changed: " + fromPart);

            FogMode currentFogMode = story.Anchors[index].FogMode;
            // A fog change is logged only when an earlier fog mode is known and differs from the
            // current one.
            if (_previousFogMode.HasValue && _previousFogMode.Value != currentFogMode)
            {
                AddLog(ZeusLogLevel.Info, "Fog mode changed: "
                    + FormatFogMode(_previousFogMode.Value) + " -> " + FormatFogMode(currentFogMode));
            }
            _previousFogMode = currentFogMode;

            WeatherAnchorChanged?.Invoke(this, new WeatherAnchorChangedEventArgs(
                story,
                index
            ));
        }

        private static string FormatFogMode(FogMode mode)
        {
            // HeavyFog is shown as "Dense Fog"; every other mode uses its enum name.
            return mode == FogMode.HeavyFog ? "Dense Fog" : mode.ToString();
        }

        /// <summary>
        /// Rejects NaN and both infinities, so such readings never reach the stored baseline or the
        /// controller.
        /// </summary>
        private static bool Finite(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }
    }

    /// <summary>
    /// Carries the story and the anchor index being announced; a null story throws at construction.
    /// </summary>
    public sealed class WeatherAnchorChangedEventArgs : EventArgs
    {
        public WeatherStory Story { get; }

        public int CurrentAnchorIndex { get; }
        public WeatherAnchorChangedEventArgs(WeatherStory story, int currentAnchorIndex)
        {
            Story = story ?? throw new ArgumentNullException(nameof(story));
            CurrentAnchorIndex = currentAnchorIndex;
        }
    }
}
