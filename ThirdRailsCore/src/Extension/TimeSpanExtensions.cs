/*
 * Adds two TimeSpan helpers: one rounds to a fixed step of seconds or minutes, the other writes a
 * readable text of the span's day, hour, minute, second and millisecond parts. Both work on a
 * single span with no shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

// ReSharper disable once CheckNamespace
namespace ThirdRailsCore.Extension
{
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// Divides the total by the step, rounds to a whole number with the given mode and
        /// multiplies back. For example, 75 s at HalfMinute is 2.5 steps: ToEven rounds this to 2
        /// (60 s) and AwayFromZero to 3 (90 s). A type with no case returns the span unchanged.
        /// </summary>
        public static TimeSpan Round(this TimeSpan span, TimeSpanRoundingType type, MidpointRounding mode = MidpointRounding.ToEven)
        {
            switch (type)
            {
                case TimeSpanRoundingType.QuarterMinute:
                    return TimeSpan.FromSeconds(Math.Round(span.TotalSeconds / 15, 0, mode) * 15);
                case TimeSpanRoundingType.HalfMinute:
                    return TimeSpan.FromSeconds(Math.Round(span.TotalSeconds / 30, 0, mode) * 30);
                case TimeSpanRoundingType.Minute:
                    return TimeSpan.FromSeconds(Math.Round(span.TotalSeconds / 60, 0, mode) * 60);

                case TimeSpanRoundingType.QuarterHour:
                    return TimeSpan.FromMinutes(Math.Round(span.TotalMinutes / 15, 0, mode) * 15);
                case TimeSpanRoundingType.HalfHour:
                    return TimeSpan.FromMinutes(Math.Round(span.TotalMinutes / 30, 0, mode) * 30);
                case TimeSpanRoundingType.Hour:
                    return TimeSpan.FromMinutes(Math.Round(span.TotalMinutes / 60, 0, mode) * 60);

                default:
                    return span;
            }
        }

        /// <summary>
        /// Create a human friendly representation of the time span, to a certain depth
        /// e.g. "7 hours, 15 minutes and 37 seconds"
        /// </summary>        
        public static String ToPrettyString(this TimeSpan span, TimeSpanPrettyDepth depth = TimeSpanPrettyDepth.Seconds)
        {
            // Singular only for exactly 1; AddS is only called with values above zero.
            string AddS(int i)
            {
                return i > 1 ? "s" : string.Empty;
            }

            if (span == TimeSpan.Zero)
            {
                return "no time";
            }

            var sb = new StringBuilder();

            // Each unit is added only when its component is positive and depth compares at or
            // above that unit in the enum's declared order. Negative spans have no positive
            // component and fall through to "no time".
            if (span.Days > 0 && depth >= TimeSpanPrettyDepth.Days)
            {
                sb.Append($"{span.Days} day{AddS(span.Days)} ");
            }

            if (span.Hours > 0 && depth >= TimeSpanPrettyDepth.Hours)
            {
                sb.Append($"{span.Hours} hour{AddS(span.Hours)} ");
            }

            if (span.Minutes > 0 && depth >= TimeSpanPrettyDepth.Minutes)
            {
                sb.Append($"{span.Minutes} minute{AddS(span.Minutes)} ");
            }

            if (span.Seconds > 0 && depth >= TimeSpanPrettyDepth.Seconds)
            {
                sb.Append($"{span.Seconds} second{AddS(span.Seconds)} ");
            }

            if (span.Milliseconds > 0 && depth >= TimeSpanPrettyDepth.Milliseconds)
            {
                sb.Append($"{span.Milliseconds} millisecond{AddS(span.Milliseconds)} ");
            }

            // Reached when no positive part passes the depth check, as when the span holds only
            // units that depth excludes.
            if (sb.Length == 0)
            {
                return "no time";
            }

            // Each part ends in a space, so only the last one is removed. A span of 1 h 1 min 5 s
            // with all three units included gives "1 hour 1 minute 5 seconds".
            return sb.Remove(sb.Length - 1, 1).ToString();
        }
    }
}
