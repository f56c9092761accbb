/*
 * Starts the Windows Forms message loop on the main form built from the command-line arguments,
 * but skips the run when the form's constructor has already disposed it.
 */
using System;
using System.Windows.Forms;

namespace BridaDor
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            MainForm mainForm = new MainForm(args);
            if (!mainForm.IsDisposed)
                Application.Run(mainForm);
        }
    }
}
