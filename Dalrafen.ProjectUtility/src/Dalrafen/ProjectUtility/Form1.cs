/*
 * Runs the main window of the utility. Login creates the shared `Business.Dalrafen` instance and
 * checks its DB connection. It then fills the left tree with projects, and selecting a project
 * fills the right tree with its models. The Add menu handlers collect folders through selection
 * dialogs and `AddProjectsForm`, then pass them to `createProjects`, which adds each project and
 * redraws the tree. The tree's context menu converts the selected project's type, and the copy
 * handler recreates projects taken from another server. `addToLog` reports progress both in the
 * status bar and in the instance's log.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dalrafen.ProjectUtility.UI;
using Dalrafen.ProjectUtility.Objects;
using Dalrafen.ProjectUtility.Business;

namespace Dalrafen.ProjectUtility {
  public partial class Form1 : Form {
    private Business.Dalrafen _dalrafen;

    public Form1() {
      InitializeComponent();
    }

    private void Form1_Load(object sender, EventArgs e) {

    }

    private void aboutToolStripMenuItem1_Click(object sender, EventArgs e) {
      var vers = Assembly.GetExecutingAssembly().GetName().Version;
      string copyDate = "";

      if (vers.Build > 1000) {
        var d = new DateTime(2000, 1, 1);
        d = d.AddDays(vers.Build);
        copyDate = d.ToShortDateString();
      }

      MessageBox.Show(this, "Dalrafen Project Utility, v " + vers + Environment.NewLine + copyDate + Environment.NewLine + "(C) NorlaZo, Inc 2016-2017");
    }

    /// <summary>
    /// File-based flow: pick a root folder, choose the projects and an optional template in
    /// `AddProjectsForm`, then create them as `ProjectTypeEnum.File`.
    /// </summary>
    private void filebasedProjectsToolStripMenuItem_Click(object sender, EventArgs e) {
      var folderSel = new FolderSelection();
      if (folderSel.ShowDialog(this) == DialogResult.OK) {
        var projBiz = new FileBasedProjects(_dalrafen);

        var addProj = new AddProjectsForm(folderSel.SelectedFolder, projBiz, _dalrafen);
        if (addProj.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
          var projects = addProj.ProjectsToCreate;
          var template = addProj.TemplateProject;
          // Without a template, projects are created non-secure; with one, they take the
          // template's `Secure` flag.
          var secure = false;
          if (template != null) {
            secure = template.Secure;
          }

          createProjects(DalrafenProject.ProjectTypeEnum.File, projects, template, secure);
        }

      }
    }

    /// <summary>
    /// Each project is added inside its own try/catch, so one failure is logged and counted without
    /// stopping the rest. For example, 5 folders with 2 failures shows "Created Projects: 3" and "
    /// Failures: 2" with the log hint, then redraws the tree. An empty list shows "Created
    /// Projects: 0" and skips the redraw.
    /// </summary>
    private void createProjects(Objects.DalrafenProject.ProjectTypeEnum type, IList<Folder> projects, DalrafenProject template, bool secure, string externalRevitVersion = null) {
      int countCreated = 0;
      int idx = 0;
      int errorCount = 0;
      foreach (var proj in projects) {
        try {
          // The counter is incremented first, so failed projects still advance the shown progress,
          // such as 3/5.
          idx++;
          addToLog(String.Format("Creating Project({0}/{1}):{2}",
            idx,
            projects.Count,
            proj.GetProjectName()));

          // Projects are always created on the server the current session logged into.
          _dalrafen.AddProject(_dalrafen.Server, type, proj, template, secure, externalRevitVersion);
          countCreated++;
        } catch (Exception e) {
          errorCount++;
          _dalrafen.Log("Exception on Project: " + proj.GetProjectName() + ": " + e.GetType().Name + ": " + e.Message);
          _dalrafen.Log(e.StackTrace);
        }
      }

      var msg = "Created Projects: " + countCreated.ToString() + (errorCount > 0 ? Environment.NewLine + " Failures: " + errorCount : "");

      if (errorCount > 0) {
        msg += " Check AdminWebService logs on the server.";
      }
      _dalrafen.Log(msg);

      MessageBox.Show(this, msg);

      // The project tree is only refreshed when at least one project was created.
      if (countCreated > 0) {
        renderAndShowProjects();
      }
    }

    /// <summary>
    /// Runs synchronously on the UI thread, showing the wait cursor while every project is fetched
    /// and the left tree is rebuilt.
    /// </summary>
    private void renderAndShowProjects() {
      addToLog("Retrieving Projects...");
      Cursor = Cursors.WaitCursor;
      renderProjects(_dalrafen.GetAllProjects());
      Cursor = Cursors.Default;
      addToLog("Projects Retrieved.");
      // Hooks the context menu's Opening event once projects are shown, so the remote-conversion
      // item's state follows the node under the menu.
      contextMenuStrip1.Opening += ContextMenuStrip1_Opening;
    }

    /// <summary>
    /// Disables the remote-conversion item first, then enables it only when the selected node
    /// carries a project whose type name starts with "RS", for example RS2015. The root node has no
    /// project tag, so the item stays disabled there. The file-conversion item is not changed here.
    /// </summary>
    private void ContextMenuStrip1_Opening(object sender, CancelEventArgs e) {
      convertToRemoteRSToolStripMenuItem.Enabled = false;

      var conMen = sender as System.Windows.Forms.ContextMenuStrip;
      if (conMen != null) {
        var tv = conMen.SourceControl as System.Windows.Forms.TreeView;
        if (tv != null) {
          if (tv.SelectedNode != null) {
            var cp = tv.SelectedNode.Tag as DalrafenProject;
            if (cp != null) {
              if (cp.ProjectType.ToString().StartsWith("RS")) {
                convertToRemoteRSToolStripMenuItem.Enabled = true;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// On success, the login dialog's server, SSL flag and credentials build a fresh session,
    /// followed by a DB check.
    /// </summary>
    private void loginToolStripMenuItem_Click(object sender, EventArgs e) {
      var login = new Login();
      if (login.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {

        try {
          Cursor = Cursors.WaitCursor;
          _dalrafen = new Business.Dalrafen(login.Server, login.UseSSL);

          addToLog("Logging in to " + login.Server + "...");
          _dalrafen.Login(login.User, login.Pass);

          // If the first DB test fails, the user can enter another DB server; the dialog is
          // prefilled with the login server.
          if (!_dalrafen.TestDbConnection()) {
            addToLog("Failed initial DB connection. Exploring backup option.");
            var dbserv = new Dalrafen.ProjectUtility.UI.DbServerForm() { Server = login.Server };
            if (dbserv.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
              _dalrafen.DbServer = dbserv.Server;
              if (!_dalrafen.TestDbConnection(dbserv.Server)) {
                // This throw is caught below and shown as "Unable to login", so the Add and Tools
                // menus are not enabled.
                throw new ApplicationException("Still failed DB");
              }
            } else {
              // On cancel, the `finally` block still restores the cursor and both menus stay as
              // they were.
              MessageBox.Show("Cancelled");
              addToLog("Cancelled");
              return;
            }
          }
          renderAndShowProjects();

          // Both menus start disabled in the designer, so their handlers can rely on _dalrafen
          // having logged in and passed a DB check.
          addToolStripMenuItem.Enabled = true;
          toolsToolStripMenuItem.Enabled = true;
        } catch (Exception exc) {
          MessageBox.Show(this, "Unable to login: " + Environment.NewLine + exc.Message, "Login Issue");
        } finally {
          Cursor = Cursors.Default;
        }
      }

    }

    /// <summary>
    /// `DoEvents` lets the status label repaint during long synchronous loops. Before login,
    /// `_dalrafen` is null, so the message only goes to the label.
    /// </summary>
    private void addToLog(string msg) {
      toolStripStatusLabel1.Text = msg;
      Application.DoEvents();
      if (_dalrafen != null) {
        _dalrafen.Log(msg);
      }
    }

    /// <summary>
    /// Reuses the designer's single root node. Its children are cleared, its count is refreshed,
    /// and projects are re-added sorted by `Name`. Each node's Tag holds its project, which the
    /// selection and context-menu handlers read back; the tooltip shows the project type.
    /// </summary>
    private void renderProjects(IList<DalrafenProject> projects) {
      var rootNode = treeView1.Nodes[0];
      rootNode.Text = "Projects: (" + projects.Count.ToString() + ")";
      rootNode.Nodes.Clear();

      foreach (var proj in projects.OrderBy(e => e.Name)) {
        var node = buildProjectNode(proj);
        rootNode.Nodes.Add(node);
        node.Tag = proj;
        node.ToolTipText = proj.ProjectType.ToString();
      }

      rootNode.ExpandAll();

    }

    private TreeNode buildProjectNode(DalrafenProject cp) {
      return new TreeNode(cp.Name) { Tag = cp };
    }

    private void revitServerProjectsToolStripMenuItem_Click(object sender, EventArgs e) {
      var folderSel = new RSFolderSelection();
      if (folderSel.ShowDialog(this) == DialogResult.OK) {

        Objects.DalrafenProject.ProjectTypeEnum prTyp = Objects.DalrafenProject.ProjectTypeEnum.RS2015;

        // The dialog's version string gets the "RS" prefix and is parsed into the enum, so "2015"
        // becomes RS2015. An unknown version throws, and this handler does not catch it.
        if (!Enum.TryParse<Objects.DalrafenProject.ProjectTypeEnum>("RS" + folderSel.SelectedVersion, out prTyp)) {
          throw new ApplicationException("The version is unexpected/not handled properly: " + folderSel.SelectedVersion);
        }

        var projBiz = new RevitServerProjects(_dalrafen, prTyp);
        var addProj = new AddProjectsForm(folderSel.SelectedFolder, projBiz, _dalrafen);
        if (addProj.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
          var projects = addProj.ProjectsToCreate;
          var secure = false;
          var template = addProj.TemplateProject;
          if (template != null) {
            secure = template.Secure;
          }

          createProjects(prTyp, projects, template, secure);

        }
      }
    }

    private void exitToolStripMenuItem_Click(object sender, EventArgs e) {
      Application.Exit();
    }

    /// <summary>
    /// Clears the model tree on every selection. The root node has no project, so selecting it
    /// leaves the tree empty.
    /// </summary>
    private void onAfterProjectSelect(object sender, TreeViewEventArgs e) {
      treeViewModels.Nodes.Clear();
      var project = e.Node.Tag as DalrafenProject;
      if (project != null) {
        renderModelTree(project);
      }
    }

    /// <summary>
    /// `GetModels` fills both lists. The root's text gets its count after the models are added, and
    /// external models appear under a blue child node only when there is at least one.
    /// </summary>
    private void renderModelTree(DalrafenProject project) {
      treeViewModels.Nodes.Clear();
      Cursor = Cursors.WaitCursor;

      System.Collections.Generic.IList<DalrafenModel> models = null;
      System.Collections.Generic.IList<DalrafenModel> extModels = null;

      _dalrafen.GetModels(project, out models, out extModels);

      var rootModelNode = new TreeNode("Models");
      treeViewModels.Nodes.Add(rootModelNode);

      foreach (var model in models) {
        rootModelNode.Nodes.Add(model.FullName).Tag = model;
      }
      rootModelNode.Text = "Models (" + models.Count + "):";

      if (extModels.Count > 0) {
        var extModelNode = rootModelNode.Nodes.Add("External Models(" + extModels.Count + "):");
        extModelNode.ForeColor = System.Drawing.Color.Blue;
        foreach (var model in extModels) {
          var mod = extModelNode.Nodes.Add(model.FullName);
          mod.ForeColor = System.Drawing.Color.Blue;
          mod.Tag = model;
        }
      }

      rootModelNode.ExpandAll();
      Cursor = Cursors.Default;
    }

    private void onFormShown(object sender, EventArgs e) {
      MessageBox.Show(this, "This application is intended to assist you with quickly setting up Dalrafen Projects and Models. Please Login", "Introduction", MessageBoxButtons.OK);
    }

    private void externalModelsToProjectToolStripMenuItem_Click(object sender, EventArgs e) {
      // Requires a project node to be selected in the left tree; the root or no selection shows a
      // prompt instead.
      var project = treeView1.SelectedNode?.Tag as DalrafenProject;
      if (project == null) {
        MessageBox.Show("Please select a valid project to add to");
        return;
      }

      addExtModels(project);
    }

    /// <summary>
    /// The form's item list and its `Replace` flag are passed unchanged. The model tree is redrawn
    /// only after the call succeeds.
    /// </summary>
    private void addExtModels(DalrafenProject project) {
      var extForm = new ExternalModelsForm(project.ProjectType);
      if (extForm.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
        try {
          addToLog("Setting External References");
          _dalrafen.SetExternalModels(project, extForm.Items, extForm.Replace);
          addToLog("Setting External References: Completed");
          renderModelTree(project);
        } catch (Exception e) {
          MessageBox.Show("Error attempting to set External Models for Project: " + project.Name + Environment.NewLine + "Exception: " + e.GetType().Name + ": " + e.Message);
        }
      }
    }

    /// <summary>
    /// Walks from the clicked item to its owning context menu, then to the tree that opened it,
    /// then to the selected node's project. If any link is missing, it returns silently. The
    /// project must pass `IsAppropriateForConversion` before `ConvertToRemote` runs, and afterwards
    /// only the node's tooltip changes, without a tree reload.
    /// </summary>
    private void onConvertToRemote(object sender, EventArgs e) {
      try {
        var mi = sender as ToolStripMenuItem;
        if (mi != null) {
          var cms = sender as ToolStripMenuItem;
          if (cms.Owner as ContextMenuStrip == null) {
            return;
          }
          var sourceForm = (cms.Owner as ContextMenuStrip).SourceControl as TreeView;
          if (sourceForm != null) {
            if (sourceForm.SelectedNode != null) {
              var project = sourceForm.SelectedNode.Tag as DalrafenProject;
              if (project != null) {
                if (_dalrafen.IsAppropriateForConversion(project, DalrafenProject.ProjectTypeEnum.RemoteRevitServer)) {
                  _dalrafen.ConvertToRemote(project);
                  sourceForm.SelectedNode.ToolTipText = "Converted to Remote!";
                  MessageBox.Show("Successfully Converted Project: " + project.Name);

                } else {
                  MessageBox.Show("This project is not appropriate for conversion to a Remote Revit Server project. Must have: " + Environment.NewLine + "- No local Revit Server Models on " + _dalrafen.Server + Environment.NewLine + "- All External Models from the same folder structure" + Environment.NewLine);
                }
              }
            }
          }
        }
      } catch (Exception ex) {
        MessageBox.Show("Unable to Convert: " + ex.GetType().Name + ": " + ex.Message);
      }
    }

    private void menuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e) {

    }

    /// <summary>
    /// Follows the same path from menu item to project as the remote conversion, but also requires
    /// a Yes on the confirmation and an OK in the folder dialog. No or Cancel leave the project
    /// unchanged.
    /// </summary>
    private void convertToFileToolStripMenuItem_Click(object sender, EventArgs e) {
      try {
        var mi = sender as ToolStripMenuItem;
        if (mi != null) {
          var cms = sender as ToolStripMenuItem;
          var contextMenu = cms.Owner as ContextMenuStrip;
          if (contextMenu == null) {
            return;
          }
          var sourceForm = contextMenu.SourceControl as TreeView;
          if (sourceForm != null) {
            if (sourceForm.SelectedNode != null) {
              var project = sourceForm.SelectedNode.Tag as DalrafenProject;
              if (project != null) {
                if (_dalrafen.IsAppropriateForConversion(project, DalrafenProject.ProjectTypeEnum.File)) {
                  var res = MessageBox.Show(this, "This will convert the project to file-based. You will need to specify a folder where the project files will be located on disk. Continue?", "Convert Project Type", MessageBoxButtons.YesNoCancel);
                  if (res == System.Windows.Forms.DialogResult.Yes) {
                    var fs = new FolderSelection();
                    if (fs.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                      _dalrafen.ConvertToFile(project, fs.SelectedFolder);
                      sourceForm.SelectedNode.ToolTipText = "Converted to File-based!";
                      MessageBox.Show("Successfully Converted Project: " + project.Name + Environment.NewLine + "with Working Folder: " + fs.SelectedFolder + Environment.NewLine + "(It may take several minutes for the files to be re-found in the new location");
                    }
                  }
                } else {
                  MessageBox.Show("This project is not appropriate for conversion to a File-based project.");
                }
              }
            }
          }
        }
      } catch (Exception ex) {
        MessageBox.Show("Unable to Convert: " + ex.GetType().Name + ": " + ex.Message);
      }
    }

    private void copyFromAnotherServerToolStripMenuItem_Click(object sender, EventArgs e) {
      try {
        MessageBox.Show(this, "This will create a project with the same name and basic information on the server, and copy tasks, external models and filters. Not all information will be migrated.", "Copy From Server", MessageBoxButtons.OK, MessageBoxIcon.Information);

        var copyForm = new Dalrafen.ProjectUtility.UI.CopyFromServer();
        if (copyForm.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
          // The wait cursor is set only after the dialog returns OK; the outer `finally` resets it
          // on every path.
          Cursor = Cursors.WaitCursor;

          addToLog("Copying " + copyForm.SelectedProjects.Count + " project(s).");

          int countOk = 0;
          int idx = 0;

          foreach (DalrafenProject srcProj in copyForm.SelectedProjects) {
            idx++;
            addToLog("  - Copying " + srcProj.Name + " (" + idx + "/" + copyForm.SelectedProjects.Count + ")");
            var type = srcProj.ProjectType;

            // C4R and ProjectWise sources are skipped with a message and not counted, so the final
            // ratio shows fewer successes than selected.
            if (type == DalrafenProject.ProjectTypeEnum.C4R || type == DalrafenProject.ProjectTypeEnum.ProjectWise
              ) {
              var msg = "Unable to copy projects of type: " + srcProj.ProjectType.ToString() + " - SORRY!";
              MessageBox.Show(msg);
              addToLog(msg);
              continue;
            }
            var folder = new Objects.Folder() { Name = srcProj.Name };
            bool wasConverted = false;

            if (copyForm.ConvertRevitServer) {
              if (srcProj.IsRevitServer() && type != DalrafenProject.ProjectTypeEnum.RemoteRevitServer) {
                type = DalrafenProject.ProjectTypeEnum.RemoteRevitServer;
                folder = new Folder() { Name = srcProj.Name, 
                  FullName = "RSN://" + copyForm.CopyFromServerName + "/Projects/" + srcProj.Name };
                srcProj.ExternalRevitVersion = srcProj.ProjectType.ToString().Substring(2); // remove RS prefix
                wasConverted = true;
              }
            }

            // This tests the source's original type, so converted RS projects keep the RSN path
            // set above. File and remote sources reuse their `WorkingFolder` as the folder path.
            if (srcProj.ProjectType == DalrafenProject.ProjectTypeEnum.File
                || srcProj.ProjectType == DalrafenProject.ProjectTypeEnum.RemoteRevitServer) {

                folder = new Objects.Folder() { Name = srcProj.Name, FullName = srcProj.WorkingFolder };

            }

            DalrafenProject newProj = null;

            // Errors for each project are shown and the loop continues. The steps run in order:
            // create the project on the current server, then copy project details, tasks and
            // filters from the named source server.
            try {
              newProj = _dalrafen.AddProject(_dalrafen.Server, type, folder, null, false, srcProj.ExternalRevitVersion);
              // A null return counts as a failure, so the DB copy steps never receive a null
              // target.
              if (newProj == null) { throw new ApplicationException("No project created?"); }
              _dalrafen.UpdateProjectByDB(copyForm.CopyFromServerName, srcProj, newProj);
              _dalrafen.CopyTasksByDB(copyForm.CopyFromServerName, srcProj, newProj, wasConverted);
              _dalrafen.CopyFiltersByDB(copyForm.CopyFromServerName, srcProj, newProj, wasConverted);

              countOk++;

            } catch (Exception exc) {
              MessageBox.Show("Error while creating/updating project: " + srcProj.Name + Environment.NewLine + exc.GetType().Name + ": " + exc.Message);
            }
          }

          addToLog("Copies completed.");
          // For example, 3 selected projects with 1 skipped and 2 copied shows "Copy Completed for
          // 2/3" and then refreshes the tree.
          if (countOk > 0) {
            MessageBox.Show("Copy Completed for " + countOk.ToString() + "/" + copyForm.SelectedProjects.Count + " projects.");
            renderAndShowProjects();
          } else {
            MessageBox.Show("Copy failed?");
          }
        }

      } catch (Exception exc) {
        MessageBox.Show("Unexpected exception: " + exc.GetType().Name + ": " + exc.Message);
      } finally {
        Cursor = Cursors.Default;
      }
    }

    private void tagManagerToolStripMenuItem_Click(object sender, EventArgs e) {
      try {
        // The wait cursor covers only the form's construction, which receives the session, and is
        // reset before the modal dialog opens. The `finally` block resets it if the constructor
        // throws.
        Cursor = Cursors.WaitCursor;
        var tagManager = new Dalrafen.ProjectUtility.UI.TagManagerForm(_dalrafen);
        Cursor = Cursors.Default;
        tagManager.ShowDialog(this);
      } catch (Exception exc) {
        MessageBox.Show("Unexpected exception: " + exc.GetType().Name + ": " + exc.Message);
      } finally {
        Cursor = Cursors.Default;
      }
    }

    /// <summary>
    /// The options form supplies the version, display flags and a credential token.
    /// `AddProjectsForm` gets an empty start folder and a fixed root label, and its models panel
    /// follows `AdjustModels`.
    /// </summary>
    private void bIM360ProjectsToolStripMenuItem_Click(object sender, EventArgs e) {
      try {
        var form = new UI.BIM360OptionsForm(_dalrafen);

        if (form.ShowDialog(this) == DialogResult.OK) {
          var ver = form.RevitVersion;
          var useLive = form.UseLive;
          var hideShare = form.HideShared;
          var includeUp = form.IncludeUploaded;
          var b360Proj = new BIM360Projects(_dalrafen, form.Token.Id, hideShare, includeUp, form.AdjustModels);
          var addProj = new AddProjectsForm("", b360Proj, _dalrafen);
          addProj.RootFolderName = "Hubs/Projects";
          addProj.ShowModelsPanel = form.AdjustModels;
          // Replaces the form's whole title with the credential name.
          addProj.Text = " (Credentials: " + form.Token.Name + ")";

          if (addProj.ShowDialog(this) == DialogResult.OK) {
            var projects = addProj.ProjectsToCreate;
            var template = addProj.TemplateProject;
            var secure = false;
            if (template != null) {
              secure = template.Secure;
            }

            // The chosen version is passed on as `externalRevitVersion`, so each created project
            // records it.
            createProjects(DalrafenProject.ProjectTypeEnum.BIM360, projects, template, secure, ver);

          }
        }
      } catch (Exception exc) {
        MessageBox.Show("An unexpected error occurred: " + exc.GetType().Name + ": " + exc.Message);
      }
    }
  }
}
