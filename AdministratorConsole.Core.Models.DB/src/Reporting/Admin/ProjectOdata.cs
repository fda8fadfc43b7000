/*
 * A plain data class with one auto-property per field and no logic or change tracking. The
 * nullable properties (DateCreated, LocationLat, LocationLong, OfficeId) can stay empty. The bool
 * and int properties always hold a value, false or 0 when never set, so for them an unset value
 * cannot be told apart from a real one.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.Core.Models.DB.Reporting.Admin
{
    /// <summary>
    /// A project (Project row) as the admin feed serves it.
    /// </summary>
    public class ProjectOdata
    {
        /// <summary>
        /// Key from DataAnnotations marks Id as the entity key, so the feed addresses a single
        /// project by this value.
        /// </summary>
        [Key]
        public int Id { get; set; }

        public string ExternalId { get; set; }

        public string Name { get; set; }

        public string Number { get; set; }

        public string ProjectDatabase { get; set; }

        public string GlobalMessage { get; set; }

        public DateTime? DateCreated { get; set; }

        public string CreatedBy { get; set; }

        public string RevitServerVersion { get; set; }

        public string WorkingFolder { get; set; }

        public string ExternalWorkingFolder { get; set; }

        public bool DatabaseReady { get; set; }

        public string Location { get; set; }

        public decimal? LocationLat { get; set; }

        public decimal? LocationLong { get; set; }

        public string ExternalProjectId { get; set; }

        public string ExternalProjectRevitVersion { get; set; }

        public string ViewerVersion { get; set; }

        public string ProjectExternalDatasource { get; set; }

        public bool RemoteMonitored { get; set; }

        public string RemoteMachine { get; set; }

        public bool Active { get; set; }

        public bool IsSecure { get; set; }

        public int? OfficeId { get; set; }
    }
}
