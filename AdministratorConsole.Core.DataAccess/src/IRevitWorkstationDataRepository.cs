/*
 * Declares querying RevitWorkstation records, either all of them, by machine name and Revit
 * version, or by a list of add-in ids, plus single inserts and Save.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
	public interface IRevitWorkstationDataRepository
	{
		IList<RevitWorkstation> GetAll();

		IList<RevitWorkstation> GetAll(string machineName, string revitVersion);

		IList<RevitWorkstation> GetAllByRevitWorkstationAddinId(List<int> revitWorkstationAddinId);

		RevitWorkstation Insert(RevitWorkstation revitWorkstation);

		void Save();
	}
}
