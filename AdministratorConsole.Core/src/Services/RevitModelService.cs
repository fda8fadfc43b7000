/*
 * Resolves Revit Server models from an identifier that may be a Guid or a path, and stores the
 * performance metrics clients send for them. FindModel tries the Guid lookup first and falls back
 * to the path lookup, and both the public finder and the metric inserts use it. Both inserts go
 * through one private Insert, which adds a row per operation in a single data context and submits
 * them together, so an exception stores none of them and returns false.
 */
using System;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.Services
{
    /// <summary>The Revit Server models of projects, and the performance metrics clients send for them.</summary>
    public class RevitModelService
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string _databaseConnectionString;
        private readonly string _projectConnectionString;

        public RevitModelService(string databaseConnectionString, string projectConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
            _projectConnectionString = projectConnectionString;
        }

        /// <summary>
        /// When the Guid lookup returns null, the same text goes to the path lookup. A null from
        /// both means the model is unknown.
        /// </summary>
        private RevitServerModel FindModel(string modelIdentifier)
        {
            var repository = new RevitServerModelDataRepository(_databaseConnectionString, _projectConnectionString);
            return repository.LookupRevitServerModelByGuid(modelIdentifier) ?? repository.LookupRevitServerModelByPath(modelIdentifier);
        }

        /// <summary>
        /// Finds a model of a project by its Dalrafen model id or its path: its project's id, its own
        /// id and its stored path. False when no project's model matches.
        /// </summary>
        public bool FindModelByPath(string modelIdentifier, out int? projectId, out int revitServerModelId, out string modelPath)
        {
            // The out values are set before any lookup, so a false result leaves them as null, -1
            // and null. A model found without a ProjectId counts as not found.
            projectId = null;
            revitServerModelId = -1;
            modelPath = null;
            var model = FindModel(modelIdentifier);
            if (model == null || !model.ProjectId.HasValue)
            {
                return false;
            }
            projectId = model.ProjectId;
            revitServerModelId = model.Id;
            modelPath = model.Path;
            return true;
        }

        public RevitServerModel GetRevitServerModelByExternalId(string externalId)
        {
            // FirstOrDefault runs before the using block disposes the context. Null comes back
            // when no model has that ExternalId.
            using (var context = new RevitDataContext(_databaseConnectionString))
            {
                return context.RevitServerModels.FirstOrDefault(m => m.ExternalId == externalId);
            }
        }

        /// <summary>Records one timed operation on a model; a model no project tracks is kept as untracked.</summary>
        public bool InsertRevitPerformanceMetric(string sourceApplication, string revitUsername, string sourceIP, string modelIdentifier, string revitVersion,
            string operation, string fromMachine, string accelerator, long fileSize, float duration, DateTime dateCreated)
        {
            // The single operation and duration are wrapped as one-element arrays, and metrics is
            // null. Insert therefore stores the value as Duration for a tracked model and as
            // Metric for an untracked one: for example, duration 2.5 on an unknown model gives an
            // untracked row with Metric 2.5.
            return Insert(sourceApplication, revitUsername, sourceIP, modelIdentifier, revitVersion, new[] { operation }, fromMachine, accelerator, fileSize, new[] { duration }, null, dateCreated);
        }

        /// <summary>Records one metric per operation on a model (operations[i] measured metrics[i]).</summary>
        public bool InsertRevitPerformanceMetrics(string sourceApplication, string revitUsername, string sourceIP, string modelIdentifier, string revitVersion,
            string[] operations, string fromMachine, string accelerator, long fileSize, float[] metrics, DateTime dateCreated)
        {
            // Here durations is null, so tracked rows get Duration 0 and Metric metrics[i]. The
            // loop runs over operations, so a metrics array shorter than operations throws inside
            // the try, and the call returns false with nothing submitted.
            return Insert(sourceApplication, revitUsername, sourceIP, modelIdentifier, revitVersion, operations, fromMachine, accelerator, fileSize, null, metrics, dateCreated);
        }

        private bool Insert(string sourceApplication, string revitUsername, string sourceIP, string modelIdentifier, string revitVersion, string[] operations,
            string fromMachine, string accelerator, long fileSize, float[] durations, float[] metrics, DateTime dateCreated)
        {
            try
            {
                // The model is resolved once, outside the loop, so every operation of a call goes
                // to the same table, tracked or untracked.
                var model = FindModel(modelIdentifier);
                using (var context = new RevitDataContext(_databaseConnectionString))
                {
                    for (var i = 0; i < operations.Length; i++)
                    {
                        double? metric = metrics == null ? (double?)null : metrics[i];
                        // Only a model that was found and has a ProjectId gets a tracked row with
                        // its id, project and stored path. Otherwise the raw identifier is kept as
                        // the ModelPath of an untracked row.
                        if (model != null && model.ProjectId.HasValue)
                        {
                            context.RevitPerformances.InsertOnSubmit(new RevitPerformance
                            {
                                RevitUsername = revitUsername, ModelId = model.Id, ProjectId = model.ProjectId, ModelPath = model.Path, ModelSize = fileSize,
                                Duration = durations == null ? 0 : durations[i], Metric = metric, RevitVersion = revitVersion, Operation = operations[i],
                                FromMachine = fromMachine, Accelerator = accelerator, Created = dateCreated, SourceIP = sourceIP, SourceApplication = sourceApplication
                            });
                        }
                        else
                        {
                            context.UntrackedRevitPerformances.InsertOnSubmit(new UntrackedRevitPerformance
                            {
                                RevitUsername = revitUsername, ModelPath = modelIdentifier, ModelSize = fileSize, Metric = metric ?? (durations == null ? (double?)null : durations[i]),
                                RevitVersion = revitVersion, Operation = operations[i], FromMachine = fromMachine, Accelerator = accelerator, Created = dateCreated,
                                SourceIP = sourceIP, SourceApplication = sourceApplication
                            });
                        }
                    }
                    // All rows of the call are submitted together here. An exception before or
                    // during this point is caught below, logged with the identifier, and turned
                    // into false.
                    context.SubmitChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("InsertRevitPerformanceMetrics(" + modelIdentifier + "): unable to store the metrics", ex);
                return false;
            }
        }
    }
}
