/*
 * Holds the account fields for a user; new instances start with Active set to true.
 */
using System;

namespace ThirdRailsCore.Classes
{
	public class User
	{
		public int Id { get; set; }

		public string Guid { get; set; }

		public string Username { get; set; }

		public string Password { get; set; }

		public string Email { get; set; }

		public bool Active { get; set; } = true;
	}
}
