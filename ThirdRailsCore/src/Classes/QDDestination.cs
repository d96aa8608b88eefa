/*
 * Holds one spawn point destination read from or written to the scenario XML. ToString returns the
 * target name for display.
 */
namespace ThirdRailsCore.Classes
{
    public class QDDestination
    {
        public string Id { get; set; }
        public string Destination { get; set; }
        public string FriendlyName { get; set; }
        public bool Via { get; set; }

        public override string ToString()
        {
            return this.Destination;
        }
    }
}
