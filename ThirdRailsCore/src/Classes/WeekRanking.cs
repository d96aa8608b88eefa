using System.Collections.Generic;
using System.Linq;

namespace ThirdRailsCore.Classes
{
	public class WeekRanking
	{
		public int Id { get; set; }

		public int WeekNumber { get; set; }

		public List<WebUser> Users { get; set; } = new List<WebUser>();

		/// <summary>
		/// Users are matched by Guid. A first-time user is added at zero, so a delete for someone
		/// unseen leaves the distance and the ride count at 0.
		/// </summary>
		public void UpdateStats(WebUser webUser, double distance, bool deleted = false)
		{
			WebUser user = Users.FirstOrDefault(n => n.Guid == webUser.Guid);
			if (user == null)
			{
				user = new WebUser();
				user.Rides = 0;
				user.Distance = 0;
				user.Username = webUser.Username;
				user.Guid = webUser.Guid;

				Users.Add(user);
			}

			if (deleted)
			{
				user.Distance -= distance;
				// Distance and the ride count are clamped at zero.
				if (user.Distance < 0)
				{
					user.Distance = 0;
				}

				user.Rides = System.Math.Max(0, user.Rides - 1);
			}
			else
			{
				user.Rides += 1;
				user.Distance += distance;
			}
		}
	}
}
