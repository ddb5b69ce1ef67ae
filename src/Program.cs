using System;
using System.Windows.Forms;

namespace LorviNo
{
    static class Program
    {
        /// <summary>
        /// Shows the login window. Logging in hides it and opens the main window, whose closing
        /// ends the program.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new login());
        }
    }
}
