/*
 * Form input for a new browse location; model validation fails with "*Required" unless both Name
 * and Path are given.
 */
using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.Models.SecurityController.Partials
{
    public class AddBrowsedLocationViewModel
    {
        [Required(ErrorMessage = "*Required")]
        public string Name { get; set; }

        [Required(ErrorMessage = "*Required")]
        public string Path { get; set; }
    }
}
