/*
 * Builds a login token for a datasource by taking its server part, asking dmscli.dll for that
 * server's relying party identifier, and requesting a serialized delegate security token for it
 * from ConnectionClientAPIUtils. It then Base64-decodes that token into UTF-8 text. Failures are
 * logged through the callback and yield an empty string.
 */
using System;
using System.Runtime.InteropServices;

namespace ProjectWiseBridge
{
    public class ConnectionClientToken
    {
        [DllImport("dmscli.dll", CharSet = CharSet.Unicode)]
        public static extern bool aaApi_GetRelyingPartyIdentifier(string serverName, ref string relyingPartyIdentifier);
        public static string GetLoginToken(string _datasourceName, Action<string, bool> log)
        {
            var relyingPartyIdentifier = "";
            // Only the text before the first colon is used, so "host:datasource" gives "host"; a
            // name without a colon is used whole.
            var serverName = _datasourceName.Split(':')[0];
            log?.Invoke("Getting Connection Client Login Token for " + serverName, false);
            bool result = aaApi_GetRelyingPartyIdentifier(serverName, ref relyingPartyIdentifier);

            try
            {
                // A failed lookup is only logged, and the call still goes ahead with whatever
                // identifier came back.
                if (!result)
                {
                    log?.Invoke("Connection Client token unable to find relying party identifier for " + serverName, false);
                }

                ConnectionClientAPIUtils ccapiu = new ConnectionClientAPIUtils(log);
                if (!ccapiu.Initialized)
                {
                    log?.Invoke("Connection Client not created", false);
                    return "";
                }

                var sToken = ccapiu.GetSerializedDelegateSecurityToken(relyingPartyIdentifier, log);
                if (string.IsNullOrEmpty(sToken))
                {
                    log?.Invoke("Connection Client token unable to get serialized delegate security token for " + serverName, true);
                }

                // An empty token decodes to no bytes and returns an empty string; a null or
                // non-Base64 token throws and ends in the catch below.
                var data = Convert.FromBase64String(sToken);
                return System.Text.Encoding.UTF8.GetString(data);
            }
            catch (Exception e)
            {
                log?.Invoke(e.Message, false);
                if (e.InnerException != null)
                {
                    log?.Invoke("==> Inner: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message, false);
                }

                log?.Invoke(e.StackTrace, false);
            }

            return string.Empty;
        }

    }

}
