/*
 * Distinguishes Departure from Arrival, with Departure as the zero default.
 */
namespace ThirdRailsCore.Enums
{
    public enum ServiceDestinationType
    {
        Departure,

        Arrival
    }
}
