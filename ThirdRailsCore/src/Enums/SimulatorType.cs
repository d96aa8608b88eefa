/*
 * Lists the simulator kinds TSC and TSW after None, the zero default.
 */
namespace ThirdRailsCore.Enums
{
    public enum SimulatorType
    {
        None,

        TSC,

        TSW
    }
}
