/*
 * Checks a stream's SHA-1 against an expected digest written as lower-case hex without separators.
 */
using System.IO;
using System.Security.Cryptography;

namespace Dalrafen.SkyScraperMonitor.Utils
{
    static class  FileUtils
    {
        internal static bool IsSameSHA1Hash(string expectedHash, Stream st)
        {
            // A null or empty expected hash counts as a match, so no hashing is done.
            if (string.IsNullOrEmpty(expectedHash))
                return true;

            using (var sha = new SHA1CryptoServiceProvider()) {
                // This is one implementation of the abstract class SHA1.
                var hashValue = System.BitConverter.ToString(sha.ComputeHash(st)).Replace("-", "").ToLower();
                return expectedHash == hashValue;
            }
        }
    }
}
