/*
 * Declares querying RevitWorkstationAddin records, optionally filtered by company and name, plus
 * deleting all of them for one workstation id and inserting a list.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
	public interface IRevitWorkstationAddinDataRepository
	{
		IList<RevitWorkstationAddin> GetAll();

		IList<RevitWorkstationAddin> GetAll(string company, string name);

		bool DeleteAll(int revitWorkstationId);

		bool Insert(List<RevitWorkstationAddin> revitWorkstationAddins);
	}
}
