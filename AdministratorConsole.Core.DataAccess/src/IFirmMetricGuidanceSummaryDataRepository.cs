/*
 * Declares access to FirmMetricGuidanceSummary rows, read all at once, per project or per project
 * and model path. It also offers inserts, several delete forms, a Save and a count.
 */
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using log4net;
using System.Collections.Generic;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IFirmMetricGuidanceSummaryDataRepository
    {
        IList<FirmMetricGuidanceSummary> GetAll();
        IList<FirmMetricGuidanceSummary> GetByProject(int projectId);
        IList<FirmMetricGuidanceSummary> GetByModel(int projectId, string modelPath);
        FirmMetricGuidanceSummary Insert(FirmMetricGuidanceSummary firmMetricGuidanceSummary);
        /// <summary>
        /// The list form of Insert returns a bool. The single form above returns the entity.
        /// </summary>
        bool Insert(IList<FirmMetricGuidanceSummary> firmMetricGuidanceSummaries);
        /// <summary>
        /// There are four delete forms: by source application, by id, by project and model path, or
        /// with no arguments.
        /// </summary>
        bool DeleteBySourceApplication(string sourceApplication);
        bool Delete(int firmMetricGuidanceId);
        bool Delete(int projectId, string modelPath);
        bool Delete();
        void Save();
        /// <summary>
        /// Count returns the number as an int.
        /// </summary>
        int Count();
    }
}
