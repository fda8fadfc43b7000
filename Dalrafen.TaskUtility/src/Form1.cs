/*
 * Main window: it shows a login dialog, builds a Controller for the chosen server and serves as
 * that Controller's IFeedback, so status and log text appear in the status bar and the rich text
 * box. The Action menu is enabled only after TestConnect succeeds. Its items either open
 * management dialogs that share the Controller, or purge error tasks through GetErrorTasks and
 * DeleteTasks.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Dalrafen.TaskUtility
{
    public partial class Form1 : Form, IFeedback
    {
        /// <summary>
        /// Replaced by a new Controller, and so a new data context, on each accepted login.
        /// </summary>
        Controller _controller; 
        public Form1()
        {
            InitializeComponent();
            // The login dialog runs before the constructor returns.
            login();
        }

        private void login()
        {
            Dalrafen.TaskUtility.UI.LoginForm frm = new UI.LoginForm();
            if (frm.ShowDialog(this) == DialogResult.OK)
            {
                // The Controller is assigned before the test, so it stays set even if TestConnect
                // fails; only the menu enabling is skipped.
                _controller = new Controller(frm.Server, this);
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    UpdateStatus("Testing connection to " + frm.Server);
                    // TestConnect logs a database error and passes it on to this catch.
                    _controller.TestConnect();
                    UpdateStatus("Connection is Good.");
                    actionToolStripMenuItem.Enabled = true;
                }
                catch (Exception ex)
                {
                    UpdateStatus("Connection Error!");
                    AddToLog(ex.GetType().Name + ": " + ex.Message);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Dalrafen Task Utility" + Environment.NewLine + "v" + 
                this.GetType().Assembly.GetName().Version.ToString());
        }

        public void AddToLog(string msg)
        {
            richTextBox1.AppendText(msg + Environment.NewLine);
            richTextBox1.SelectionStart = richTextBox1.Text.Length;
            richTextBox1.ScrollToCaret();
            // DoEvents lets the window repaint while long Controller work runs on this UI thread,
            // so lines appear as they are added.
            Application.DoEvents();
        }

        /// <summary>
        /// Sets the status bar and also copies the message into the log.
        /// </summary>
        public void UpdateStatus(string msg)
        {
            toolStripStatusLabel1.Text = msg;
            AddToLog(msg);
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void loginToolStripMenuItem_Click(object sender, EventArgs e)
        {
            login();
        }

        private void manageCurrentTasksToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                UI.ManageCurrentForm frm = new UI.ManageCurrentForm(_controller);
                frm.ShowDialog();
            }
            catch (Exception ex)
            {
                string msg = "Error: " + ex.GetType().Name + ": " + ex.Message;
                // Failures here are shown in a message box and logged with the stack trace.
                MessageBox.Show(msg);
                AddToLog(msg);
                AddToLog(ex.StackTrace);
            }
        }

        private void manageTaskSetupsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                UI.ManageTaskDefinitionsForm frm = new UI.ManageTaskDefinitionsForm(_controller);
                frm.ShowDialog();
            }
            catch (Exception ex)
            {
                string msg = "Error: " + ex.GetType().Name + ": " + ex.Message;
                MessageBox.Show(msg);
                AddToLog(msg);
                AddToLog(ex.StackTrace);
            }

        }

        private void errorOnlyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                IList<Data.Task> errorTasks = _controller.GetErrorTasks(false);
                if (errorTasks.Count > 0)
                {
                    // Only Yes deletes; No, Cancel or closing the box leaves the tasks unchanged.
                    if (MessageBox.Show(this, "Delete " + errorTasks.Count.ToString() + " error tasks?", 
                        "Delete", MessageBoxButtons.YesNoCancel) == DialogResult.Yes)
                    {
                        this.Cursor = Cursors.WaitCursor;

                        UpdateStatus("Deleting " + errorTasks.Count.ToString() + " tasks.");
                        // DeleteTasks posts its own progress through IFeedback, so the log shows
                        // both this form's lines and the Controller's.
                        _controller.DeleteTasks(errorTasks);
                        UpdateStatus("Deleted Tasks Completed.");
                    }
                }
                else
                {
                     MessageBox.Show("There are no error tasks to delete");
                }
            }
            catch (Exception ex)
            {
                // Unlike the management dialog handlers, errors here go only to the log and the
                // status bar, without a message box.
                AddToLog("Error deleting error tasks: " + ex.GetType().Name + ": " + ex.Message);
                AddToLog(ex.StackTrace);
                UpdateStatus("Error Deleting Tasks");
            }
            finally
            {
                // Restores the cursor even when nothing was deleted and the wait cursor was never
                // set.
                this.Cursor = Cursors.Default;
            }
        }

        private void errorCompletedWithErrorsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Same flow as the error-only purge, but the flag also selects Completed tasks
                // that have an error message and CompletedWithErrors tasks.
                IList<Data.Task> errorTasks = _controller.GetErrorTasks(true);
                if (errorTasks.Count > 0)
                {
                    if (MessageBox.Show(this, "Delete " + errorTasks.Count.ToString() + " Error/CompletedWithError tasks?",
                        "Delete", MessageBoxButtons.YesNoCancel) == DialogResult.Yes)
                    {
                        this.Cursor = Cursors.WaitCursor;

                        UpdateStatus("Deleting " + errorTasks.Count.ToString() + " Error/CompletedWithError tasks.");
                        _controller.DeleteTasks(errorTasks);
                        UpdateStatus("Deleted Tasks Completed.");
                    }
                }
                else
                {
                     MessageBox.Show("There are no error tasks to delete");
                }
            }
            catch (Exception ex)
            {
                AddToLog("Error deleting error/completedwitherror tasks: " + ex.GetType().Name + ": " + ex.Message);
                AddToLog(ex.StackTrace);
                UpdateStatus("Error Deleting Tasks");
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }

        }
    }
}
