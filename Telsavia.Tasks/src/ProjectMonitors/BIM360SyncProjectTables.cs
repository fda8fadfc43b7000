/*
 * Copies BIM360 projects and, when given, their model lists into the Skyscraper project and model
 * tables. sync inserts or updates one project row per BIM360 project. It then passes that
 * project's own models to synchDocuments, which inserts or updates each complete model and can
 * remove models that are no longer listed. The caller's error flag turns off the removal step, so
 * a failed or partial model search never deletes rows.
 */
using Telsavia.Tasks.Services;

using Dalrafen.SkyScraperApiProxy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Telsavia.Tasks.ProjectMonitors
{
    /// <summary>
    /// This class synchronizes the BIM360 v2.A projects and models to the Skyscraper database tables.
    /// </summary>
    internal static class BIM360SyncProjectTables
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This one has issues if the oAuth for the project doesn't have access to any models... 
        /// </summary>
        internal static void sync(string connectionString, IList<SkyScraperApiProject> projects, bool initialScan, IList<SkyScraperApiModel> documents = null, bool errorsOccurredInBIM360Api = false, int tokenIdentifier = 0)
        {
            // One service instance is used for every project in this call.
            var skyScraperService = new SkyscraperProjectService(connectionString);

            // Stage 1, we have to match up the projects
            _log.Debug(@"Syncronizing BIM360 projects...");
            foreach (var project in projects)
            {
                // Inserts a project row for a new external id, recording whether it was found in
                // the initial scan. Otherwise it updates the existing row, and only the update
                // also writes the project type.
                int? skyProjectId = null;
                var externalId = project.Id;

                var skyProject = skyScraperService.GetSkyscraperProject(externalId);

                if (skyProject == null)
                {
                    _log.Info(@"Found a new Skyscraper Project: " + project.Name + " on hub " + project.HubName);
                    var created = skyScraperService.InsertSkyscraperProject(externalId, project.HubName, project.Name, project.HubId, project.HubType, project.Region, initialScan);
                    skyProjectId = created.Id;
                }
                else
                {
                    skyScraperService.UpdateSkyscraperProject(skyProject.Id, externalId, project.HubName, project.Name, project.HubId, project.HubType, project.Region, project.ProjectType);
                    skyProjectId = skyProject.Id;
                }
                // When documents is null, only project rows are synced and models are left
                // untouched.
                if (documents != null)// this is optional on purpose
                {
                    if (skyProjectId != null)
                    {
                        // Filters the shared document list down to this project's models, and
                        // disables removal whenever the API reported errors.
                        synchDocuments(connectionString, (int)skyProjectId, project.Name, documents.Where(d => d.ProjectId == project.Id).ToList(), tokenIdentifier, !errorsOccurredInBIM360Api);
                    }
                    else
                    {
                        _log.Info(@"Unable to synch project " + project.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing for a non-positive project id or a null list; an empty list still reaches
        /// the removal step.
        /// </summary>
        private static void synchDocuments(string connectionString, int projectId, string projectName, IList<SkyScraperApiModel> projectDocs, int tokenIdentifier, bool removeDeletedModels = true)
        {
            if (projectId <= 0 || projectDocs == null)
            {
                return;
            }
            _log.Debug(@"Syncronizing BIM360 documents for project " + projectName);
            var skyScraperService = new SkyscraperProjectService(connectionString);

            var numAdded = 0;
            var numUpdated = 0;

            foreach (var d in projectDocs)
            {
                _log.Debug(@"Checking we have all the required fields to insert the model");
                // A model missing any of id, name, size, version or MIME type is skipped and
                // counted nowhere.
                if (!string.IsNullOrEmpty(d.Id) &&
                    !string.IsNullOrEmpty(d.Name) &&
                    !string.IsNullOrEmpty(d.Size) &&
                    !string.IsNullOrEmpty(d.Version) &&
                    !string.IsNullOrEmpty(d.MimeType))
                {
                    _log.Debug(@"All the required fields are found for " + d.Name);
                    var size = (long)0;
                    var version = 0;
                    try
                    {
                        // A size or version that does not parse as a number skips just that model,
                        // so one bad entry does not stop the rest.
                        size = long.Parse(d.Size);
                    }
                    catch (Exception exc)
                    {
                        _log.Info(@"GetDocumentJSON() Unable to parse modelSize to long", exc);
                        continue;
                    }
                    try
                    {
                        version = int.Parse(d.Version);
                    }
                    catch (Exception exc)
                    {
                        _log.Info(@"GetDocumentJSON() Unable to parse modelVersion to int", exc);
                        continue;
                    }
                    // file name
                    _log.Debug(@"Synching document " + d.Name);
                    // Item2 of the result tells whether the model was inserted or updated; any
                    // other value counts as neither.
                    var modelRes = skyScraperService.SyncSkyscraperProject(projectId, tokenIdentifier, d.Id, d.Name, size, version, d.Created, d.LastUpdated, d.Guid, d.ProjectGuid, d.FolderPath, d.MimeType, d.FolderId);
                    if (modelRes.Item2 == SkyscraperProjectService.DatabaseUpdateType.DE_NEWMODEL)
                    {
                        numAdded++;
                    }
                    else if (modelRes.Item2 == SkyscraperProjectService.DatabaseUpdateType.DE_UPDATEMODEL)
                    {
                        numUpdated++;
                    }
                }
                else
                {
                    _log.Debug(@"All the required fields were not found");
                }
            }

            var numRemoved = 0;

            if (removeDeletedModels)
            {
                // Removal compares against the full projectDocs list, including models skipped
                // above for missing or unparsable fields.
                numRemoved = skyScraperService.RemoveDeletedProjectModels(projectId, projectDocs, tokenIdentifier);
            }

            // Logs the summary only when something changed, to keep routine scans quiet.
            if (numRemoved > 0 || numAdded > 0 || numUpdated > 0)
            {
                _log.Info($@"Completed BIM360 API to BIM360 models sync for {projectName}: There are {numAdded} new, {numUpdated} updated, and {numRemoved} removed models.");
            }
        }
    }
}
