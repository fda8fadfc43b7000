using System;

namespace Dalrafen.Tasks.Helpers
{
    /// <summary>
    /// The hourly service token the monitoring service sends to CentralServerWebServices, made the
    /// same way as the services' own SecurityHelper checks it (this hour, or one hour either side).
    /// </summary>
    public static class SecurityHelper
    {
        private static readonly string _passwordSalt = "PASSWORD_SALT_PLACEHOLDER";

        public static string GenerateServiceToken()
        {
            return GenerateServiceToken(0);
        }

        public static string GenerateServiceToken(int tweakHour)
        {
            string token = "SERVICE_TOKEN_SEED_PLACEHOLDER";
            DateTime time = DateTime.Now.ToUniversalTime().AddHours(tweakHour);
            return EncryptionHelper.HashToReadable(token + time.ToString("ddMMyyyyhh"), _passwordSalt);
        }
    }
}
