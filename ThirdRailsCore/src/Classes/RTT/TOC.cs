/*
 * Pairs a name with a code and renders them together as "Name [Code]".
 */
namespace ThirdRailsCore.Classes.RTT
{
    public class TOC
    {
        public string Name { get; set; }

        public string Code { get; set; }

        public override string ToString()
        {
            return $"{Name} [{Code}]";
        }
    }
}
