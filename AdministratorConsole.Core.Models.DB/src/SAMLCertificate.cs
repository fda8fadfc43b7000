using System;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>
    /// The identity provider's certificate that SAMLResponse checks the signature against.
    /// </summary>
    public class SAMLCertificate
    {
        public X509Certificate2 cert;

        /// <summary>
        /// Takes the certificate as text: PEM, or the bare base64 of its DER encoding.
        /// </summary>
        public void LoadCertificate(string certificate)
        {
            LoadCertificate(certificate.Contains("-----BEGIN") ? Encoding.ASCII.GetBytes(certificate) : Convert.FromBase64String(certificate));
        }

        public void LoadCertificate(byte[] certificate)
        {
            cert = new X509Certificate2(certificate);
        }
    }
}
