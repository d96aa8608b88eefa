/*
 * Lists the RealDrive types: None as the zero default, then Realtime and Adhoc.
 */
namespace ThirdRailsCore.Enums
{
    public enum RealDriveType
    {
        None,

        Realtime,

        Adhoc
    }
}
