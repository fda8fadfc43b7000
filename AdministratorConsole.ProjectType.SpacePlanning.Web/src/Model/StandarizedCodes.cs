/*
 * Lists of standard codes: room type codes and department codes (DepartmentCoes) for lookups.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model
{
    public class StandarizedCodes
    {
        public IEnumerable<RoomTypeCode> RoomTypeCodes { get;set;}
        public IEnumerable<DepartmentCode> DepartmentCoes { get; set; }
    }
}
