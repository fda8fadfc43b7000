using System;

namespace AdministratorConsole.Core.Models
{
    /// <summary>
    /// An access token the REST API issued: the pair a client holds, when it ends, and its kind.
    /// </summary>
    public interface IDalrafenOAuthToken
    {
        string AccessToken { get; }

        string RefreshToken { get; }

        DateTime Expires { get; }

        DalrafenOAuthTokenType GetTokenType();
    }
}
