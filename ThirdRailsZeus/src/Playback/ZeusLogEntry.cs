using System;
using ThirdRailsZeus.Model;

namespace ThirdRailsZeus.Playback
{
    /// <summary>
    /// One line of the Zeus log, with the story's trigger mode and position when it was written.
    /// </summary>
    public class ZeusLogEntry
    {
        public ZeusLogEntry(DateTime time, ZeusLogLevel level, string message, WeatherTriggerMode? triggerMode, double? position)
        {
            Time = time;
            Level = level;
            Message = message;
            TriggerMode = triggerMode;
            Position = position;
        }

        public DateTime Time { get; }
        public ZeusLogLevel Level { get; }
        public string Message { get; }
        public WeatherTriggerMode? TriggerMode { get; }

        /// <summary>
        /// Seconds for a Time story, metres for a Distance story, null before a story is prepared.
        /// </summary>
        public double? Position { get; }
    }
}
