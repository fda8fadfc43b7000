/*
 * Holds the input for creating a single entry token under an OAuth identifier. The name and token
 * value are both required and report * Required when empty.
 */
using System.Web;
using AdministratorConsole.Core.Models.DB;
using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.Models.ServerController.Partials
{
    public class CreateSingleEntryToken
    {
        #region Public Properties

        public OauthIdentifier OauthIdentifier { get; set; }
        [Required(ErrorMessage = " * Required")]
        public string Name { get; set; }
        [Required(ErrorMessage = " * Required")]
        public string Token { get; set; }

        #endregion Public Properties
    }
}
