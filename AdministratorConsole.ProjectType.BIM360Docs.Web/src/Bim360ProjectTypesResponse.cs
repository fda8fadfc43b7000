/*
 * Response model holding a list of project types, an optional selected entry and an editable flag.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.ProjectType.BIM360Docs.Web.Models
{
    public class Bim360ProjectTypesResponse
    {
        /// <summary>
        /// Null until a caller sets it.
        /// </summary>
        public Bim360ProjectType Selected { get; set; } = null;
        public bool IsEditable { get; set; } = true;
        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        public List<Bim360ProjectType> Bim360ProjectTypes { get; set; } = new List<Bim360ProjectType>();
    }
}
