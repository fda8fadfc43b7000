/*
 * A tag editor built on the business layer passed in. The project list is loaded once in the
 * constructor, while the tags and project-tag links are reloaded after each add or remove.
 * Selecting a tag fills the checked list from the cached links. Save compares each check box
 * against those links, sends only the differences, and then refreshes the cache, so an immediate
 * second Save sends nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Dalrafen.ProjectUtility.Objects;

namespace Dalrafen.ProjectUtility.UI
{
    /// <summary>
    /// Adds and removes tags, and sets which projects carry the selected tag (checked projects).
    /// </summary>
    internal class TagManagerForm : Form
    {
        private readonly Business.Dalrafen _dalrafen;
        private IList<DalrafenProject> _projects;
        private IList<DalrafenProjectTag> _projectTags;

        public TagManagerForm(Business.Dalrafen dalrafen)
        {
            _dalrafen = dalrafen;
            InitializeComponent();
            // Projects are read only here, so the list does not change while the form is open.
            _projects = _dalrafen.GetAllProjects().OrderBy(p => p.Name).ToList();
            loadTags();
        }

        private void loadTags()
        {
            lbTags.Items.Clear();
            foreach (var t in _dalrafen.GetAllTags().OrderBy(t => t.Name)) lbTags.Items.Add(t);
            _projectTags = _dalrafen.GetProjectTags();
            // Clearing the projects as well leaves no checks from a tag that may have been
            // removed; the user has to select a tag again.
            clbProjects.Items.Clear();
        }

        private void onTagSelected(object sender, EventArgs e)
        {
            clbProjects.Items.Clear();
            var tag = lbTags.SelectedItem as DalrafenTag;
            if (tag == null) return;
            // A project is checked when some cached link pairs this tag's Id with the project's
            // DbId; each check scans all of the links.
            foreach (var p in _projects)
                clbProjects.Items.Add(p, _projectTags.Any(pt => pt.TagId == tag.Id && pt.ProjectId == p.DbId));
        }

        private void onAdd(object sender, EventArgs e)
        {
            try
            {
                // Whitespace-only input is passed on as an empty name; if AddTag throws, the
                // message is shown and the text box keeps what was typed.
                _dalrafen.AddTag(txtTag.Text.Trim());
                txtTag.Text = "";
                loadTags();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
        }

        private void onRemove(object sender, EventArgs e)
        {
            var tag = lbTags.SelectedItem as DalrafenTag;
            if (tag == null) return;
            // The tag is removed only after the user answers Yes; any other answer leaves
            // everything as it was.
            if (MessageBox.Show(this, "Remove tag " + tag.Name + " from all projects?", "Remove Tag", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                _dalrafen.RemoveTag(tag);
                loadTags();
            }
        }

        private void onSave(object sender, EventArgs e)
        {
            var tag = lbTags.SelectedItem as DalrafenTag;
            if (tag == null) return;
            var toAdd = new List<DalrafenProjectTag>();
            var toRemove = new List<DalrafenProjectTag>();
            for (int i = 0; i < clbProjects.Items.Count; i++)
            {
                var p = (DalrafenProject)clbProjects.Items[i];
                // Example: with the cached link (tag 3, project 7) and tag 3 selected, unchecking
                // project 7 puts it in toRemove, checking project 9 puts it in toAdd, and rows
                // left unchanged produce nothing.
                var has = _projectTags.Any(pt => pt.TagId == tag.Id && pt.ProjectId == p.DbId);
                // The new link has no Id set, so it is identified only by its ProjectId and TagId.
                var pt2 = new DalrafenProjectTag() { ProjectId = p.DbId, TagId = tag.Id };
                if (clbProjects.GetItemChecked(i) && !has) toAdd.Add(pt2);
                if (!clbProjects.GetItemChecked(i) && has) toRemove.Add(pt2);
            }
            var count = _dalrafen.UpdateProjectTags(tag, toAdd, toRemove);
            // Reloading the links keeps the cache in step with what was just saved, so the next
            // Save compares against the stored state.
            _projectTags = _dalrafen.GetProjectTags();
            MessageBox.Show(this, "Updated " + count + " project tag(s).");
        }

        private ListBox lbTags;
        private TextBox txtTag;
        private Button btnAdd;
        private Button btnRemove;
        private CheckedListBox clbProjects;
        private Button btnSave;
        private Button btnClose;

        private void InitializeComponent()
        {
            this.lbTags = new ListBox();
            this.txtTag = new TextBox();
            this.btnAdd = new Button();
            this.btnRemove = new Button();
            this.clbProjects = new CheckedListBox();
            this.btnSave = new Button();
            this.btnClose = new Button();
            this.SuspendLayout();
            // 
            // lbTags
            // 
            this.lbTags.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.lbTags.DisplayMember = "Name";
            this.lbTags.Location = new System.Drawing.Point(12, 12);
            this.lbTags.Name = "lbTags";
            this.lbTags.Size = new System.Drawing.Size(200, 290);
            this.lbTags.SelectedIndexChanged += new EventHandler(this.onTagSelected);
            // 
            // txtTag
            // 
            this.txtTag.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.txtTag.Location = new System.Drawing.Point(12, 312);
            this.txtTag.Name = "txtTag";
            this.txtTag.Size = new System.Drawing.Size(120, 20);
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.btnAdd.Location = new System.Drawing.Point(137, 310);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Text = "Add Tag";
            this.btnAdd.Click += new EventHandler(this.onAdd);
            // 
            // btnRemove
            // 
            this.btnRemove.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.btnRemove.Location = new System.Drawing.Point(12, 340);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(200, 23);
            this.btnRemove.Text = "Remove Selected Tag";
            this.btnRemove.Click += new EventHandler(this.onRemove);
            // 
            // clbProjects
            // 
            this.clbProjects.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.clbProjects.CheckOnClick = true;
            this.clbProjects.DisplayMember = "Name";
            this.clbProjects.Location = new System.Drawing.Point(222, 12);
            this.clbProjects.Name = "clbProjects";
            this.clbProjects.Size = new System.Drawing.Size(300, 320);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnSave.Location = new System.Drawing.Point(366, 340);
            this.btnSave.Name = "btnSave";
            this.btnSave.Text = "Save";
            this.btnSave.Click += new EventHandler(this.onSave);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(447, 340);
            this.btnClose.Name = "btnClose";
            this.btnClose.Text = "Close";
            // 
            // TagManagerForm
            // 
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(534, 375);
            this.Controls.AddRange(new Control[] { this.lbTags, this.txtTag, this.btnAdd, this.btnRemove, this.clbProjects, this.btnSave, this.btnClose });
            this.Name = "TagManagerForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Tag Manager";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
