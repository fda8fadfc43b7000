/*
 * Bundles an OAuth token with its identifier and the projects assigned to it, and decides whether
 * the view may offer deletion.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ServerController.Partials
{
    public class OAuthTokenViewModel
    {
        #region Public Constructors

        public OAuthTokenViewModel(IList<Project> assignedProjects, 
            OauthIdentifier oauthIdentifier, 
            OauthToken oauthToken, 
            bool isDeletable)

        {
            AssignedProjects = assignedProjects;
            OauthIdentifier = oauthIdentifier;
            OauthToken = oauthToken;
            // A token is deletable only if no project is assigned and the caller passed true for
            // isDeletable; for example, two assigned projects force false. A null assignedProjects
            // throws on Count.
            if (assignedProjects.Count == 0)
            {
                IsDeletable = isDeletable;
            }
            else
            {
                IsDeletable = false;
            }
        }

        #endregion Public Constructors

        #region Public Properties

        public IList<Project> AssignedProjects { get; set; }
        public OauthIdentifier OauthIdentifier { get; set; }
        public OauthToken OauthToken { get; set; }
        public bool IsDeletable { get; set; }
        #endregion Public Properties
    }
}
