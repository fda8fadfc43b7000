using System;
using System.Windows.Forms;

namespace Dalrafen.ProjectUtility
{
    static class Program
    {
        /// <summary>
        /// Starts the main window; the user logs in from its menu.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
