/*
 * Holds a token and the new name to give it in a rename form; TokenName is required and reports *
 * Required when missing.
 */
using AdministratorConsole.Core.Models.DB;
using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.Models.ServerController.Partials
{
    public class RenameTokenViewModel
    {
        #region Public Properties

        public OauthToken OAuthToken { get; set; }
        [Required(ErrorMessage = " * Required")]
        public string TokenName { get; set; }

        #endregion Public Properties
    }
}
