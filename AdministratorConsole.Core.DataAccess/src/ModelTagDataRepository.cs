using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public class ModelTagDataRepository : IModelTagDataRepository
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;

        public ModelTagDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        public ModelTagDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        public IList<ModelTag> GetAll()
        {
            try
            {
                return _dbContext.ModelTags.ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("Error retrieving all tags.", ex);
                throw;
            }
        }

        public void Apply(int? projectId, int modelId, string modelPath, IList<string> tags)
        {
            try
            {
                // projectId must have a value; a null projectId throws here and is only logged by
                // the catch below, so nothing is applied.
                var existingClassificationModelTags = _dbContext.ModelModelTags.Where(t => t.ProjectId == projectId.Value
                                                                                 && t.ModelPath == modelPath).ToList();
                // Only the first Classification tag found is considered; its ModelTagId is compared
                // against the matched Classification ModelTag Id.
                var existingClassificationModelTag = existingClassificationModelTags.FirstOrDefault(t => t.ModelTag.ModelTagCategory.Name == "Classification");

                bool containsChange = false;
                foreach (var tagName in tags)
                {
                    // Tag names match case-insensitively on either InternalName or Value; the
                    // first match wins if both columns could match.
                    var match = _dbContext.ModelTags.FirstOrDefault(t => t.InternalName.ToUpper() == tagName.ToUpper() ||
                                                                         t.Value.ToUpper() == tagName.ToUpper());
                    if (match == null)
                    {
                        // An unknown tag aborts the whole call before Save, so earlier tags in the
                        // list are not written either.
                        throw new ArgumentException("The Model Tag: " + tagName + " does not exist");
                    }

                    //check to see if existing class tags need to be updated.
                    if (existingClassificationModelTag != null && match.ModelTagCategory.Name == "Classification"
                        && match.Id != existingClassificationModelTag.ModelTagId)
                    {
                        containsChange = true;
                        _dbContext.ModelModelTags.DeleteOnSubmit(existingClassificationModelTag);
                        _dbContext.ModelModelTags.InsertOnSubmit(new ModelModelTag
                        {
                            ModelId = modelId,
                            ProjectId = projectId.Value,
                            ModelPath = modelPath,
                            ModelTagId = match.Id
                        });
                    }
                    else if (existingClassificationModelTags.Any(t => t.ModelTagId == match.Id) == false)
                    {
                        _dbContext.ModelModelTags.InsertOnSubmit(new ModelModelTag
                        {
                            ModelId = modelId,
                            ProjectId = projectId.Value,
                            ModelPath = modelPath,
                            ModelTagId = match.Id
                        });
                        containsChange = true;
                    }
                }

                // Changes are only submitted when something was queued, so an empty or unchanged
                // tag list makes no database call.
                if (containsChange)
                {
                    Save();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; callers cannot tell whether the tags were
                // applied.
                _Log.Error("Apply(): An exception occured Applying tags to " + modelPath, ex);
            }
        }

        /// <summary>
        /// Submit all changes in any child as a single transaction
        /// </summary>
        public void Save()
        {
            _dbContext.SubmitChanges();
        }


    }
}
