/*
 * Defines data access for untracked server models and their performance metrics.
 */
using System.Collections.Generic;
using System.Data.Linq;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IUntrackedServerModelDataRepository
    {
        /// <summary>
        /// A model is found by its type together with its path.
        /// </summary>
        UntrackedServerModel Get(string modelType, string modelPath);
        IList<UntrackedServerModel> GetAll();
        UntrackedServerModel Insert(UntrackedServerModel untrackedServerModel);
        /// <summary>
        /// Takes a batch of metrics and returns nothing.
        /// </summary>
        void InsertUntrackedMetrics(IList<UntrackedRevitPerformance> metrics);
        void Save();
    }
}
