/*
 * Declares reading, inserting and deleting ProjectMetric records, listed per project by integer
 * project id, with a separate Save call.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
	public interface IProjectMetricDataRepository
	{
		IList<ProjectMetric> GetAll(int projectId);

		ProjectMetric Get(int projectMetricId);

		ProjectMetric Insert(ProjectMetric projectMetric);

		bool Delete(ProjectMetric projectMetric);

		void Save();
	}
}
