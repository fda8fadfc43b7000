/*
 * Data for a room type code combo box: the current Code and the RoomTypeCode entities offered as
 * choices.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup
{
    public class RoomTypeCodesComboBoxModel
    {
        public string Code { get; set; }
        public IEnumerable<RoomTypeCode> TypeCodes { get; set; }
    }
}
