/*
 * Data for an FFE code combo box for one room type: the room type id as a string, the selected
 * code, and the catalog items offered.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup
{
	public class RoomTypeFFECodesComboBoxModel
	{
		public string RoomTypeId { get; set; }
		public string FFECode { get; set; }
		public IEnumerable<FFECatalogItem> FFEItems { get; set; }

	}
}
