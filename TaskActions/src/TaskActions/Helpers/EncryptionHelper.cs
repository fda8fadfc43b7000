using System;
using System.IO;
using System.Security.Cryptography;

namespace TaskActions.Helpers
{
    public static class EncryptionHelper
    {
        /// <summary>
        /// The SHA-256 of the file's content as hex, to tell whether an uploaded copy is the same.
        /// </summary>
        public static string FileHashCheckSum(string file)
        {
            using (var stream = File.OpenRead(file))
            using (var sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "");
            }
        }
    }
}
