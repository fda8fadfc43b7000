/*
 * Lock states: year-stamped Locked values, transitional and inherited states, Error and
 * NotAvailable, then Locked_ combinations.
 */
namespace AdministratorConsole.Core.Models.DB
{
    public enum RevitLockStatus
    {
        Locked2015,
        Locked2016,
        Locked2017,
        Locked2018,
        Locked2019,
        Locked2020,
        Locked2021,
        Locked2022,
        Locked2023,
        Locked2024,
        Locked2025,
        /// <summary>
        /// Locked follows the eleven year values, so it is 11; adding a year before it renumbers
        /// everything after.
        /// </summary>
        Locked,
        Locking,
        Unlocked,
        Unlocking,
        LockedDescendents,
        LockedAncestors,
        Error,
        NotAvailable,
        Locked_Locked,
        Locked_Locking,
        Locked_Unlocked,
        Locked_Unlocking,
        Locked_HasLockedDescendent,
        Locked_HasLockedAncestor
    }
}
