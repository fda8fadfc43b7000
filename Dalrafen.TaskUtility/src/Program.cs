using System;
using System.Windows.Forms;

namespace Dalrafen.TaskUtility
{
    static class Program
    {
        /// <summary>
        /// Starts the main window, which asks for the database server first.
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
