/*
 * Picks a viewer for a file by its extension and hosts it, docked under a shared command-bar
 * toolbar, inside one WinForms user control. fncLoadFile first calls fncUnLoadFile to remove and
 * dispose the previous viewer. It then dispatches to one fncShow method, which enables the toolbar
 * items that format supports, adds its hosting control and re-adds the toolbar panel so it docks
 * on top. Every toolbar click goes through tbViewer_Click, which acts on whichever viewer field is
 * non-null and visible, while blnNoPageChange stops the page combo's handler from reacting when
 * code changes the page itself. PDF text search runs on a BackgroundWorker that fills a hit list
 * shared under a lock, and the last zoom the user chose is kept in the current user's registry and
 * reapplied after a PDF or image loads. ctlViewer_Load builds the toolbar, so it must run before
 * any file is loaded.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using Microsoft.Win32;
using cyravik.Client.Viewer.ImageViewer;
using cyravik.Client.Viewer.Multimedia;
using cyravik.Client.Viewer.MailViewer;
using dvCommandBar;
using O2S.Components.PDFView4NET;
using O2S.Components.PDFView4NET.Printing;
using O2S.Components.PDFView4NET.Text;
using AxDSOFramer;
using DSOFramer;
using System.Collections.Generic;
using System.Configuration;

namespace cyravik.Client.Viewer
{
	/// <summary>
	/// Viewer control that displays documents of various file formats.
	/// </summary>
	public class ctlViewer : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Preview-handler host for Office-type files; non-null only while such a file is shown,
		/// and fncUnLoadFile unloads and disposes it.
		/// </summary>
		private PreviewHandlers.DefaultPreviewHandlerHost _officeViewer = null;
		/// <summary>
		/// DSOFramer ActiveX host, used instead of the preview handler when the UseDSOFramer
		/// setting is true or the OS major version is 5 or lower.
		/// </summary>
		private AxFramerControl _axDSO = null;
		/// <summary>
		/// Created anew on every fncShowHtml call, which serves HTML files and also acts as the
		/// fallback when the PDF or Office viewers fail.
		/// </summary>
		private WebBrowser _webBrowser = null;
		private ctlSoundPlayer _soundPlayer = null;
		/// <summary>
		/// Image viewer created per file by fncShowImage or fncLoadImageFromObject and disposed by
		/// fncUnLoadFile.
		/// </summary>
		private cyravik.Client.Viewer.ImageViewer.ImageViewer _imgViewer = null;
		private System.Windows.Forms.ImageList _imlToolbar;
		private System.Windows.Forms.Panel _pnlToolbar;
		/// <summary>
		/// Mail viewer created per file by fncShowOutlookMail; like the other per-file viewers, it
		/// is null when no mail is shown.
		/// </summary>
		private cyravik.Client.Viewer.MailViewer.ctlMailViewer _mailViewer = null;
		private System.Windows.Forms.Label _lblInformation;
		private clsHelper myHelper = new clsHelper();
		/// <summary>
		/// Hosts tbViewer and is itself placed inside _pnlToolbar during ctlViewer_Load.
		/// </summary>
		private CommandBarManager cbmViewer = new CommandBarManager();
		/// <summary>
		/// Holds every toolbar item, all of which are added in ctlViewer_Load; code that loops over
		/// its items before Load sees an empty list.
		/// </summary>
		private CommandBar tbViewer = new CommandBar(CommandBarStyle.Standard);
		/// <summary>
		/// Guard flag: while true, cboPages_SelectedIndexChanged returns at once, so code that
		/// refills or syncs the page combo does not trigger a second navigation or a loop through
		/// PageNumberChanged.
		/// </summary>
		private bool blnNoPageChange = false;
		/// <summary>
		/// tbZoom, tbPan and tbText form a work-mode group; tbViewer_Click keeps exactly one of
		/// them checked for the active viewer.
		/// </summary>
		private CommandBarCheckBox tbZoom;
		private CommandBarCheckBox tbPan;
		private CommandBarCheckBox tbText;
		private CommandBarButton tbZoomToHeight;
		private CommandBarButton tbZoomToWidth;
		private CommandBarButton tbZoomToFit;
		private CommandBarButton tbZoomIn;
		private CommandBarButton tbZoomOut;
		private CommandBarButton tbRotateLeft;
		private CommandBarButton tbRotateRight;
		private CommandBarButton tbFirstPage;
		private CommandBarButton tbPreviousPage;
		private CommandBarButton tbFindNext;
		private CommandBarButton tbFindPrevious;
		/// <summary>
		/// Full path of the file to show; it must be set before fncLoadFile, and the text after its
		/// last dot selects the viewer.
		/// </summary>
		public string FileName = "";
		/// <summary>
		/// Copied into the fullscreen viewer and cleared by fncUnLoadFile.
		/// </summary>
		public string DisplayTitle = "";
		/// <summary>
		/// Read-only box that shows the page-count text; cbtxtPageCount wraps it for the toolbar.
		/// </summary>
		private System.Windows.Forms.TextBox txtPageCount;
		private CommandBarTextBox cbtxtPageCount;
		private CommandBarComboBox tbPages;
		/// <summary>
		/// Holds 1-based page numbers, so for a PDF the selected index equals the zero-based page
		/// number.
		/// </summary>
		private System.Windows.Forms.ComboBox cboPages = new System.Windows.Forms.ComboBox();
		private CommandBarButton tbNextPage;
		private CommandBarButton tbLastPage;
		private CommandBarButton tbPrint;
		/// <summary>
		/// Static, so every ctlViewer instance shares one lock; it guards _searchHits and
		/// _currentHit between the search worker thread and the UI thread.
		/// </summary>
		private static readonly object _searchListLock = new object();
		/// <summary>
		/// Each hit is (zero-based page index, position of the match within that page's search
		/// results, search term); the Find buttons re-run the page search and pick the match by
		/// that position.
		/// </summary>
		private List<Tuple<int, int, string>> _searchHits = new List<Tuple<int, int, string>>();
		/// <summary>
		/// Set at the end of every bwSearch_DoWork run so fncSearchText can block until a cancelled
		/// search has finished.
		/// </summary>
		private AutoResetEvent _searchResetEvent = new AutoResetEvent(false);
		/// <summary>
		/// Search term queued while the worker is still busy; bwSearch_RunWorkerCompleted starts
		/// it.
		/// </summary>
		private string _nextSearch = null;
		/// <summary>
		/// Limits fncSearchText to one blocking wait per pending cancellation; it is cleared again
		/// when a new search actually starts.
		/// </summary>
		private bool _waitedOneTime = false;
		private O2S.Components.PDFView4NET.PDFDocument pdfDoc;
		private O2S.Components.PDFView4NET.PDFPageView pdfPage;
		/// <summary>
		/// Text of the last selection in pdfPage, copied to the clipboard by the context menu.
		/// </summary>
		private string _selectedText = null;
		private ContextMenuStrip ctxTextCopy;
		private ToolStripMenuItem cmdTextCopy;
		private RichTextBox _lblText;
		private ProgressBar pgLoading;
		/// <summary>
		/// Index into _searchHits of the hit currently highlighted; Find Next and Find Previous
		/// wrap it around at both ends.
		/// </summary>
		private int _currentHit = 0;
		private CommandBarButton tbFullscreen;
		private System.ComponentModel.BackgroundWorker bwSearch;
        /// <summary>
        /// True while fncLoadFile runs; the thread started by SetDefaultZoom polls it before
        /// applying the saved zoom.
        /// </summary>
        private bool _isLoading = false;

        private static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Client.Viewer");

        /// <summary>
        /// Only the designer controls exist after construction; the toolbar items are created
        /// later, in ctlViewer_Load.
        /// </summary>
        public ctlViewer()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
		protected override void Dispose( bool disposing )
        {
            // Only the designer container is disposed here; the viewers created per file are
            // released by fncUnLoadFile.
            if ( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctlViewer));
            this._pnlToolbar = new System.Windows.Forms.Panel();
            this._imlToolbar = new System.Windows.Forms.ImageList(this.components);
            this._lblInformation = new System.Windows.Forms.Label();
            this.pdfDoc = new O2S.Components.PDFView4NET.PDFDocument(this.components);
            this.pdfPage = new O2S.Components.PDFView4NET.PDFPageView();
            this.ctxTextCopy = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmdTextCopy = new System.Windows.Forms.ToolStripMenuItem();
            this._lblText = new System.Windows.Forms.RichTextBox();
            this.pgLoading = new System.Windows.Forms.ProgressBar();
            this.bwSearch = new System.ComponentModel.BackgroundWorker();
            this.ctxTextCopy.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_pnlToolbar
            // 
            this._pnlToolbar.Location = new System.Drawing.Point(24, 8);
            this._pnlToolbar.Name = "_pnlToolbar";
            this._pnlToolbar.Size = new System.Drawing.Size(592, 48);
            this._pnlToolbar.TabIndex = 5;
            // 
            // m_imlToolbar
            // 
            this._imlToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imlToolbar.ImageStream")));
            this._imlToolbar.TransparentColor = System.Drawing.Color.Transparent;
            this._imlToolbar.Images.SetKeyName(0, "icon_stretch_vertically_16.png");
            this._imlToolbar.Images.SetKeyName(1, "icon_stretch_horizontally_16.png");
            this._imlToolbar.Images.SetKeyName(2, "icon_zoom_in_16.png");
            this._imlToolbar.Images.SetKeyName(3, "icon_zoom_out_16.png");
            this._imlToolbar.Images.SetKeyName(4, "icon_rotate_left_90_16.png");
            this._imlToolbar.Images.SetKeyName(5, "icon_rotate_right_90_16.png");
            this._imlToolbar.Images.SetKeyName(6, "icon_fast_backward_16.png");
            this._imlToolbar.Images.SetKeyName(7, "icon_backward_16.png");
            this._imlToolbar.Images.SetKeyName(8, "icon_forward_16.png");
            this._imlToolbar.Images.SetKeyName(9, "icon_fast_forward_16.png");
            this._imlToolbar.Images.SetKeyName(10, "icon_print_16.png");
            this._imlToolbar.Images.SetKeyName(11, "icon_stretch_optimal_16.png");
            this._imlToolbar.Images.SetKeyName(12, "icon_zoom_16.png");
            this._imlToolbar.Images.SetKeyName(13, "icon_followup_16.png");
            this._imlToolbar.Images.SetKeyName(14, "icon_window_open_16.png");
            this._imlToolbar.Images.SetKeyName(15, "icon_window_close_16.png");
            this._imlToolbar.Images.SetKeyName(16, "icon_text_cursor_16.png");
            this._imlToolbar.Images.SetKeyName(17, "icon_find_next_16.png");
            this._imlToolbar.Images.SetKeyName(18, "icon_find_previous_16.png");
            // 
            // m_lblInformation
            // 
            this._lblInformation.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblInformation.ForeColor = System.Drawing.Color.Red;
            this._lblInformation.Location = new System.Drawing.Point(32, 96);
            this._lblInformation.Name = "_lblInformation";
            this._lblInformation.Size = new System.Drawing.Size(368, 48);
            this._lblInformation.TabIndex = 6;
            this._lblInformation.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pdfDoc
            // 
            this.pdfDoc.Metadata = null;
            this.pdfDoc.PageLayout = O2S.Components.PDFView4NET.PDFPageLayout.SinglePage;
            this.pdfDoc.PageMode = O2S.Components.PDFView4NET.PDFPageMode.UseNone;
            this.pdfDoc.SerialNumber = "PDFVIEW4NET-SERIAL-NUMBER-PLACEHOLDER";

            // 
            // pdfPage
            // 
            this.pdfPage.AutoScroll = true;
            this.pdfPage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pdfPage.ContextMenuStrip = this.ctxTextCopy;
            this.pdfPage.DefaultEllipseAnnotationBorderWidth = 1;
            this.pdfPage.DefaultInkAnnotationWidth = 1;
            this.pdfPage.DefaultRectangleAnnotationBorderWidth = 1;
            this.pdfPage.Document = this.pdfDoc;
            this.pdfPage.DownscaleLargeImages = false;
            this.pdfPage.EnableRepeatedKeys = false;
            this.pdfPage.Location = new System.Drawing.Point(99, 104);
            this.pdfPage.Name = "pdfPage";
            this.pdfPage.PageDisplayLayout = O2S.Components.PDFView4NET.PDFPageDisplayLayout.SinglePageContinuous;
            this.pdfPage.PageNumber = 0;
            this.pdfPage.RenderingProgressColor = System.Drawing.Color.Empty;
            this.pdfPage.RequiredFormFieldHighlightColor = System.Drawing.Color.Empty;
            this.pdfPage.ScrollPosition = new System.Drawing.Point(0, 0);
            this.pdfPage.Size = new System.Drawing.Size(301, 169);
            this.pdfPage.SubstituteFonts = null;
            this.pdfPage.TabIndex = 7;
            this.pdfPage.VerticalPageSpacing = 15;
            this.pdfPage.Visible = false;
            this.pdfPage.WorkMode = O2S.Components.PDFView4NET.UserInteractiveWorkMode.Pan;
            this.pdfPage.PageNumberChanged += new EventHandler<EventArgs>(this.pdfPage_PageNumberChanged);
            this.pdfPage.AfterTextSelect += new EventHandler<AfterTextSelectEventArgs>(this.pdfPage_AfterTextSelect);
            this.pdfPage.MouseDown += new MouseEventHandler(this.pdfPage_MouseDown);
            // 
            // ctxTextCopy
            // 
            this.ctxTextCopy.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmdTextCopy});
            this.ctxTextCopy.Name = "ctxTextCopy";
            this.ctxTextCopy.Size = new System.Drawing.Size(110, 26);
            this.ctxTextCopy.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ctxTextCopy_ItemClicked);
            // 
            // cmdTextCopy
            // 
            this.cmdTextCopy.Name = "cmdTextCopy";
            this.cmdTextCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.cmdTextCopy.Size = new System.Drawing.Size(109, 22);
            // 
            // _lblText
            // 
            this._lblText.BackColor = System.Drawing.Color.White;
            this._lblText.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblText.Location = new System.Drawing.Point(32, 64);
            this._lblText.Name = "_lblText";
            this._lblText.ReadOnly = true;
            this._lblText.Size = new System.Drawing.Size(136, 24);
            this._lblText.TabIndex = 4;
            this._lblText.Text = "";
            this._lblText.WordWrap = false;
            // 
            // pgLoading
            // 
            this.pgLoading.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.pgLoading.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(185)))), ((int)(((byte)(24)))), ((int)(((byte)(29)))));
            this.pgLoading.Location = new System.Drawing.Point(0, 121);
            this.pgLoading.Name = "pgLoading";
            this.pgLoading.Size = new System.Drawing.Size(608, 23);
            this.pgLoading.TabIndex = 10;
            this.pgLoading.Visible = false;
            // 
            // bwSearch
            // 
            this.bwSearch.WorkerReportsProgress = true;
            this.bwSearch.WorkerSupportsCancellation = true;
            this.bwSearch.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwSearch_DoWork);
            this.bwSearch.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bwSearch_ProgressChanged);
            this.bwSearch.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwSearch_RunWorkerCompleted);
            // 
            // ctlViewer
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pgLoading);
            this.Controls.Add(this.pdfPage);
            this.Controls.Add(this._lblInformation);
            this.Controls.Add(this._pnlToolbar);
            this.Controls.Add(this._lblText);
            this.Name = "ctlViewer";
            this.Size = new System.Drawing.Size(608, 288);
            this.Load += new System.EventHandler(this.ctlViewer_Load);
            this.Resize += new System.EventHandler(this.ctlViewer_Resize);
            this.ctxTextCopy.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

		#region "private methods"

		/// <summary>
		/// Lays out the panels, creates every toolbar item and leaves them all disabled until a
		/// Set*Toolbar method enables the ones a format supports.
		/// </summary>
		private void ctlViewer_Load(object sender, EventArgs e)
		{
			_lblText.Visible = false;
			_lblText.Dock =  DockStyle.Fill;
			// The panel is made 4 pixels taller than the toolbar so the bar has a small margin.
			this._pnlToolbar.Height = tbViewer.Height + 4;
			this._pnlToolbar.Dock = DockStyle.Top;
			this._lblInformation.Visible = false;
			this._lblInformation.Location = new System.Drawing.Point(10, this._pnlToolbar.Bottom);
			// Centers the information label and progress bar for the current size before anything
			// is shown.
			this.ctlViewer_Resize(this, new EventArgs());
			
			this.tbZoom = new CommandBarCheckBox(this._imlToolbar.Images[12], myHelper.RS("ModeZoom"));
			this.tbZoom.Click += new EventHandler(this.tbViewer_Click);
			this.tbPan = new CommandBarCheckBox(this._imlToolbar.Images[13], myHelper.RS("ModePan"));
			this.tbPan.Click += new EventHandler(this.tbViewer_Click);
			this.tbText = new CommandBarCheckBox(this._imlToolbar.Images[16], myHelper.RS("ModeText"));
			this.tbText.Click += new EventHandler(this.tbViewer_Click);
			this.tbZoomToHeight = new CommandBarButton(this._imlToolbar.Images[0], myHelper.RS("ZoomToHeight"), new EventHandler(this.tbViewer_Click));
			this.tbZoomToWidth = new CommandBarButton(this._imlToolbar.Images[1], myHelper.RS("ZoomToWidth"), new EventHandler(this.tbViewer_Click));
			this.tbZoomToFit = new CommandBarButton(this._imlToolbar.Images[11], myHelper.RS("ZoomToFit"), new EventHandler(this.tbViewer_Click));
			this.tbZoomIn = new CommandBarButton(this._imlToolbar.Images[2], myHelper.RS("ZoomIn"), new EventHandler(this.tbViewer_Click));
			this.tbZoomOut = new CommandBarButton(this._imlToolbar.Images[3], myHelper.RS("ZoomOut"), new EventHandler(this.tbViewer_Click));
			this.tbRotateLeft = new CommandBarButton(this._imlToolbar.Images[4], myHelper.RS("RotateLeft"), new EventHandler(this.tbViewer_Click));
			this.tbRotateRight = new CommandBarButton(this._imlToolbar.Images[5], myHelper.RS("RotateRight"), new EventHandler(this.tbViewer_Click));
			this.tbFirstPage = new CommandBarButton(this._imlToolbar.Images[6], myHelper.RS("FirstPage"), new EventHandler(this.tbViewer_Click));
			this.tbPreviousPage = new CommandBarButton(this._imlToolbar.Images[7], myHelper.RS("PreviousPage"), new EventHandler(this.tbViewer_Click));
			// The combo box item hosts the plain cboPages control, whose selection handler does
			// the page navigation.
			this.tbPages = new CommandBarComboBox("", this.cboPages);
			this.cboPages.Width = 50;
			this.cboPages.SelectedIndexChanged += new EventHandler(this.cboPages_SelectedIndexChanged);
			this.tbNextPage = new CommandBarButton(this._imlToolbar.Images[8], myHelper.RS("NextPage"), new EventHandler(this.tbViewer_Click));
			this.tbLastPage = new CommandBarButton(this._imlToolbar.Images[9], myHelper.RS("LastPage"), new EventHandler(this.tbViewer_Click));
			this.tbPrint = new CommandBarButton(this._imlToolbar.Images[10], myHelper.RS("Print"), new EventHandler(this.tbViewer_Click));
            this.tbFindNext = new CommandBarButton(this._imlToolbar.Images[17], myHelper.RS("FindNext"), new EventHandler(this.tbViewer_Click));
			this.tbFindPrevious = new CommandBarButton(this._imlToolbar.Images[18], myHelper.RS("FindPrevious"), new EventHandler(this.tbViewer_Click));

			//Button to kick off fullscreen
			if (this.ParentForm is frmFullscreen)//If it's already fullscreen.
			{
				// Inside frmFullscreen the button gets image 15, the window-close key set in
				// InitializeComponent, and a click then closes fullscreen; otherwise it gets image
				// 14, the window-open key.
				this.tbFullscreen = new CommandBarButton(this._imlToolbar.Images[15], myHelper.RS(""), new EventHandler(this.tbViewer_Click));
			}
			else
			{
				this.tbFullscreen = new CommandBarButton(this._imlToolbar.Images[14], myHelper.RS(""), new EventHandler(this.tbViewer_Click));
			}

			// The page-count box only displays text: it is disabled and read-only.
			this.txtPageCount = new System.Windows.Forms.TextBox();
			this.cbtxtPageCount = new CommandBarTextBox("", this.txtPageCount);
			this.txtPageCount.Width = 70;
			this.cbtxtPageCount.Enabled = false;
			this.cbtxtPageCount.TextBox.ReadOnly = true;

			// Toolbar order: work modes, fit zooms, zoom steps, rotation, paging with page combo
			// and count, print, fullscreen, then search.
			this.tbViewer.Items.Add(this.tbZoom);
			this.tbViewer.Items.Add(this.tbPan);
			this.tbViewer.Items.Add(this.tbText);
			this.tbViewer.Items.AddSeparator();
			this.tbViewer.Items.Add(this.tbZoomToHeight);
			this.tbViewer.Items.Add(this.tbZoomToWidth);
			this.tbViewer.Items.Add(this.tbZoomToFit);
			this.tbViewer.Items.AddSeparator();
			this.tbViewer.Items.Add(this.tbZoomIn);
			this.tbViewer.Items.Add(this.tbZoomOut);
			this.tbViewer.Items.AddSeparator();
			this.tbViewer.Items.Add(this.tbRotateLeft);
			this.tbViewer.Items.Add(this.tbRotateRight);
			this.tbViewer.Items.AddSeparator();
			this.tbViewer.Items.Add(this.tbFirstPage);
			this.tbViewer.Items.Add(this.tbPreviousPage);
			this.tbViewer.Items.Add(this.tbPages);
			this.tbViewer.Items.Add(this.cbtxtPageCount);
			this.tbViewer.Items.Add(this.tbNextPage);
			this.tbViewer.Items.Add(this.tbLastPage);
			this.tbViewer.Items.AddSeparator();
			this.tbViewer.Items.Add(this.tbPrint);
			this.tbViewer.Items.AddSeparator();
			this.tbViewer.Items.Add(this.tbFullscreen);
			this.tbViewer.Items.AddSeparator();
			this.tbViewer.Items.Add(this.tbFindNext);
			this.tbViewer.Items.Add(this.tbFindPrevious);
			this.tbViewer.BackColor = Color.White;
			this.cbmViewer.BackColor = Color.White;
			this._pnlToolbar.BackColor = Color.White;
			this.cbmViewer.CommandBars.Add(this.tbViewer);
			this._pnlToolbar.Controls.Add(this.cbmViewer);
			// Every item starts disabled, so nothing is clickable before a file has been loaded.
			foreach (CommandBarItem item in this.tbViewer.Items)
			{
				item.IsEnabled = false;
			}
			this.cmdTextCopy.Text = myHelper.RS("TextCopy");
		}

		/// <summary>
		/// Informs the viewer that the user has no (insufficient) access rights by showing an appropriate message.
		/// </summary>
		public void NoAccessRight()
		{
			// Only shows the message; a document already displayed is not unloaded.
			this._lblInformation.Text = myHelper.RS("MsgInsufficientAccessRights");
			this._lblInformation.Visible = true;
		}

		/// <summary>
		/// Get a .NET image from an image file
		/// </summary>
		/// <param name="FileName"></param>
		/// <returns></returns>
		public Image getImageFromFile(string FileName)
		{
			// The whole file is read into memory and the image is built from a MemoryStream, so
			// the file handle is released when this returns; the MemoryStream stays undisposed
			// because Image.FromStream needs its stream open for the image's lifetime.
			Image img = null;
			using (FileStream fs = new FileStream(FileName, FileMode.Open, FileAccess.Read))
			{
				BinaryReader rdr = new BinaryReader(fs);
				// Convert.ToInt32 throws OverflowException for a length above int.MaxValue, so
				// files of 2 GB or more fail here.
				byte[] bts = rdr.ReadBytes(Convert.ToInt32(fs.Length));
				rdr.Close();
				img = Image.FromStream(new MemoryStream(bts));

				fs.Close();
			}

			return img;
		}

		/// <summary>
		/// Shows PDF file using PDFView4Net
		/// </summary>
		private void fncShowPDF()
		{
			// Chooses among the browser, the Office preview path and the embedded PDFView4NET
			// viewer by app settings; a missing setting converts to false and an unparsable one
			// throws and is caught, so both cases fall through to the embedded viewer.
			bool _useWebBrowser = false;
			try
			{
				_useWebBrowser = Convert.ToBoolean(ConfigurationManager.AppSettings["useWebBrowserForPdfPreview"]);
			}
			catch { }

			// The web-browser setting wins when both settings are true.
			if (_useWebBrowser)
			{
				this.fncShowHtml();
			}
			else
			{
				bool _usePreviewHander = false;
				try
				{
					_usePreviewHander = Convert.ToBoolean(ConfigurationManager.AppSettings["usePreviewHandlerForPdfPreview"]);
				}
				catch { }

				if (_usePreviewHander)
				{
					this.fncShowOfficeDocument();
				}
				else
				{
					this.SetPDFToolbar();
					this.SetMaximizedButton();
					try
					{
						// Removing and re-adding the panel moves it to the end of Controls;
						// docking runs in reverse z-order, so the panel claims the top strip first
						// and the Fill control takes the rest.
						this.Controls.Remove(this._pnlToolbar);
						pdfPage.Dock = DockStyle.Fill;
						pdfPage.Visible = true;
						pdfPage.BringToFront();
						this.Controls.Add(this._pnlToolbar);
						// Repaints the empty viewer before the possibly slow document load.
						this.Update();

						// Any failure while loading or filling the page list lands in the catch,
						// which shows the file in the web browser instead.
						pdfDoc.Load(FileName);
						pdfDoc.PageMode = O2S.Components.PDFView4NET.PDFPageMode.UseNone;

						// The guard stops cboPages_SelectedIndexChanged from navigating while the
						// combo is refilled.
						blnNoPageChange = true;
						cboPages.Items.Clear();
						// One entry per page, numbered from 1; for a 3-page file the items are 1,
						// 2, 3 and the count text is PageCount_n formatted with 3.
						for (int i = 0; i < pdfDoc.PageCount; i++)
						{
							cboPages.Items.Add(i + 1);
						}
						cboPages.Text = "1";

						if (pdfDoc.PageCount == 1)
						{
							cbtxtPageCount.TextBox.Text = myHelper.RS("PageCount_1");
						}
						else
						{
							cbtxtPageCount.TextBox.Text = string.Format(myHelper.RS("PageCount_n"), pdfDoc.PageCount);
						}
						blnNoPageChange = false;
					}
					catch
					{
						// fncShowHtml switches the toolbar to the Office layout, replacing the PDF
						// layout set above.
						this.fncShowHtml();
					}
				}
			}
		}

		/// <summary>
		/// Keeps the page combo in step when the PDF view changes page by scrolling or the buttons;
		/// PageNumber is zero-based and matches the combo index, and the guard stops the combo
		/// handler from navigating back.
		/// </summary>
		private void pdfPage_PageNumberChanged(object sender, EventArgs e)
		{
			blnNoPageChange = true;
			cboPages.SelectedIndex = pdfPage.PageNumber;
			blnNoPageChange = false;
		}


		/// <summary>
		/// Shows HTML or other file using System.Windows.Forms.WebBrowser
		/// </summary>
		private void fncShowHtml()
		{
			// Navigate runs asynchronously; the Navigated handler brings the browser in front of
			// other controls once the page has arrived.
			this.SetOfficeToolbar();
			this.SetMaximizedButton();
			_webBrowser = new WebBrowser();
			this.Controls.Remove(this._pnlToolbar);
			this.Controls.Add(_webBrowser);
			this._webBrowser.Dock = DockStyle.Fill;
			_webBrowser.Navigated += new WebBrowserNavigatedEventHandler(this.webBrowser_Navigated);
			this.Controls.Add(this._pnlToolbar);
			_webBrowser.Dock = DockStyle.Fill;
			_webBrowser.Navigate(FileName);
		}

		/// <summary>
		/// Runs after each navigation, so the browser is in front even if another control was
		/// brought forward while the page loaded.
		/// </summary>
		private void webBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
		{
			this._webBrowser.Dock = DockStyle.Fill;
			this._webBrowser.BringToFront();
			this._webBrowser.Invalidate();
		}
		/// <summary>
		/// Shows a text file, including working under different code pages
		/// </summary>
		private void fncShowTXT()
		{
			// The StreamReader detects the encoding from a byte-order mark and otherwise reads
			// UTF-8; FileShare.ReadWrite lets it open files that another process still has open
			// for writing, such as live logs.
			this.SetTextToolbar();
			this.SetMaximizedButton();
			using (FileStream fs = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				using (StreamReader sr = new StreamReader(fs, true))
				{
					// The whole file goes into the read-only RichTextBox in one read, which is
					// docked Fill since ctlViewer_Load.
					_lblText.Text = sr.ReadToEnd();
					sr.Close();
					fs.Close();
				}
			}
			// Re-adding the panel keeps the toolbar docked above the text box.
			this.Controls.Remove(this._pnlToolbar);
			_lblText.Show();
			this.Controls.Add(this._pnlToolbar);
		}
		/// <summary>
		/// Shows a sound player for MP3 and WAV files
		/// </summary>
		private void fncPlaySoundFile()
		{
            // No Set*Toolbar call is made, so every item stays disabled as fncUnLoadFile left it;
            // the player is docked Top, directly under the toolbar.
            _soundPlayer = new ctlSoundPlayer(FileName);
			this.Controls.Remove(this._pnlToolbar);
			this.Controls.Add(_soundPlayer);
			_soundPlayer.Dock = DockStyle.Top;
			this.Controls.Add(this._pnlToolbar);
			this.Update();
		}

		/// <summary>
		/// Shows an image file like JPEG, TIFF and so on
		/// </summary>
		private void fncShowImage()
		{
			// Same layout steps as the other viewers, but the toolbar panel is added here without
			// being removed first.
			this.SetImageToolbar();
			this.SetMaximizedButton();
			_imgViewer = new cyravik.Client.Viewer.ImageViewer.ImageViewer();
			this.Controls.Add(_imgViewer);
			_imgViewer.Dock = DockStyle.Fill;
			this.Controls.Add(this._pnlToolbar);

			Image img = this.getImageFromFile(FileName);
			// The code treats the returned value as the highest zero-based page index: a return of
			// 2 fills the combo with 1, 2, 3 and shows the count as 3; a return of 0 shows
			// PageCount_1.
			int PageCount = _imgViewer.fncShowImage(img);
			blnNoPageChange = true;
			cboPages.Items.Clear();
			for (int I = 0; I <= PageCount; I++)
			{
				int J = I + 1; //We are starting at 0
				cboPages.Items.Add(J);
			}
			cboPages.Text = "1";
			if (PageCount == 0)
			{
				cbtxtPageCount.TextBox.Text = myHelper.RS("PageCount_1");
			}
			else
			{
				cbtxtPageCount.TextBox.Text = string.Format(myHelper.RS("PageCount_n"), PageCount + 1);
			}
			blnNoPageChange = false;

			// Images open in pan mode, and the two mode checkboxes are set to match.
			_imgViewer.SetPanMode();
			tbPan.IsChecked = true;
			tbZoom.IsChecked = false;

			_imgViewer.Show();
			_imgViewer.BringToFront();
		}

		/// <summary>
		/// Shows an Outlook mail file (MSG format) using external parse class
		/// </summary>
		private void fncShowOutlookMail()
		{
			// Only the fullscreen button ends up enabled for mail, because SetOutlookMailToolbar
			// disables everything else.
			this.SetOutlookMailToolbar();
			_mailViewer = new cyravik.Client.Viewer.MailViewer.ctlMailViewer();
			this.Controls.Remove(this._pnlToolbar);
			this.Controls.Add(_mailViewer);
			_mailViewer.Dock = DockStyle.Fill;
			this.Controls.Add(this._pnlToolbar);
			_mailViewer.Show();
			// DoEvents processes pending window messages so the empty mail view paints before the
			// file is parsed, which also lets queued user input run at this point.
			Application.DoEvents();
			_mailViewer.fncShowOutlookMail(FileName);
		}

		/// <summary>
		/// Shows an office file by using a preview handler or the DSOFramer control
		/// </summary>
		private void fncShowOfficeDocument()
		{
			// A missing or unparsable UseDSOFramer setting counts as false, selecting the preview
			// handler on OS major versions above 5, which means Windows Vista and later.
			this.SetOfficeToolbar();
			this.SetMaximizedButton();

			string _useDsoFramer = ConfigurationManager.AppSettings["UseDSOFramer"];
			bool blnUseDsoFramer = false;
			try
			{
				blnUseDsoFramer = Convert.ToBoolean(_useDsoFramer);
			}
			catch { }

			if (!blnUseDsoFramer && System.Environment.OSVersion.Version.Major > 5)
			{
				try
				{
					_officeViewer = new PreviewHandlers.DefaultPreviewHandlerHost();
					this.Controls.Remove(this._pnlToolbar);
					this.Controls.Add(_officeViewer);
					_officeViewer.Dock = DockStyle.Fill;
					this.Controls.Add(this._pnlToolbar);
					// The preview host receives the path in lower case.
					_officeViewer.Open(FileName.ToLower());
					_officeViewer.Show();
				}
				catch (Exception)
				{
					// Unloading first disposes the half-built host and disables all toolbar items;
					// fncShowHtml then enables print and fullscreen again for the browser.
					this.fncUnLoadFile();
					this.fncShowHtml();
				}
			}
			else
			{
				try
				{
					_axDSO = new AxFramerControl();
					this.Controls.Remove(this._pnlToolbar);
					this.Controls.Add(_axDSO);
					_axDSO.Dock = DockStyle.Fill;

					this.Controls.Add(this._pnlToolbar);

					// Hides DSOFramer's own border, toolbars, title bar and menus so only the
					// document area shows.
					_axDSO.BorderStyle = dsoBorderStyle.dsoBorderNone;
					_axDSO.Toolbars = false;
					_axDSO.Titlebar = false;
					_axDSO.Menubar = false;
					_axDSO.EventsEnabled = true;
					_axDSO.ActivationPolicy = dsoActivationPolicy.dsoKeepUIActiveOnAppDeactive;
					_axDSO.MenuAccelerators = false;
					this.Update();
					// Missing.Value fills the optional COM parameters that are not used.
					_axDSO.Open(FileName, true, Missing.Value, Missing.Value, Missing.Value);
					_axDSO.Show();
				}
				catch
				{
					this.fncUnLoadFile();
					this.fncShowHtml();
				}
			}
		}

		/// <summary>
		/// Loads an image object into image viewer control.
		/// </summary>
		/// <param name="img"></param>
		public void fncLoadImageFromObject(Image img)
		{
			// Works like fncShowImage but takes an image already in memory; it neither calls
			// fncUnLoadFile nor sets the page-count text, so the caller must unload any previous
			// document first.
			this.SetImageToolbar();
			this.SetMaximizedButton();
			_imgViewer = new cyravik.Client.Viewer.ImageViewer.ImageViewer();
			this.Controls.Add(_imgViewer);
			_imgViewer.Dock = DockStyle.Fill;
			this.Controls.Add(this._pnlToolbar);

			int PageCount = _imgViewer.fncShowImage(img);
			blnNoPageChange = true;
			cboPages.Items.Clear();
			for (int I = 0; I <= PageCount; I++)
			{
				int J = I + 1; //We are starting at 0
				cboPages.Items.Add(J);
			}
			cboPages.Text = "1";
			blnNoPageChange = false;

			_imgViewer.SetPanMode();
			tbPan.IsChecked = true;
			tbZoom.IsChecked = false;

			_imgViewer.Show();
			_imgViewer.BringToFront();
		}

		/// <summary>
		/// Displays a loading screen in case we're loading large files.
		/// </summary>
		/// <param name="bytesReceived"></param>
		/// <param name="bytesTotal"></param>
		public void ShowLoadingScreen(long bytesReceived, long bytesTotal)
		{
			// The percentage is rounded, so 512 of 2048 bytes gives 25; bytesReceived must not
			// exceed bytesTotal, because the bar's value has to stay within its 0 to 100 range.
			// Nothing is shown while the control is hidden, and fncUnLoadFile hides the bar.
			if (this.Visible)
			{
				this.pgLoading.Value = (int)Math.Round((bytesReceived * 100.0) / bytesTotal);
				this.pgLoading.Visible = true;
			}
		}

		/// <summary>
		/// Searches in a PDF document for specified text
		/// </summary>
		/// <param name="searchTerm"></param>
		public void fncSearchText(string searchTerm)
		{
            // Searching only runs for the embedded PDF viewer; it cancels any running search,
            // waits for it once, then either starts the worker or queues the term for
            // bwSearch_RunWorkerCompleted.
            bool _useWebBrowser = false;
            try
            {
                _useWebBrowser = Convert.ToBoolean(ConfigurationManager.AppSettings["useWebBrowserForPdfPreview"]);
            }
            catch { }
            if (pdfPage.Visible && pdfPage != null && !_useWebBrowser && pdfDoc != null)
			{
				//restart search progress if necessary
				if (bwSearch.IsBusy && !bwSearch.CancellationPending)
				{
					// CancelAsync only raises CancellationPending; bwSearch_DoWork checks it
					// between pages and between hits.
					bwSearch.CancelAsync();
				}

				//wait till current search finished
				while (bwSearch.CancellationPending && !_waitedOneTime)
				{
					//we wait only once
					_waitedOneTime = true;
					// Blocks the UI thread until bwSearch_DoWork sets the event.
					// RunWorkerCompleted cannot run while this thread is blocked, so IsBusy
					// usually stays true afterwards and the new term is queued in _nextSearch.
					_searchResetEvent.WaitOne();
				}

				//do next search...
				_searchResetEvent.Reset();
				// The worker receives both the term and the document, so its thread never has to
				// read the control's fields.
				if (!bwSearch.IsBusy)
				{
					//Start worker and do search
					bwSearch.RunWorkerAsync(new Tuple<string, PDFDocument>(searchTerm, pdfDoc));
					_waitedOneTime = false;
					_nextSearch = null;
				}
				else
				{
					//ok, next search has to be done in BackgroundWorker.RunWorkerCompleted event
					_nextSearch = searchTerm;
				}
			}
		}

		/// <summary>
		/// Loads a file using suitable viewer method
		/// </summary>
		/// <returns></returns>
		public bool fncLoadFile(bool allowPrinting = true)
		{
			// Wait cursor, suspended layout and _isLoading are all restored in the finally block
			// or in the empty-name branch, on every exit path.
			this.Cursor = Cursors.WaitCursor;
			this.SuspendLayout();
            _isLoading = true;

			// Unloading first keeps at most one viewer in the control at a time.
			this.fncUnLoadFile();
			_lblInformation.Visible = false;
			// cbtxtPageCount is created in ctlViewer_Load, so this method requires Load to have
			// run.
			cbtxtPageCount.TextBox.Text = "";
			// An empty FileName returns false after unloading, leaving the no-document message
			// visible.
			if (FileName.Length > 0)
			{
				string[] parts = FileName.Split(new char[] { '.' });
				// The extension is the lower-cased text after the last dot: "Report.Final.PDF"
				// gives "pdf", while "C:\data.v2\readme" gives "v2\readme", which reaches the
				// default case.
				string extension = parts[parts.GetUpperBound(0)].ToLower();
				try
				{
					switch (extension)
					{
						case "pdf":
							this.fncShowPDF();
                            // Only PDF and image files get the saved zoom restored, since only
                            // those viewers offer zoom buttons.
                            SetDefaultZoom();
							break;
						case "tif":
						case "png":
						case "jpg":
						case "jpeg":
						case "bmp":
						case "gif":
							this.fncShowImage();
                            SetDefaultZoom();
                            break;
                        case "sql":
						case "txt":
						case "py":
						case "js":
						case "php":
						case "vbs":
						case "log":
						case "cs":
						case "vb":
						case "xml":
						case "ini":
						case "dvimport":
						case "java":
						case "cpp":
						case "sln":
						case "vbproj":
						case "csproj":
						case "config":
						case "csv":
						case "json":
						case "zzz":
							this.fncShowTXT();
							break;
						case "doc":
						case "docx":
						case "dot":
						case "xls":
						case "xlsx":
						case "ppt":
						case "pps":
						case "pptx":
						case "ppsx":
						case "rtf":
						case "vsd":
						case "vsdx":
						case "odt":
						case "ott":
						case "ods":
						case "ots":
						case "odp":
						case "otp":
						case "odg":
						case "otg":
							this.fncShowOfficeDocument();
							break;
						case "msg":
						case "eml":
							this.fncShowOutlookMail();
							break;
						case "html":
						case "htm":
						case "sxw":
						case "stw":
						case "sxc":
						case "stc":
						case "sxi":
						case "sti":
						case "sxd":
						case "std":
							this.fncShowHtml();
							break;
						case "mp3":
						case "wav":
						case "ogg":
						case "mid":
						case "m4a":
							this.fncPlaySoundFile();
							break;
						default:
							// Unknown formats return false; the finally block still restores
							// layout, the cursor and _isLoading.
							this._lblInformation.Text = myHelper.RS("MsgUnknownFormat");
							this._lblInformation.Visible = true;
							return false;
					}

					if (!allowPrinting)
					{
						// Disables print after the viewer's toolbar setup has enabled it.
						this.tbPrint.IsEnabled = false;
					}
				}
				catch (Exception ex)
				{
					// On failure the partly loaded viewer is removed and the exception message is
					// shown to the user.
					_log.Error("fncLoadFile Error", ex);
					this.fncUnLoadFile();
					this._lblInformation.Text = myHelper.RS("MsgErrorLoadingDocument") + " - Details: " + ex.Message;
					this._lblInformation.Visible = true;
					return false;
				}
				finally
				{
					this.ResumeLayout();
					this.Cursor = Cursors.Default;
                    _isLoading = false;

                }
				// Viewers that fall back to the browser catch their own errors, so true also
				// covers files shown through a fallback.
				return true;
			}
			else
			{
				// Same cleanup as the finally block, for the branch that never enters the try.
				this.ResumeLayout();
				this.Cursor = Cursors.Default;
                _isLoading = false;

                return false;
			}
		}

		/// <summary>
		/// Unloads a file and frees up all resources
		/// </summary>
		public void fncUnLoadFile()
		{
			// Returns the control to the no-document state; each viewer is removed only when its
			// field is non-null, and most cleanup errors are logged instead of thrown.
			this.Cursor = Cursors.WaitCursor;
			this.pgLoading.Visible = false;
			this.DisplayTitle = "";
			_lblText.Visible = false;
			_lblText.Text = "";
			_lblInformation.Text = myHelper.RS("MsgNoDocument");
			_lblInformation.Visible = true;
			if (cbtxtPageCount != null) cbtxtPageCount.TextBox.Text = "";
			if (_imgViewer != null)
			{
				//If we are viewing an image file.
				this.Controls.Remove(_imgViewer);
				_imgViewer.Dispose();
				_imgViewer = null;
			}
			if (_officeViewer != null)
			{
				//If we are viewing an office document.
				try
				{
					// The preview handler is unloaded before the host is removed and disposed.
					_officeViewer.UnloadPreviewHandler();
				}
				catch (Exception ex)
				{
					_log.Error("fncUnLoadFile: OfficeViewer unload error", ex);
				}
			
                this.Controls.Remove(_officeViewer);
				try
				{
					_officeViewer.Dispose();
				}
				catch (Exception ex)
				{
					_log.Error("fncUnLoadFile: OfficeViewer dispose error", ex);
				}
				_officeViewer = null;
			}
			if (_axDSO != null)
			{
				try
				{
					// Only InvalidActiveXStateException is caught around Close; any other
					// exception from Close leaves this method.
					_axDSO.Close();
				}
				catch (AxHost.InvalidActiveXStateException ex)
				{
					_log.Error("fncUnLoadFile: AxDSO close error", ex);
				}
				this.Controls.Remove(_axDSO);
				try
				{
					_axDSO.Dispose();
				}
				catch (Exception ex)
				{
					_log.Error("fncUnLoadFile: AxDSO dispose error", ex);
				}
				_axDSO = null;
			}
			// pdfPage is assigned in InitializeComponent and never set to null, so the PDF
			// document is closed and hidden on every unload.
			if (pdfPage != null)
			{
				//If we are viewing a PDF document.
				pdfDoc.Close();
				pdfPage.Visible = false;
			}
			if (_mailViewer != null)
			{
				//If we are viewing an Outlook mail document.
				this.Controls.Remove(_mailViewer);
				try
				{
					_mailViewer.Dispose();
				}
				catch (Exception ex)
				{
					_log.Error("fncUnLoadFile: MailViewer dispose error", ex);
				}
				_mailViewer = null;
			}
			if (_webBrowser != null)
			{
				//If we are viewing an HTML or other file type.
				this.Controls.Remove(_webBrowser);
				try
				{
					_webBrowser.Dispose();
				}
				catch (Exception ex)
				{
					_log.Error("fncUnLoadFile: WebBrowser dispose error", ex);
				}
				_webBrowser = null;
			}
			if (_soundPlayer != null)
			{
				//If we're viewing a sound file.
				_soundPlayer.StopPlayback();
				this.Controls.Remove(_soundPlayer);
				try
				{
					_soundPlayer.Dispose();
				}
				catch (Exception ex)
				{
					_log.Error("fncUnLoadFile: SoundPlayer dispose error", ex);
				}
				_soundPlayer = null;
			}

			// The next Set*Toolbar call decides again which items are enabled.
			foreach (CommandBarItem item in this.tbViewer.Items)
			{
				item.IsEnabled = false;
			}
			// Forces a full collection so memory held by the viewer just disposed is reclaimed
			// right away.
			System.GC.Collect();
			this.Cursor = Cursors.Default;
		}

		#endregion
		#region "Toolstrip handlers"
		/// <summary>
		/// All toolstrip clicks of the discreet file viewers are forwarded here.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void tbViewer_Click(object sender, System.EventArgs e)
		{
			// Clicks from the toolbar pass false, so zoom changes made by the user are saved as
			// the default.
			this.tbViewer_Click(sender, e, false); //Triged by the func below to respond to user clicks. 
		}


		/// <summary>
		/// All toolstrip clicks of the discreet file viewers are forwarded here.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// <param name="simulatedClick">This lets us trigger this function without making a physical user or simulated "click" aka when sender=null.</param>
		private void tbViewer_Click(object sender, System.EventArgs e, bool simulatedClick = false)
		{
			// Blocks the page combo's handler while the actions below change pages; the flag is
			// cleared again at the end.
			this.blnNoPageChange = true; //Since we're going to go doing work, we don't want to trigger this function recursively via the next page combo changing. Set back to false later.
			
			//===============================================================
			//Open/Close Fullscreen Mode
			//===============================================================
			if (sender == this.tbFullscreen)//Let's kick off a new instance since this one showed up already.
			{
				// Toggles fullscreen: inside frmFullscreen the click closes that form; otherwise a
				// new viewer for the same file is shown in a modal fullscreen form.
				if (typeof(frmFullscreen) == this.Parent.GetType())//Close fullscreen if we are in it already.
				{
					frmFullscreen fullscreen = (frmFullscreen)this.Parent;
					fullscreen.Close();
				}
				else
				{ 
					ctlViewer viewer = new ctlViewer();
                    viewer.FileName = this.FileName;
                    viewer.DisplayTitle = this.DisplayTitle;
					frmFullscreen fullscreen = new frmFullscreen(viewer);
					// ShowDialog is modal, so this call returns only after fullscreen closes; the
					// blocks below then find no button that matches the sender.
					fullscreen.ShowDialog();
				}

			}




			//===============================================================
			//Office Document Actions
			//===============================================================
			if (_webBrowser != null && _webBrowser.Visible)
			{ //If the file opened is an html, etc.
		
				if (sender == this.tbPrint)
				{
                    // The browser's own print dialog handles HTML and fallback files.
                    this._webBrowser.ShowPrintDialog();
				}

			}



			// DSOFramer is checked before the preview host; at most one of the two is created per
			// file.
			if (_axDSO != null && _axDSO.Visible)//Office file
			{ 
				if (sender == this.tbPrint)
				{
		
					// The first argument is true, which asks DSOFramer to show its print prompt.
					_axDSO.PrintOut(true, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
				}
			}
			else if (_officeViewer != null && _officeViewer.Visible)//Office file
			{
				if (sender == this.tbPrint)
				{
		
					using (PrintDialog dg = new PrintDialog())
					{
						if (dg.ShowDialog(this) == DialogResult.OK)
						{
							// The preview host has no print call, so the file is printed by the
							// shell's PrintTo verb of its associated application, with the chosen
							// printer name quoted as the argument; WaitForExit blocks the UI until
							// that process ends.
							ProcessStartInfo info = new ProcessStartInfo(this.FileName);
							info.Arguments = "\"" + dg.PrinterSettings.PrinterName + "\"";
							info.CreateNoWindow = true;
							info.WindowStyle = ProcessWindowStyle.Hidden;
							info.RedirectStandardOutput = false;
							info.UseShellExecute = true;
							info.Verb = "PrintTo";

							// Start the process
							Process proc = Process.Start(info);

							// Waits until the process has finished executing, 
							// so the /pt process is removed 
							// when the process is closed
							if (proc != null) proc.WaitForExit();
						}
					}
				}
			}



			//===============================================================
			//Image Actions
			//===============================================================
            if (_imgViewer != null && _imgViewer.Visible)
			{
				
				// Each image action is matched by comparing the sender against the stored toolbar
				// items.
				if (sender == this.tbPan)
				{
					_imgViewer.SetPanMode();
					tbZoom.IsChecked = false;
					tbPan.IsChecked = true;
				}
				if (sender == this.tbZoom)
				{
					_imgViewer.SetZoomMode();
					tbZoom.IsChecked = true;
					tbPan.IsChecked = false;
				}
				if (sender == this.tbZoomIn)
				{
					// Numeric zooms are saved as the viewer's current zoom value.
					_imgViewer.ZoomIn();

                    //Only save zoom if this is a human's click
                    if (!simulatedClick) { this.SaveDefaultZoom(_imgViewer.GetZoom()); }
                }
				if (sender == this.tbZoomOut)
				{
					_imgViewer.ZoomOut();
                    //Only save zoom if this is a human's click
                    if (!simulatedClick) { this.SaveDefaultZoom(_imgViewer.GetZoom()); }
				}
				if (sender == this.tbZoomToHeight)
				{

					// Fit modes are saved as keywords rather than numbers, so the next file is
					// fitted again to its own size.
					_imgViewer.ZoomToHeight();
                    //Only save zoom if this is a human's click
                    if (!simulatedClick) { this.SaveDefaultZoom("HEIGHT"); }
				}
				if (sender == this.tbZoomToWidth)
				{
		
					_imgViewer.ZoomToWidth();

                    //Only save zoom if this is a human's click
                    if (!simulatedClick) { this.SaveDefaultZoom("WIDTH"); }
				}
				if (sender == this.tbZoomToFit)
				{
					_imgViewer.ZoomToFit();
					//Only save zoom if this is a human's click
					if (!simulatedClick) { this.SaveDefaultZoom("FIT"); }
				}
				if (sender == this.tbRotateLeft)
				{
					_imgViewer.RotateLeft();	
				}
				if (sender == this.tbRotateRight)
				{
					_imgViewer.RotateRight();
				}
				if (sender == this.tbFirstPage)
				{
					// The returned page number goes to the combo only when it differs; the guard
					// set at the top stops that change from navigating again.
					int PageNumber = _imgViewer.FirstPage();
					if (PageNumber.ToString() != this.cboPages.Text) this.cboPages.Text = PageNumber.ToString();
				}
				if (sender == this.tbPreviousPage)
				{
					int PageNumber = _imgViewer.PreviousPage();
					if (PageNumber.ToString() != this.cboPages.Text) this.cboPages.Text = PageNumber.ToString();
				}
				if (sender == this.tbNextPage)
				{
					int PageNumber = _imgViewer.NextPage();
					if (PageNumber.ToString() != this.cboPages.Text) this.cboPages.Text = PageNumber.ToString();

				}
				if (sender == this.tbLastPage)
				{
					int PageNumber = _imgViewer.LastPage();
					if (PageNumber.ToString() != this.cboPages.Text) this.cboPages.Text = PageNumber.ToString();

				}
				if (sender == this.tbPrint)
				{
					_imgViewer.PrintActiveDocument();
				}
			}


			//===============================================================
			//Text File Actions
			//===============================================================
			if (_lblText.Visible)
			{
				if (sender == this.tbPrint)
				{
					// Tabs become four spaces so the text lines up when printed in Courier New 10.
					System.IO.StringReader reader = new System.IO.StringReader(_lblText.Text.Replace("\t", "    "));
					clsTextPrinter doc = new clsTextPrinter(reader, new System.Drawing.Font("Courier New", 10));
					doc.DocumentName = Application.ProductName;
					System.Windows.Forms.PrintDialog dlg = new PrintDialog();
					// Page ranges are turned off, so the whole text is always printed.
					dlg.AllowSomePages = false;
					dlg.Document = doc;
					DialogResult result = dlg.ShowDialog();
					if (result == DialogResult.OK)
					{
						doc.Print();
					}
				}
			}

			//===============================================================
			//PDF File Actions
			//===============================================================
            if (pdfPage != null && pdfPage.Visible)
			{
				// PDF mode changes set the viewer's WorkMode and keep only one of the three mode
				// checkboxes checked.
				if (sender == this.tbPan)
				{
					pdfPage.WorkMode = O2S.Components.PDFView4NET.UserInteractiveWorkMode.Pan;
					tbZoom.IsChecked = false;
					tbPan.IsChecked = true;
					tbText.IsChecked = false;
				}
				if (sender == this.tbZoom)
				{
					pdfPage.WorkMode = O2S.Components.PDFView4NET.UserInteractiveWorkMode.RectZoom;
					tbZoom.IsChecked = true;
					tbPan.IsChecked = false;
					tbText.IsChecked = false;
				}
				if (sender == this.tbText)
				{
					pdfPage.WorkMode = O2S.Components.PDFView4NET.UserInteractiveWorkMode.Highlight;
					tbZoom.IsChecked = false;
					tbPan.IsChecked = false;
					tbText.IsChecked = true;
				}
				if (sender == this.tbZoomIn)
				{
					// Each step multiplies or divides by 1.6: 100 goes to 160 then 256, and
					// zooming out from 160 returns to 100.
					pdfPage.Zoom = pdfPage.Zoom * 1.6f;
                    //Only save zoom if this is a human's click
                    if (!simulatedClick) { this.SaveDefaultZoom(pdfPage.Zoom); }
                }
				if (sender == this.tbZoomOut)
				{
					pdfPage.Zoom = pdfPage.Zoom / 1.6f;
                    //Only save zoom if this is a human's click
                    if (!simulatedClick) { this.SaveDefaultZoom(pdfPage.Zoom); }
                }
				if (sender == this.tbZoomToHeight)
				{
					pdfPage.ZoomMode = O2S.Components.PDFView4NET.PDFZoomMode.ByHeight;
					//Only save zoom if this is a human's click
					if (!simulatedClick) { this.SaveDefaultZoom("HEIGHT"); }
				}
				if (sender == this.tbZoomToWidth)
				{
					pdfPage.ZoomMode = O2S.Components.PDFView4NET.PDFZoomMode.ByWidth;
					//Only save zoom if this is a human's click
					if (!simulatedClick) { this.SaveDefaultZoom("WIDTH"); }
				}
				if (sender == this.tbZoomToFit)
				{
					pdfPage.ZoomMode = O2S.Components.PDFView4NET.PDFZoomMode.FitPage;
					//Only save zoom if this is a human's click
					if (!simulatedClick) { this.SaveDefaultZoom("FIT"); }
				}
				if (sender == this.tbRotateLeft)
				{
					// Rotates only the current page by 90 degrees with wrap-around, treating the
					// PDFPageRotation value as degrees: 0 minus 90 wraps to 270, and 270 plus 90
					// wraps to 0.
					int Rotation = (int)pdfDoc.Pages[pdfPage.PageNumber].Rotation;
					Rotation = Rotation - 90;
					if (Rotation < 0) Rotation = 270;
					pdfDoc.Pages[pdfPage.PageNumber].Rotation = (O2S.Components.PDFView4NET.PDFPageRotation)Rotation;
				}
				if (sender == this.tbRotateRight)
				{
					int Rotation = (int)pdfDoc.Pages[pdfPage.PageNumber].Rotation;
					Rotation = Rotation + 90;
					if (Rotation > 359) Rotation = 0;
					pdfDoc.Pages[pdfPage.PageNumber].Rotation = (O2S.Components.PDFView4NET.PDFPageRotation)Rotation;
				}
				if (sender == this.tbFirstPage)
				{
					this.pdfPage.GoToFirstPage();
					// Forces a repaint after jumping to the first page.
					this.pdfPage.Invalidate();
				}
				if (sender == this.tbPreviousPage)
				{
					this.pdfPage.GoToPrevPage();
				}
				if (sender == this.tbNextPage)
				{
					this.pdfPage.GoToNextPage();
				}
				if (sender == this.tbLastPage)
				{
					this.pdfPage.GoToLastPage();
				}
				if (sender == this.tbPrint)
				{
					using (PrintDialog printDlg = new PrintDialog())
					{
						printDlg.AllowSomePages = true;
						printDlg.AllowCurrentPage = true;
						printDlg.AllowPrintToFile = false;
						// Capping the maximum page at the document's page count keeps the chosen
						// page range inside the document.
						printDlg.PrinterSettings.MaximumPage = pdfDoc.PageCount; // PDF pages count
						if (printDlg.ShowDialog(this) == DialogResult.OK)
						{
							O2S.Components.PDFView4NET.Printing.PDFPrintSettings printSettings = new O2S.Components.PDFView4NET.Printing.PDFPrintSettings(printDlg.PrinterSettings);
							// Pages print as 300 dpi bitmaps, rotate automatically to the paper,
							// and use the file name as the spooler job name.
							printSettings.BitmapPrintResolution = 300;
							printSettings.AutoRotate = true;
							printSettings.DocumentName = Path.GetFileName(this.FileName);
							pdfDoc.Print(printSettings);
						}
					}
				}
				if (sender == this.tbFindNext)
				{
					// The lock is held because the worker may still be appending hits; with 3
					// hits, _currentHit 2 wraps to 0. The page is searched again and the match at
					// the stored position is scrolled into view and highlighted, with any
					// exception ignored.
					lock (_searchListLock)
					{
						try
						{
							if (_searchHits != null && _searchHits.Count > 0)
							{
								_currentHit++;
								if (_currentHit >= _searchHits.Count)
								{
									_currentHit = 0;
								}

								pdfPage.PageNumber = _searchHits[_currentHit].Item1;
								PDFPageSearchTextResultCollection searchRes = pdfPage.SearchText(_searchHits[_currentHit].Item3);
								pdfPage.EnsureSearchResultVisible(searchRes[0].SearchTextResults[_searchHits[_currentHit].Item2]);
								pdfPage.HighlightSearchResult(searchRes[0].SearchTextResults[_searchHits[_currentHit].Item2]);
							}
						}
						catch (Exception) { }
					}
				}
				if (sender == this.tbFindPrevious)
				{
					lock (_searchListLock)
					{
						try
						{
							if (_searchHits != null && _searchHits.Count > 0)
							{
								// Stepping back from hit 0 wraps to the last hit, Count minus 1.
								_currentHit--;
								if (_currentHit < 0)
								{
									_currentHit = _searchHits.Count - 1;
								}

								pdfPage.PageNumber = _searchHits[_currentHit].Item1;
								PDFPageSearchTextResultCollection searchRes = pdfPage.SearchText(_searchHits[_currentHit].Item3);
								pdfPage.EnsureSearchResultVisible(searchRes[0].SearchTextResults[_searchHits[_currentHit].Item2]);
								pdfPage.HighlightSearchResult(searchRes[0].SearchTextResults[_searchHits[_currentHit].Item2]);
							}
						}
						catch (Exception) { }
					}
				}

                // Syncs the combo to the PDF page while the guard is still set, since PageNumber
                // is zero-based like the combo index.
                this.cboPages.SelectedIndex = this.pdfPage.PageNumber;
                this.blnNoPageChange = false;
			}

			this.blnNoPageChange = false;
		}

		/// <summary>
		/// User page changes: the image viewer receives the 1-based number from the combo text,
		/// while the PDF view gets it minus 1 and is also switched to fit-width on every change.
		/// </summary>
		private void cboPages_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.blnNoPageChange) return;
			if (this._imgViewer != null && _imgViewer.Visible)
			{
				int PageNumber= Convert.ToInt32(this.cboPages.Text);
				_imgViewer.GoToPage(PageNumber);
			}
			if (this.pdfPage != null && pdfPage.Visible)
			{
				int PageNumber=Convert.ToInt32(this.cboPages.Text)-1;
				pdfPage.ZoomMode = O2S.Components.PDFView4NET.PDFZoomMode.ByWidth;
				pdfPage.PageNumber = PageNumber;
			}
		}

		#endregion
		#region "private toolbar methods"

		/// <summary>
		/// Sets toolbar buttons for PDF document
		/// </summary>
		private void SetPDFToolbar()
		{
			// PDF enables every item except the display-only page count.
			foreach (CommandBarItem item in this.tbViewer.Items)
			{
				item.IsEnabled = true;
			}
			cbtxtPageCount.Enabled = false;
		}

		/// <summary>
		/// Sets toolbar buttons for Office document
		/// </summary>
		private void SetOfficeToolbar()
		{
			// Office and browser views enable only print and fullscreen.
			foreach (CommandBarItem item in this.tbViewer.Items)
			{
				item.IsEnabled = false;
			}
			tbPages.IsEnabled = false;
			cbtxtPageCount.Enabled = false;
			tbPrint.IsEnabled = true;
			this.tbFullscreen.IsEnabled = true;

		}

		/// <summary>
		/// Sets toolbar buttons for Outlook mail
		/// </summary>
		private void SetOutlookMailToolbar()
		{
			// Mail enables only fullscreen, so printing stays off.
			foreach (CommandBarItem item in this.tbViewer.Items)
			{
				item.IsEnabled = false;
			}
			tbPages.IsEnabled = false;
			cbtxtPageCount.Enabled = false;
			this.tbFullscreen.IsEnabled = true;
		}

		/// <summary>
		/// Sets toolbar buttons for image file 
		/// </summary>
		private void SetImageToolbar()
		{
			// Images enable everything except text selection, which applies only to PDF.
			foreach (CommandBarItem item in this.tbViewer.Items)
			{
				item.IsEnabled = true;
			}
			tbText.IsEnabled = false;
			cbtxtPageCount.Enabled = false;
			tbPages.IsEnabled = true;
			tbFullscreen.IsEnabled = true;
		}

		/// <summary>
		/// Sets toolbar buttons for text file
		/// </summary>
		private void SetTextToolbar()
		{
			// Text files enable only print and fullscreen.
			foreach (CommandBarItem item in this.tbViewer.Items)
			{
				item.IsEnabled = false;
			}
			tbPrint.IsEnabled = true;
			cbtxtPageCount.Enabled = false;
			tbPages.IsEnabled = false;
			tbFullscreen.IsEnabled = true;
		}

		/// <summary>
		/// Checks whether the viewer control is already open in a fullscreen window
		/// </summary>
		private void SetMaximizedButton()
		{
			// Parent must be non-null when this is called, since its type is read directly.
			if (typeof(frmFullscreen) == this.Parent.GetType())
			{
			}
			else
			{
			}
		}

        /// <summary>
        /// Waits for a bit to allow display to load, and then trigger a click on the user's
        /// saved zoom level. InvokeFunction.
        /// </summary>
        private void SetDefaultZoom()
        {
            // A background thread polls _isLoading every 200 ms, ten times at most, so it waits
            // about 2 seconds in the worst case, then applies the zoom on the UI thread.
            // SetDefaultZoom is called inside fncLoadFile, so the wait normally ends once that
            // method's finally block has run.
            Thread oThr = new Thread(new ThreadStart(delegate ()
            {
				int iTimeOut = 0;
				while (this._isLoading && iTimeOut < 10)
				{
					Thread.Sleep(200);
					iTimeOut += 1;
				}
				// Invoke runs the worker on the UI thread and needs the control's handle to still
				// exist at that moment.
				this.Invoke(new MethodInvoker(this.SetDefaultZoomUIWorker));
            }));
            oThr.Start();
        }

        /// <summary>
        /// This is the function called from the background thread.
        /// </summary>
        private void SetDefaultZoomUIWorker()
        {
            //This table stores the user's zoom preference if the changed it.
            RegistryKey _key = Registry.CurrentUser.OpenSubKey("Software\\cyravik\\cyravik.Client");
            // With no key or an empty value nothing changes; a numeric value applies only to a
            // visible PDF view, and a keyword replays the matching fit button.
            if (_key != null)
            {
                string value = _key.GetValue("DEFAULTZOOM") as string;
                if (!string.IsNullOrEmpty(value))
                {
                    //If the zoom level is some numerical zoom
                    double numericalZoomLevel = 0.0;
                    // TryParse uses the current culture, the same culture SaveDefaultZoom uses
                    // when it writes the number, so the value round-trips on one machine.
                    if (double.TryParse(value, out numericalZoomLevel))
                    {
                        if (pdfPage != null && pdfPage.Visible)
                        {   //Zoom will be 0 if never set.
                            // Zero or negative stored zooms are ignored.
                            if (numericalZoomLevel > 0.0) { pdfPage.Zoom = numericalZoomLevel; }
                        }
                    }
                    else
                    {
                        switch (value)
                        {
                            case "HEIGHT":
                                if (this.tbZoomToHeight.Visible)
                                {
                                    // Passing true marks the click as simulated, so replaying the
                                    // fit does not write the setting back to the registry.
                                    this.tbViewer_Click(this.tbZoomToHeight, null, true); 
                                }
                                break;
                            case "WIDTH":
                                if (this.tbZoomToWidth.Visible)
                                {
                                    this.tbViewer_Click(this.tbZoomToWidth, null, true); 
                                }
                                break;
                            case "FIT":
                                if (this.tbZoomToFit.Visible)
                                {
                                    this.tbViewer_Click(this.tbZoomToFit, null, true); 
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Overloaded method to save numeric zoom values in the registry.
        /// </summary>
        /// <param name="zoom"></param>
        private void SaveDefaultZoom(double zoom)
        {
            // CreateSubKey opens the key under the current user, creating it if needed; the number
            // is stored as a string.
            RegistryKey _key = Registry.CurrentUser.CreateSubKey("Software\\cyravik\\cyravik.Client");
            _key.SetValue("DEFAULTZOOM", zoom.ToString());
        }


        /// <summary>
        /// Overloaded method to save the zoom type for dynamic zoom options
        /// </summary>
        /// <param name="zoom"></param>
        private void SaveDefaultZoom(string zoom)
        {
            // Stores one of the keywords HEIGHT, WIDTH or FIT, which SetDefaultZoomUIWorker maps
            // back to the fit buttons.
            RegistryKey _key = Registry.CurrentUser.CreateSubKey("Software\\cyravik\\cyravik.Client");
            _key.SetValue("DEFAULTZOOM", zoom);
        }

		/// <summary>
		/// Reassign label to center on control, in case its size is modified
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ctlViewer_Resize(object sender, EventArgs e)
		{
			// Centers the label: in a 608 by 288 control a 368 by 48 label lands at (120, 120).
			this._lblInformation.Location = new System.Drawing.Point((this.Width / 2) - (_lblInformation.Width / 2), (this.Height / 2) - (_lblInformation.Height / 2));

			// The progress bar takes half the width and is centered: for 608 that is width 304 at
			// left 152.
			this.pgLoading.Width = this.Width / 2;
			this.pgLoading.Left = this.Width / 4;

			if (_webBrowser != null && _webBrowser.Visible) _webBrowser.Invalidate();
			if (this.pdfPage != null && this.pdfPage.Visible) this.pdfPage.Invalidate();
		}

		#endregion
		#region "PDF specific methods by right mouse button click to copy highlighted text to clipboard"
		private void pdfPage_AfterTextSelect(object sender, AfterTextSelectEventArgs e)
		{
			// Remembers the latest selection so the context menu can copy it later.
			this._selectedText = e.TextSelection.Text;
		}

		private void pdfPage_MouseDown(object sender, MouseEventArgs e)
		{
			
		}

		private void ctxTextCopy_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			if (e.ClickedItem == cmdTextCopy)
			{
				// An empty selection clears the clipboard instead of copying.
				if (string.IsNullOrEmpty(_selectedText))
					System.Windows.Forms.Clipboard.Clear();
				else
					System.Windows.Forms.Clipboard.SetText(_selectedText);
			}
		}



		/// <summary>
		/// Runs on the worker thread. A fresh hit list is published at once, so the Find buttons
		/// see only the new search as it fills; pages are searched in order, the first page with
		/// hits is reported so it can be shown early, and the event is set when the run ends.
		/// </summary>
		private void bwSearch_DoWork(object sender, DoWorkEventArgs e)
		{
			PDFSearchTextResultCollection currentPageResult = null;
			List<Tuple<int, int, string>> results = new List<Tuple<int, int, string>>();

			lock (_searchListLock)
			{
				// Swapping the reference under the lock drops all hits from the previous search.
				_searchHits = results;
			}

			bool displayFirstResult = false;
			int i = 0, j = 0;

			e.Result = results;

			Tuple<string, PDFDocument> args = e.Argument as Tuple<string, PDFDocument>;
			string searchTerm = args.Item1;

			try
			{
				PDFDocument doc = args.Item2;

				i = 0;
				// The page counter is incremented before the search, so the current page's index
				// is i minus 1 from here on; a cancellation found on a page still lets that page
				// be searched once.
				while (!e.Cancel && i < doc.PageCount)
				{
					PDFPage currentPage = doc.Pages[i++];

					//if user has pressed the cancel button
					if (bwSearch.CancellationPending == true)
					{
						e.Cancel = true;
					}

					currentPageResult = currentPage.SearchText(searchTerm);

					if (currentPageResult != null)
					{
						j = 0;
						foreach (PDFSearchTextResult txtRes in currentPageResult)
						{
							//if user has pressed the cancel button
							if (bwSearch.CancellationPending == true)
							{
								e.Cancel = true;
								break;
							}

							//Add search ResultHit to list
							lock (_searchListLock)
							{
								// j counts matches within the page, so the stored position lines
								// up with the page's search results when the Find buttons run the
								// search again.
								results.Add(new Tuple<int, int, string>(i - 1, j++, searchTerm));
							}
						}

						// Progress is reported only once per search, for the first page that has
						// any hits.
						if (!e.Cancel && currentPageResult.Count > 0 && !displayFirstResult)
						{
							displayFirstResult = true;
							bwSearch.ReportProgress(i - 1);
						}
					}
				}
			}
			catch (Exception)
			{
			}

			// Reached even after an exception, since the catch swallows it, so a waiting
			// fncSearchText is always released.
			_searchResetEvent.Set();
		}

		/// <summary>
		/// Runs on the UI thread and shows the first hit of the list, which belongs to the page
		/// just reported; any exception is ignored.
		/// </summary>
		private void bwSearch_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			lock (_searchListLock)
			{
				try
				{
					pdfPage.PageNumber = _searchHits[0].Item1;
					PDFPageSearchTextResultCollection searchRes = pdfPage.SearchText(_searchHits[0].Item3);
					pdfPage.EnsureSearchResultVisible(searchRes[0].SearchTextResults[_searchHits[0].Item2]);
					pdfPage.HighlightSearchResult(searchRes[0].SearchTextResults[_searchHits[0].Item2]);
				}
				catch (Exception)
				{
				}
			}
		}

		private void bwSearch_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// By this point IsBusy is false, so calling fncSearchText starts the queued term
			// directly and clears _nextSearch.
			if (!string.IsNullOrEmpty(_nextSearch))
			{
				//recall search after current Couroutine is not running anymore
				fncSearchText(_nextSearch);
			}
		}
		#endregion


	}
}
