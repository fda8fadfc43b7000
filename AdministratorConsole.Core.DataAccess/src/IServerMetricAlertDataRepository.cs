/*
 * Declares listing, fetching by integer id, inserting and deleting by id for ServerMetricAlert
 * records, with a separate Save call.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
	public interface IServerMetricAlertDataRepository
	{
		ServerMetricAlert Get(int serverMetricAlertId);

		IList<ServerMetricAlert> GetAll();

		ServerMetricAlert Insert(ServerMetricAlert serverMetricAlert);

		bool Delete(int serverMetricAlertId);

		void Save();
	}
}
