/*
 * Declares two ways to get an authenticated user string for a route.
 */
using System;
using System.Net;
using log4net;
using RestSharp;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IOAuthDataRepository
    {
        /// <summary>
        /// This overload takes a client id and secret. The next one takes a token instead.
        /// </summary>
        string GetAuthenticatedUser(string clientId, string clientSecret, string route);
        string GetAuthenticatedUser(string token, string route);
    }
}
