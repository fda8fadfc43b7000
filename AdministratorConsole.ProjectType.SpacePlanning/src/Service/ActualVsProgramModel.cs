
/*
 * Holds one row comparing a room type's program and actual room counts and areas, tagged with
 * level, functional area and department; the difference and percentage fields are plain settable
 * values that nothing here computes.
 */
using Dapper;
using Dapper.Contrib.Extensions;
using static Dapper.SqlMapper;

namespace AdministratorConsole.ProjectType.SpacePlanning.Service
{
    public class ActualVsProgramModel
    {
        public int ReqId { get; set; }
        public string RoomType { get; set; }
        public int ProgramNoRooms { get; set; }
        public int ActualNoRooms { get; set; }
        public int NoRoomsDiff { get; set; }
        public decimal ProgramTotalArea { get; set; }
        public decimal ActualArea { get; set; }
        public decimal ActualAreaDiff { get; set; }
        public decimal ActualAreaPercentage { get; set; }
        public string ProgramLevel { get; set; }
        public string ProgramFunctionalArea { get; set; }

        public string ProgramDepartment { get; set; }

        /// <summary>
        /// An empty parameterless constructor lets Dapper create the object and then fill
        /// properties whose names match the result columns.
        /// </summary>
        public ActualVsProgramModel()
        {
        }
    }

}
