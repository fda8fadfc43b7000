/*
 * Holds the input for creating a two legged token under an OAuth identifier. The name, client id
 * and client secret are each required and report * Required when missing.
 */
using System.Web;
using AdministratorConsole.Core.Models.DB;
using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.Models.ServerController.Partials
{
    public class CreateTwoLeggedToken
    {
        #region Public Properties

        public OauthIdentifier OauthIdentifier { get; set; }
        [Required(ErrorMessage = " * Required")]
        public string Name { get; set; }
        [Required(ErrorMessage = " * Required")]
        public string ClientId { get; set; }
        [Required(ErrorMessage = " * Required")]
        public string ClientSecret { get; set; }

        #endregion Public Properties
    }
}
