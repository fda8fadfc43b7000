/*
 * Three change states, numbered 0 to 2 in declaration order: Created, Accepted, Rejected.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AdministratorConsole.Core.Models.DB
{
    public enum ChangeStatus
    {
        Created,
        Accepted,
        Rejected
    }
}
