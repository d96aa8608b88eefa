/*
 * Groups a spawn point start name with its list of destinations, which starts empty.
 */
using System.Collections.Generic;

namespace ThirdRailsCore.Classes
{
    public class QDScenario
    {
        public string Name { get; set; }
        public List<QDDestination> Destinations { get; set; } = new List<QDDestination>();
        /// <summary>
        /// Internal, so outside the assembly destinations are added through the public list
        /// instead.
        /// </summary>
        internal void AddDestination(QDDestination destination)
        {
            Destinations.Add(destination);
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
