/*
 * Lists every task definition with a check box, next to a ProjectTree that also has check boxes.
 * Each action button passes the checked definitions to one Controller call through run. That
 * helper checks that something is checked, shows a wait cursor, reloads the list on success and
 * reports and logs any exception. The projects are loaded once in the constructor and reused for
 * every reload.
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
    /// Lists every task definition with a check box. The checked ones can be given a time, set to
    /// run only on change, toggled enabled/disabled, or copied to the projects checked in the
    /// ProjectTree.
    /// </summary>
    public class ManageTaskDefinitionsForm : Form
    {
        private Controller _controller;
        private IList<Project> _projects;

        public ManageTaskDefinitionsForm(Controller controller)
        {
            _controller = controller;
            InitializeComponent();
            // Loaded once; the Project column and the copy targets use this list for the life of
            // the form.
            _projects = _controller.GetAllProjects();
            // Check boxes are turned on before Initialize so that projects can be checked as copy
            // targets.
            projectTree1.CheckBoxes = true;
            projectTree1.Initialize(_projects);
            loadSchedules();
        }

        private void loadSchedules()
        {
            listView1.Items.Clear();
            foreach (var ts in _controller.GetAllTaskSchedules())
            {
                var prj = _projects.FirstOrDefault(p => p.Id == ts.ProjectId);
                var item = new ListViewItem(new string[] { ts.Name, prj == null ? "" : prj.Name, ts.TaskType,
                    ts.Enabled.ToString(), ts.OnlyOnChange.ToString(), ts.ScheduleTime.ToString() });
                item.Tag = ts;
                listView1.Items.Add(item);
            }
        }

        private IList<TaskSchedule> checkedSchedules()
        {
            // Uses checked rows, not selected rows; the row highlight has no effect on which tasks
            // are changed.
            return listView1.CheckedItems.Cast<ListViewItem>().Select(i => (TaskSchedule)i.Tag).ToList();
        }

        private void run(Action<IList<TaskSchedule>> action)
        {
            var tasks = checkedSchedules();
            // With nothing checked the action is not called and a prompt is shown instead.
            if (tasks.Count == 0)
            {
                MessageBox.Show(this, "Please check the task(s) to change.");
                return;
            }
            try
            {
                Cursor = Cursors.WaitCursor;
                action(tasks);
                // Reloads only after the action succeeds; after an error the list keeps its old
                // contents.
                loadSchedules();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error: " + ex.GetType().Name + ": " + ex.Message);
                // Full exception text, stack included, goes to the controller's log, while the
                // user sees only the type name and message.
                _controller.Log(ex.ToString());
            }
            finally
            {
                // Runs on both paths, so the wait cursor never stays on after an error.
                Cursor = Cursors.Default;
            }
        }

        private void onSetTime(object sender, EventArgs e)
        {
            // Hour and minute are passed as raw text; the Controller interprets them.
            run(tasks => _controller.SetTime(tasks, txtHour.Text, txtMin.Text));
        }

        private void onOnlyOnChange(object sender, EventArgs e)
        {
            run(tasks => _controller.SetOnlyOnChange(tasks));
        }

        private void onToggleEnable(object sender, EventArgs e)
        {
            run(tasks => _controller.ToggleEnable(tasks));
        }

        private void onCopy(object sender, EventArgs e)
        {
            // Projects are checked before run, so with neither checked the user is asked for
            // projects first.
            var targets = projectTree1.GetCheckedProjects();
            if (targets.Count == 0)
            {
                MessageBox.Show(this, "Please check the project(s) to copy to.");
                return;
            }
            run(tasks => _controller.CopyTaskSchedules(tasks, targets));
        }

        private ListView listView1;
        private ProjectTree projectTree1;
        private Label label1;
        private TextBox txtHour;
        private TextBox txtMin;
        private Button btnTime;
        private Button btnOnlyOnChange;
        private Button btnToggle;
        private Button btnCopy;

        private void InitializeComponent()
        {
            this.listView1 = new ListView();
            this.projectTree1 = new ProjectTree();
            this.label1 = new Label();
            this.txtHour = new TextBox();
            this.txtMin = new TextBox();
            this.btnTime = new Button();
            this.btnOnlyOnChange = new Button();
            this.btnToggle = new Button();
            this.btnCopy = new Button();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.listView1.CheckBoxes = true;
            this.listView1.Columns.Add("Name", 160);
            this.listView1.Columns.Add("Project", 120);
            this.listView1.Columns.Add("Type", 110);
            this.listView1.Columns.Add("Enabled", 55);
            this.listView1.Columns.Add("Only On Change", 90);
            this.listView1.Columns.Add("Time", 70);
            this.listView1.FullRowSelect = true;
            this.listView1.Location = new System.Drawing.Point(12, 12);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(610, 380);
            this.listView1.View = View.Details;
            // 
            // projectTree1
            // 
            this.projectTree1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Right)));
            this.projectTree1.Location = new System.Drawing.Point(630, 12);
            this.projectTree1.Name = "projectTree1";
            this.projectTree1.Size = new System.Drawing.Size(230, 380);
            // 
            // label1
            // 
            this.label1.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 407);
            this.label1.Text = "Time (hh mm):";
            // 
            // txtHour
            // 
            this.txtHour.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.txtHour.Location = new System.Drawing.Point(95, 404);
            this.txtHour.Name = "txtHour";
            this.txtHour.Size = new System.Drawing.Size(30, 20);
            this.txtHour.Text = "0";
            // 
            // txtMin
            // 
            this.txtMin.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.txtMin.Location = new System.Drawing.Point(130, 404);
            this.txtMin.Name = "txtMin";
            this.txtMin.Size = new System.Drawing.Size(30, 20);
            this.txtMin.Text = "0";
            // 
            // btnTime
            // 
            this.btnTime.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.btnTime.Location = new System.Drawing.Point(166, 402);
            this.btnTime.Name = "btnTime";
            this.btnTime.Size = new System.Drawing.Size(80, 23);
            this.btnTime.Text = "Set Time";
            this.btnTime.Click += new EventHandler(this.onSetTime);
            // 
            // btnOnlyOnChange
            // 
            this.btnOnlyOnChange.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.btnOnlyOnChange.Location = new System.Drawing.Point(256, 402);
            this.btnOnlyOnChange.Name = "btnOnlyOnChange";
            this.btnOnlyOnChange.Size = new System.Drawing.Size(110, 23);
            this.btnOnlyOnChange.Text = "Only On Change";
            this.btnOnlyOnChange.Click += new EventHandler(this.onOnlyOnChange);
            // 
            // btnToggle
            // 
            this.btnToggle.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.btnToggle.Location = new System.Drawing.Point(372, 402);
            this.btnToggle.Name = "btnToggle";
            this.btnToggle.Size = new System.Drawing.Size(110, 23);
            this.btnToggle.Text = "Enable/Disable";
            this.btnToggle.Click += new EventHandler(this.onToggleEnable);
            // 
            // btnCopy
            // 
            this.btnCopy.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnCopy.Location = new System.Drawing.Point(630, 402);
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.Size = new System.Drawing.Size(230, 23);
            this.btnCopy.Text = "Copy To Checked Projects";
            this.btnCopy.Click += new EventHandler(this.onCopy);
            // 
            // ManageTaskDefinitionsForm
            // 
            this.ClientSize = new System.Drawing.Size(872, 437);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.projectTree1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtHour);
            this.Controls.Add(this.txtMin);
            this.Controls.Add(this.btnTime);
            this.Controls.Add(this.btnOnlyOnChange);
            this.Controls.Add(this.btnToggle);
            this.Controls.Add(this.btnCopy);
            this.Name = "ManageTaskDefinitionsForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Manage Task Definitions";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
