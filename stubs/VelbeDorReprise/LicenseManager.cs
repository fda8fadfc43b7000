// Stand-in for the VelbeDor Reprise licence manager client (the RLM-based VelbeDorReprise.dll and
// its licence server), which can't be had. It always refuses: no product is ever checked out.
namespace VelbeDorReprise
{
    /// <summary>
    /// The handle of one checkout attempt: its status and, after a granted checkout, the expiry.
    /// </summary>
    public class LMHandle64
    {
        public int Status { get; internal set; }

        public string ErrorMessage { get; internal set; }

        public int DaysUntilExpiry { get; internal set; }

        public string ExpirationDate { get; internal set; }
    }

    public static class LicenseManager
    {
        /// <summary>The status of a refused checkout: no licence server can be reached.</summary>
        public const int NoLicenseServer = -103;

        /// <summary>
        /// Asks for <paramref name="count"/> licences of a product version; 0 means granted. This
        /// stand-in has no licence server behind it, so it refuses every request.
        /// </summary>
        public static int CheckOut(string product, string version, int count, string licenseServer, string options, out LMHandle64 handle)
        {
            handle = new LMHandle64
            {
                Status = NoLicenseServer,
                ErrorMessage = $"No licence for {product} v{version}: no licence server is available at '{licenseServer}'"
            };
            return handle.Status;
        }

        public static string GetErrorMessage(ref LMHandle64 handle)
        {
            return handle?.ErrorMessage ?? "";
        }
    }
}
