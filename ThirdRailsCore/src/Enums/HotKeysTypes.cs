/*
 * Lists the hotkey actions, with None as the zero default.
 */
namespace ThirdRailsCore.Enums
{
    public enum HotKeysTypes
    {
        None,
        NextStop,
        Approaching,
        CallingAt,
        ApproachingMinimal,
        DoorOpenLeft,
        DoorOpenRight
    }
}
