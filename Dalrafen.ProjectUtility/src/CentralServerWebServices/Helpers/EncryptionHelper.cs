using System;
using System.Security.Cryptography;
using System.Text;

namespace CentralServerWebServices.Helpers
{
    /// <summary>
    /// this class provides all the functinality to perform encryption and decryption.
    /// </summary>
    public static class EncryptionHelper
    {
        /// <summary>
        /// Hashes password followed by salt with MD5. Both strings pass through ASCII, so any
        /// non-ASCII character becomes '?' before hashing.
        /// </summary>
        public static string Hash(string password, string salt)
        {
            MD5CryptoServiceProvider objMD5 = new MD5CryptoServiceProvider();
            byte[] HashEncrypted = System.Text.ASCIIEncoding.ASCII.GetBytes(password + salt);
            HashEncrypted = objMD5.ComputeHash(HashEncrypted);
            // Digest bytes above 0x7F decode to '?', so the 16-character result can only be
            // compared with another result of this method.
            return System.Text.ASCIIEncoding.ASCII.GetString(HashEncrypted);
        }

        /// <summary>
        /// Encripts a string.
        /// </summary>
        /// <param name="toEncrypt"> The string to be encripted</param>
        /// <param name="securityKey">Encription key</param>
        /// <param name="useHashing">Indicates whether or not to use hashing</param>
        /// <returns>Encripted string.</returns>
        public static string Encrypt(string toEncrypt, string securityKey, bool useHashing)
        {
            // Every failure, including a null argument, yields an empty string. An empty input
            // still encrypts to one padded block: 0 to 7 bytes give 8 cipher bytes and 12 Base64
            // characters, while 8 bytes give 16 and 24.
            string encryptedString = string.Empty;
            try
            {
                byte[] keyArray;
                byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);
                ValidateInput(toEncrypt);
                ValidateInput(securityKey);
                //If hashing use get hashcode regards to your key
                if (useHashing)
                {
                    MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                    // The MD5 digest is always 16 bytes, a length TripleDES accepts as a key.
                    keyArray = hashmd5.ComputeHash(Encoding.UTF8.GetBytes(securityKey));
                    //Always release the resources and flush data
                    // of the Cryptographic service provide. Best Practice

                    hashmd5.Clear();
                }
                else
                    keyArray = Encoding.UTF8.GetBytes(securityKey);

                // Without hashing, the UTF-8 key must be 16 or 24 bytes, or setting Key throws and
                // an empty string is returned.
                TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
                //set the secret key for the tripleDES algorithm
                tdes.Key = keyArray;
                //mode of operation. there are other 4 modes.
                //We choose ECB(Electronic code Book)

                tdes.Mode = CipherMode.ECB;
                //padding mode(if any extra byte added)

                tdes.Padding = PaddingMode.PKCS7;

                ICryptoTransform cTransform = tdes.CreateEncryptor();
                //transform the specified region of bytes array to resultArray
                byte[] resultArray =
                  cTransform.TransformFinalBlock(toEncryptArray, 0,
                  toEncryptArray.Length);
                //Release resources held by TripleDes Encryptor
                tdes.Clear();
                //Return the encrypted data into unreadable string format
                encryptedString = Convert.ToBase64String(resultArray, 0, resultArray.Length);
            }
            catch (Exception)
            {
                return "";
            }
            return encryptedString;
        }

        /// <summary>
        ///  Decriptes a encripted string.
        /// </summary>
        /// <param name="cipherString">Encripted string</param>
        /// <param name="securityKey">Encription key</param>
        /// <param name="useHashing">Indicates whether or not to use hashing</param>
        /// <returns> Decripted string.</returns>
        public static string Decrypt(string cipherString, string securityKey, bool useHashing)
        {
            // Needs the same key and useHashing value that Encrypt used, or the padding check
            // usually fails.
            string decryptedString = string.Empty;
            try
            {
                byte[] keyArray;
                // Text that is not valid Base64 throws here, so an empty string is returned.
                byte[] toDecryptArray = Convert.FromBase64String(cipherString);
                ValidateInput(cipherString);
                ValidateInput(securityKey);
                //if hashing was used get the hash code with regards to your key
                if (useHashing)
                {
                    MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                    keyArray = hashmd5.ComputeHash(Encoding.UTF8.GetBytes(securityKey));
                    //release any resource held by the MD5CryptoServiceProvider
                    hashmd5.Clear();
                }
                else
                {
                    //if hashing was not implemented get the byte code of the key
                    keyArray = Encoding.UTF8.GetBytes(securityKey);
                }
                TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
                //set the secret key for the tripleDES algorithm
                tdes.Key = keyArray;
                //mode of operation. there are other 4 modes.
                //We choose ECB(Electronic code Book)
                tdes.Mode = CipherMode.ECB;
                //padding mode(if any extra byte added)
                tdes.Padding = PaddingMode.PKCS7;

                ICryptoTransform cTransform = tdes.CreateDecryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(
                                     toDecryptArray, 0, toDecryptArray.Length);
                //Release resources held by TripleDes Encryptor
                tdes.Clear();
                //return the Clear decripted TEXT
                decryptedString = Encoding.UTF8.GetString(resultArray);
            }
            catch (Exception)
            {
                // An empty result can also mean an empty plaintext.
                return "";
            }
            return decryptedString;
        }
        /// <summary>
        /// Checks if the provided parameter is null or empty
        /// </summary>
        /// <param name="inputValue">Value to validate. The value should be string, numeric or Date</param>
        /// <returns></returns>
        private static bool ValidateInput(string inputValue)
        {
            // True when the value is null or empty. It throws nothing and changes no state.
            return string.IsNullOrEmpty(inputValue);
        }
    }
}
