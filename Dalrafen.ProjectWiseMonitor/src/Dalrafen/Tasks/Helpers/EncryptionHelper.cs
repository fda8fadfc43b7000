using log4net;
using AdministratorConsole.Core.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Dalrafen.Tasks.Helpers
{
    /// <summary>
    /// Helper for Encryption
    /// </summary>
    public static class EncryptionHelper
    {
        private const string FIPSRegSubKey = @"System\CurrentControlSet\Control\Lsa\FIPSAlgorithmPolicy";
        private const string FIPSValue = "Enabled";
        private static ILog _Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Checks to see if FIPS is enabled
        /// </summary>
        /// <returns></returns>
        public static bool GetFipsEnabled()
        {
            // Reads the registry on every call. A missing key or value is logged and gives false;
            // only the exact text "1" counts as enabled.
            var result = RegistryHelper.GetRegistryValue(FIPSRegSubKey, FIPSValue);

            if (!string.IsNullOrEmpty(result))
            {
                if (result == "1")
                {
                    return true;
                }

                return false;
            }
            
            _Log.Info("Unable to locate fips key");
            return false;

        }

        #region Hash
        /// <summary>
        /// Create a hash using a password and a unique hash.
        /// </summary>
        /// <param name="password">
        /// The password to be used in
        ///                              the hash
        /// </param>
        /// <param name="salt">
        /// The password salt used to hash the password.
        /// </param>
        /// <returns>
        /// Hashed value of the password/salt combination
        /// </returns>
        public static string Hash(string password, string salt)
        {
            String hash;

            // Uses the live registry flag rather than the cached one. A digest stored under one
            // FIPS setting will not match one computed under the other, since it is SHA-256 when
            // on and MD5 when off.
            if (GetFipsEnabled())
            {
                using (SHA256CryptoServiceProvider sha = new SHA256CryptoServiceProvider())
                {
                    byte[] tmpSource = ASCIIEncoding.ASCII.GetBytes(password + salt);
                    tmpSource = sha.ComputeHash(tmpSource);
                    hash = ASCIIEncoding.ASCII.GetString(tmpSource);
                }
            }
            else
            {
                using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
                {
                    byte[] tmpSource = ASCIIEncoding.ASCII.GetBytes(password + salt);
                    tmpSource = md5.ComputeHash(tmpSource);
                    hash = ASCIIEncoding.ASCII.GetString(tmpSource);
                }
            }

            return hash;
        }

        /// <summary>
        /// Always SHA-256, whatever the FIPS setting. BitConverter gives uppercase hex pairs joined
        /// by hyphens, so 32 bytes become 95 characters, such as "3A-F0-...".
        /// </summary>
        public static string HashToReadableSHA(string password, string salt)
        {
            using (var sha = new SHA256CryptoServiceProvider())
            {
                byte[] tmpSource = ASCIIEncoding.ASCII.GetBytes(password + salt);
                tmpSource = sha.ComputeHash(tmpSource);
                return BitConverter.ToString(tmpSource);
            }
        }

        /// <summary>
        /// Cached FIPS flag, filled on first use by HashToReadable or GetIsFipsEnabled and kept for
        /// the life of the process. A registry change only reaches Encrypt, Decrypt and
        /// HashToReadable after a restart.
        /// </summary>
        private static bool? FipsEnabled = null;

        public static string HashToReadable(string password, string salt)
        {
            if (FipsEnabled == null)
            {
                FipsEnabled = GetFipsEnabled();
            }

            if (FipsEnabled.Value)
            {
                return HashToReadableSHA(password, salt);
            }
            else
            {
                // MD5 formats to 16 hyphen-joined pairs, 47 characters, so these values never
                // match the 95-character SHA-256 form.
                using (var md5 = new MD5CryptoServiceProvider())
                {
                    byte[] tmpSource = ASCIIEncoding.ASCII.GetBytes(password + salt);
                    tmpSource = md5.ComputeHash(tmpSource);
                    return BitConverter.ToString(tmpSource);


                }
            }
        }

        public static bool GetIsFipsEnabled()
        {
            if (FipsEnabled == null)
            {
                FipsEnabled = GetFipsEnabled();
            }

            return FipsEnabled.Value;
        }

        /// <summary>
        /// Gives the same text as HashToReadableSHA for the same inputs.
        /// </summary>
        public static string HashToReadableSHA256(string password, string passwordSalt)
        {
            return BitConverter.ToString(EncryptionHelper.ComputeSHA256Hash(password, passwordSalt));
        }

        #endregion

        #region Encryption

        /// <summary>
        /// Encrypt a string using dual hash algo
        /// </summary>
        /// <param name="toEncrypt">String to Encrypt</param>
        /// <param name="useHashing"></param>
        /// <param name="securityKey"></param>
        /// <returns></returns>
        public static string Encrypt(string toEncrypt, string securityKey, bool useHashing)
        {
            String encodedString = string.Empty;
            try
            {
                // Encrypt and Decrypt choose the algorithm from the same cached flag. Text
                // encrypted with AES under FIPS will not decrypt as Triple DES once the flag
                // changes, and Decrypt then returns an empty string.
                if (GetIsFipsEnabled())
                {
                    encodedString = EncryptAES(toEncrypt, securityKey);
                }
                else
                {
                    encodedString = EncryptSHA256(toEncrypt, securityKey, useHashing);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and becomes an empty string, so callers cannot tell a
                // failure from an empty result.
                _Log.Error("Encrypt: An exception occured encrypting a string.", ex);
                return "";
            }
            return encodedString;
        }

        /// <summary>
        /// DeCrypt a string using dual hash algo
        /// </summary>
        /// <param name="cipherString">Encrypted string</param>
        /// <param name="useHashing"></param>
        /// <param name="securityKey"></param>
        /// <returns>A decrypted string</returns>
        public static string Decrypt(string cipherString, string securityKey, bool useHashing)
        {
            String decodedString = string.Empty;
            try
            {
                if (GetIsFipsEnabled())
                {
                    decodedString = DecryptAES(cipherString, securityKey);
                }
                else
                {
                    decodedString = DecryptSHA256(cipherString, securityKey, useHashing);
                }
            }
            catch (Exception ex)
            {
                _Log.Error("Encrypt: An exception occured encrypting a string.", ex);
                return "";
            }
            return decodedString;
        }
        #endregion

        #region Hashing

        /// <summary>
        /// Create a hashed byte array given a password and a salt value.
        /// </summary>
        /// <param name="password">
        /// The password to be used in
        ///                              the hash
        /// </param>
        /// <param name="passwordSalt">
        /// The password salt to add in with the hashing
        ///                              of the password.
        /// </param>
        /// <returns>
        /// Hashed value of the input password
        /// </returns>
        private static byte[] ComputeMD5Hash(string password, string passwordSalt)
        {
            // Create a new instance of the MD5 object.
            using (var hasher = new MD5CryptoServiceProvider())
            {
                var sourceBytes = Encoding.ASCII.GetBytes(password + passwordSalt);
                // Return the computed hash
                return hasher.ComputeHash(sourceBytes);
            }
        }

        private static byte[] ComputeSHA256Hash(string password, string passwordSalt)
        {
            using (var hasher = new SHA256CryptoServiceProvider())
            {
                var sourceBytes = Encoding.ASCII.GetBytes(password + passwordSalt);
                // Return the computed hash
                return hasher.ComputeHash(sourceBytes);
            }
        }
        #endregion

        #region MD5
        /// <summary>
        /// Hash the security key with an MD5 hash
        /// </summary>
        /// <param name="securityKey">Security Key</param>
        /// <returns>Hashed byte array of security key</returns>
        private static byte[] HashSecurityKeyMD5(string securityKey)
        {
            // A null key yields null, and assigning that as the cipher key then throws.
            if (securityKey == null)
            {
                return null;
            }

            MD5CryptoServiceProvider hashMD5 = new MD5CryptoServiceProvider();
            byte[] byteHash = hashMD5.ComputeHash(Encoding.UTF8.GetBytes(securityKey));

            hashMD5.Clear();
            return byteHash;
        }
        #endregion

        #region SHA256
        public static byte[] HashSHA256(string securityKey)
        {
            if (securityKey == null)
            {
                return null;
            }

            // Uses UTF-16 bytes, not UTF-8 as in HashSecurityKeyMD5, so the same key string gives
            // unrelated bytes in each. The 32-byte digest serves as an AES-256 key, or is cut to
            // 24 bytes for Triple DES.
            byte[] keyBytes = Encoding.Unicode.GetBytes(securityKey);

            SHA256CryptoServiceProvider sha256 = new SHA256CryptoServiceProvider();
            byte[] byteHash = sha256.ComputeHash(keyBytes);

            sha256.Clear();

            return byteHash;
        }

        public static string EncryptAES(string toEncrypt, string securityKey)
        {
            // Null or empty plaintext throws; through Encrypt this ends as an empty string.
            if (toEncrypt == null || toEncrypt.Length <= 0)
                throw new ArgumentNullException("plainText");

            byte[] encrypted;
            _Log.Debug("Hashing key array");
            byte[] key = HashSHA256(securityKey);

            // Create an AesCryptoServiceProvider object
            // with the specified key and IV.
            using (AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider())
            {
                _Log.Debug("Setting service provider keys");
                aesAlg.Key = key;
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = PaddingMode.PKCS7;

                byte[] unencryptedData = UTF8Encoding.UTF8.GetBytes(toEncrypt);
                _Log.Debug("Generating random IV");
                // A fresh random IV per call makes repeated encryptions of the same text differ.
                // Decryption recovers the IV from the output prefix.
                aesAlg.GenerateIV();
                _Log.Debug("Encrypting string");          // Create an encryptor to perform the stream transform.
                using (ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // The output layout is the IV followed by the ciphertext, Base64-encoded.
                        // With the 128-bit block the IV is 16 bytes, so 5 bytes of text pad to 16,
                        // giving 32 bytes in total, or 44 Base64 characters.
                        ms.Write(aesAlg.IV, 0, aesAlg.BlockSize / 8);
                        using (CryptoStream csEncrypt = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                        {

                            //Write all data to the stream.
                            csEncrypt.Write(unencryptedData, 0, unencryptedData.Length);

                            // Writes the final PKCS7-padded block. It must run before ToArray,
                            // which still works after the CryptoStream has closed the
                            // MemoryStream.
                            csEncrypt.FlushFinalBlock();
                        }
                        encrypted = ms.ToArray();
                    }
                }
            }

            // Return the encrypted bytes from the memory stream.
            _Log.Debug("Converting string to Base64");
            return Convert.ToBase64String(encrypted, 0, encrypted.Length);
        }

        public static string DecryptAES(string cipherString, string securityKey)
        {
            // Null input throws here. An empty string decodes to zero bytes and throws at the
            // check below.
            byte[] cipherText = Convert.FromBase64String(cipherString);

            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");

            // Declare the string used to hold  
            // the decrypted text.  
            string plaintext = null;

            byte[] key = HashSHA256(securityKey);

            // Create an AesCryptoServiceProvider object  
            // with the specified key and IV.  
            using (AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider())
            {
                aesAlg.Key = key;
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = PaddingMode.PKCS7;
                // Everything after the first 16 bytes is ciphertext. Input shorter than 16 bytes
                // gives a negative length and throws.
                byte[] cipherTextMinusIV = new byte[cipherText.Length - (aesAlg.BlockSize / 8)];
                Buffer.BlockCopy(cipherText, (aesAlg.BlockSize / 8), cipherTextMinusIV, 0, cipherTextMinusIV.Length);

                using (MemoryStream ms = new MemoryStream(cipherText))
                {
                    byte[] aesIV = new byte[aesAlg.BlockSize / 8];
                    // The first 16 bytes are the IV that EncryptAES wrote ahead of the ciphertext.
                    ms.Read(aesIV, 0, aesAlg.BlockSize / 8);
                    aesAlg.IV = aesIV;
                }

                // Create a decrytor to perform the stream transform.  
                using (MemoryStream msDecrypt = new MemoryStream(cipherTextMinusIV))
                {
                    using (ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV))
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {
                        // Read the decrypted bytes from the decrypting stream  
                        // and place them in a string.  
                        plaintext = srDecrypt.ReadToEnd();
                    }
                }
            }

            return plaintext;
        }

        /// <summary>
        /// Encrypts a string using a TripleDESCryptoServiceProvider
        ///  SHA comes from  http://msdn.microsoft.com/en-us/library/system.security.cryptography.tripledescryptoserviceprovider.aspx .
        /// </summary>
        /// <param name="toEncrypt">String to encrypt</param>
        /// <param name="useHashing">
        /// Use hashing specifies whether or not to use the secondary
        ///                     MD5 hash in the Encryption of the string.  Hashing provides
        ///                     for either greater security or more opportanity for hacking,
        ///                     depending on the needed level.  For short naming/obscuring
        ///                     purposes, this should be false, for more serious encryption
        ///                     purposes this should be true.
        /// </param>
        /// <param name="securityKey">Security key used in Encryption</param>
        /// <returns>String</returns>
        internal static string EncryptSHA256(string toEncrypt, string securityKey, bool useHashing)
        {
            byte[] keyArray;
            Byte[] stringToEncrypt = UTF8Encoding.UTF8.GetBytes(toEncrypt); // Byte not String as Crypto Stream only works on bytes

            if (useHashing)
            {
                // Through Encrypt this method runs only with FIPS off, so hashing there always
                // means MD5. The SHA-256 path applies only to direct callers.
                if (GetIsFipsEnabled())
                {
                    keyArray = HashSHA256(securityKey);
                    // Triple DES takes a 16- or 24-byte key, so only the first 24 of the 32 digest
                    // bytes are kept. MD5 already gives 16.
                    var newArray = new byte[24];
                    Buffer.BlockCopy(keyArray, 0, newArray, 0, 24);
                    keyArray = newArray;
                }
                else
                {
                    //MD5
                    keyArray = HashSecurityKeyMD5(securityKey);
                }
            }
            else
                keyArray = UTF8Encoding.UTF8.GetBytes(securityKey);

            // Unhashed keys are used as raw UTF-8 bytes and must come to 16 or 24 bytes, or this
            // assignment throws. ECB with PKCS7 pads to whole 8-byte blocks, so 5 bytes encrypt to
            // 8 and 8 bytes to 16.
            var tdes = new TripleDESCryptoServiceProvider
            {
                Key = keyArray,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            var cTransform = tdes.CreateEncryptor();
            var resultArray = cTransform.TransformFinalBlock(stringToEncrypt, 0, stringToEncrypt.Length);
            tdes.Clear();

            // Return the encrypted bytes as a Base64 string.
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// DeCrypt a string using dual hash algo
        /// </summary>
        /// <param name="cipherString">Encrypted string</param>
        /// <param name="useHashing"></param>
        /// <param name="securityKey"></param>
        /// <returns>A decrypted string</returns>
        internal static string DecryptSHA256(string cipherString, string securityKey, bool useHashing)
        {
            byte[] keyArray;
            // Decryption succeeds only with the same key, useHashing value and FIPS state that
            // were used to encrypt.
            byte[] toDecryptArray = Convert.FromBase64String(cipherString);

            if (useHashing)
            {
                if (GetIsFipsEnabled())
                {
                    keyArray = HashSHA256(securityKey);
                    var newArray = new byte[24];
                    Buffer.BlockCopy(keyArray, 0, newArray, 0, 24);
                    keyArray = newArray;
                }
                else
                {
                    //MD5
                    keyArray = HashSecurityKeyMD5(securityKey);
                }
            }
            else
            {
                keyArray = UTF8Encoding.UTF8.GetBytes(securityKey);
            }

            //set the secret key for the tripleDES algorithm
            var tdes = new TripleDESCryptoServiceProvider
            {
                Key = keyArray,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            //transform the specified region of bytes array to resultArray
            ICryptoTransform cTransform = tdes.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(
                toDecryptArray, 0, toDecryptArray.Length);
            //Release resources held by TripleDes Encryptor
            tdes.Clear();
            //return the Clear decrypted Connection
            return UTF8Encoding.UTF8.GetString(resultArray);
        }

        /// <summary>
        /// Checks whether an input value is missing.
        /// </summary>
        /// <param name="inputValue">Input value</param>
        /// <returns>True if the input is null or empty else false.</returns>
        private static bool ValidateInput(string inputValue)
        {
            return String.IsNullOrEmpty(inputValue);
        }

        #endregion
    }
}
