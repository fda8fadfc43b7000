namespace AdministratorConsole.Core.Models.DB.SelvaTiaDataSetTableAdapters {
    public partial class TableAdapterManager : global::System.ComponentModel.Component {
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "16.0.0.0")]
        [global::System.ComponentModel.EditorAttribute("Microsoft.VSDesigner.DataSource.Design.TableAdapterManagerPropertyEditor, Microsoft.VSD" +
            "esigner, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", "System.Drawing.Design.UITypeEditor")]
        public UserSettingTableAdapter UserSettingTableAdapter {
            get {
                return this._userSettingTableAdapter;
            }
            set {
                this._userSettingTableAdapter = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "16.0.0.0")]
        [global::System.ComponentModel.EditorAttribute("Microsoft.VSDesigner.DataSource.Design.TableAdapterManagerPropertyEditor, Microsoft.VSD" +
            "esigner, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", "System.Drawing.Design.UITypeEditor")]
        public VpnSettingsTableAdapter VpnSettingsTableAdapter {
            get {
                return this._vpnSettingsTableAdapter;
            }
            set {
                this._vpnSettingsTableAdapter = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "16.0.0.0")]
        public bool BackupDataSetBeforeUpdate {
            get {
                return this._backupDataSetBeforeUpdate;
            }
            set {
                this._backupDataSetBeforeUpdate = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "16.0.0.0")]
        [global::System.ComponentModel.Browsable(false)]
        public global::System.Data.IDbConnection Connection {
            get {
                if ((this._connection != null)) {
                    return this._connection;
                }
                if (((this._activityItemTableAdapter != null) 
                            && (this._activityItemTableAdapter.Connection != null))) {
                    return this._activityItemTableAdapter.Connection;
                }
                if (((this._additionalSQLUserTableAdapter != null) 
                            && (this._additionalSQLUserTableAdapter.Connection != null))) {
                    return this._additionalSQLUserTableAdapter.Connection;
                }
                if (((this._additionalWorkingFolderTableAdapter != null) 
                            && (this._additionalWorkingFolderTableAdapter.Connection != null))) {
                    return this._additionalWorkingFolderTableAdapter.Connection;
                }
                if (((this._allModelMetricSummaryTableAdapter != null) 
                            && (this._allModelMetricSummaryTableAdapter.Connection != null))) {
                    return this._allModelMetricSummaryTableAdapter.Connection;
                }
                if (((this._assetFieldAttributeTableAdapter != null) 
                            && (this._assetFieldAttributeTableAdapter.Connection != null))) {
                    return this._assetFieldAttributeTableAdapter.Connection;
                }
                if (((this._assignedProjectPluginSettingTableAdapter != null) 
                            && (this._assignedProjectPluginSettingTableAdapter.Connection != null))) {
                    return this._assignedProjectPluginSettingTableAdapter.Connection;
                }
                if (((this._browseLocationTableAdapter != null) 
                            && (this._browseLocationTableAdapter.Connection != null))) {
                    return this._browseLocationTableAdapter.Connection;
                }
                if (((this._browseLocationSettingTableAdapter != null) 
                            && (this._browseLocationSettingTableAdapter.Connection != null))) {
                    return this._browseLocationSettingTableAdapter.Connection;
                }
                if (((this._dalrafenOAuthTokenTableAdapter != null) 
                            && (this._dalrafenOAuthTokenTableAdapter.Connection != null))) {
                    return this._dalrafenOAuthTokenTableAdapter.Connection;
                }
                if (((this._companyTableAdapter != null) 
                            && (this._companyTableAdapter.Connection != null))) {
                    return this._companyTableAdapter.Connection;
                }
                if (((this._companyRevitUserTableAdapter != null) 
                            && (this._companyRevitUserTableAdapter.Connection != null))) {
                    return this._companyRevitUserTableAdapter.Connection;
                }
                if (((this._currentModelMetricSummaryTableAdapter != null) 
                            && (this._currentModelMetricSummaryTableAdapter.Connection != null))) {
                    return this._currentModelMetricSummaryTableAdapter.Connection;
                }
                if (((this._dataEditRuleTableAdapter != null) 
                            && (this._dataEditRuleTableAdapter.Connection != null))) {
                    return this._dataEditRuleTableAdapter.Connection;
                }
                if (((this._diagnosticChartTableAdapter != null)
                            && (this._diagnosticChartTableAdapter.Connection != null)))
                {
                    return this._diagnosticChartTableAdapter.Connection;
                }
                if (((this._disabledPostTaskActionTableAdapter != null) 
                            && (this._disabledPostTaskActionTableAdapter.Connection != null))) {
                    return this._disabledPostTaskActionTableAdapter.Connection;
                }
                if (((this._externalAccessKeyTableAdapter != null) 
                            && (this._externalAccessKeyTableAdapter.Connection != null))) {
                    return this._externalAccessKeyTableAdapter.Connection;
                }
                if (((this._externalRevitModelsTableAdapter != null) 
                            && (this._externalRevitModelsTableAdapter.Connection != null))) {
                    return this._externalRevitModelsTableAdapter.Connection;
                }
                if (((this._favoriteProjectTableAdapter != null) 
                            && (this._favoriteProjectTableAdapter.Connection != null))) {
                    return this._favoriteProjectTableAdapter.Connection;
                }
                if (((this._fileFilterTableAdapter != null) 
                            && (this._fileFilterTableAdapter.Connection != null))) {
                    return this._fileFilterTableAdapter.Connection;
                }
                if (((this._firmMetricGuidanceTableAdapter != null) 
                            && (this._firmMetricGuidanceTableAdapter.Connection != null))) {
                    return this._firmMetricGuidanceTableAdapter.Connection;
                }
                if (((this._firmMetricGuidanceSummaryTableAdapter != null) 
                            && (this._firmMetricGuidanceSummaryTableAdapter.Connection != null))) {
                    return this._firmMetricGuidanceSummaryTableAdapter.Connection;
                }
                if (((this._folderPermissionTableAdapter != null) 
                            && (this._folderPermissionTableAdapter.Connection != null))) {
                    return this._folderPermissionTableAdapter.Connection;
                }
                if (((this._indexProjectValidationResultTableAdapter != null) 
                            && (this._indexProjectValidationResultTableAdapter.Connection != null))) {
                    return this._indexProjectValidationResultTableAdapter.Connection;
                }
                if (((this._installShieldTableAdapter != null) 
                            && (this._installShieldTableAdapter.Connection != null))) {
                    return this._installShieldTableAdapter.Connection;
                }
                if (((this._instantMessengerTableAdapter != null) 
                            && (this._instantMessengerTableAdapter.Connection != null))) {
                    return this._instantMessengerTableAdapter.Connection;
                }
                if (((this._localServerTableAdapter != null) 
                            && (this._localServerTableAdapter.Connection != null))) {
                    return this._localServerTableAdapter.Connection;
                }
                if (((this._localServerFileTableAdapter != null) 
                            && (this._localServerFileTableAdapter.Connection != null))) {
                    return this._localServerFileTableAdapter.Connection;
                }
                if (((this._logTableAdapter != null) 
                            && (this._logTableAdapter.Connection != null))) {
                    return this._logTableAdapter.Connection;
                }
                if (((this._modelChangeRequestTableAdapter != null) 
                            && (this._modelChangeRequestTableAdapter.Connection != null))) {
                    return this._modelChangeRequestTableAdapter.Connection;
                }
                if (((this._modelEventTableAdapter != null) 
                            && (this._modelEventTableAdapter.Connection != null))) {
                    return this._modelEventTableAdapter.Connection;
                }
                if (((this._modelMetricAlertTableAdapter != null) 
                            && (this._modelMetricAlertTableAdapter.Connection != null))) {
                    return this._modelMetricAlertTableAdapter.Connection;
                }
                if (((this._modelMetricSummaryTableAdapter != null) 
                            && (this._modelMetricSummaryTableAdapter.Connection != null))) {
                    return this._modelMetricSummaryTableAdapter.Connection;
                }
                if (((this._modelModelTagTableAdapter != null) 
                            && (this._modelModelTagTableAdapter.Connection != null))) {
                    return this._modelModelTagTableAdapter.Connection;
                }
                if (((this._modelTagTableAdapter != null) 
                            && (this._modelTagTableAdapter.Connection != null))) {
                    return this._modelTagTableAdapter.Connection;
                }
                if (((this._modelTagCategoryTableAdapter != null) 
                            && (this._modelTagCategoryTableAdapter.Connection != null))) {
                    return this._modelTagCategoryTableAdapter.Connection;
                }
                if (((this._modelTimeTableAdapter != null) 
                            && (this._modelTimeTableAdapter.Connection != null))) {
                    return this._modelTimeTableAdapter.Connection;
                }
                if (((this._oauthIdentifierTableAdapter != null) 
                            && (this._oauthIdentifierTableAdapter.Connection != null))) {
                    return this._oauthIdentifierTableAdapter.Connection;
                }
                if (((this._oauthTokenTableAdapter != null) 
                            && (this._oauthTokenTableAdapter.Connection != null))) {
                    return this._oauthTokenTableAdapter.Connection;
                }
                if (((this._officeTableAdapter != null) 
                            && (this._officeTableAdapter.Connection != null))) {
                    return this._officeTableAdapter.Connection;
                }
                if (((this._officeFallbackTableAdapter != null) 
                            && (this._officeFallbackTableAdapter.Connection != null))) {
                    return this._officeFallbackTableAdapter.Connection;
                }
                if (((this._paperSizeTableAdapter != null) 
                            && (this._paperSizeTableAdapter.Connection != null))) {
                    return this._paperSizeTableAdapter.Connection;
                }
                if (((this._pQ_AirTerminalsTableAdapter != null) 
                            && (this._pQ_AirTerminalsTableAdapter.Connection != null))) {
                    return this._pQ_AirTerminalsTableAdapter.Connection;
                }
                if (((this._preferredTaskProcessorTableAdapter != null) 
                            && (this._preferredTaskProcessorTableAdapter.Connection != null))) {
                    return this._preferredTaskProcessorTableAdapter.Connection;
                }
                if (((this._preferredTaskProcessorOfficeTableAdapter != null) 
                            && (this._preferredTaskProcessorOfficeTableAdapter.Connection != null))) {
                    return this._preferredTaskProcessorOfficeTableAdapter.Connection;
                }
                if (((this._projectTableAdapter != null) 
                            && (this._projectTableAdapter.Connection != null))) {
                    return this._projectTableAdapter.Connection;
                }
                if (((this._projectAdministratorTableAdapter != null) 
                            && (this._projectAdministratorTableAdapter.Connection != null))) {
                    return this._projectAdministratorTableAdapter.Connection;
                }
                if (((this._projectAdministratorGroupTableAdapter != null) 
                            && (this._projectAdministratorGroupTableAdapter.Connection != null))) {
                    return this._projectAdministratorGroupTableAdapter.Connection;
                }
                if (((this._projectconfigTableAdapter != null) 
                            && (this._projectconfigTableAdapter.Connection != null))) {
                    return this._projectconfigTableAdapter.Connection;
                }
                if (((this._projectMetricTableAdapter != null) 
                            && (this._projectMetricTableAdapter.Connection != null))) {
                    return this._projectMetricTableAdapter.Connection;
                }
                if (((this._projectOAuthTokenTableAdapter != null) 
                            && (this._projectOAuthTokenTableAdapter.Connection != null))) {
                    return this._projectOAuthTokenTableAdapter.Connection;
                }
                if (((this._projectPluginTableAdapter != null) 
                            && (this._projectPluginTableAdapter.Connection != null))) {
                    return this._projectPluginTableAdapter.Connection;
                }
                if (((this._projectPluginMenuItemTableAdapter != null) 
                            && (this._projectPluginMenuItemTableAdapter.Connection != null))) {
                    return this._projectPluginMenuItemTableAdapter.Connection;
                }
                if (((this._projectPluginSettingTableAdapter != null) 
                            && (this._projectPluginSettingTableAdapter.Connection != null))) {
                    return this._projectPluginSettingTableAdapter.Connection;
                }
                if (((this._projectPluginSettingTemplateTableAdapter != null) 
                            && (this._projectPluginSettingTemplateTableAdapter.Connection != null))) {
                    return this._projectPluginSettingTemplateTableAdapter.Connection;
                }
                if (((this._projectPluginSettingValueTableAdapter != null) 
                            && (this._projectPluginSettingValueTableAdapter.Connection != null))) {
                    return this._projectPluginSettingValueTableAdapter.Connection;
                }
                if (((this._projectRevitFileTableAdapter != null) 
                            && (this._projectRevitFileTableAdapter.Connection != null))) {
                    return this._projectRevitFileTableAdapter.Connection;
                }
                if (((this._projectRevitUserTableAdapter != null) 
                            && (this._projectRevitUserTableAdapter.Connection != null))) {
                    return this._projectRevitUserTableAdapter.Connection;
                }
                if (((this._projectSettingTableAdapter != null) 
                            && (this._projectSettingTableAdapter.Connection != null))) {
                    return this._projectSettingTableAdapter.Connection;
                }
                if (((this._projectSettingCategoryTableAdapter != null) 
                            && (this._projectSettingCategoryTableAdapter.Connection != null))) {
                    return this._projectSettingCategoryTableAdapter.Connection;
                }
                if (((this._projectSyncTableAdapter != null) 
                            && (this._projectSyncTableAdapter.Connection != null))) {
                    return this._projectSyncTableAdapter.Connection;
                }
                if (((this._projectSyncLogTableAdapter != null) 
                            && (this._projectSyncLogTableAdapter.Connection != null))) {
                    return this._projectSyncLogTableAdapter.Connection;
                }
                if (((this._projectTagTableAdapter != null) 
                            && (this._projectTagTableAdapter.Connection != null))) {
                    return this._projectTagTableAdapter.Connection;
                }
                if (((this._projectTaskCoordinatorTableAdapter != null) 
                            && (this._projectTaskCoordinatorTableAdapter.Connection != null))) {
                    return this._projectTaskCoordinatorTableAdapter.Connection;
                }
                if (((this._projectTaskCoordinatorGroupTableAdapter != null) 
                            && (this._projectTaskCoordinatorGroupTableAdapter.Connection != null))) {
                    return this._projectTaskCoordinatorGroupTableAdapter.Connection;
                }
                if (((this._pwRevitPerformancePivotedTableAdapter != null) 
                            && (this._pwRevitPerformancePivotedTableAdapter.Connection != null))) {
                    return this._pwRevitPerformancePivotedTableAdapter.Connection;
                }
                if (((this._pwWanEventsTableAdapter != null) 
                            && (this._pwWanEventsTableAdapter.Connection != null))) {
                    return this._pwWanEventsTableAdapter.Connection;
                }
                if (((this._readOnlyUserGroupTableAdapter != null) 
                            && (this._readOnlyUserGroupTableAdapter.Connection != null))) {
                    return this._readOnlyUserGroupTableAdapter.Connection;
                }
                if (((this._readOnlyUsersTableAdapter != null) 
                            && (this._readOnlyUsersTableAdapter.Connection != null))) {
                    return this._readOnlyUsersTableAdapter.Connection;
                }
                if (((this._remoteProjectTableAdapter != null) 
                            && (this._remoteProjectTableAdapter.Connection != null))) {
                    return this._remoteProjectTableAdapter.Connection;
                }
                if (((this._revitContentTableAdapter != null) 
                            && (this._revitContentTableAdapter.Connection != null))) {
                    return this._revitContentTableAdapter.Connection;
                }
                if (((this._revitContentUsageTableAdapter != null) 
                            && (this._revitContentUsageTableAdapter.Connection != null))) {
                    return this._revitContentUsageTableAdapter.Connection;
                }
                if (((this._revitFileTableAdapter != null) 
                            && (this._revitFileTableAdapter.Connection != null))) {
                    return this._revitFileTableAdapter.Connection;
                }
                if (((this._revitPerformanceTableAdapter != null) 
                            && (this._revitPerformanceTableAdapter.Connection != null))) {
                    return this._revitPerformanceTableAdapter.Connection;
                }
                if (((this._revitServerModelsTableAdapter != null) 
                            && (this._revitServerModelsTableAdapter.Connection != null))) {
                    return this._revitServerModelsTableAdapter.Connection;
                }
                if (((this._revitUserTableAdapter != null) 
                            && (this._revitUserTableAdapter.Connection != null))) {
                    return this._revitUserTableAdapter.Connection;
                }
                if (((this._revitUserRoleTableAdapter != null) 
                            && (this._revitUserRoleTableAdapter.Connection != null))) {
                    return this._revitUserRoleTableAdapter.Connection;
                }
                if (((this._revitUserSessionTableAdapter != null) 
                            && (this._revitUserSessionTableAdapter.Connection != null))) {
                    return this._revitUserSessionTableAdapter.Connection;
                }
                if (((this._revitWarningTableAdapter != null) 
                            && (this._revitWarningTableAdapter.Connection != null))) {
                    return this._revitWarningTableAdapter.Connection;
                }
                if (((this._revitWorkstationTableAdapter != null) 
                            && (this._revitWorkstationTableAdapter.Connection != null))) {
                    return this._revitWorkstationTableAdapter.Connection;
                }
                if (((this._revitWorkstationAddinTableAdapter != null) 
                            && (this._revitWorkstationAddinTableAdapter.Connection != null))) {
                    return this._revitWorkstationAddinTableAdapter.Connection;
                }
                if (((this._sAMLAuthenticatedTableAdapter != null) 
                            && (this._sAMLAuthenticatedTableAdapter.Connection != null))) {
                    return this._sAMLAuthenticatedTableAdapter.Connection;
                }
                if (((this._sandboxLocationAccessTableAdapter != null) 
                            && (this._sandboxLocationAccessTableAdapter.Connection != null))) {
                    return this._sandboxLocationAccessTableAdapter.Connection;
                }
                if (((this._securityRuleTableAdapter != null) 
                            && (this._securityRuleTableAdapter.Connection != null))) {
                    return this._securityRuleTableAdapter.Connection;
                }
                if (((this._securityRuleCriteriaTableAdapter != null) 
                            && (this._securityRuleCriteriaTableAdapter.Connection != null))) {
                    return this._securityRuleCriteriaTableAdapter.Connection;
                }
                if (((this._securityRuleTrustedPathTableAdapter != null) 
                            && (this._securityRuleTrustedPathTableAdapter.Connection != null))) {
                    return this._securityRuleTrustedPathTableAdapter.Connection;
                }
                if (((this._serverDiagnosticTableAdapter != null) 
                            && (this._serverDiagnosticTableAdapter.Connection != null))) {
                    return this._serverDiagnosticTableAdapter.Connection;
                }
                if (((this._serverHealthPackageTableAdapter != null) 
                            && (this._serverHealthPackageTableAdapter.Connection != null))) {
                    return this._serverHealthPackageTableAdapter.Connection;
                }
                if (((this._serverMetricAlertTableAdapter != null) 
                            && (this._serverMetricAlertTableAdapter.Connection != null))) {
                    return this._serverMetricAlertTableAdapter.Connection;
                }
                if (((this._serverProcessTableAdapter != null) 
                            && (this._serverProcessTableAdapter.Connection != null))) {
                    return this._serverProcessTableAdapter.Connection;
                }
                if (((this._settingCategoriesTableAdapter != null) 
                            && (this._settingCategoriesTableAdapter.Connection != null))) {
                    return this._settingCategoriesTableAdapter.Connection;
                }
                if (((this._skyscraperProjectTableAdapter != null) 
                            && (this._skyscraperProjectTableAdapter.Connection != null))) {
                    return this._skyscraperProjectTableAdapter.Connection;
                }
                if (((this._skyscraperProjectModelTableAdapter != null) 
                            && (this._skyscraperProjectModelTableAdapter.Connection != null))) {
                    return this._skyscraperProjectModelTableAdapter.Connection;
                }
                if (((this._skyscraperProjectOAuthTokenTableAdapter != null) 
                            && (this._skyscraperProjectOAuthTokenTableAdapter.Connection != null))) {
                    return this._skyscraperProjectOAuthTokenTableAdapter.Connection;
                }
                if (((this._systemSettingsTableAdapter != null) 
                            && (this._systemSettingsTableAdapter.Connection != null))) {
                    return this._systemSettingsTableAdapter.Connection;
                }
                if (((this._tagTableAdapter != null) 
                            && (this._tagTableAdapter.Connection != null))) {
                    return this._tagTableAdapter.Connection;
                }
                if (((this._tagCategoryTableAdapter != null) 
                            && (this._tagCategoryTableAdapter.Connection != null))) {
                    return this._tagCategoryTableAdapter.Connection;
                }
                if (((this._taskActionParameterTableAdapter != null) 
                            && (this._taskActionParameterTableAdapter.Connection != null))) {
                    return this._taskActionParameterTableAdapter.Connection;
                }
                if (((this._taskLogTableAdapter != null) 
                            && (this._taskLogTableAdapter.Connection != null))) {
                    return this._taskLogTableAdapter.Connection;
                }
                if (((this._taskParametersTableAdapter != null) 
                            && (this._taskParametersTableAdapter.Connection != null))) {
                    return this._taskParametersTableAdapter.Connection;
                }
                if (((this._taskPluginsTableAdapter != null) 
                            && (this._taskPluginsTableAdapter.Connection != null))) {
                    return this._taskPluginsTableAdapter.Connection;
                }
                if (((this._taskProcessorTableAdapter != null) 
                            && (this._taskProcessorTableAdapter.Connection != null))) {
                    return this._taskProcessorTableAdapter.Connection;
                }
                if (((this._tasksTableAdapter != null) 
                            && (this._tasksTableAdapter.Connection != null))) {
                    return this._tasksTableAdapter.Connection;
                }
                if (((this._taskScheduleParameterTableAdapter != null) 
                            && (this._taskScheduleParameterTableAdapter.Connection != null))) {
                    return this._taskScheduleParameterTableAdapter.Connection;
                }
                if (((this._taskSchedulesTableAdapter != null) 
                            && (this._taskSchedulesTableAdapter.Connection != null))) {
                    return this._taskSchedulesTableAdapter.Connection;
                }
                if (((this._taskScheduleScriptTableAdapter != null) 
                            && (this._taskScheduleScriptTableAdapter.Connection != null))) {
                    return this._taskScheduleScriptTableAdapter.Connection;
                }
                if (((this._taskScheduleTimeSummaryTableAdapter != null) 
                            && (this._taskScheduleTimeSummaryTableAdapter.Connection != null))) {
                    return this._taskScheduleTimeSummaryTableAdapter.Connection;
                }
                if (((this._taskSequenceTableAdapter != null) 
                            && (this._taskSequenceTableAdapter.Connection != null))) {
                    return this._taskSequenceTableAdapter.Connection;
                }
                if (((this._taskServerGlobalSettingTableAdapter != null) 
                            && (this._taskServerGlobalSettingTableAdapter.Connection != null))) {
                    return this._taskServerGlobalSettingTableAdapter.Connection;
                }
                if (((this._taskServerMetricAlertTableAdapter != null) 
                            && (this._taskServerMetricAlertTableAdapter.Connection != null))) {
                    return this._taskServerMetricAlertTableAdapter.Connection;
                }
                if (((this._taskTimeSummaryTableAdapter != null)
                            && (this._taskTimeSummaryTableAdapter.Connection != null)))
                {
                    return this._taskTimeSummaryTableAdapter.Connection;
                }
                if (((this._tEMP_TaskSchedulesTableAdapter != null)
                            && (this._tEMP_TaskSchedulesTableAdapter.Connection != null)))
                {
                    return this._tEMP_TaskSchedulesTableAdapter.Connection;
                }
                if (((this._textAlternateTableAdapter != null) 
                            && (this._textAlternateTableAdapter.Connection != null))) {
                    return this._textAlternateTableAdapter.Connection;
                }
                if (((this._untrackedRevitPerformanceTableAdapter != null) 
                            && (this._untrackedRevitPerformanceTableAdapter.Connection != null))) {
                    return this._untrackedRevitPerformanceTableAdapter.Connection;
                }
                if (((this._untrackedServerModelTableAdapter != null) 
                            && (this._untrackedServerModelTableAdapter.Connection != null))) {
                    return this._untrackedServerModelTableAdapter.Connection;
                }
                if (((this._userGroupTableAdapter != null) 
                            && (this._userGroupTableAdapter.Connection != null))) {
                    return this._userGroupTableAdapter.Connection;
                }
                if (((this._userGroupProjectTableAdapter != null) 
                            && (this._userGroupProjectTableAdapter.Connection != null))) {
                    return this._userGroupProjectTableAdapter.Connection;
                }
                if (((this._userGroupRevitUserTableAdapter != null) 
                            && (this._userGroupRevitUserTableAdapter.Connection != null))) {
                    return this._userGroupRevitUserTableAdapter.Connection;
                }
                if (((this._userRoleTableAdapter != null) 
                            && (this._userRoleTableAdapter.Connection != null))) {
                    return this._userRoleTableAdapter.Connection;
                }
                if (((this._userSettingTableAdapter != null) 
                            && (this._userSettingTableAdapter.Connection != null))) {
                    return this._userSettingTableAdapter.Connection;
                }
                if (((this._vpnSettingsTableAdapter != null) 
                            && (this._vpnSettingsTableAdapter.Connection != null))) {
                    return this._vpnSettingsTableAdapter.Connection;
                }
                return null;
            }
            set {
                this._connection = value;
            }
        }
    }
}
#pragma warning restore 1591
