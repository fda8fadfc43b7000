/*
 * Entity for one metric summary row: an integer key, metric text and a value, plus optional
 * creation time, model path, status and model size.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class FirmMetricGuidanceSummary : ODataModel
    {
        [Key]
        public Int32 Id { get; set; }
        public string Metric { get; set; }
        public DateTime? Created { get; set; }
        public string ModelPath { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Non-nullable, so a row built without a value holds 0.
        /// </summary>
        public double Value { get; set; }
        public double? ModelSize { get; set; }

        public FirmMetricGuidanceSummary()
        { }
    }
}
