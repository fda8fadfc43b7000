/*
 * Signs SAML responses in memory with a certificate loaded from a PKCS#12 blob, then feeds them to
 * SAMLResponse to check validation. Response builds the XML with a chosen e-mail and expiry. Sign
 * adds an enveloped RSA-SHA256 signature over the whole response. The test then checks that a
 * fresh signed response is accepted and yields its e-mail and request id, and that an edited or
 * expired response is refused.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using AdministratorConsole.Core.Models.DB;
using Xunit;

namespace AdministratorConsole.Core.Models.DB.Tests
{
    public class SamlResponseTests
    {
        // A throwaway self-signed identity-provider certificate with its key (PKCS#12, password "test"),
        // made for this test only.
        private const string IdentityProviderPfx =
            "MIIJSQIBAzCCCQ8GCSqGSIb3DQEHAaCCCQAEggj8MIII+DCCA68GCSqGSIb3DQEHBqCCA6AwggOcAgEAMIIDlQYJKoZIhvcNAQcB" +
            "MBwGCiqGSIb3DQEMAQMwDgQIFagyfb9vxuwCAggAgIIDaB0lFyXbPk3Ultg9EkgN4m+YGOgE3xMOM+LBYv46y0iS0UmNMRm+U2IW" +
            "I/VdGnkxvxjXxfOv8P37jkDye3aAoCvBL7QzUbt+fD/oHFcu8fbqj6DQcb2xMiK4PfV+46uzagjGrNRyxmDqN7DitlXvB/opCOQ8" +
            "j3GkiZ9k0xuOtVT7UNSzXv1BJxGRNh6WqV+40lVNVJB/6eDZQ3UWM6OPiFmnyYgWHJK6CBW7PLVCLOE3cO8mSC5bouOetg1K2T5D" +
            "QA94yf12vjk+KHKVXWTvGWGIEfdx8PCzPLz7mXKwdOLS1nDaqIHm6PK/ak8A7CeBAbaOUv/fPvpzOFDftSbt1i9ET2SZtzgs0YHW" +
            "qy5GaPERm1N6vSHiUKS534MAehoG9Gfg6Cs5IQHY1f5mhgQHgMquqxMvw2ngis89vbAyY4+0XEShfjPOUq0gHfOWMRfnEpGeJZNb" +
            "J+EbwQtavbkCKVkrLTErXKS0cmSTn2yi0WxS4U4DtX2TUDT+pdC1dT2bXOEeFMI4V/pPj6JKFMkQhi/cWHsXL2VBRQzSK3I6pHvO" +
            "yJfX9yyAbYcx6i4BDyDyMyG4ZTXJw5QGa2g1Jili8Ay856y5nOo1VTTkSZvdbzu+i62vnwNE5kKl8/80UXTRRhBwfT+GpO0I3b0i" +
            "+Duh/+7wqJO6te39cUlGeOabzJgaUxmA61WdFR1wVdOuyeC7hz7Lq4s4QpC0KtFafWtVawrVgnCP6NR69ySj4qt/2IYOm6w984kv" +
            "h+9K3OmS6vbh80JDv9FykDpOKk7ss3xnp+3wzvPDHcdCaY+YdAFMpzzr47JHTTpYjvYn3z5utl+1SP+zFjnIPpga5gy4BqCKMnM9" +
            "zdqBbFNGKXgbgxbVOVaDT2poutbcfxgwHSbxUqhOrFhQweNb1sj7M8Mb6FEwKKHIQ+JKg6ClTxJcDfQ1a+Qli7xMcbG6hlGxwdJt" +
            "EHsRygyqVpSMFSdKz6Q9u4TUcts5exMyYUNDwjRbklksWFil8vdxi/zcnkMFnEsulc9xnFD1+aE68g3mpjFBMo+bkCQnSHHATKPg" +
            "kKnfgjkN9ZhGgiELUSoEFFFWLfgjoqazpCSM5ZiW4QJ/6rsG2r6igv/xqa9RDJ47PCVwI7842tPyWnXB7t9bwvIcgsGuGEFeKKbU" +
            "WrOUDX/sMIIFQQYJKoZIhvcNAQcBoIIFMgSCBS4wggUqMIIFJgYLKoZIhvcNAQwKAQKgggTuMIIE6jAcBgoqhkiG9w0BDAEDMA4E" +
            "CEPwZ006r0mNAgIIAASCBMjBGJA8kt5rH+BWoAFRIF8MqkfRsA6YFwmSpunNOQjTl/mlYHffBlvjFsFTZhdJpkV7FrN+2kIVucG2" +
            "bmTCeWBoHh7+mZFq6NHaQjt3whxQJuNc110O+pl+mDjQ+4C9P/In9FKVTGCveh7wRjOxb7IEe7JqsbiUyzKPar48mHkjEMg4oREm" +
            "5VIRLmmXY63m9GNV1Nw4/q7bVE2zRyB1f0TCPZ+lbME5g2HJrrV2FOLArghV+6ffmrkeIXOzSd8ZxwfLvh7fo6c8puooCpSaArem" +
            "/KVYZuTNhzUAds9s2LQs5iHxj07vZdJIKAiqZSyG3xCday4a6BVg16AVdVdx5i1V9O8FRx7tgN0agCUsKi88V6WCVygfnp8+8SbN" +
            "PXvBzGU3KaPLj6WEd8lrFOreHfDs76OhZI4z+XN3UH4N1BdYA00FQFFyVWAnhNtTNnHaRJBBv5fZMLAD8lqS2CWXS08+/ygvmhif" +
            "PU3opI720Qq6FNxbUUolblQA4PPDQyJ4QWgIkTVW+VEZpoqpHpNXDX4r1P97MTsontq6ZYRPXwrPFHAZSu/jZoBvj2yVVqO38Xf3" +
            "D5i+deREExeKfMt2wx+PQHzMR/ZtFOZLMqPQAvLfpzus7wrpxtJrXygMtcr+DW3QKPh0C1w9thpdRtVM0Cga8G+ocp92YDRZIDbK" +
            "rJaSjEE8SY4tzz1rq66w5BKrLWO8gRDIPH84Fxo8lzHsuKIyAJIcSQcgxwqL2a58kbKKekpAQysIpFAHXNkubJHOGSWouxJ4RT7I" +
            "cIRUlS+XPtLEuuSh2f3Eb1VQ5vaoEREszK7/WTZEO0TAVztGjTaddIX7xidIbkO+6eeuOCqHl1X/EryoDetCSR0QaUMM3XG8XVpN" +
            "knncWNvpkSWR28NZINHzp4Zt3hUntFzu3GU+RCRmYamcAjOR7GNYNL20C/JncvVJYuGFRCEEtu7UBaCvxOZ9C91CpkNyjm8hYvF6" +
            "5I1Zh9ZWpDXX2E2Rm7JSqSd21iASQIu9wgnbLy0mJNyp7cbpqjCaUltLfPESIi8v2XM2BrF0pt4Pr74d/Ih/hF/jSpjDhwVcyMy3" +
            "rMvmwr/hjq1ppKU56aORCnRpAscUV6UJb0cYzGBqBUIAFDFyukQETm5AXKohJX7hbmJW3mRPdpQCPKo5Xmp79RT1Q0qyddEUxCq1" +
            "rnOG/WIaovadzDMKQ9Sh/3ahYsiXIMMYa6ql+d3Nhnm9WUw3sLusfM75uTy58H66va6j7Ka8o2JzcXVzkVDftNqz2PWSGnI/rsps" +
            "WE4hKZggE0PKioJIxOVGKytBwpPwJ3wQJAE1WGxdzeIyGsfHNqfmIqHn8LEfM6B6f816+xxtezAFSTRhLbmC2gXtJg8fIaFFNpBz" +
            "KP70YZsMo5SczPDHRL2Mm9oBdVSdN/C+SDNpZYklBgqUolfIBCN3XJ2cq5nC/QAtm8Siy+jakqg7YKlq7cxlUBrRX8noH+8yDT7X" +
            "a00/0W3mxnoI7a5yR9hJUkGP9/yUrA5b+yEN5CxTcNCVBWiWMxstyevNq6cYHCaiZqRFBjwrBv2Dyk8wpLy3Xq8Iy6cCFGQD6IJs" +
            "G/C5zhqTUfhGuLsF70MSZYNSWhF4vEaCV871UeX7g+dq0282d95lRsExJTAjBgkqhkiG9w0BCRUxFgQU1zUYv2ZbRMT0hDwJtwn5" +
            "A6cIIeswMTAhMAkGBSsOAwIaBQAEFOTuCJf9XgYHaQ8n7+EiVD30EPqRBAiOh8cyaE0udAICCAA=";

        // A response the identity provider signed with RSA-SHA256 is accepted against its certificate
        // (given as base64) and yields the user's e-mail and the request id; changed after signing, or
        // expired, it is refused.
        [Fact]
        public void ASignedResponseIsValidAndATamperedOneIsNot()
        {
            // The password opens the PKCS#12 blob, and the private key is what Sign uses.
            var idp = new X509Certificate2(Convert.FromBase64String(IdentityProviderPfx), "test", X509KeyStorageFlags.Exportable);
            // SAMLResponse gets only the public certificate, as base64 of its raw bytes.
            var certificate = Convert.ToBase64String(idp.RawData);
            // An expiry five minutes ahead keeps the response valid while the test runs.
            var signed = Sign(idp, Response("ada@example.com", DateTime.UtcNow.AddMinutes(5)));

            var response = new SAMLResponse(certificate, signed);
            Assert.True(response.IsValid());
            Assert.Equal("ada@example.com", response.GetEmail(null, null));
            Assert.Equal("request-1", response.GetRequestId());

            // Editing the e-mail after signing changes the digest of the referenced element, so
            // the signature no longer matches.
            Assert.False(new SAMLResponse(certificate, signed.Replace("ada@example.com", "eve@example.com")).IsValid());
            // This response is freshly and correctly signed, so its expiry five minutes in the
            // past is the only reason to refuse it.
            Assert.False(new SAMLResponse(certificate, Sign(idp, Response("ada@example.com", DateTime.UtcNow.AddMinutes(-5)))).IsValid());
        }

        /// <summary>
        /// ID "response-1" is the element that Sign references, and InResponseTo is what
        /// GetRequestId returns.
        /// </summary>
        private static string Response(string email, DateTime notOnOrAfter)
        {
            // In the custom format, T and Z are literal characters; Z is correct only because
            // callers pass UTC times.
            return "<samlp:Response xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\" xmlns:saml=\"urn:oasis:names:tc:SAML:2.0:assertion\" ID=\"response-1\" InResponseTo=\"request-1\">" +
                "<saml:Assertion ID=\"assertion-1\"><saml:Subject><saml:SubjectConfirmation><saml:SubjectConfirmationData NotOnOrAfter=\"" + notOnOrAfter.ToString("yyyy-MM-ddTHH:mm:ssZ") + "\" />" +
                "</saml:SubjectConfirmation></saml:Subject><saml:AttributeStatement><saml:Attribute Name=\"User.email\"><saml:AttributeValue>" + email + "</saml:AttributeValue>" +
                "</saml:Attribute></saml:AttributeStatement></saml:Assertion></samlp:Response>";
        }

        private static string Sign(X509Certificate2 idp, string xml)
        {
            // Prepares the RSA-SHA256 signature description whose SignatureMethod is set on the
            // signed info below.
            RSAPKCS1SHA256SignatureDescription.Init();
            // Whitespace is kept so that the canonical form signed here is the one the validator
            // digests.
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(xml);
            var signedXml = new SignedXml(document) { SigningKey = idp.PrivateKey };
            signedXml.SignedInfo.SignatureMethod = RSAPKCS1SHA256SignatureDescription.SignatureMethod;
            // Exclusive canonicalization is used for the SignedInfo.
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            // The reference covers the element with ID response-1, which is the root, and digests
            // it with SHA-256.
            var reference = new Reference("#response-1") { DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256" };
            // The signature is appended inside the element it signs, so the enveloped transform
            // leaves it out of the digest.
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signedXml.AddReference(reference);
            signedXml.ComputeSignature();
            // The signature becomes the root's last child, and the returned string is what
            // SAMLResponse parses.
            document.DocumentElement.AppendChild(document.ImportNode(signedXml.GetXml(), true));
            return document.OuterXml;
        }
    }
}
