/*
 * Lists the speed units, with mph as the zero default, then kph.
 */
namespace ThirdRailsCore.Enums
{
    public enum SpeedUnit
    {
        mph,

        kph
    }
}
