/*
 * Runs a configurable set of automatic tagging passes against the database named by one connection
 * string. The four flags given at construction decide which passes run. CheckForTags runs them in
 * a fixed order: project type, Revit version, office, then new projects. Each pass builds its own
 * DataServices.TagService, calls one method on it, and logs the count that method returns.
 */
using System;
using System.Data.SqlClient;
using log4net;

namespace Telsavia.Tasks
{
    internal class AutoTagCreator
    {
        /// <summary>
        /// One logger for every instance, named after the declaring type.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly string _connStr;
        private readonly bool _tagProjectType;
        private readonly bool _tagRevitVersion;
        private readonly bool _tagOffice;
        private readonly bool _tagNew;

        public AutoTagCreator(string connStr, bool tagProjectType, 
            bool tagRevitVersion, bool tagOffice, bool tagNew)
        {
            this._connStr = connStr;
            this._tagProjectType = tagProjectType;
            this._tagRevitVersion = tagRevitVersion;
            this._tagOffice = tagOffice;
            this._tagNew = tagNew;
        }

        /// <summary>
        /// Always returns true; no exception from the TagService calls is caught here, so a failing
        /// pass stops the later ones and propagates to the caller.
        /// </summary>
        public Boolean CheckForTags()
        {
            checkProjectType();
            checkProjectVersions();
            checkOffice();
            checkNew();

            return true;
        }

        private void checkNew()
        {
            // Each pass returns early when its flag is false, before any logging or database work.
            if (!this._tagNew)
                return;

            _log.Info("Checking New Projects tags.");
            // A new TagService is created per pass from the stored connection string; no service
            // instance is shared between passes.
            var ts = new DataServices.TagService(this._connStr);
            var newProjTagCount = ts.UpdateNewProjectTags();
            // A zero or negative count is not logged, so only the "Checking" line appears for a
            // pass that changed nothing.
            if (newProjTagCount > 0)
            {
                _log.Info($"Added {newProjTagCount} New Project tags.");
            }
        }

        private void checkProjectVersions()
        {
            if (!this._tagRevitVersion)
                return;

            _log.Info("Checking Revit Version tags.");
            var ts = new DataServices.TagService(this._connStr);
            var revitVersionTagCount = ts.AddRevitVersionTags();
            if (revitVersionTagCount > 0)
            {
                _log.Info($"Added {revitVersionTagCount} Project Revit Version tags.");
            }
        }

        private void checkProjectType()
        {
            if (!this._tagProjectType)
                return;

            _log.Info("Checking Project Type tags.");
            var ts = new DataServices.TagService(this._connStr);
            var projTypeTagCount = ts.AddProjectTypeTags();
            if (projTypeTagCount > 0)
            {
                _log.Info($"Added {projTypeTagCount} Project Type tags.");
            }
        }

        private void checkOffice()
        {
            if (!this._tagOffice)
                return;

            _log.Info("Checking Office tags.");
            var ts = new DataServices.TagService(this._connStr);
            var projOfficeTagCount = ts.AddOfficeTags();
            if (projOfficeTagCount > 0)
            {
                _log.Info($"Added {projOfficeTagCount} Office tags.");
            }
        }

        /// <summary>
        /// Factory with exactly the constructor's arguments.
        /// </summary>
        public static AutoTagCreator GetAutoTagCreator(string connStr, bool tagProjectType,
            bool tagRevitVersion, bool tagOffice, bool tagNew)
        {
            return new AutoTagCreator(connStr, tagProjectType, tagRevitVersion, tagOffice, tagNew);
        }
    }
}
