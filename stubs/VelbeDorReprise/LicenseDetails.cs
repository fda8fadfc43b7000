// Stand-in for the licence details type of the VelbeDor Reprise licence manager client, which
// can't be had: it holds what the last granted checkout said about its expiry.
namespace VelbeDorReprise
{
    public class LicenseDetails
    {
        /// <summary>Days before expiry from which a warning is due.</summary>
        public const int WarningDays = 30;

        public bool IsSet { get; private set; }

        public int DaysUntilExpiration { get; private set; }

        public bool IsPermanent { get; private set; }

        public void Set(int daysUntilExpiration, bool isPermanent)
        {
            DaysUntilExpiration = daysUntilExpiration;
            IsPermanent = isPermanent;
            IsSet = true;
        }

        public bool NeedsExpirationWarning()
        {
            return IsSet && !IsPermanent && DaysUntilExpiration <= WarningDays;
        }
    }
}
