/*
 * Holds a user's followed and follower name lists, both starting empty, plus a notification count.
 */
using System.Collections.Generic;

namespace ThirdRailsCore.Classes
{
	public class UserInfo
	{
		public string User { get; set; }

		public List<string> Following { get; set; } = new List<string>();

		public List<string> Followers { get; set; } = new List<string>();

		public int NotificationCount { get; set; }
	}
}
