/*
 * Produces a password value through SecurityHelper.GeneratePassword, either from the caller's own
 * non-blank password or, when that is blank, from eight random uppercase letters drawn from a
 * cryptographic random number generator.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.DirectoryServices.AccountManagement;

namespace AdministratorConsole.Core.Helpers
{
    public class RevitUserHelper
    {
        private static log4net.ILog _Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static string GeneratePassword(string password)
        {
            //validate if a password is provided
            if (password.Trim().Length > 0)
            {
                return SecurityHelper.GeneratePassword(password);
            }

            var generatedPassword = new StringBuilder();

            //password will be 8 characters randomly generated values between A-Z
            using (var rng = RandomNumberGenerator.Create())
            {
                var buffer = new byte[4];
                for (int count = 0; count < 8; count++)
                {
                    rng.GetBytes(buffer);
                    uint value = BitConverter.ToUInt32(buffer, 0);
                    // The 32-bit random value is reduced to 0–25 and offset from 'A', so a value
                    // of 27 gives 1 and the letter 'B'.
                    char newChar = (char)('A' + (int)(value % 26));
                    generatedPassword.Append(newChar);
                }
            }

            // Only SecurityHelper's result is returned; the random plaintext letters are not
            // returned to the caller.
            return SecurityHelper.GeneratePassword(generatedPassword.ToString());
        }
    }
}
