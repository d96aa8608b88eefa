/*
 * Carries a tag, a speed unit string and an Encrypted flag.
 */
namespace ThirdRailsCore.Models
{
    public class PositionRetreiveModel
    {
        public string Tag { get; set; }
        public string SpeedUnit { get; set; }
        public bool Encrypted { get; set; }
    }
}
