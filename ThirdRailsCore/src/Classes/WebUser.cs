/*
 * Extends User with a ride count and a distance; DistanceKm converts the stored distance from
 * miles each time it is read.
 */
using System.Collections.Generic;
using ThirdRailsCore.Helpers;

namespace ThirdRailsCore.Classes
{
	public class WebUser : User
	{
		public int Rides { get; set; }

		public double Distance { get; set; }

		public double DistanceKm => TRGeoUtils.MilesToKilometer(Distance);

		public List<string> Following { get; set; } = new List<string>();
	}
}
