using System;
using System.Windows.Forms;

namespace DalrafenDataEditor
{
    static class Program
    {
        /// <summary>
        /// Starts the editor window, which asks for the server and project when first shown.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new EditForm1());
        }
    }
}
