#pragma warning disable 1591

namespace AdministratorConsole.Core.Models.DB.SelvaTiaDataSetTableAdapters {
    
    
    public partial class TableAdapterManager : global::System.ComponentModel.Component {
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "16.0.0.0")]
        [global::System.ComponentModel.Browsable(false)]
        public int TableAdapterInstanceCount {
            get {
                int count = 0;
                if ((this._activityItemTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._additionalSQLUserTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._additionalWorkingFolderTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._allModelMetricSummaryTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._assetFieldAttributeTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._assignedProjectPluginSettingTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._browseLocationTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._browseLocationSettingTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._dalrafenOAuthTokenTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._companyTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._companyRevitUserTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._currentModelMetricSummaryTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._dataEditRuleTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._diagnosticChartTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._disabledPostTaskActionTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._externalAccessKeyTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._externalRevitModelsTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._favoriteProjectTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._fileFilterTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._firmMetricGuidanceTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._firmMetricGuidanceSummaryTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._folderPermissionTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._indexProjectValidationResultTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._installShieldTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._instantMessengerTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._localServerTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._localServerFileTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._logTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._modelChangeRequestTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._modelEventTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._modelMetricAlertTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._modelMetricSummaryTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._modelModelTagTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._modelTagTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._modelTagCategoryTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._modelTimeTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._oauthIdentifierTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._oauthTokenTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._officeTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._officeFallbackTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._paperSizeTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._pQ_AirTerminalsTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._preferredTaskProcessorTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._preferredTaskProcessorOfficeTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectAdministratorTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectAdministratorGroupTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectconfigTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectMetricTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectOAuthTokenTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectPluginTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectPluginMenuItemTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectPluginSettingTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectPluginSettingTemplateTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectPluginSettingValueTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectRevitFileTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectRevitUserTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectSettingTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectSettingCategoryTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectSyncTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectSyncLogTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectTagTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectTaskCoordinatorTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._projectTaskCoordinatorGroupTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._pwRevitPerformancePivotedTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._pwWanEventsTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._readOnlyUserGroupTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._readOnlyUsersTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._remoteProjectTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._revitContentTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._revitContentUsageTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._revitFileTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._revitPerformanceTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._revitServerModelsTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._revitUserTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._revitUserRoleTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._revitUserSessionTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._revitWarningTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._revitWorkstationTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._revitWorkstationAddinTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._sAMLAuthenticatedTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._sandboxLocationAccessTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._securityRuleTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._securityRuleCriteriaTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._securityRuleTrustedPathTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._serverDiagnosticTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._serverHealthPackageTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._serverMetricAlertTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._serverProcessTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._settingCategoriesTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._skyscraperProjectTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._skyscraperProjectModelTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._skyscraperProjectOAuthTokenTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._systemSettingsTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._tagTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._tagCategoryTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._taskActionParameterTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._taskLogTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._taskParametersTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._taskPluginsTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._taskProcessorTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._tasksTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._taskScheduleParameterTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._taskSchedulesTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._taskScheduleScriptTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._taskScheduleTimeSummaryTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._taskSequenceTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._taskServerGlobalSettingTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._taskServerMetricAlertTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._taskTimeSummaryTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._tEMP_TaskSchedulesTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._textAlternateTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._untrackedRevitPerformanceTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._untrackedServerModelTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._userGroupTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._userGroupProjectTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._userGroupRevitUserTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._userRoleTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._userSettingTableAdapter != null)) {
                    count = (count + 1);
                }
                if ((this._vpnSettingsTableAdapter != null)) {
                    count = (count + 1);
                }
                return count;
            }
        }
    }
}

#pragma warning restore 1591
