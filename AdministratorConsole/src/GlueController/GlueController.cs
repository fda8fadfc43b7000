/*
 * Builds the models for the Glue settings and index pages. EditViewModel keeps raw ProjectSetting
 * rows in GlueSettings and exposes each known setting through a read-only property that finds its
 * row by trimmed, lower-cased name, so no separate copy of the values has to be kept in step.
 * Three of those properties decrypt the stored value on every read. IndexViewModel is a plain
 * holder of schedules, models and a selected model id.
 */
using VelbeDor.GlueAdapter;
using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Factories;
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Properties;

namespace AdministratorConsole.Models.GlueController
{
    public class EditViewModel
    {
        /// <summary>
        /// GlueSettings, GlueProjects and TaskSchedules start empty; SelectedProject, AllProjects
        /// and the other references stay null until set.
        /// </summary>
        public EditViewModel()
        {
            GlueSettings = new List<ProjectSetting>();
            GlueProjects = new List<GlueProject>();
            TaskSchedules = new List<TaskSchedule>();
        }

        public Project SelectedProject { get; set; }
        public RevitUser CurrentRevitUser { get; set; }
        public LicenseType LicenseType { get; set; }
        public IList<Project> AllProjects { get; set; }
        public IList<ProjectSetting> GlueSettings { get; set; }
        public IList<TaskSchedule> TaskSchedules { get; set; }        
        public MenuNavigationModel MenuNavigationModel { get; set; }

        /// <summary>
        /// Matches a setting named "useglue" after trimming and lower-casing, so " UseGlue " counts
        /// too. Boolean.Parse accepts "true" or "false" in any case, so "TRUE" gives true, while
        /// "yes", "1" or a null value throw and are caught as false; a missing row also gives
        /// false. If two rows match, SingleOrDefault throws outside the try block.
        /// </summary>
        public bool UseGlue
        {
            get
            {
                var useGlue = GlueSettings.SingleOrDefault(gs => gs.Name.Trim().ToLower() == "useglue");

                if (useGlue != null)
                {
                    try
                    {
                        return Boolean.Parse(useGlue.Value);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }

                return false;
            }
        }
        /// <summary>
        /// Each string getter here follows one pattern: the single row whose trimmed, lower-cased
        /// name equals the key supplies the value, no matching row gives string.Empty, and two
        /// matching rows make SingleOrDefault throw.
        /// </summary>
        public string Server
        {
            get
            {
                var setting = GlueSettings.SingleOrDefault(gs => gs.Name.Trim().ToLower() == "server");

                if (setting != null)
                {
                    return setting.Value;
                }

                return string.Empty;
            }
        }
        public string ViewerURL
        {
            get
            {
                var setting = GlueSettings.SingleOrDefault(gs => gs.Name.Trim().ToLower() == "viewerurl");

                if (setting != null)
                {
                    return setting.Value;
                }

                return string.Empty;
            }
        }
        /// <summary>
        /// Stored encrypted; each read decrypts the value with EncryptionHelper and
        /// Settings.Default.PasswordAppend, so callers get plain text while the row itself is left
        /// unchanged.
        /// </summary>
        public string APIKey
        {
            get
            {
                var setting = GlueSettings.SingleOrDefault(gs => gs.Name.Trim().ToLower() == "apikey");

                if (setting != null)
                {
                    return EncryptionHelper.Decrypt(setting.Value, Settings.Default.PasswordAppend, true);
                }

                return string.Empty;
            }
        }
        /// <summary>
        /// Decrypted on every read like APIKey; a missing row yields an empty string without
        /// calling Decrypt.
        /// </summary>
        public string SecretKey
        {
            get
            {
                var setting = GlueSettings.SingleOrDefault(gs => gs.Name.Trim().ToLower() == "secretkey");

                if (setting != null)
                {
                    return EncryptionHelper.Decrypt(setting.Value, Settings.Default.PasswordAppend, true);
                }

                return string.Empty;
            }
        }
        public string UserID
        {
            get
            {
                var setting = GlueSettings.SingleOrDefault(gs => gs.Name.Trim().ToLower() == "userid");

                if (setting != null)
                {
                    return setting.Value;
                }

                return string.Empty;
            }
        }
        /// <summary>
        /// Decrypted per read like APIKey and SecretKey, whereas UserID, CompanyId and ProjectId
        /// are returned as stored.
        /// </summary>
        public string Password
        {
            get
            {
                var setting = GlueSettings.SingleOrDefault(gs => gs.Name.Trim().ToLower() == "password");

                if (setting != null)
                {
                    return EncryptionHelper.Decrypt(setting.Value, Settings.Default.PasswordAppend, true);
                }

                return string.Empty;
            }
        }
        public string CompanyId
        {
            get
            {
                var setting = GlueSettings.SingleOrDefault(gs => gs.Name.Trim().ToLower() == "companyid");

                if (setting != null)
                {
                    return setting.Value;
                }

                return string.Empty;
            }
        }
        public string ProjectId
        {
            get
            {
                var setting = GlueSettings.SingleOrDefault(gs => gs.Name.Trim().ToLower() == "projectid");

                if (setting != null)
                {
                    return setting.Value;
                }

                return string.Empty;
            }
        }
        /// <summary>
        /// Starts as an empty list; unlike the settings above it is stored, not derived from
        /// GlueSettings.
        /// </summary>
        public IList<GlueProject> GlueProjects { get; set; }        
    }

    /// <summary>
    /// Index page model; TaskSchedules and GlueModels start empty, while ModelId and GlueURL stay
    /// null until set.
    /// </summary>
    public class IndexViewModel
    {
        public IndexViewModel()
        {
            TaskSchedules = new List<TaskSchedule>();
            GlueModels = new List<GlueModel>();
        }

        public Project SelectedProject { get; set; }
        public RevitUser CurrentRevitUser { get; set; }
        public LicenseType LicenseType { get; set; }
        public IList<TaskSchedule> TaskSchedules { get; set; }
        public IList<GlueModel> GlueModels { get; set; }
        public string ModelId { get; set; }
        public string GlueURL { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
    }
}
