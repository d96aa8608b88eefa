/*
 * Wraps a single settable string ID and nothing else.
 */
namespace ThirdRailsCore.Models
{
    public class IdModel
    {
        public string ID { get; set; }
    }
}
