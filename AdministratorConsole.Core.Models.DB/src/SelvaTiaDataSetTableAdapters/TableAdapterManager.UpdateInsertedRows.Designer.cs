namespace AdministratorConsole.Core.Models.DB.SelvaTiaDataSetTableAdapters
{
    /// <summary>
    ///TableAdapterManager is used to coordinate TableAdapters in the dataset to enable Hierarchical Update scenarios
    ///</summary>
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.ComponentModel.DesignerAttribute("Microsoft.VSDesigner.DataSource.Design.TableAdapterManagerDesigner, Microsoft.VSDesigner" +
        ", Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.TableAdapterManager")]
    public partial class TableAdapterManager : global::System.ComponentModel.Component
    {
        /// <summary>
        /// Insert the added rows of the dataset, parent tables first.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "16.0.0.0")]
        private int UpdateInsertedRows(SelvaTiaDataSet dataSet, global::System.Collections.Generic.List<global::System.Data.DataRow> allAddedRows) {
            int result = 0;
            if ((this._officeTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.Office.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._officeTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._oauthIdentifierTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.OauthIdentifier.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._oauthIdentifierTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._modelTagCategoryTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ModelTagCategory.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._modelTagCategoryTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.Project.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._tagCategoryTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.TagCategory.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._tagCategoryTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._localServerTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.LocalServer.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._localServerTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._settingCategoriesTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.SettingCategories.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._settingCategoriesTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._oauthTokenTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.OauthToken.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._oauthTokenTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._modelTagTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ModelTag.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._modelTagTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._skyscraperProjectTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.SkyscraperProject.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._skyscraperProjectTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._securityRuleTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.SecurityRule.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._securityRuleTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._tagTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.Tag.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._tagTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._revitWorkstationTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.RevitWorkstation.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._revitWorkstationTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._taskProcessorTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.TaskProcessor.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._taskProcessorTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._tasksTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.Tasks.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._tasksTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectPluginTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ProjectPlugin.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectPluginTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._firmMetricGuidanceTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.FirmMetricGuidance.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._firmMetricGuidanceTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectSettingCategoryTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ProjectSettingCategory.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectSettingCategoryTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._userRoleTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.UserRole.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._userRoleTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._userGroupTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.UserGroup.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._userGroupTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._revitFileTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.RevitFile.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._revitFileTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._taskSchedulesTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.TaskSchedules.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._taskSchedulesTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._companyTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.Company.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._companyTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._revitServerModelsTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.RevitServerModels.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._revitServerModelsTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._serverHealthPackageTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ServerHealthPackage.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._serverHealthPackageTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._revitUserTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.RevitUser.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._revitUserTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectPluginSettingTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ProjectPluginSetting.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectPluginSettingTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._sAMLAuthenticatedTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.SAMLAuthenticated.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._sAMLAuthenticatedTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._revitWorkstationAddinTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.RevitWorkstationAddin.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._revitWorkstationAddinTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._revitPerformanceTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.RevitPerformance.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._revitPerformanceTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._revitUserRoleTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.RevitUserRole.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._revitUserRoleTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._securityRuleCriteriaTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.SecurityRuleCriteria.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._securityRuleCriteriaTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._revitContentUsageTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.RevitContentUsage.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._revitContentUsageTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._securityRuleTrustedPathTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.SecurityRuleTrustedPath.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._securityRuleTrustedPathTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._revitUserSessionTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.RevitUserSession.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._revitUserSessionTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._revitContentTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.RevitContent.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._revitContentTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._serverDiagnosticTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ServerDiagnostic.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._serverDiagnosticTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._remoteProjectTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.RemoteProject.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._remoteProjectTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._sandboxLocationAccessTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.SandboxLocationAccess.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._sandboxLocationAccessTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._revitWarningTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.RevitWarning.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._revitWarningTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._activityItemTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ActivityItem.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._activityItemTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._serverProcessTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ServerProcess.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._serverProcessTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._userGroupRevitUserTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.UserGroupRevitUser.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._userGroupRevitUserTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._userGroupProjectTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.UserGroupProject.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._userGroupProjectTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._untrackedServerModelTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.UntrackedServerModel.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._untrackedServerModelTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._untrackedRevitPerformanceTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.UntrackedRevitPerformance.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._untrackedRevitPerformanceTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._textAlternateTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.TextAlternate.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._textAlternateTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._tEMP_TaskSchedulesTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.TEMP_TaskSchedules.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._tEMP_TaskSchedulesTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._taskTimeSummaryTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.TaskTimeSummary.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._taskTimeSummaryTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._taskServerMetricAlertTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.TaskServerMetricAlert.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._taskServerMetricAlertTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._taskServerGlobalSettingTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.TaskServerGlobalSetting.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._taskServerGlobalSettingTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._taskSequenceTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.TaskSequence.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._taskSequenceTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._taskScheduleTimeSummaryTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.TaskScheduleTimeSummary.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._taskScheduleTimeSummaryTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._taskScheduleScriptTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.TaskScheduleScript.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._taskScheduleScriptTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._taskScheduleParameterTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.TaskScheduleParameter.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._taskScheduleParameterTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._taskPluginsTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.TaskPlugins.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._taskPluginsTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._taskParametersTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.TaskParameters.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._taskParametersTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._taskLogTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.TaskLog.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._taskLogTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._taskActionParameterTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.TaskActionParameter.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._taskActionParameterTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._systemSettingsTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.SystemSettings.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._systemSettingsTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._skyscraperProjectOAuthTokenTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.SkyscraperProjectOAuthToken.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._skyscraperProjectOAuthTokenTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._skyscraperProjectModelTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.SkyscraperProjectModel.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._skyscraperProjectModelTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._readOnlyUsersTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ReadOnlyUsers.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._readOnlyUsersTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._serverMetricAlertTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ServerMetricAlert.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._serverMetricAlertTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._readOnlyUserGroupTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ReadOnlyUserGroup.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._readOnlyUserGroupTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectSyncTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ProjectSync.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectSyncTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._pwRevitPerformancePivotedTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.PwRevitPerformancePivoted.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._pwRevitPerformancePivotedTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._localServerFileTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.LocalServerFile.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._localServerFileTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._instantMessengerTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.InstantMessenger.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._instantMessengerTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._installShieldTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.InstallShield.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._installShieldTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._indexProjectValidationResultTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.IndexProjectValidationResult.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._indexProjectValidationResultTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._folderPermissionTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.FolderPermission.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._folderPermissionTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._firmMetricGuidanceSummaryTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.FirmMetricGuidanceSummary.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._firmMetricGuidanceSummaryTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._fileFilterTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.FileFilter.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._fileFilterTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._favoriteProjectTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.FavoriteProject.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._favoriteProjectTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._externalRevitModelsTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ExternalRevitModels.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._externalRevitModelsTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._externalAccessKeyTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ExternalAccessKey.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._externalAccessKeyTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._disabledPostTaskActionTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.DisabledPostTaskAction.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._disabledPostTaskActionTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._diagnosticChartTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.DiagnosticChart.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._diagnosticChartTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._dataEditRuleTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.DataEditRule.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._dataEditRuleTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._currentModelMetricSummaryTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.CurrentModelMetricSummary.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._currentModelMetricSummaryTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._companyRevitUserTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.CompanyRevitUser.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._companyRevitUserTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._dalrafenOAuthTokenTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.DalrafenOAuthToken.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._dalrafenOAuthTokenTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._browseLocationSettingTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.BrowseLocationSetting.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._browseLocationSettingTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._browseLocationTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.BrowseLocation.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._browseLocationTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._assignedProjectPluginSettingTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.AssignedProjectPluginSetting.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._assignedProjectPluginSettingTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._assetFieldAttributeTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.AssetFieldAttribute.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._assetFieldAttributeTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._allModelMetricSummaryTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.AllModelMetricSummary.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._allModelMetricSummaryTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._additionalWorkingFolderTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.AdditionalWorkingFolder.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._additionalWorkingFolderTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._additionalSQLUserTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.AdditionalSQLUser.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._additionalSQLUserTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._logTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.Log.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._logTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._modelChangeRequestTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ModelChangeRequest.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._modelChangeRequestTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._modelEventTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ModelEvent.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._modelEventTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._modelMetricAlertTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ModelMetricAlert.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._modelMetricAlertTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectTaskCoordinatorGroupTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ProjectTaskCoordinatorGroup.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectTaskCoordinatorGroupTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectTaskCoordinatorTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ProjectTaskCoordinator.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectTaskCoordinatorTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectTagTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ProjectTag.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectTagTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectSyncLogTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ProjectSyncLog.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectSyncLogTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._userSettingTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.UserSetting.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._userSettingTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectSettingTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ProjectSetting.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectSettingTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectRevitUserTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ProjectRevitUser.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectRevitUserTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectRevitFileTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ProjectRevitFile.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectRevitFileTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectPluginSettingValueTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ProjectPluginSettingValue.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectPluginSettingValueTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectPluginSettingTemplateTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ProjectPluginSettingTemplate.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectPluginSettingTemplateTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectPluginMenuItemTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ProjectPluginMenuItem.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectPluginMenuItemTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._pwWanEventsTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.PwWanEvents.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._pwWanEventsTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectOAuthTokenTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ProjectOAuthToken.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectOAuthTokenTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectconfigTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.projectconfig.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectconfigTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectAdministratorGroupTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ProjectAdministratorGroup.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectAdministratorGroupTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectAdministratorTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ProjectAdministrator.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectAdministratorTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._preferredTaskProcessorOfficeTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.PreferredTaskProcessorOffice.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._preferredTaskProcessorOfficeTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._preferredTaskProcessorTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.PreferredTaskProcessor.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._preferredTaskProcessorTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._pQ_AirTerminalsTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.PQ_AirTerminals.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._pQ_AirTerminalsTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._paperSizeTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.PaperSize.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._paperSizeTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._officeFallbackTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.OfficeFallback.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._officeFallbackTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._modelTimeTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ModelTime.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._modelTimeTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._modelModelTagTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ModelModelTag.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._modelModelTagTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._modelMetricSummaryTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ModelMetricSummary.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._modelMetricSummaryTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._projectMetricTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.ProjectMetric.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._projectMetricTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            if ((this._vpnSettingsTableAdapter != null)) {
                global::System.Data.DataRow[] updatedRows = dataSet.VpnSettings.Select(null, null, global::System.Data.DataViewRowState.Added);
                if (((updatedRows != null) 
                            && (0 < updatedRows.Length))) {
                    result = (result + this._vpnSettingsTableAdapter.Update(updatedRows));
                    allAddedRows.AddRange(updatedRows);
                }
            }
            return result;
        }
    }
}
#pragma warning restore 1591
