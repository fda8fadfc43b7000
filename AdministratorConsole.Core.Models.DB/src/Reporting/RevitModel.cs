/*
 * Entity for one exported Revit model, keyed by an integer Id that the reporting entities store as
 * ModelRefId. It records name, path, units, last export time and optional location values, and
 * carries its Level rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class RevitModel : ODataModel
    {
        [Key]
        public int Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }
        /// <summary>
        /// The property is not virtual, so proxy-based lazy loading cannot fill it; the levels must
        /// be loaded together with the model.
        /// </summary>
        public ICollection<Level> Levels { get; set; }

        public double? Xcoord { get; set; }

        public double? Ycoord { get; set; }

        public double? Zcoord { get; set; }

        public double? Angle { get; set; }

        /// <summary>
        /// The Display values are separate columns, and nothing here derives them from the raw
        /// coordinates or angle.
        /// </summary>
        public double? XcoordDisplay { get; set; }

        public double? YcoordDisplay { get; set; }

        public double? ZcoordDisplay { get; set; }

        public double? AngleDisplay { get; set; }

        public DateTime? LastExport { get; set; }

        public string Units { get; set; }

        public double? SurveyPositionX { get; set; }

        public double? SurveyPositionY { get; set; }

        public double? SurveyPositionZ { get; set; }
        public double? ProjectBaseX { get; set; }
        public double? ProjectBaseY { get; set; }
        public double? ProjectBaseZ { get; set; }

        public RevitModel()
        { }
    }
}
