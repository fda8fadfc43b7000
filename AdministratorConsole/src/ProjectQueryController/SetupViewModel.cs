/*
 * Feeds the project query setup page with table names, sync records, indexing settings and the
 * database size, and decides whether to warn that a SQL Server Express database is nearing its
 * limit. ShowWarningDb calls ThresholdDbExceeded, which goes on only for an Express edition
 * string. It then reads DatabaseSize in megabytes through TryParseCurrentDbSizeInMegabytes and
 * compares that size plus ThresholdDb with MaxExpressDbSize. GetProjectQueryTablesViewModel passes
 * TableNames and ProjectSyncs to the tables partial, so TableNames must be set before it is
 * called.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.ProjectQueryController.Partials;
using AdministratorConsole.Models.Shared.MenuNavigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace AdministratorConsole.Models.ProjectQueryController
{
    public class SetupViewModel
    {
        #region FIELDS

        const string EXPRESS_EDITION = "Express Edition";
        const string GIGABYTES = "GB";
        const string WARNING_MAX_DB_SIZE_MESSAGE = "The database size is close to the maximum size for SQL Server Express Edition (10GB).";
        #endregion
        #region CONTRUCTORS

        public SetupViewModel ( )
        {
            ProjectSyncs = new List<ProjectSync>( );
        }

        #endregion

        #region PROPERTIES
        public string DatabaseSize
        {
            get;
            set;
        }
        public string[] TableNames
        {
            get;
            set;
        }

        public IList<ProjectSync> ProjectSyncs
        {
            get;
            set;
        }

        public bool IsIndexingActive
        {
            get;
            set;
        }

        public bool IsIndexingOngoing
        {
            get;
            set;
        }

        public string IndexingScheduleHour
        {
            get;
            set;
        }

        public string IndexingStatus
        {
            get;
            set;
        }

        public decimal MaxExpressDbSize
        {
            get;
            set;
        }

        public decimal ThresholdDb
        {
            get;
            set;
        }

        public bool IsExpressEdition
        {
            get
            {
                // The edition must contain "Express Edition" with exact case, and a null or blank
                // edition counts as not Express.
                return !String.IsNullOrWhiteSpace ( SqlServerEdition ) && SqlServerEdition.Contains ( EXPRESS_EDITION );
            }
        }

        public string LastExecutionDurationMessage
        {
            get;
            set;
        }

        public string SqlServerEdition
        {
            get;
            set;
        }

        public List<SelectListItem> IndexingStatuses
        {
            get;
            set;
        }

        public List<SelectListItem> IndexingScheduleHours
        {
            get;
            set;
        }

        public MenuNavigationModel MenuNavigationModel
        {
            get;
            set;
        }

        public bool ShowWarningDb
        {
            get
            {
                // Computed on every read, so it reflects the current DatabaseSize, threshold and
                // limit.
                return ThresholdDbExceeded ( );
            }
        }

        public string WarningMaxDbSizeMessage
        {
            get
            {
                return WARNING_MAX_DB_SIZE_MESSAGE;
            }
        }


        #endregion

        #region DATA RETRIEVAL
        public ProjectQueryTablesViewModel GetProjectQueryTablesViewModel ( )
        {
            return new ProjectQueryTablesViewModel ( TableNames, ProjectSyncs );
        }

        /// <summary>
        /// Returns false when the edition is not Express or the size fails to parse. For example,
        /// "9.5 GB" is 9728 MB, and with ThresholdDb 500 and MaxExpressDbSize 10240 the sum 10228
        /// does not exceed the limit, so no warning shows.
        /// </summary>
        private bool ThresholdDbExceeded()
        {
            bool parseSucessful = false;

            if ( !IsExpressEdition )
            {
                return parseSucessful;
            }

            decimal dbSize;
            parseSucessful = TryParseCurrentDbSizeInMegabytes ( out dbSize );

            if (parseSucessful)
            {
                // The parse flag is reused as the result, so a failed parse also means no warning.
                parseSucessful = ( dbSize + ThresholdDb ) > MaxExpressDbSize;
            }

            return parseSucessful;
        }

        private bool TryParseCurrentDbSizeInMegabytes(out decimal dbSize)
        {
            // dbSize stays 0 whenever parsing fails, since an out parameter must be assigned.
            dbSize = default ( decimal );

            bool parseSucessful = false;
            // Expects exactly a number and a unit, such as "850 MB". RemoveEmptyEntries drops
            // extra spaces, and any other token count returns false.
            string[] dbSizeItems = DatabaseSize.Split ( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );

            if ( dbSizeItems.Length == 2 )
            {
                // decimal.TryParse uses the current culture, so the decimal separator accepted
                // depends on it.
                parseSucessful = decimal.TryParse ( dbSizeItems[ 0 ], out dbSize );

                // Only "GB", in any case, is scaled by 1024 to reach megabytes, and any other unit
                // leaves the number unchanged.
                if ( parseSucessful && string.Compare ( dbSizeItems[ 1 ], GIGABYTES, true ) == 0 )
                {
                    dbSize = dbSize * 1024;
                }
            }

            return parseSucessful;
        }

        #endregion
    }
}
