/*
 * Edit model for a grouping whose name is validated through annotations.
 */
using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup
{
    public class GroupingViewModel
    {
        public int Id { get; set; }
        /// <summary>
        /// Model validation rejects a null, empty or whitespace-only name and any name longer than
        /// 50 characters.
        /// </summary>
        [Required(ErrorMessage = "Name is required")]
        [StringLength(50, ErrorMessage = "Must be under 50 characters")]
        public string GroupingName { get; set; }
    }
}
