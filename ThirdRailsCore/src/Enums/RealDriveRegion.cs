/*
 * Lists the RealDrive region options, with None as the zero default.
 */
namespace ThirdRailsCore.Enums
{
    public enum RealDriveRegion
    {
        None,
        UK,
        Europe,
        TS,
        ServiceFile,
        TimetableFile,
        RecentActivity,
        OnlyAnnouncement,
        CommunityRoute
    }
}
