using System;
using System.Linq;

namespace CentralServerWebServices.Models
{
    /// <summary>
    /// One model in an export request, identified either by DalrafenModelId or, when that is empty,
    /// by ModelExternalId.
    /// </summary>
    public class ModelExportInfoRequest
    {
        /// <summary>
        /// Dalrafen ModelId is sent by the Revit AddIn when exporting from a local Cache or Cloud model and when the model was
        /// first downloaded from a C4RV.
        /// </summary>
        public Guid DalrafenModelId { get; set; }

        /// <summary>
        /// ExternalId is sent when the Revit AddIn is exporting from a Revit Server model for the first time.
        /// </summary>
        public string ModelExternalId { get; set; }

        public string FullPath { get; set; }
        public DateTime LastExportDateTime { get; set; }

    }
}
