/*
 * Declares appending RevitUserSession records and reading back those within a chosen start and end
 * date range.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IRevitUserSessionDataRepository
    {
        IList<RevitUserSession> GetAll(DateTime selectedStartDate, DateTime selectedEndDate);

        RevitUserSession Insert(RevitUserSession revitUserSession);
    }
}
