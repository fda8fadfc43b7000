/*
 * Four license kinds whose implicit values run 0 to 3 in declaration order.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AdministratorConsole.Core.Models.DB
{
    public enum LicenseType
    {
        Host,
        Security,
        ODP,
        SpaceProgramming
    }
}
