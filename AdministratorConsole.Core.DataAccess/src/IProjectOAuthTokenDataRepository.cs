/*
 * Declares listing, inserting and deleting the links between projects and OAuth tokens, where
 * removal can target a whole project by integer or string id, or a project paired with a second
 * integer id.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
	public interface IProjectOAuthTokenDataRepository
	{
		IList<ProjectOAuthToken> GetAll(int oauthTokenId);

		IList<ProjectOAuthToken> GetAll();

		ProjectOAuthToken Insert(ProjectOAuthToken projectOAuthToken);

		bool DeleteByProject(int projectId);

		bool DeleteByProject(string projectId);

		bool DeleteByProjectOauthToken(int projectId, int oauthTokenId);

		bool DeleteByProject(string projectId, int oauthIdentifierId);
	}
}
