/*
 * Lists four point-of-interest kinds, with Speed as the zero default.
 */
namespace ThirdRailsCore.Enums
{
    public enum POIType
    {
        Speed,

        Destination,

        Remark,

        Announcement
    }
}
