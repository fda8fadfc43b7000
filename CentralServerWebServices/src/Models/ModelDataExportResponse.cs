/*
 * Builds an export response by copying each ModelExport's id, id type, project id and export time
 * into a response entry, in list order, and attaching project info.
 */
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;

using System.Collections.Generic;

namespace CentralServerWebServices.Models
{
    public class ModelDataExportResponse
    {
        public ProjectInfoResponse ProjectInfo {get; set; }
        public List<ModelExportInfoResponse> ModelsInfo { get; set; } = new List<ModelExportInfoResponse>();

        public static ModelDataExportResponse MapFromModelDataExport(List<ModelExport> modelExports, string projectExternalId, string projectName)
        {
            ModelDataExportResponse modelDataExportResponse = new ModelDataExportResponse();
            // Here ProjectInfo.ProjectId holds the external project id string, while each entry's
            // ProjectId keeps the integer id from ModelExport.
            modelDataExportResponse.ProjectInfo = new ProjectInfoResponse { ProjectId = projectExternalId, ProjectName = projectName };
            // An empty list gives a response with project info and no entries.
            foreach (var modelExport in modelExports)
            {
                var exportModelResponse = new ModelExportInfoResponse
                {
                    DalrafenModelId = modelExport.DalrafenModelId,
                    ModelIdType = modelExport.ModelIdType,
                    ProjectId = modelExport.ProjectId,
                    LastExportDateTime = modelExport.LastExportDateTime
                };

                modelDataExportResponse.ModelsInfo.Add(exportModelResponse);
            }
            return modelDataExportResponse;
        }
    }
}
