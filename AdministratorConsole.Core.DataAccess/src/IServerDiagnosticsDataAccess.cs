/*
 * Declares reading ServerDiagnostic records for a list of health package ids, and listing metrics
 * as strings.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
	public interface IServerDiagnosticsDataAccess
	{
		IList<ServerDiagnostic> GetAllByServerDiagnostics(List<int> serverHealthPackageIds);

		IList<string> GetAllMetrics();
	}
}
