/*
 * Exposes a station's coordinates, key, name, verified count and optional alias group.
 */
namespace ThirdRailsCore.Helpers
{
    public interface IGeoStation { double Lat { get; } double Lon { get; } int VerifiedCount { get; } int? AliasGroup { get; } string Key { get; } string Name { get; } }
}
