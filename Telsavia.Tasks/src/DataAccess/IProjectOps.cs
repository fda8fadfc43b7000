/*
 * Declares one operation that returns integers filtered by a project-type string.
 */
using System.Collections.Generic;

namespace Telsavia.Tasks.DataAccess {
    internal interface IProjectOps {
        List<int> GetFilteredList(string projectType);
    }
}
