using System.Collections.Generic;
using ThirdRailsZeus.Model;

namespace ThirdRailsZeus.Playback
{
    /// <summary>
    /// A snapshot of a playing story: its weather, anchors, position, log and hold.
    /// </summary>
    public class ZeusState
    {
        public ZeusState(WeatherState weatherState, WeatherStory story, int currentAnchorIndex, int? nextAnchorIndex,
            double segmentProgress, double position, IReadOnlyList<ZeusLogEntry> logEntries, bool isWeatherHeld)
        {
            WeatherState = weatherState;
            Story = story;
            CurrentAnchorIndex = currentAnchorIndex;
            NextAnchorIndex = nextAnchorIndex;
            SegmentProgress = segmentProgress;
            Position = position;
            LogEntries = logEntries;
            IsWeatherHeld = isWeatherHeld;
        }

        public WeatherState WeatherState { get; }
        public WeatherStory Story { get; }
        public int CurrentAnchorIndex { get; }
        public int? NextAnchorIndex { get; }
        public double SegmentProgress { get; }

        /// <summary>
        /// Seconds for a Time story, metres for a Distance story.
        /// </summary>
        public double Position { get; }
        public IReadOnlyList<ZeusLogEntry> LogEntries { get; }
        public bool IsWeatherHeld { get; }
    }
}
