/*
 * One exported model's id, id type, integer project id and last export time.
 */
using System;

namespace CentralServerWebServices.Models
{
    public class ModelExportInfoResponse
    {
        public Guid DalrafenModelId { get; set; }
        public string ModelIdType { get; set; }
        public int ProjectId { get; set; }
        public DateTime LastExportDateTime { get; set; }
    }
}
