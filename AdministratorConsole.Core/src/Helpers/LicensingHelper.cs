using System;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using log4net;
using VelbeDorReprise;

namespace AdministratorConsole.Core.Helpers
{
    /// <summary>
    /// Asks the licence manager (VelbeDor Reprise) for a product licence. The licence server is
    /// named by the machine environment variable DALRAFENLICENSE, as for the monitoring service.
    /// </summary>
    public static class LicensingHelper
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>The licensed product of the running application, set at start-up from its settings.</summary>
        public static string LicenseTypeSetting { get; set; }

        /// <summary>The code of the last granted checkout; unset while no licence is available.</summary>
        public static string AuthCode { get; private set; }

        /// <summary>Whether the product named by LicenseTypeSetting can be checked out.</summary>
        public static bool LicenseAvailable
        {
            get { return UserLicenseAvailable(LicenseTypeSetting); }
        }

        public static bool UserLicenseAvailable(string licenseType)
        {
            var licenseServer = Environment.GetEnvironmentVariable("DALRAFENLICENSE", EnvironmentVariableTarget.Machine)
                ?? Environment.GetEnvironmentVariable("DALRAFENLICENSE");
            if (string.IsNullOrWhiteSpace(licenseType) || string.IsNullOrWhiteSpace(licenseServer))
            {
                _Log.Error("UserLicenseAvailable(): no licence type or licence server (DALRAFENLICENSE) is set");
                return false;
            }
            try
            {
                var version = Assembly.GetExecutingAssembly().GetName().Version.Major.ToString();
                var code = LicenseManager.CheckOut(licenseType, version, 1, licenseServer, "", out LMHandle64 handle);
                if (code != 0)
                {
                    _Log.Info($"{licenseType}: {code} - {LicenseManager.GetErrorMessage(ref handle)}");
                    return false;
                }
                AuthCode = licenseType + "-" + handle.ExpirationDate;
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("UserLicenseAvailable(): Unable to check license", ex);
                return false;
            }
        }

        /// <summary>
        /// The licence type of a product name such as "DalrafenHost", "DalrafenHostLite" or
        /// "DalrafenSpaceProgramming"; Host when the name fits none.
        /// </summary>
        public static LicenseType GetLicenseType(string licenseTypeSetting)
        {
            var name = (licenseTypeSetting ?? string.Empty).Trim();
            if (name.StartsWith("Dalrafen", StringComparison.OrdinalIgnoreCase))
            {
                name = name.Substring("Dalrafen".Length);
            }
            foreach (LicenseType type in Enum.GetValues(typeof(LicenseType)))
            {
                if (name.StartsWith(type.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    return type;
                }
            }
            return LicenseType.Host;
        }
    }
}
