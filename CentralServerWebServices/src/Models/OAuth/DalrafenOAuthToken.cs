using System;
using System.Runtime.Caching;
using System.Security.Cryptography;

namespace AdministratorConsole.Core.Models
{
    /// <summary>
    /// Issues REST access tokens and keeps them, until they expire, in the memory of this server:
    /// an access token is valid for an hour, its refresh token for a day. Refreshing gives a new
    /// pair for the same holder and ends the old one.
    /// </summary>
    public abstract class DalrafenOAuthToken : IDalrafenOAuthToken
    {
        public static readonly TimeSpan AccessTokenLifetime = TimeSpan.FromHours(1);
        public static readonly TimeSpan RefreshTokenLifetime = TimeSpan.FromDays(1);

        private static readonly MemoryCache _tokens = new MemoryCache("DalrafenOAuthTokens");

        protected DalrafenOAuthToken()
        {
            AccessToken = NewTokenValue();
            RefreshToken = NewTokenValue();
            Expires = DateTime.UtcNow.Add(AccessTokenLifetime);
            _tokens.Set("access:" + AccessToken, this, new DateTimeOffset(Expires));
            _tokens.Set("refresh:" + RefreshToken, this, DateTimeOffset.UtcNow.Add(RefreshTokenLifetime));
        }

        public string AccessToken { get; private set; }

        public string RefreshToken { get; private set; }

        public DateTime Expires { get; private set; }

        public abstract DalrafenOAuthTokenType GetTokenType();

        /// <summary>A new token for the same holder.</summary>
        protected abstract DalrafenOAuthToken Renew();

        /// <summary>The token an access token belongs to, or null when it is unknown or expired.</summary>
        public static IDalrafenOAuthToken Find(string accessToken)
        {
            if (String.IsNullOrEmpty(accessToken))
            {
                return null;
            }
            return _tokens.Get("access:" + accessToken) as IDalrafenOAuthToken;
        }

        /// <summary>
        /// A new token for the holder of a refresh token, or null when the refresh token is unknown
        /// or expired. The old access and refresh tokens end.
        /// </summary>
        public static IDalrafenOAuthToken Refresh(string refreshToken)
        {
            if (String.IsNullOrEmpty(refreshToken))
            {
                return null;
            }
            var token = _tokens.Remove("refresh:" + refreshToken) as DalrafenOAuthToken;
            if (token == null)
            {
                return null;
            }
            _tokens.Remove("access:" + token.AccessToken);
            return token.Renew();
        }

        private static string NewTokenValue()
        {
            var bytes = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }

    /// <summary>A token issued to a user: it acts for that user.</summary>
    public class ThreeLeggedOAuthToken : DalrafenOAuthToken
    {
        public ThreeLeggedOAuthToken(string username, string externalId)
        {
            Username = username;
            ExternalId = externalId;
        }

        public string Username { get; private set; }

        /// <summary>The user's external id.</summary>
        public string ExternalId { get; private set; }

        public override DalrafenOAuthTokenType GetTokenType()
        {
            return DalrafenOAuthTokenType.ThreeLegged;
        }

        protected override DalrafenOAuthToken Renew()
        {
            return new ThreeLeggedOAuthToken(Username, ExternalId);
        }
    }

    /// <summary>A token issued to an application by its client id and secret: it acts for no user.</summary>
    public class TwoLeggedOAuthToken : DalrafenOAuthToken
    {
        public TwoLeggedOAuthToken(string clientId)
        {
            ClientId = clientId;
        }

        public string ClientId { get; private set; }

        public override DalrafenOAuthTokenType GetTokenType()
        {
            return DalrafenOAuthTokenType.TwoLegged;
        }

        protected override DalrafenOAuthToken Renew()
        {
            return new TwoLeggedOAuthToken(ClientId);
        }
    }
}
