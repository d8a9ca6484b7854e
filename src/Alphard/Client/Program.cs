using System;
using System.Windows.Forms;

namespace Alphard.Client
{
    /// <summary>
    /// Starts the bootstrap: the command line is parsed into the application to launch and the
    /// window runs with it.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                AppParameter appParameter = AppParameterParser.Parse(args);

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new BootstrapForm(appParameter));
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Called from the UI thread and from the download thread alike.
        /// </summary>
        public static void ShowError(Exception ex)
        {
            MessageBox.Show(ex.Message, "Alphard Bootstrap", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
