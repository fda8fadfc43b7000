/*
 * Takes its three values once from an IDalrafenOAuthToken; a null token throws there.
 */
using System;
using AdministratorConsole.Core.Models;

namespace CentralServerWebServices.Models.REST
{
    /// <summary>The token pair a sign-in or a refresh answers with.</summary>
    public class AccessTokenResponse
    {
        public AccessTokenResponse(IDalrafenOAuthToken token)
        {
            access_token = token.AccessToken;
            refresh_token = token.RefreshToken;
            // For a DalrafenOAuthToken: UTC, an hour after issue; the refresh token's longer end
            // is not sent.
            expires = token.Expires;
        }

        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public DateTime expires { get; set; }
    }
}
