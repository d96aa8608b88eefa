/*
 * Pairs an ID with Pois, both kept as plain strings.
 */
namespace ThirdRailsCore.Models
{
    public class PoisModel
    {
        public string ID { get; set; }
        public string Pois { get; set; }
    }
}
