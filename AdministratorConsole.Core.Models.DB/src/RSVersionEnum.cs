/*
 * Four server version tags, RS2012 through Revit2013Server, numbered 0 to 3 in order.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AdministratorConsole.Core.Models.DB
{
    public enum RSVersionEnum
    {
        RS2012,
        RS2013,
        Revit2012Server,
        Revit2013Server
    }
}
