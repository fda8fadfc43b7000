/*
 * Holds an e-mail, first name and last name for data-annotation validation, which fails any of
 * them that is null, empty or only whitespace, reporting " * Required".
 */
using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.Core.Models.DB
{
    public class RevitUser_Validation
    {
        [Required(ErrorMessage = " * Required")]
        public string Email { get; set; }

        [Required(ErrorMessage = " * Required")]
        public string Firstname { get; set; }

        [Required(ErrorMessage = " * Required")]
        public string Lastname { get; set; }
    }
}
