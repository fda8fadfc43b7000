/*
 * Holds one row comparing an FFE item's planned and actual quantities in a room, with its
 * category, name and status; QuantityDifference is stored as supplied, not derived from the other
 * two.
 */
using Dapper;
using Dapper.Contrib.Extensions;
using static Dapper.SqlMapper;

namespace AdministratorConsole.ProjectType.SpacePlanning.Service
{
    public class FFEActualVsProgramModel
    {
        public string ActualRoom { get; set; }
        public string FFEItem { get; set; }
        public string FFECategory { get; set; }
        public string FFEName { get; set; }
        public FFEStatusEnum FFEStatus { get; set; }
        public int QuantityPlanned { get; set; }
        public int QuantityActual { get; set; }

        public int QuantityDifference { get; set; }


        public FFEActualVsProgramModel()
        {
        }
    }
}
