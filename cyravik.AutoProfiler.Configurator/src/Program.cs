using System;
using System.Windows.Forms;

namespace cyravik.AutoProfiler.Configurator
{
    static class Program
    {
        /// <summary>
        /// The main entry point. An optional first argument names the folder of the .cfg files;
        /// without it the configurator edits the config folder beside its executable.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain(args.Length > 0 ? args[0] : null));
        }
    }
}
