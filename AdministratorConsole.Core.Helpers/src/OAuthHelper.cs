using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.Helpers
{
	public class OAuthHelper
	{
		private static readonly ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Without project tokens, only tokens flagged IsPrimary in the full list can be returned.
		/// </summary>
		public static OauthToken GetAuthToken(IList<OauthToken> allOAuthTokens, string oauthName)
		{
			return GetAuthToken(allOAuthTokens, null, oauthName);
		}

		public static OauthToken GetAuthToken(IList<OauthToken> allOAuthTokens, IList<OauthToken> projectOAuthTokens, string oauthName)
		{

			OauthToken oauth = null;

			//Handle A360/BIM360 token to seek other versions if a getting a hold of A360 or BIM360
			if (oauthName.Equals("BIM360", StringComparison.OrdinalIgnoreCase) || oauthName.Equals("A360", StringComparison.OrdinalIgnoreCase))
			{
				//First check if null (some places do not send in project tokens)
				if (projectOAuthTokens != null)
				{
					//Project specific tokens will take priority
					oauth = projectOAuthTokens.FirstOrDefault(o => o.OauthIdentifier.Name.Equals("BIM360", StringComparison.OrdinalIgnoreCase));
					if (oauth == null)
						//OR check if we have the Other BIM 360 name (A360)
						oauth = projectOAuthTokens.FirstOrDefault(o => o.OauthIdentifier.Name.Equals("A360", StringComparison.OrdinalIgnoreCase));
				}

				//Still nothing?
				if (oauth == null)
				{
					_Log.Debug("Update to find a token within the project tokens for " + oauthName + " so attempting to use the default");
					//None found in project tokens, now look to overall list of BIM 360 tokens
					oauth = allOAuthTokens.FirstOrDefault(ot => ot.OauthIdentifier.Name.Equals("BIM360", StringComparison.OrdinalIgnoreCase) && ot.IsPrimary);
					if (oauth == null)
						//OR check if we have the Other BIM 360 name (A360)
						oauth = allOAuthTokens.FirstOrDefault(ot => ot.OauthIdentifier.Name.Equals("A360", StringComparison.OrdinalIgnoreCase) && ot.IsPrimary);
				}
			}
			else
			{
				//First check if we have tokens from Project tokens
				//Trim the string, for example 'Vault Pro' is in the database but our requests for auth go to 'VaultPro'
				if (projectOAuthTokens != null)
				{
					// Project tokens match by name alone, with no IsPrimary check, and win over
					// any primary default.
					oauth = projectOAuthTokens.FirstOrDefault(o => o.OauthIdentifier.Name.Replace(" ", string.Empty).Equals(oauthName.Replace(" ", string.Empty), StringComparison.OrdinalIgnoreCase));
				}
				//Still nothing? Try the static
				if (oauth == null)
				{
					_Log.Debug("Update to find a token within the project tokens for " + oauthName + " so attempting to use the default");
					oauth = allOAuthTokens.FirstOrDefault(ot => ot.OauthIdentifier.Name.Replace(" ", string.Empty).Equals(oauthName.Replace(" ", string.Empty), StringComparison.OrdinalIgnoreCase) && ot.IsPrimary);
				}
			}


			if (oauth != null)
			{
				_Log.Debug("Located token: " + oauth.DisplayName());
			}
			// Null when nothing matches. allOAuthTokens and oauthName must not be null, or the
			// lookups throw.
			return oauth;
		}
	}
}
