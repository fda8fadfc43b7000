/*
 * Defines a read of Revit commands between a start date and an end date.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess.Interfaces
{
    public interface IRevitCommandDataRepository
    {
        IList<RevitCommand> GetCommands(DateTime startDate, DateTime endDate);
    }
}
