using log4net;
using log4net.Config;
using System;
using System.Xml;
using System.Reflection;
using System.Xml.Xsl;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;


namespace AdministratorConsole.Core.Models.DB
{
    public class SAMLResponse
    {
        private static readonly ILog _Log =    LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private XmlDocument _samlXML;
        private XmlNamespaceManager _samlXMLNameSpaceManager;
        private SAMLCertificate _certificate;

        public SAMLResponse(string samlCertificate, string samlString)
        {
            try
            {
                _samlXML = new XmlDocument();
                // Whitespace must stay as received, since a signature digest covers it and
                // reformatting would break CheckSignature.
                _samlXML.PreserveWhitespace = true;
                // A null resolver keeps LoadXml from fetching external DTDs or entities named in
                // the incoming XML.
                _samlXML.XmlResolver = null;
                _samlXML.LoadXml(samlString);
            }
            catch (Exception ex)
            {
                _Log.Error("Error parsing SAML XML", ex);
                // A null document makes IsValid return false; the other getters expect a loaded
                // document.
                _samlXML = null;
                return;
            }

            try
            {
                _samlXMLNameSpaceManager = GetNamespaceManager(_samlXML);
            }
            catch (Exception ex)
            {
                _Log.Error("Error parsing XMLNamespaceManager", ex);
                _samlXML = null;
                return;
            }

            try
            {
                // If this or the certificate load throws, _certificate stays null and IsValid
                // returns false.
                RSAPKCS1SHA256SignatureDescription.Init();
                _certificate = new SAMLCertificate();
                _certificate.LoadCertificate(samlCertificate);
            }
            catch (Exception ex)
            {
                _Log.Error("Error loading SAML certificate", ex);
                _certificate = null;
            }
        }

        public bool IsValid()
        {
            // Each field is null when its step in the constructor failed.
            if (_samlXMLNameSpaceManager != null && _samlXML != null && _certificate != null)
            {
                try
                {
                    XmlNodeList nodes = _samlXML.SelectNodes("//ds:Signature", _samlXMLNameSpaceManager);

                    SignedXml signedXml = new SignedXml(_samlXML);

                    // A response carrying no ds:Signature at all is rejected.
                    if (nodes.Count == 0)
                    {
                        return false;
                    }

                    // Only the first signature in document order is checked.
                    signedXml.LoadXml((XmlElement)nodes[0]);

                    bool validSignature = ValidateSignatureReference(signedXml);

                    // Passing true verifies the signature with this certificate's key only,
                    // without building or checking a certificate chain.
                    bool checkSignature = signedXml.CheckSignature(_certificate.cert, true);

                    bool isExpired = IsExpired(_samlXMLNameSpaceManager, _samlXML);

                    // All three checks run before the result is combined; any exception above also
                    // yields false.
                    return (validSignature && checkSignature && !isExpired);
                }
                catch (Exception ex)
                {
                    _Log.Error("Error checking for a valid certificate", ex);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when no AttributeStatement exists and an empty string when the query
        /// throws.
        /// </summary>
        public string GetAttributeStatement()
        {
            XmlNode node = null;

            try
            {
                node = _samlXML.SelectSingleNode("/samlp:Response/saml:Assertion/saml:AttributeStatement", _samlXMLNameSpaceManager);

                return node == null ? null : node.InnerXml;
            }
            catch (Exception ex)
            {
                _Log.Error("Error parsing AttributeStatement", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Prefers InResponseTo on the Response root and falls back to SubjectConfirmationData;
        /// returns an empty string when neither has it.
        /// </summary>
        public string GetRequestId()
        {
            XmlNode node = _samlXML.SelectSingleNode("/samlp:Response", _samlXMLNameSpaceManager);
            if (node != null && node.Attributes["InResponseTo"] != null)
            {
                return node.Attributes["InResponseTo"].Value;
            }
            else
            {
                node = _samlXML.SelectSingleNode("/samlp:Response/saml:Assertion/saml:Subject/saml:SubjectConfirmation/saml:SubjectConfirmationData", _samlXMLNameSpaceManager);
                if (node != null && node.Attributes["InResponseTo"] != null)
                {
                    return node.Attributes["InResponseTo"].Value;
                }

            }

            return string.Empty;
        }

        public string GetEmail(string emailAttributeName, string emailAttributeValue)
        {
            XmlNode node = null;

            try
            {

                // The custom attribute is used only when both name and value are given; otherwise
                // two common email attribute names are tried in turn.
                if (!string.IsNullOrEmpty(emailAttributeName) && !string.IsNullOrEmpty(emailAttributeValue))
                {
                    node = _samlXML.SelectSingleNode("/samlp:Response/saml:Assertion/saml:AttributeStatement/saml:Attribute[@" + emailAttributeName + "='" + emailAttributeValue + "']/saml:AttributeValue", _samlXMLNameSpaceManager);
                }
                else
                {
                    node = _samlXML.SelectSingleNode("/samlp:Response/saml:Assertion/saml:AttributeStatement/saml:Attribute[@Name='User.email']/saml:AttributeValue", _samlXMLNameSpaceManager);
                    if (node == null)
                    {
                        node = _samlXML.SelectSingleNode("/samlp:Response/saml:Assertion/saml:AttributeStatement/saml:Attribute[@Name='http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress']/saml:AttributeValue", _samlXMLNameSpaceManager);
                    }
                }

                // Null means no matching attribute; an empty string means the lookup threw.
                return node == null ? null : node.InnerText;
            }
            catch (Exception ex)
            {
                _Log.Error("Error parsing users email", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Accepts exactly one reference, and it must point at the Response root or its Assertion.
        /// </summary>
        private bool ValidateSignatureReference(SignedXml signedXml)
        {
            if (signedXml.SignedInfo.References.Count != 1)
            {
                return false;
            }

            var reference = (Reference)signedXml.SignedInfo.References[0];
            // The URI must be a "#id" fragment; an empty URI throws here, and IsValid turns that
            // into false.
            var id = reference.Uri.Substring(1);

            var idElement = signedXml.GetIdElement(_samlXML, id);

            if (idElement == _samlXML.DocumentElement)
            {
                return true;
            }
            else
            {
                // Check the Assertion element too, as Okta (for example) puts the signature there.
                if (((_samlXML.SelectSingleNode("/samlp:Response/saml:Assertion", _samlXMLNameSpaceManager)) as XmlElement) != idElement)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Every XPath in this class relies on these three prefixes.
        /// </summary>
        private XmlNamespaceManager GetNamespaceManager(XmlDocument xmlDoc)
        {
            var nsMgr = new XmlNamespaceManager(xmlDoc.NameTable);
            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
            nsMgr.AddNamespace("samlp", "urn:oasis:names:tc:SAML:2.0:protocol");
            return nsMgr;
        }

        private bool IsExpired(XmlNamespaceManager xmlNameSpaceManager, XmlDocument xmlDoc)
        {
            var now = DateTime.MaxValue;
            var node = xmlDoc.SelectSingleNode("/samlp:Response/saml:Assertion/saml:Subject/saml:SubjectConfirmation/saml:SubjectConfirmationData", xmlNameSpaceManager);
            if (node != null && node.Attributes["NotOnOrAfter"] != null)
            {
                // A value that fails to parse leaves DateTime.MinValue, so the response counts as
                // expired.
                DateTime.TryParse(node.Attributes["NotOnOrAfter"].Value, out now);
            }

            // Converted to UTC so it compares correctly with DateTime.UtcNow.
            var otherNow = now.ToUniversalTime();
            return DateTime.UtcNow > otherNow;
        }

    }
}
