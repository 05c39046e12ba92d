/*
 * Shows a given viewer control maximized in its own window: on load the form takes the viewer's
 * title, docks the viewer to fill it and calls fncLoadFile(true), and on closing it calls
 * fncUnLoadFile. A resize handler keeps the window maximized. A separate class declares the gdi32
 * GetDeviceCaps import.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace cyravik.Client.Viewer
{
	/// <summary>
	/// Zusammenfassung für frmFullscreen.
	/// </summary>
	public class frmFullscreen : System.Windows.Forms.Form
	{
		public ctlViewer fsViewer;

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmFullscreen(ctlViewer myViewer)
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			
			InitializeComponent();

			// The viewer is only stored here and is added to Controls in Load, so it must be
			// passed in before the form is shown.
			fsViewer = myViewer;
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. Der Inhalt der Methode darf
		/// nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 271);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmFullscreen";
			this.Resize += new System.EventHandler(this.frmFullscreen_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmFullscreen_Closing);
			this.Load += new System.EventHandler(this.frmFullscreen_Load);

		}
		#endregion

		private void frmFullscreen_Load(object sender, System.EventArgs e)
		{
			this.WindowState=FormWindowState.Maximized;

			// Einbinden
			this.Text = fsViewer.DisplayTitle;
			// A control has a single parent, so adding it here removes the viewer from any
			// container it was in before.
			this.Controls.Add(fsViewer);
			fsViewer.Dock = System.Windows.Forms.DockStyle.Fill;
			fsViewer.fncLoadFile(true);

		}

		private void frmFullscreen_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			fsViewer.fncUnLoadFile();
		}

		/// <summary>
		/// Any change the user makes to the window state, such as restoring it, is set back to
		/// maximized.
		/// </summary>
		private void frmFullscreen_Resize(object sender, System.EventArgs e)
		{
			// not resizeable
			WindowState = FormWindowState.Maximized;		
		}

	}

	public class Win32Imports
	{
		/// <summary>
		/// SetLastError lets callers read the failure code through Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)] public static extern int GetDeviceCaps(IntPtr hdc,int nIndex);
	}
}
