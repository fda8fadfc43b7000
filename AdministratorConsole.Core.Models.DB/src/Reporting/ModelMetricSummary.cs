using System;
using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One metric value of a model (the central ModelMetricSummary table); the feed's Id is
    /// ProjectId and ModelPath joined by an underscore.
    /// </summary>
    public class ModelMetricSummary : ODataModel
    {
        [Key]
        public string Id { get; set; }

        public int ProjectId { get; set; }

        public string ModelPath { get; set; }

        public string Metric { get; set; }

        public double? Value { get; set; }

        public DateTime? Created { get; set; }

        public double? ModelSize { get; set; }
    }
}
