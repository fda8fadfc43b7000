/*
 * Declares reading all ModelTag rows and applying a set of tags to one model, with a separate
 * Save.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IModelTagDataRepository
    {
        IList<ModelTag> GetAll();
        /// <summary>
        /// Takes a nullable project id, the model's id and path, and the tag strings as a list.
        /// </summary>
        void Apply(int? projectId, int modelId, string modelPath, IList<string> tags);
        void Save();
    }
}
