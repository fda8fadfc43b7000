/*
 * Plain data holder pairing an external id with a name and type.
 */
using System;

namespace AdministratorConsole.Core.Models.DB
{
	public class ProjectUserDisplay
	{
		public string ExternalId { get; set; }
		public string Name { get; set; }
		public string Type { get; set;  }
	}
}
