/*
 * Lists the notification kinds: SPAD, Comment and Following.
 */
namespace ThirdRailsCore.Enums
{
    public enum NotificationType
    {
        SPAD,
        Comment,
        Following
    }
}
