/*
 * Describes RSA PKCS#1 signing with SHA-256 by naming the key, digest, formatter and deformatter
 * types. The overrides hand out formatters already set to SHA256, and Init maps the signature URI
 * to this type at most once per process.
 */
using System.Security.Cryptography;

namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>
    /// RSA with SHA-256 for XML signatures (rsa-sha256), registered with CryptoConfig by Init so
    /// SignedXml can check SAML responses signed that way.
    /// </summary>
    public class RSAPKCS1SHA256SignatureDescription : SignatureDescription
    {
        public const string SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

        private static readonly object _lock = new object();
        private static bool _registered;

        public RSAPKCS1SHA256SignatureDescription()
        {
            // The base class resolves these full type names; for example, it looks up the digest
            // name through CryptoConfig when it creates a hash.
            KeyAlgorithm = typeof(RSACryptoServiceProvider).FullName;
            DigestAlgorithm = typeof(SHA256Managed).FullName;
            FormatterAlgorithm = typeof(RSAPKCS1SignatureFormatter).FullName;
            DeformatterAlgorithm = typeof(RSAPKCS1SignatureDeformatter).FullName;
        }

        public static void Init()
        {
            lock (_lock)
            {
                // Checking the flag under the lock means repeat or concurrent calls register the
                // type only once.
                if (_registered) return;
                CryptoConfig.AddAlgorithm(typeof(RSAPKCS1SHA256SignatureDescription), SignatureMethod);
                _registered = true;
            }
        }

        public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
        {
            var deformatter = new RSAPKCS1SignatureDeformatter(key);
            // The hash is set explicitly to SHA256 so that verification matches the SHA-256 digest
            // named for this method.
            deformatter.SetHashAlgorithm("SHA256");
            return deformatter;
        }

        public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
        {
            var formatter = new RSAPKCS1SignatureFormatter(key);
            formatter.SetHashAlgorithm("SHA256");
            return formatter;
        }
    }
}
