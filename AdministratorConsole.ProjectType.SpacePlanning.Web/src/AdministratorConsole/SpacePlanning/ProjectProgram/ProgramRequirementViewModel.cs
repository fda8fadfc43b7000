/*
 * Two plain data classes: one bundles room type and level entities with a list of requirement
 * rows, the other is a single flat row whose room type, level, functional area and department are
 * plain strings.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using System.Collections.Generic;

namespace AdministratorConsole.SpacePlanning.ProjectProgram
{
    public class ProgramRequirementViewModel
    {
        public IEnumerable<RoomType> RoomTypes { get; set; }

        public IEnumerable<Level> Levels { get; set; }

        public IEnumerable<ProgramRequirementEntryViewModel> Requirements { get; set; }
    }

    public class ProgramRequirementEntryViewModel
    {
        public int Id { get; set; }

        public int ProjectId { get; set; }

        public int ReqId { get; set; }

        /// <summary>
        /// Text, not a RoomType entity like those in ProgramRequirementViewModel.RoomTypes.
        /// </summary>
        public string RoomType { get; set; }

        public int NroRooms { get; set; }

        public decimal Area { get; set; }

        public string Level { get; set; }

        public string FunctionalArea { get; set; }

        public string Department { get; set; }
    }
}
