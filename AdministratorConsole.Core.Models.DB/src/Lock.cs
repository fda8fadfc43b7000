/*
 * LockStatusType lists five lock states, and LockType separates Data locks from Permission locks.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AdministratorConsole.Core.Models.DB
{
    public enum LockStatusType
    {
        Locked,
        Unlocked,
        LockedInPath,
        free,
        ContainsLockedItems
    }

    public enum LockType
    {
        Data,
        Permission
    }
}
