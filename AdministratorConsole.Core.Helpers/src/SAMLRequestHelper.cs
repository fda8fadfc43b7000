/*
 * Builds a SAML 2.0 AuthnRequest redirect URL. The XML template is filled with the issue time,
 * request ID, server URL and issuer, then deflated, Base64-encoded and URL-encoded, and finally
 * placed into a caller-supplied URL. Errors are logged and give an empty string instead of an
 * exception.
 */
using System;
using System.IO.Compression;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;

namespace AdministratorConsole.Core.Helpers
{
    public class SAMLRequestHelper
    {
		private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Request template; because Replace substitutes every occurrence, [ID] fills both the ID
		/// attribute and the responseId query in the assertion consumer URL.
		/// </summary>
		private static readonly string _samlString = "<samlp:AuthnRequest xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\" ProtocolBinding=\"urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST\" Version=\"2.0\" IssueInstant=\"[DATE_ISSUED]\" ID=\"[ID]\" AssertionConsumerServiceURL=\"[SERVERURL]/SAML/Index?responseId=[ID]\"><saml:Issuer xmlns:saml=\"urn:oasis:names:tc:SAML:2.0:assertion\">[APPID]</saml:Issuer><samlp:NameIDPolicy AllowCreate=\"true\" Format=\"urn:oasis:names:tc:SAML:1.1:nameid-format:emailAddress\"/></samlp:AuthnRequest>";

        public static string GetSAMLString(string samlURLLocation, string serverURL, string appId)
        {
            // The "id_" prefix keeps the ID a valid XML ID, since a GUID may begin with a digit.
            return GetSAMLString("id_" + Guid.NewGuid().ToString(), samlURLLocation, serverURL, appId);
        }

        public static string GetSAMLString(string id, string samlURLLocation, string serverURL, string appId)
        {
            // Format "s" gives a sortable ISO 8601 time with no zone, so "Z" is appended to mark
            // it as UTC.
            string dateIssued = DateTime.UtcNow.ToString("s") + "Z";
            string compressedSAML = CompressToSAML(_samlString
                .Replace("[DATE_ISSUED]", dateIssued)
                .Replace("[ID]", id)
                .Replace("[SERVERURL]", serverURL)
                .Replace("[APPID]", appId));

            if (!String.IsNullOrEmpty(compressedSAML))
            {
                // The URL must contain the [REQUEST_DATA] placeholder; if it does not, the URL
                // comes back unchanged.
                return samlURLLocation.Replace("[REQUEST_DATA]", compressedSAML);
            }
            else
            {
                // An empty result here means CompressToSAML failed and has already logged the
                // error.
                _Log.Info("A SAML string could not be generated");
                return String.Empty;
            }
        }

        /// <summary>
        /// Uses raw deflate with no zlib header, then Base64, then URL encoding, which is the
        /// encoding the SAML redirect binding expects.
        /// </summary>
        public static string CompressToSAML(string text)
        {
            try
            {
                // WHEN MAKING CHANGES USE https://www.samltool.com/generic_sso_req.php FOR VERIFICATION

                // Compress the string
                MemoryStream ms = new MemoryStream();

                using (DeflateStream deflater = new DeflateStream(ms, CompressionMode.Compress))
                {
                    MemoryStream stringStream = new MemoryStream(Encoding.UTF8.GetBytes(text));
                    stringStream.CopyTo(deflater);
                }
                // ToArray is called only after the using block has disposed the deflater, so the
                // final compressed block has been flushed into ms.
                string base64SAML = Convert.ToBase64String(ms.ToArray());
                return HttpUtility.UrlEncode(base64SAML);
            }
            catch (Exception ex)
            {
                _Log.Error("Error compressing SAML string: " + text, ex);
                return String.Empty;
            }
        }

        public static string DecompressToSAML(string text)
        {
            try
            {
                string unecodedText = HttpUtility.UrlDecode(text);
                return (new UTF8Encoding()).GetString(Convert.FromBase64String(text));
            }
            catch (Exception ex)
            {
                _Log.Error("Error decompressing SAML response: " + text, ex);
                return String.Empty;
            }
        }
    }
}
