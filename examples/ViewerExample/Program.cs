using System;
using System.IO;
using System.Windows.Forms;
using cyravik.Client.Viewer;

namespace ViewerExample
{
    /// <summary>
    /// Shows one viewer control (ctlViewer) per file given, side by side, each loaded as the client
    /// loads a document: FileName, then fncLoadFile. Without arguments it opens the three samples
    /// beside the program (an image, a text file and a mail).
    ///   mono ViewerExample.exe [file ...]
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            string exeDir = AppDomain.CurrentDomain.BaseDirectory;
            if (args.Length == 0)
            {
                args = new[] { "sample.png", "sample.txt", "sample.eml" };
                for (int i = 0; i < args.Length; i++) args[i] = Path.Combine(exeDir, "samples", args[i]);
            }

            Application.EnableVisualStyles();
            Form form = new Form { Text = "cyravik viewer example", Width = 420 * args.Length, Height = 520 };
            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = args.Length, RowCount = 1 };
            form.Controls.Add(table);

            ctlViewer[] viewers = new ctlViewer[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / args.Length));
                viewers[i] = new ctlViewer { Dock = DockStyle.Fill };
                table.Controls.Add(viewers[i], i, 0);
            }

            // the viewers build their toolbars in Load, so the files are loaded once the form shows
            form.Shown += delegate
            {
                for (int i = 0; i < args.Length; i++)
                {
                    viewers[i].FileName = Path.GetFullPath(args[i]);
                    viewers[i].DisplayTitle = Path.GetFileName(args[i]);
                    bool loaded = viewers[i].fncLoadFile(true);
                    Console.WriteLine("{0}: {1}", args[i], loaded ? "shown" : "not shown");
                }
            };
            Application.Run(form);
            return 0;
        }
    }
}
