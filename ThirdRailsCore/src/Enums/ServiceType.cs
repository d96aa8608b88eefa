/*
 * Distinguishes passenger from freight services, with PassengerService as the zero default.
 */
namespace ThirdRailsCore.Enums
{
    public enum ServiceType
    {
        PassengerService,
        FreightService
    }
}
