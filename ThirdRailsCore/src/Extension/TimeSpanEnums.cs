/*
 * Depth levels run from Days as 1 to Milliseconds as 5, so a larger value means finer detail;
 * rounding steps run from a quarter minute up to an hour.
 */
namespace ThirdRailsCore.Extension
{
    public enum TimeSpanPrettyDepth
    {
        Days = 1,
        Hours = 2,
        Minutes = 3,
        Seconds = 4,
        Milliseconds = 5
    }

    public enum TimeSpanRoundingType
    {
        QuarterMinute,
        HalfMinute,
        Minute,
        QuarterHour,
        HalfHour,
        Hour
    }
}
