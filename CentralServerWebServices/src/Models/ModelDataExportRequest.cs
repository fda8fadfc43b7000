/*
 * Turns an incoming export request into ModelExport rows for a given project. An entry with an
 * empty DalrafenModelId gets its id from the Revit server model record found by its external id.
 * Other entries keep the id they sent. ToString renders the request as JSON.
 */
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models
{
    public class ModelDataExportRequest
    {
        public ProjectInfoRequest ProjectInfo {get; set; }
        public List<ModelExportInfoRequest> ModelsInfo { get; set; } = new List<ModelExportInfoRequest>();

        /// <summary>
        /// projectId comes from the caller, not from ProjectInfo, whose string ProjectId is not
        /// read here.
        /// </summary>
        public List<ModelExport> MapToModelDataExport(int projectId)
        {
            List<ModelExport> modelExports = new List<ModelExport>();
            foreach (var modelInfo in ModelsInfo)
            {
                // An empty DalrafenModelId means the model is known only by its external id, so the
                // id is looked up in the database instead.
                var exportModel = new ModelExport { DalrafenModelId =
                    modelInfo.DalrafenModelId == Guid.Empty
                    ? GetDalrafenModelIdByRevitServerModelExternalId(modelInfo.ModelExternalId)
                    : modelInfo.DalrafenModelId,
                    LastExportDateTime = modelInfo.LastExportDateTime,
                    ProjectId = projectId };

                modelExports.Add(exportModel);
            }

            return modelExports;
        }

        private Guid GetDalrafenModelIdByRevitServerModelExternalId(string externalId)
        {
            // A new service is built on every call, so a request with several external ids does
            // one database lookup per such model.
            var revitModelService = new RevitModelService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            return revitModelService.GetRevitServerModelByExternalId(externalId).DalrafenModelId;

        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
