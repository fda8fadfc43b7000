/*
 * Declares access to ModelTime rows and their per-project summaries, with single and multiple
 * inserts and a separate Save.
 */
using log4net;
using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IModelTimeDataRepository
    {
        /// <summary>
        /// Returns ModelTimeSummary items. GetAll below returns the ModelTime rows themselves.
        /// </summary>
        IList<ModelTimeSummary> GetAllSummaries(int projectId);
        IList<ModelTime> GetAll(int projectId);
        ModelTime Insert(ModelTime time);
        /// <summary>
        /// Takes a list of times and returns nothing. Insert above returns the single entity.
        /// </summary>
        void InsertMultiple(IList<ModelTime> times);
        void Save();
    }
}
