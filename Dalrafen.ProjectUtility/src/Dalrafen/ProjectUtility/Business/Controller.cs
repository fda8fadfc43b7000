/*
 * Adapts tokens stored through Dalrafen to the OAuth ITokenDataAccess contract. GetAuthToken loads
 * the token whose id was given at construction and copies its fields into a TokenResult marked
 * successful. A refresh simply loads the stored token again, and a save hands the given token back
 * without storing it. Controller has no members.
 */
using Dalrafen.ProjectUtility.Data;
using Dalrafen.ProjectUtility.Objects;
using Dalrafen.OAuth;


namespace Dalrafen.ProjectUtility.Business
{
   internal class Controller
   {
   }

   /// <summary>
   /// Hands monitoring the stored token with the given id. Every request reads it again from
   /// _dalrafen, so nothing is cached here.
   /// </summary>
   internal class OAuthTokenAccess : ITokenDataAccess
   {
       internal OAuthTokenAccess(Dalrafen dalrafen, int tokenId)
       {
           this._dalrafen = dalrafen;
           this._tokenId = tokenId;
       }

       public bool GenerateTokenThroughWeb => true;
       public string PrintableInfo { get; set; }
       public bool IsPrimary { get; set; }
       public int NumberOfRetries { get; set; }
       public int WaitTimeInSeconds { get; set; }

       public int TokenIdentifier { get; set; }

       public ITokenResult GetAuthToken()
       {
           var token = _dalrafen.GetToken(_tokenId);

           var result = new TokenResult()
           {
               Success = true,
               Token = new global::Dalrafen.OAuth.Token()
               {
                   // Expires is nullable, so a stored token without an expiry date makes .Value
                   // throw InvalidOperationException instead of returning a result.
                   AccessToken = token.AccessToken, RefreshToken = token.RefreshToken, ExpireDate = token.Expires.Value,
                   Alias = token.Name
               }
           };

           return result;
        }

       /// <summary>
       /// The current token is ignored; the result is whatever is stored under _tokenId at the time
       /// of the call.
       /// </summary>
       public ITokenResult RefreshAuthToken(IToken currentToken)
       {
           return GetAuthToken();
        }

       /// <summary>
       /// Persists nothing: the token passed in is returned unchanged, wrapped in a result marked
       /// successful.
       /// </summary>
       public ITokenResult SaveAuthToken(IToken t)
       {
            var result = new TokenResult();

            result.Success = true;
            result.Token = t;
            return result;
        }

        private Dalrafen _dalrafen;
        private int _tokenId;
   }
}
