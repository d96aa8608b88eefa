/*
 * Carries one UniqueName string, with no other fields or logic.
 */
namespace ThirdRailsCore.Models
{
    public class RadarPlayerRequest
    {
        public string UniqueName { get; set; }
    }
}
