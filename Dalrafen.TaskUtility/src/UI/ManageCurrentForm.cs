/*
 * Shows current tasks with a TaskTree beside a list view. Clicking a tree node filters the list
 * from the cached _tasks and _projects. The status and priority buttons act on the selected rows
 * through the Controller, then reload everything from it. The tree and the list always show the
 * data from the latest loadTasks call.
 */
using Dalrafen.TaskUtility.CustomControl;
using Dalrafen.TaskUtility.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Dalrafen.TaskUtility.UI
{
    /// <summary>
    /// Lists the current (New/Claimed) tasks grouped in a TaskTree. The tasks shown for the chosen
    /// node can be selected and given a new status or priority.
    /// </summary>
    public class ManageCurrentForm : Form
    {
        private Controller _controller;
        private IList<Task> _tasks;
        /// <summary>
        /// Cached with _tasks on each load and used to fill the Project column and to filter by
        /// project or office.
        /// </summary>
        private IList<Project> _projects;

        public ManageCurrentForm(Controller controller)
        {
            _controller = controller;
            InitializeComponent();
            // Items are added after InitializeComponent, which creates the combo box; index 0
            // makes "Killed" the preselected status.
            cbStatus.Items.AddRange(new object[] { "Killed", "New", "Claimed", "Error", "Completed" });
            cbStatus.SelectedIndex = 0;
            loadTasks();
        }

        private void loadTasks()
        {
            // Refetches both lists and rebuilds the tree, then shows every task again, whatever
            // node was chosen before.
            _tasks = _controller.GetCurrentTasks();
            _projects = _controller.GetAllProjects();
            taskTree1.Initialize(_tasks, _projects);
            showTasks(_tasks);
        }

        private void showTasks(IEnumerable<Task> tasks)
        {
            listView1.Items.Clear();
            foreach (var t in tasks)
            {
                // Linear lookup per task; a task whose project is not in _projects gets an empty
                // Project cell.
                var prj = _projects.FirstOrDefault(p => p.Id == t.ProjectId);
                var item = new ListViewItem(new string[] { t.Id.ToString(), t.Name, t.Status, t.Priority.ToString(),
                    prj == null ? "" : prj.Name, t.DateCreated.ToString() });
                // The Task is kept in Tag so selectedTasks can read the objects back without
                // another lookup.
                item.Tag = t;
                listView1.Items.Add(item);
            }
        }

        private void onNodeClick(object sender, TaskTreeSelectEventArgs e)
        {
            if (e.IsRoot || _tasks == null)
            {
                // The root node shows all tasks.
                showTasks(_tasks);
                return;
            }
            // A project node filters on ProjectId, whatever the grouping option is.
            var project = e.Selected as Project;
            if (project != null)
                showTasks(_tasks.Where(t => t.ProjectId == project.Id));
            else if (e.Option == TaskTree.GroupOptionEnum.ByStatus)
                showTasks(_tasks.Where(t => t.Status == e.Selected as string));
            else if (e.Option == TaskTree.GroupOptionEnum.ByOffice && e.Selected is Office)
                showTasks(_tasks.Where(t => _projects.Any(p => p.Id == t.ProjectId && p.Office == e.Selected)));
            else
                showTasks(_tasks.Where(t => !_projects.Any(p => p.Id == t.ProjectId)));
        }

        private IList<Task> selectedTasks()
        {
            // Rows in the current selection order, cast back from Tag.
            return listView1.SelectedItems.Cast<ListViewItem>().Select(i => (Task)i.Tag).ToList();
        }

        private void onSetStatus(object sender, EventArgs e)
        {
            var tasks = selectedTasks();
            if (tasks.Count == 0) return;
            // Sends the combo box text as the status string, then reloads so the list shows the
            // new values.
            _controller.SetTaskStatus(tasks, cbStatus.Text);
            loadTasks();
        }

        private void onSetPriority(object sender, EventArgs e)
        {
            var tasks = selectedTasks();
            if (tasks.Count == 0) return;
            // The spin box allows 0 to 1000, so the cast to int never overflows.
            _controller.RePrioritize(tasks, (int)numPriority.Value);
            loadTasks();
        }

        private void onRefresh(object sender, EventArgs e)
        {
            loadTasks();
        }

        private TaskTree taskTree1;
        private ListView listView1;
        private ComboBox cbStatus;
        private Button btnStatus;
        private NumericUpDown numPriority;
        private Button btnPriority;
        private Button btnRefresh;

        private void InitializeComponent()
        {
            this.taskTree1 = new TaskTree();
            this.listView1 = new ListView();
            this.cbStatus = new ComboBox();
            this.btnStatus = new Button();
            this.numPriority = new NumericUpDown();
            this.btnPriority = new Button();
            this.btnRefresh = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.numPriority)).BeginInit();
            this.SuspendLayout();
            // 
            // taskTree1
            // 
            this.taskTree1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.taskTree1.Location = new System.Drawing.Point(0, 0);
            this.taskTree1.Name = "taskTree1";
            this.taskTree1.Size = new System.Drawing.Size(213, 420);
            this.taskTree1.NodeClick += new EventHandler<TaskTreeSelectEventArgs>(this.onNodeClick);
            // 
            // listView1
            // 
            this.listView1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.listView1.Columns.Add("Id", 50);
            this.listView1.Columns.Add("Name", 160);
            this.listView1.Columns.Add("Status", 70);
            this.listView1.Columns.Add("Priority", 55);
            this.listView1.Columns.Add("Project", 120);
            this.listView1.Columns.Add("Created", 120);
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(219, 13);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(580, 360);
            this.listView1.View = View.Details;
            // 
            // cbStatus
            // 
            this.cbStatus.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.cbStatus.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbStatus.Location = new System.Drawing.Point(219, 385);
            this.cbStatus.Name = "cbStatus";
            this.cbStatus.Size = new System.Drawing.Size(100, 21);
            // 
            // btnStatus
            // 
            this.btnStatus.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.btnStatus.Location = new System.Drawing.Point(325, 384);
            this.btnStatus.Name = "btnStatus";
            this.btnStatus.Size = new System.Drawing.Size(90, 23);
            this.btnStatus.Text = "Set Status";
            this.btnStatus.Click += new EventHandler(this.onSetStatus);
            // 
            // numPriority
            // 
            this.numPriority.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.numPriority.Location = new System.Drawing.Point(430, 386);
            this.numPriority.Maximum = 1000;
            this.numPriority.Name = "numPriority";
            this.numPriority.Size = new System.Drawing.Size(60, 20);
            // 
            // btnPriority
            // 
            this.btnPriority.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.btnPriority.Location = new System.Drawing.Point(496, 384);
            this.btnPriority.Name = "btnPriority";
            this.btnPriority.Size = new System.Drawing.Size(90, 23);
            this.btnPriority.Text = "Set Priority";
            this.btnPriority.Click += new EventHandler(this.onSetPriority);
            // 
            // btnRefresh
            // 
            this.btnRefresh.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnRefresh.Location = new System.Drawing.Point(724, 384);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.Click += new EventHandler(this.onRefresh);
            // 
            // ManageCurrentForm
            // 
            this.ClientSize = new System.Drawing.Size(811, 420);
            this.Controls.Add(this.taskTree1);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.cbStatus);
            this.Controls.Add(this.btnStatus);
            this.Controls.Add(this.numPriority);
            this.Controls.Add(this.btnPriority);
            this.Controls.Add(this.btnRefresh);
            this.Name = "ManageCurrentForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Manage Current Tasks";
            ((System.ComponentModel.ISupportInitialize)(this.numPriority)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
