using System;
using AdministratorConsole.Core.Helpers;
using Dalrafen.Tasks.Helpers;

namespace AdministratorConsole.Core.Helpers
{
    public static class SecurityHelper
    {
		private static readonly string _passwordSalt = "PASSWORD_SALT_PLACEHOLDER";
		private static readonly string _centralSecuritySalt = "CENTRAL_SECURITY_SALT_PLACEHOLDER";
		private static string KEYTRANSMIT = "TRANSMIT_KEY_PLACEHOLDER";

        //random password hash for other services
        public static string GeneratePassword(string password)
        {
            return EncryptionHelper.Hash(password, _passwordSalt);
        }

		//a reoccurring token used by services on different servers to talk to the central administrator
		public static string GenerateServiceToken()
		{
			string token = "SERVICE_TOKEN_SEED_PLACEHOLDER";
			DateTime time = DateTime.Now;
			time = time.ToUniversalTime();
			return EncryptionHelper.HashToReadable(token + time.ToString("ddMMyyyyhh"), _passwordSalt);
		}

		//a reoccurring token used by services shifted by the given number of hours,
		//so that small clock differences between servers are tolerated
		public static string GenerateServiceToken(int tweakHour)
		{
			string token = "SERVICE_TOKEN_SEED_PLACEHOLDER";
			DateTime time = DateTime.Now;
			time = time.ToUniversalTime();
			time = time.AddHours(tweakHour);
			return EncryptionHelper.HashToReadable(token + time.ToString("ddMMyyyyhh"), _passwordSalt);
		}

		//check whether the header token is the same as the generated token
		public static bool ServiceTokenValid(string headerToken)
		{
			if (TokensEqual(headerToken, GenerateServiceToken()))
			{
				return true;
			}
			if (TokensEqual(headerToken, GenerateServiceToken(+1)))
			{
				return true;
			}
			if (TokensEqual(headerToken, GenerateServiceToken(-1)))
			{
				return true;
			}
			return false;
		}

		//compares two tokens in time that does not depend on where they differ
		private static bool TokensEqual(string a, string b)
		{
			if (a == null || b == null)
			{
				return a == b;
			}
			int diff = a.Length ^ b.Length;
			for (int i = 0; i < a.Length && i < b.Length; i++)
			{
				diff |= a[i] ^ b[i];
			}
			return diff == 0;
		}

		//hashes the username+machinename+local machine name to identify the person visiting the central administrator
		public static string GenerateSecurityToken(string headerUsername, string headerMachineName)
		{
			return EncryptionHelper.HashToReadable(headerUsername.Trim().ToLower() + headerMachineName.Trim().ToLower() + Environment.MachineName, _centralSecuritySalt);
		}

		//each request will have a 'fake persona' of the computer that sent up the request
		//if this fake persona does not match the users [machine name], [username] and local [machine name],
		//the token is rejected.
		//This means that we are certain that a computer has sent up a service which requires a returned value/action. And the security token verifies it
		public static bool SecurityTokenValid(string headerUsername, string headerMachineName, string headerToken)
		{
			if (headerUsername == null || headerUsername.Trim().Length <= 0 || headerMachineName == null || headerMachineName.Trim().Length <= 0 || headerToken == null || headerToken.Trim().Length <= 0)
			{
				return false;
			}
			string token = EncryptionHelper.HashToReadable(headerUsername.Trim().ToLower() + headerMachineName.Trim().ToLower() + Environment.MachineName, _centralSecuritySalt);
			if (TokensEqual(token, headerToken))
			{
				return true;
			}
			return false;
		}

		public static string EncryptPassword(string clearText)
		{
			string salt = KEYTRANSMIT;
			return EncryptionHelper.Encrypt(clearText, salt, true);
		}

		public static string DecryptPassword(string clearText)
		{
			string salt = KEYTRANSMIT;
			return EncryptionHelper.Decrypt(clearText, salt, true);
		}
    }
}
