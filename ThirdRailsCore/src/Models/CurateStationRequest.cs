/*
 * Carries a station id and a validity flag, with no behaviour.
 */
namespace ThirdRailsCore.Models
{
    public class CurateStationRequest
    {
        public int StationId { get; set; }
        public bool IsValid { get; set; }
    }
}
