using System;
using System.Windows.Forms;

namespace ElroMex
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Must run before any window is created for visual styles to apply.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // FormGeneral is the main window; the application ends when it closes.
            Application.Run(new Forms.FormGeneral());
        }
    }
}
