/*
 * Declares a single read-only query returning RevitContent records as a list.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IRevitContentDataRepository
    {
        IList<RevitContent> GetAll();
    }
}
