/*
 * Declares RevitWarning lookup by GUID string, listing and insertion, with Save taking the calling
 * method's name.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IRevitWarningDataRepository
    {
        RevitWarning Get(string warningGuid);

        IList<RevitWarning> GetAll();

        void Save(string callingMethod);

        void Insert(RevitWarning warning);
    }
}
