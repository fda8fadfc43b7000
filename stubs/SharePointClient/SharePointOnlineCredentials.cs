// Stands in for SharePoint CSOM's SharePointOnlineCredentials (Microsoft.SharePoint.Client.Runtime,
// not served). It carries the user's credentials; the SharePoint Online sign-in service that
// would issue the authentication cookie can't be had here, so asking for the cookie fails.
using System;
using System.Net;
using System.Security;

namespace Microsoft.SharePoint.Client
{
    public class SharePointOnlineCredentials : ICredentials
    {
        private readonly NetworkCredential _credential;

        public SharePointOnlineCredentials(string username, SecureString password)
        {
            _credential = new NetworkCredential(username, password);
        }

        public NetworkCredential GetCredential(Uri uri, string authType)
        {
            return _credential;
        }

        public string GetAuthenticationCookie(Uri url)
        {
            throw new NotSupportedException("The SharePoint Online sign-in service is not available: no authentication cookie for " + url);
        }
    }
}
