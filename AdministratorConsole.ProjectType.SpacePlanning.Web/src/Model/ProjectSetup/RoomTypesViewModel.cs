/*
 * A project's room type entities for a view, with ProjectId as a string and a flag showing whether
 * the FFE catalog is enabled.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup
{
	public class RoomTypesViewModel
	{
        public string ProjectId { get; set; }
		public bool IsFFECatalogEnabled { get; set; }
		public IEnumerable<RoomType> RoomTypes { get; set; }
	}
}
