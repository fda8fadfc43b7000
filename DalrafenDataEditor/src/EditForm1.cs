/*
 * Lets a user sign in, pick a table from a menu, edit its rows in a banded grid, and write the
 * changes back through a Controller. When the form is first shown, the login dialog's result
 * builds the Controller and fills the Table menu. Picking a table loads a DalrafenDataTable into
 * _data, rebuilds bands and columns from its field attributes, and may offer to create missing
 * database rows. _data and _ct hold the current table and are shared by the update, export,
 * model-resolve and closing handlers. Controller messages reach the status label or a message box
 * through the IFeedback members.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using DalrafenDataEditor.Models;
using DalrafenDataEditor.Utils;

namespace DalrafenDataEditor
{
    public partial class EditForm1 : Form, IFeedback
    {
        /// <summary>
        /// Created in onFormShown once the login dialog returns OK; every data call on this form
        /// goes through it.
        /// </summary>
        private Controller _controller;
        /// <summary>
        /// Read only by updateTitle, which puts it in the window title.
        /// </summary>
        private string      _server;
        private string      _project;
        /// <summary>
        /// The loaded table with its adapter, field attributes and match data. It is null before
        /// any table is picked and is reset at the start of each Item_Click.
        /// </summary>
        private DalrafenDataTable _data;
        /// <summary>
        /// The last table picked from the menu; getData(_ct) reloads it after syncing or resolving
        /// models, and export uses its Name as the default file name.
        /// </summary>
        private DalrafenTable _ct;
        /// <summary>
        /// Created on the first table pick and then kept, because bandedGridView1 is the same view
        /// for every table.
        /// </summary>
        private MultiSelectionEditingHelper _multiEditHelper;

        public EditForm1()
        {
            InitializeComponent();
        }

        private void log(string msg)
        {
            // DoEvents lets the label repaint while a long call is still running on the UI thread;
            // other queued input may be handled during that time as well.
            toolStripStatusLabel1.Text = msg;
            Application.DoEvents();
        }

        /// <summary>
        /// Same sign-in steps as onFormShown, except that any dialog result other than Cancel is
        /// treated as success.
        /// </summary>
        private void loginToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var form = new LoginForm();

            if (form.ShowDialog() != DialogResult.Cancel)
            {
                var connectionBrisanix = form.Connection.Replace("SelvaTia", form.SelectedProject.ProjectDatabase);
                var connectionAdditional =
                    form.Connection.Replace("SelvaTia", form.SelectedProject.ProjectDatabase+"Additional");
                _controller = new Controller(this, form.SelectedProject.Name, form.SelectedProject.ProjectDatabase, form.Connection,
                    connectionBrisanix, connectionAdditional);
                log("Retrieving Tables...");
                buildListofTables();
                log("Tables Retrieved. Ready.");
            }
        }

        /// <summary>
        /// Each menu item carries its DalrafenTable in Tag, which Item_Click reads back. The list is
        /// cleared first so that signing in again does not duplicate entries.
        /// </summary>
        private void buildListofTables()
        {
            tableToolStripMenuItem.DropDownItems.Clear();
            Cursor = Cursors.WaitCursor;
            foreach (var ct in _controller.GetTables())
            {
                var tsm = tableToolStripMenuItem.DropDownItems.Add(ct.Name);
                tsm.Click += Item_Click;
                tsm.Tag = ct;
            }

            Cursor = Cursors.Default;
        }

        private void Item_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                // Must run before _data is cleared, because it reads the pending changes of the
                // previously loaded table.
                checkUnsaved();

                _data = null;

                var tsm = sender as ToolStripMenuItem;
                if (tsm == null) return;
                // The DalrafenTable stored in Tag by buildListofTables.
                var ct = tsm.Tag as DalrafenTable;
                updateTitle(ct);
                _ct = ct;
                // getData catches its own errors, so if loading fails _data stays null and the
                // updatability check below is skipped.
                getData(ct);


                // Cell-level multi-selection is the mode the multi-edit helper works with.
                bandedGridView1.OptionsSelection.MultiSelect = true;
                bandedGridView1.OptionsSelection.MultiSelectMode = GridMultiSelectMode.CellSelect;
                if (_multiEditHelper == null) _multiEditHelper = new MultiSelectionEditingHelper(bandedGridView1);

                // A null UpdateCommand means the adapter has no way to write edits back. The grid
                // still shows the data, but checkUnsaved will never prompt for this table.
                if (_data != null && _data.TableAdapter.UpdateCommand == null)
                {
                    MessageBox.Show("The table you have chosen (" + _data.Table.TableName +
                                    ") is not set up to be updatable from this application. This usually indicates the lack of a primary key, or other requirements.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected exception occurred: " + ex.GetType().Name + ": " + ex.Message);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Loads the table through the Controller, binds it, and rebuilds the layout between
        /// BeginUpdate and EndUpdate so the grid redraws once. Errors are shown here and not
        /// rethrown, so callers carry on afterwards.
        /// </summary>
        private void getData(DalrafenTable ct)
        {
            try
            {
                log("Getting Table data for " + ct.Name);
                _data = _controller.GetData(ct);
                log("Got Table data for " + ct.Name);


                // Bound before updateColumns because PopulateColumns creates one column per field
                // of the current DataSource.
                gridControl1.DataSource = _data.Table;


                gridControl1.BeginUpdate();
                try
                {
                    updateColumns(_data);
                    updateSyncStatus();
                }
                finally
                {
                    gridControl1.EndUpdate();
                }

                // Runs after EndUpdate because it may show a dialog and call getData again to
                // reload.
                offerSync();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error getting table info: " + ct.Name + ": " + ex);
            }
        }

        /// <summary>
        /// Rebuilds the grid layout from scratch for each load. The fixed Identity band is re-added
        /// first, then one coloured band per distinct non-empty GroupName, then an Other band. Each
        /// column that has a matching field attribute gets its caption, tooltip, band, read-only
        /// state and editor.
        /// </summary>
        private void updateColumns(DalrafenDataTable cdt)
        {
            bandedGridView1.Columns.Clear();
            bandedGridView1.Bands.Clear();

            bandedGridView1.Bands.Add(gridBand1);
            bandedGridView1.PopulateColumns();
            bandedGridView1.OptionsView.ColumnHeaderAutoHeight = DefaultBoolean.True;

            // Distinct gives one band per group. The dictionary lookup when columns are assigned
            // depends on every non-empty group having been added here.
            var groupValues =
                cdt.FieldAttributes.Select(s => s.GroupName).Distinct().ToList();
            var gbands = new Dictionary<string, GridBand>();
            foreach (var g in groupValues)
            {
                if (!string.IsNullOrEmpty(g))
                {
                    var gb = new GridBand {Caption = g};
                    gb.AppearanceHeader.BackColor = ColorList.GetNext();
                    gbands.Add(g, gb);
                    bandedGridView1.Bands.Add(gb);
                }
            }

            // Holds attributed columns that have no group; it is hidden at the end if it received
            // no visible column.
            var otherBand = bandedGridView1.Bands.AddBand("Other");
            otherBand.AppearanceHeader.BackColor = ColorList.GetNext();

            foreach (DataColumn dc in cdt.Table.Columns)
            {
                // The first attribute with a matching FieldName is used. Columns without an
                // attribute keep the settings PopulateColumns gave them.
                var attrib =
                    cdt.FieldAttributes.FirstOrDefault(s => s.FieldName == dc.ColumnName);
                

                if (attrib != null)
                {
                    // Find the column
                    var col = bandedGridView1.Columns.ColumnByFieldName(dc.ColumnName);
                    if (col != null)
                    {
                        if (!attrib.IsEditable)
                        {
                            col.OptionsColumn.ReadOnly = true;
                            col.AppearanceCell.BackColor = Color.LightGray;
                        }
                        col.Caption = attrib.DisplayName;
                        col.ToolTip = attrib.Tooltip;
                        if (!string.IsNullOrEmpty(attrib.GroupName))
                        {
                            col.OwnerBand = gbands[attrib.GroupName];
                        }
                        else
                        {
                            col.OwnerBand = otherBand;
                        }

                        // For a Combo column, Additional is either a query beginning with "select"
                        // in any case, run through LookupData, or a comma list. For example,
                        // "Open, Closed ,Hold" gives the items Open, Closed and Hold.
                        if (attrib.DataType == "Combo")
                        {
                            col.ShowButtonMode = ShowButtonModeEnum.ShowAlways;

                            var combo = new RepositoryItemComboBox();
                            string[] values = null;
                            if (attrib.Additional.ToLower().StartsWith("select"))
                            {
                                // Queries naming SelvaTia are refused. The exception ends the
                                // column build and getData reports it.
                                if (attrib.Additional.ToLower().Contains("selvatia"))
                                    throw new ApplicationException("Detected illegal attempt to reach SelvaTia");
                                values = _controller.LookupData(attrib.Additional, true);
                            }
                            else
                            {
                                values = (from a in attrib.Additional.Split(',').ToList() select a.Trim()).ToArray();
                            }
                            combo.Items.AddRange(values);
                            // Users can only pick an item from the list; they cannot type free
                            // text.
                            combo.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                            col.ColumnEdit = combo;
                        }

                        if (attrib.DataType == "YesNo")
                        {
                            // The display changes apply only when the column already has a check
                            // editor, which is the case for a boolean field. Checked shows X, and
                            // both unchecked and grayed show a blank. ExportMode.Value makes
                            // exports carry the cell value rather than that mark.
                            var checkEdit = col.RealColumnEdit as RepositoryItemCheckEdit;
                            if (checkEdit != null)
                            {
                                checkEdit.DisplayValueChecked = "X";
                                checkEdit.DisplayValueUnchecked = " ";
                                checkEdit.DisplayValueGrayed = " ";
                                checkEdit.ExportMode = ExportMode.Value;
                            }
                        }

                        if (attrib.DataType == "MultiText" || attrib.DataType == "GeneralNotes")
                        {
                            // A popup memo editor, with AcceptsReturn so Enter adds a new line in
                            // the text.
                            var line = new RepositoryItemMemoExEdit();
                            line.AcceptsReturn = true;
                            col.ColumnEdit = line;
                        }
                    }
                }
            }

            // When the data has an OriginalTable, an unbound match column pinned to the left is
            // added. Its FieldName is the table's name, which is how the unbound-data handler
            // tells it apart from the extra match columns. TrimEnd strips trailing s characters,
            // so "Doors" gives the caption "Matched Door".
            if (cdt.OriginalTable != null)
            {
                var col = new BandedGridColumn {FieldName = cdt.OriginalTable.TableName};
                col.Caption = "Matched " + cdt.OriginalTable.TableName.TrimEnd('s');
                col.UnboundType = DevExpress.Data.UnboundColumnType.String;


                bandedGridView1.Columns.Add(col);
                col.OwnerBand = gridBand1;
                gridBand1.Fixed = FixedStyle.Left;
                col.Visible = true;
                col.AbsoluteIndex = 0;
                col.OptionsColumn.ReadOnly = true;

                // Cell values for every unbound column come from
                // BandedGridView1_CustomUnboundColumnData.
                bandedGridView1.CustomUnboundColumnData += BandedGridView1_CustomUnboundColumnData;

                // The count check keeps repeated loads from adding a second UniqueId count summary
                // to the reused view.
                if (bandedGridView1.GroupSummary.Count == 0)
                {
                    var gsum = new GridGroupSummaryItem();
                    gsum.FieldName = "UniqueId";
                    gsum.SummaryType = DevExpress.Data.SummaryItemType.Count;
                    bandedGridView1.GroupSummary.Add(gsum);
                }

                // MatchColumnsToShow in the LookAndFeel row is a comma list of OriginalTable
                // columns to show beside the match column. Blank names and names not found in
                // OriginalTable are skipped; "Level, Mark" adds two read-only unbound columns
                // named Level and Mark.
                if (cdt.LookAndFeel != null && cdt.LookAndFeel.Table.Columns.Contains("MatchColumnsToShow"))
                {
                    if (cdt.LookAndFeel["MatchColumnsToShow"] != null)
                    {
                        var toAdd = cdt.LookAndFeel["MatchColumnsToShow"].ToString().Split(',');
                        foreach (var addCol in toAdd)
                        {
                            if (addCol.Trim() != string.Empty && cdt.OriginalTable.Columns.Contains(addCol.Trim()))
                            {
                                var bgc = new BandedGridColumn();
                                bgc.FieldName = addCol.Trim();
                                bgc.UnboundType = DevExpress.Data.UnboundColumnType.String;
                                bgc.Visible = true;
                                bgc.OptionsColumn.ReadOnly = true;
                                bandedGridView1.Columns.Add(bgc);
                                bgc.OwnerBand = gridBand1;
                            }
                        }
                    }
                }
            }

            // Hidden so that an empty Other header does not take up space.
            if (otherBand.Columns.VisibleColumnCount == 0)
            {
                otherBand.Visible = false;
            }
        }

        /// <summary>
        /// Supplies the unbound cell values for each row, keyed by its UniqueId. If the id is in
        /// MatchDictionary, the match column shows MatchInfo and the extra columns show that field
        /// from the OriginalTable row with the same UniqueId. If the id is not in MatchDictionary,
        /// every unbound column shows "(UNMATCHED)". Rows without a UniqueId column get no value.
        /// </summary>
        private void BandedGridView1_CustomUnboundColumnData(object sender, CustomColumnDataEventArgs e)
        {
            if (e.IsGetData)
            {
                var drv = e.Row as DataRowView;
                if (drv != null)
                {
                    if (drv.Row.Table.Columns.Contains("UniqueId"))
                    {
                        var uid = drv.Row["UniqueId"].ToString();
                        if (_data != null && _data.MatchDictionary != null && _data.MatchDictionary.ContainsKey(uid))
                        {
                            if (e.Column.FieldName == _data.OriginalTable.TableName)
                            {
                                e.Value = _data.MatchDictionary[uid].MatchInfo;
                            }
                            else
                            {
                                if (_data.OriginalTable.Columns.Contains(e.Column.FieldName))
                                {
                                    // Single quotes are doubled so the id stays a valid
                                    // DataTable.Select literal; an id of a'b becomes
                                    // UniqueId='a''b'.
                                    var query = _data.OriginalTable.Select("UniqueId='" + uid.Replace("'", "''") + "'");
                                    if (query.Length > 0)
                                    {
                                        e.Value = query[0][e.Column.FieldName].ToString();
                                    }
                                }
                                else
                                {
                                    // A column name that OriginalTable does not have shows this
                                    // marker instead of a value.
                                    e.Value = "(NO FIELD)";
                                }
                            }
                        }
                        else
                        {
                            e.Value = "(UNMATCHED)";
                        }
                    }
                }
            }
        }


        private void updateTitle(DalrafenTable ct)
        {
            Text = "Dalrafen Data Editor: " + _server + ": " + _project + " Table: " + ct.Name + "(" + ct.Type + ")";
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Application.Exit still raises FormClosing, so onFormClosing gets to check for
            // unsaved edits.
            Application.Exit();
        }

        /// <summary>
        /// Returns true only when there were pending changes, the adapter can update, and the user
        /// chose Yes, after which updateData has run. No data, no changes, no UpdateCommand, or a
        /// No answer all return false. When closing, a true result cancels the close.
        /// </summary>
        private bool checkUnsaved()
        {
            if (_data == null) return false;
            if (_data.Table == null) return false;
            // GetChanges returns null when no row was added, modified or deleted.
            var changed = _data.Table.GetChanges();
            if (changed != null && changed.Rows.Count > 0 && _data.TableAdapter.UpdateCommand != null)
            {
                if (
                    MessageBox.Show("You have unsaved changes. Do you want to update the database?", "Unsaved Changes",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                {
                    return false;
                }
                updateData();
                return true;
            }
            return false;
        }

        private void updateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            updateData();
        }

        /// <summary>
        /// Counts NoData matches, meaning source items with no database row, and on Yes has the
        /// Controller add them. It then reloads through getData, which calls this method again, so
        /// it prompts again only if NoData entries remain after the reload.
        /// </summary>
        private void offerSync()
        {
            if (_data == null) return;
            if (_data.AllDataMatches == null) return;
            var missingCount = _data.AllDataMatches.Count(m => m.MatchType == DataMatch.MatchTypeEnum.NoData);
            if (missingCount > 0)
            {
                if (
                    MessageBox.Show(
                        "There are " + missingCount + " Revit " + _data.OriginalTable.TableName +
                        " that do not have matching entries in the database. Do you want to create the entries now?",
                        "Missing DB Entries", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    try
                    {
                        _controller.AddMissingDB(_data);
                        getData(_ct);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("There was an error adding missing entries: " + e);
                    }
                }
            }
        }

        private void updateData()
        {
            try
            {

                // Closing the active editor first posts the value of a cell still being edited
                // into its row, so that value is included in the update.
                var cv = gridControl1.FocusedView as ColumnView;
                if (cv != null) cv.CloseEditor();

                // The returned count is shown as the number of rows updated.
                var result = _controller.Update(_data);

                MessageBox.Show("Updated " + result + " row(s).");
                updateSyncStatus();
            }
            catch (DBConcurrencyException de)
            {
                MessageBox.Show(
                    "There was a Database Concurrency Error: This usually indicates that more than one person was updating the same record at the same time." +
                    de.RowCount + " row(s) could not be updated because of this issue.");
                var result =
                    MessageBox.Show(
                        "Do you want to still attempt to merge your current changes into the database? This may overwrite someone else's work...",
                        "Overwrite?", MessageBoxButtons.YesNoCancel);


                try
                {
                    // Yes passes true and No passes false to ReMerge; Cancel falls through the
                    // switch and leaves the changes pending.
                    switch (result)
                    {
                        case DialogResult.Yes:
                            _controller.ReMerge(_data, true);
                            break;
                        case DialogResult.No:
                            _controller.ReMerge(_data, false);
                            break;
                    }
                }
                catch (Exception merge)
                {
                    MessageBox.Show("Error while updating data: " + merge.GetType().Name + ": " + merge.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error while updating data: " + ex.GetType().Name + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Builds the status line from the unmatched counts, the pending changes and the row total.
        /// For example, with 2 NoRevit, 3 NoData, 1 changed row and 40 rows, it shows both
        /// unmatched counts, then "Pending Change(s): 1", then "40 total row(s)". The unmatched
        /// part is omitted when both counts are zero.
        /// </summary>
        private void updateSyncStatus()
        {
            if (_data == null) return;
            var status = "";
            if (_data.AllDataMatches != null)
            {
                var missingCount = _data.AllDataMatches.Count(m => m.MatchType == DataMatch.MatchTypeEnum.NoData);
                var missingRevitCount =
                    _data.AllDataMatches.Count(m => m.MatchType == DataMatch.MatchTypeEnum.NoRevit);
                if (missingCount > 0 || missingRevitCount > 0)
                {
                    status = status + "Unmatched items in Revit: " + missingRevitCount +
                             " Unmatched Items in Database: " + missingCount;
                }
            }

            var changed = _data.Table.GetChanges();
            if (changed != null && changed.Rows.Count > 0)
            {
                status = status + " Pending Change(s): " + changed.Rows.Count;
            }
            status = status + "  " + _data.Table.Rows.Count + " total row(s)";
            log(status);
        }

        private void onFormShown(object sender, EventArgs e)
        {
            var form = new LoginForm();

            // Passing this form as owner keeps the login dialog on top of it. On any result other
            // than OK, no controller is created and the Table menu stays empty.
            if (form.ShowDialog(this) == DialogResult.OK)
            {
                // SelvaTia in the connection string is replaced by the project database name,
                // case-sensitively. For ProjectDatabase "P100" this targets "P100" and
                // "P100Additional", and the unchanged connection is also passed on.
                var connectionBrisanix = form.Connection.Replace("SelvaTia", form.SelectedProject.ProjectDatabase);
                var connectionAdditional =
                    form.Connection.Replace("SelvaTia", form.SelectedProject.ProjectDatabase+"Additional");
                _controller = new Controller(this, form.SelectedProject.Name, form.SelectedProject.ProjectDatabase, form.Connection,
                    connectionBrisanix, connectionAdditional);
                log("Retrieving Tables...");
                buildListofTables();
                log("Tables Retrieved. Ready.");
            }
        }

        #region IFeedback Members

        /// <summary>
        /// Lets the Controller report progress in the status label through IFeedback.
        /// </summary>
        public void ShowStatus(string msg)
        {
            log(msg);
        }

        public void ShowMessage(string msg)
        {
            MessageBox.Show(msg);
        }

        #endregion

        private void onFormClosing(object sender, FormClosingEventArgs e)
        {
            if (checkUnsaved()) e.Cancel = true;
        }

        private void exportToExcelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_ct == null)
            {
                MessageBox.Show("No table?");
                return;
            }
            if (_data == null)
            {
                MessageBox.Show("No Data?");
                return;
            }
            try
            {
                var result = MessageBox.Show(this, "Please choose an export option:"+Environment.NewLine+ "  YES: What-You-See-Is-What-You-Get, Includes grid bands and grouping but may not be easy to use as data."+Environment.NewLine+"  NO: Data-Aware, No Bands, no grouping, but data preserves its integrity.", "Data Export Option", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                // DefaultExportType is a library-wide setting, so the choice made here also
                // applies to any later export in the same process.
                if(result== DialogResult.Yes)DevExpress.Export.ExportSettings.DefaultExportType = DevExpress.Export.ExportType.WYSIWYG;
                if(result== DialogResult.No) DevExpress.Export.ExportSettings.DefaultExportType = DevExpress.Export.ExportType.DataAware;

                var sfd = new SaveFileDialog();
                sfd.FileName = _ct.Name + ".xlsx";
                sfd.Filter = "XLSX Files | *.XLSX";
                sfd.DefaultExt = "XLSX";
                if (sfd.ShowDialog(this) == DialogResult.OK)
                {
                    // The view is exported as configured, so the unbound match columns are
                    // included in the file along with the bound data.
                    bandedGridView1.ExportToXlsx(sfd.FileName);
                }
            }
             catch (Exception ex)
            {
                MessageBox.Show("Unexpected error on SaveToExcel: " + ex);
            }
            
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The version shown is read from the running assembly's name.
            var assemblyVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            MessageBox.Show(this, "Dalrafen Data Editor v" + assemblyVersion + Environment.NewLine+ "Advanced Editing of Dalrafen Additional Databases"+Environment.NewLine +"(C) 2016-2018, Example Software, Inc.");
        }

        private void resolveModelsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                log("Checking all model references.");
                // The model check runs over the current table's data, and the form below receives
                // both its result and _data. An OK result reloads the table so that changes made
                // in that form appear in the grid.
                var existing = _controller.GetExistingElementModels(_data);
                log("Completed checking model references.");
                var form = new ModelResolveForm(_controller, existing, _data);
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    getData(_ct);
                }
            }
            catch (Exception ex)
            {
                // The stack trace is included in the message so the failing call can be located.
                MessageBox.Show("Unexpected error: "+ex.GetType().Name+": "+ex.Message+Environment.NewLine+"Stack: "+ex.StackTrace);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
    }
}
