/*
 * Shows a saved .msg or .eml mail inside a WinForms control. fncShowOutlookMail reads the file
 * through a MailFileReader, fills the header boxes and puts the body into either a browser or a
 * text box. It keeps the file info, the reader and the attachment list in fields for the button
 * handlers that run later. The attachments button builds a menu with Open and Save entries for
 * each attachment, tagged with its index, and those entries save that attachment through the same
 * reader. Call fncShowOutlookMail before the attachments button is used, because attachmentList is
 * only set there.
 */
namespace cyravik.Client.Viewer.MailViewer
{
    using cyravik.Client.Viewer.MailParser;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;

    public class ctlMailViewer : UserControl
    {
        /// <summary>
        /// Attachment names of the last mail shown; an entry's position in this list is the
        /// attachment number that the menu items pass to the reader.
        /// </summary>
        private List<string> attachmentList;
        private Button btnAttachments;
        private Button btnShowInOutlook;
        private WebBrowser browser;
        private Container components = null;
        private Label lblCC;
        private Label lblDate;
        private Label lblFrom;
        private Label lblSubject;
        private Label lblTo;
        private Panel pnlBody;
        private TextBox txtBody;
        private TextBox txtCC;
        private TextBox txtFrom;
        private TextBox txtSubject;
        private TextBox txtTo;
        /// <summary>
        /// The mail file currently shown; it may be replaced by a uniquely named copy in the temp
        /// folder.
        /// </summary>
        private string _fileName = string.Empty;
        /// <summary>
        /// Kept after showing a mail so the Open and Save handlers can save attachments from the
        /// same file.
        /// </summary>
        private cyravik.Client.Viewer.MailParser.MailFileReader _mpr = null;
        /// <summary>
        /// Describes _fileName; the attachment handlers check its extension to choose between the
        /// EML and MSG save methods.
        /// </summary>
        private FileInfo _fi = null;
        private clsHelper myHelper = new clsHelper();

        public ctlMailViewer()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public void fncShowOutlookMail(string FileName)
        {
            this._fileName = FileName;
            this._fi = new FileInfo(this._fileName);
            // A .msg lying directly in the helper's temp folder is copied to a unique name in that
            // folder, and the copy is shown instead; both paths are upper-cased so the comparison
            // ignores case.
            if ((this._fi.Extension.ToUpper() == ".MSG") && this._fi.DirectoryName.ToUpper().Equals(this.myHelper.GetTempFolder().ToUpper()))
            {
                string uniqueFileName = this.myHelper.GetUniqueFileName(this._fi.DirectoryName, ".msg");
                File.Copy(this._fileName, uniqueFileName);
                this._fileName = uniqueFileName;
            }
            // Rebuilt so that _fi and the reader describe the copy when one was made.
            this._fi = new FileInfo(this._fileName);
            this._mpr = new cyravik.Client.Viewer.MailParser.MailFileReader(this._fi.FullName);
            MailProperties mailProperties = null;
            // Any extension other than .MSG or .EML leaves mailProperties null, so every control
            // keeps what it showed before.
            if (this._fi.Extension.ToUpper().Equals(".MSG"))
            {
                mailProperties = this._mpr.GetMSGProperties(false);
            }
            else if (this._fi.Extension.ToUpper().Equals(".EML"))
            {
                mailProperties = this._mpr.GetEMLProperties(false);
            }
            if (mailProperties != null)
            {
                this.txtFrom.Text = mailProperties.From;
                this.txtTo.Text = mailProperties.To;
                this.txtSubject.Text = mailProperties.Subject;
                this.txtCC.Text = mailProperties.Cc;
                this.lblDate.Text = mailProperties.Date.ToShortDateString() + " " + mailProperties.Date.ToShortTimeString();
                // The resource text is a format string whose {0} takes the attachment count.
                this.btnAttachments.Text = string.Format(this.myHelper.RS("MsgAttachments"), mailProperties.AttachmentCounter);
                // Underline and a light-yellow hover appear only when the mail has attachments;
                // otherwise the hover colour equals the back colour and shows no change.
                this.btnAttachments.Font = (mailProperties.AttachmentList.Count > 0) ? new Font("Verdana", 8f, FontStyle.Underline) : new Font("Verdana", 8f, FontStyle.Regular);
                this.btnAttachments.FlatAppearance.MouseOverBackColor = (mailProperties.AttachmentList.Count > 0) ? Color.LightYellow : this.btnAttachments.BackColor;
                this.attachmentList = mailProperties.AttachmentList;
                // Only one body view is visible at a time, and it is brought to the front because
                // after Load both fill the same panel.
                if (mailProperties.IsHTML)
                {
                    this.txtBody.Hide();
                    this.browser.Show();
                    this.browser.BringToFront();
                    this.browser.DocumentText = mailProperties.Body;
                }
                else
                {
                    this.txtBody.Text = mailProperties.Body;
                    this.browser.Hide();
                    this.txtBody.Show();
                    this.txtBody.BringToFront();
                }
            }
        }

        /// <summary>
        /// Sizes and positions here are only starting values: Load docks pnlBody, browser and
        /// txtBody to fill, which replaces their sizes.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtFrom = new TextBox();
            this.txtTo = new TextBox();
            this.txtSubject = new TextBox();
            this.lblFrom = new Label();
            this.lblTo = new Label();
            this.lblSubject = new Label();
            this.btnShowInOutlook = new Button();
            this.txtCC = new TextBox();
            this.lblCC = new Label();
            this.pnlBody = new Panel();
            this.browser = new WebBrowser();
            this.txtBody = new TextBox();
            this.lblDate = new Label();
            this.btnAttachments = new Button();
            this.pnlBody.SuspendLayout();
            base.SuspendLayout();
            this.txtFrom.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtFrom.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.txtFrom.Location = new Point(0x30, 8);
            this.txtFrom.Name = "txtFrom";
            this.txtFrom.ReadOnly = true;
            this.txtFrom.Size = new Size(200, 0x15);
            this.txtFrom.TabIndex = 0;
            this.txtTo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtTo.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.txtTo.Location = new Point(0x30, 0x20);
            this.txtTo.Name = "txtTo";
            this.txtTo.ReadOnly = true;
            this.txtTo.Size = new Size(200, 0x15);
            this.txtTo.TabIndex = 1;
            this.txtSubject.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtSubject.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.txtSubject.Location = new Point(0x30, 80);
            this.txtSubject.Name = "txtSubject";
            this.txtSubject.ReadOnly = true;
            this.txtSubject.Size = new Size(320, 0x15);
            this.txtSubject.TabIndex = 2;
            this.lblFrom.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblFrom.ForeColor = Color.DimGray;
            this.lblFrom.Location = new Point(0, 10);
            this.lblFrom.Name = "lblFrom";
            this.lblFrom.Size = new Size(0x30, 0x17);
            this.lblFrom.TabIndex = 5;
            this.lblTo.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblTo.ForeColor = Color.DimGray;
            this.lblTo.Location = new Point(0, 0x22);
            this.lblTo.Name = "lblTo";
            this.lblTo.Size = new Size(0x30, 0x17);
            this.lblTo.TabIndex = 6;
            this.lblSubject.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblSubject.ForeColor = Color.DimGray;
            this.lblSubject.Location = new Point(0, 0x52);
            this.lblSubject.Name = "lblSubject";
            this.lblSubject.Size = new Size(0x30, 0x17);
            this.lblSubject.TabIndex = 7;
            this.btnShowInOutlook.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnShowInOutlook.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.btnShowInOutlook.ForeColor = Color.Black;
            this.btnShowInOutlook.Location = new Point(0x100, 8);
            this.btnShowInOutlook.Name = "btnShowInOutlook";
            this.btnShowInOutlook.Size = new Size(0x70, 0x17);
            this.btnShowInOutlook.TabIndex = 8;
            this.btnShowInOutlook.Click += new EventHandler(this.btnShowInOutlook_Click);
            this.txtCC.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtCC.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.txtCC.Location = new Point(0x30, 0x38);
            this.txtCC.Name = "txtCC";
            this.txtCC.ReadOnly = true;
            this.txtCC.Size = new Size(200, 0x15);
            this.txtCC.TabIndex = 9;
            this.lblCC.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblCC.ForeColor = Color.DimGray;
            this.lblCC.Location = new Point(0, 0x3a);
            this.lblCC.Name = "lblCC";
            this.lblCC.Size = new Size(0x30, 0x17);
            this.lblCC.TabIndex = 10;
            this.pnlBody.Controls.Add(this.browser);
            this.pnlBody.Controls.Add(this.txtBody);
            this.pnlBody.Location = new Point(0x40, 120);
            this.pnlBody.Name = "pnlBody";
            this.pnlBody.Size = new Size(200, 100);
            this.pnlBody.TabIndex = 11;
            this.browser.Location = new Point(0x18, 8);
            this.browser.Name = "browser";
            this.browser.Size = new Size(0x20, 0x40);
            this.browser.TabIndex = 2;
            this.txtBody.Font = new Font("Courier New", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.txtBody.Location = new Point(0x58, 0x10);
            this.txtBody.Multiline = true;
            this.txtBody.Name = "txtBody";
            this.txtBody.ScrollBars = ScrollBars.Vertical;
            this.txtBody.Size = new Size(100, 0x38);
            this.txtBody.TabIndex = 1;
            this.lblDate.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.lblDate.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblDate.ForeColor = Color.Black;
            this.lblDate.Location = new Point(0x100, 0x38);
            this.lblDate.Name = "lblDate";
            this.lblDate.Size = new Size(0x70, 0x10);
            this.lblDate.TabIndex = 12;
            this.lblDate.TextAlign = ContentAlignment.MiddleCenter;
            this.btnAttachments.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnAttachments.FlatAppearance.BorderSize = 0;
            this.btnAttachments.FlatAppearance.MouseOverBackColor = Color.FromArgb(0xff, 0xff, 0xc0);
            this.btnAttachments.FlatStyle = FlatStyle.Flat;
            this.btnAttachments.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.btnAttachments.ForeColor = Color.DimGray;
            this.btnAttachments.Location = new Point(0x100, 0x20);
            this.btnAttachments.Name = "btnAttachments";
            this.btnAttachments.Size = new Size(0x70, 0x15);
            this.btnAttachments.TabIndex = 13;
            this.btnAttachments.UseVisualStyleBackColor = true;
            this.btnAttachments.Click += new EventHandler(this.btnAttachments_Click);
            base.Controls.Add(this.btnAttachments);
            base.Controls.Add(this.lblDate);
            base.Controls.Add(this.lblCC);
            base.Controls.Add(this.txtCC);
            base.Controls.Add(this.btnShowInOutlook);
            base.Controls.Add(this.lblSubject);
            base.Controls.Add(this.lblTo);
            base.Controls.Add(this.lblFrom);
            base.Controls.Add(this.txtSubject);
            base.Controls.Add(this.txtTo);
            base.Controls.Add(this.txtFrom);
            base.Controls.Add(this.pnlBody);
            base.Name = "ctlMailViewer";
            base.Size = new Size(0x178, 280);
            base.Load += new EventHandler(this.ctlOutlookMailViewer_Load);
            this.pnlBody.ResumeLayout(false);
            this.pnlBody.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Tag holds the attachment index, and the parent menu item's text is the attachment name;
        /// for "report.pdf" a unique temp-folder name is built from "report" and ".pdf", the
        /// attachment is saved there and then started with its associated program.
        /// </summary>
        private void tsAttachmentOpen_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            int attachmentNumber = Convert.ToInt32(item.Tag);
            string text = item.OwnerItem.Text;
            string targetFileName = this.myHelper.GetUniqueFileName(this.myHelper.GetTempFolder(), Path.GetFileNameWithoutExtension(text), Path.GetExtension(text));
            if ((this._fi != null) && (this._fi.Extension.ToUpper() == ".EML"))
            {
                this._mpr.SaveAttachmentFromEML(attachmentNumber, targetFileName);
            }
            else if ((this._fi != null) && (this._fi.Extension.ToUpper() == ".MSG"))
            {
                this._mpr.SaveAttachmentFromMSG(attachmentNumber, targetFileName);
            }
            Process.Start(targetFileName);
        }

        private void tsAttachmentSave_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            int attachmentNumber = Convert.ToInt32(item.Tag);
            string fileName = item.OwnerItem.Text;
            FileInfo info = new FileInfo(fileName);
            string text = info.Extension.Trim(new char[] { '.' });
            SaveFileDialog dialog = new SaveFileDialog();
            // For "report.pdf" this gives the filter "*.pdf|*.pdf", so the dialog offers only the
            // attachment's own extension, and the file name starts as the attachment's name.
            dialog.Filter = string.Format("*{0}|*{0}", info.Extension);
            dialog.FileName = info.Name;
            dialog.ValidateNames = true;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                string targetFileName = dialog.FileName;
                if ((this._fi != null) && (this._fi.Extension.ToUpper() == ".EML"))
                {
                    this._mpr.SaveAttachmentFromEML(attachmentNumber, targetFileName);
                }
                else if ((this._fi != null) && (this._fi.Extension.ToUpper() == ".MSG"))
                {
                    this._mpr.SaveAttachmentFromMSG(attachmentNumber, targetFileName);
                }
                // The saved message appears only if the target file exists after the save call.
                if (File.Exists(targetFileName))
                {
                    MessageBox.Show(string.Format(this.myHelper.RS("MsgAttachmentSaved"), fileName), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// Repeats the temp-folder copy from fncShowOutlookMail, then lets the shell open the mail
        /// file with the program registered for its extension.
        /// </summary>
        public void btnShowInOutlook_Click(object sender, EventArgs e)
        {
            this._fi = new FileInfo(this._fileName);
            if ((this._fi.Extension.ToUpper() == ".MSG") && this._fi.DirectoryName.ToUpper().Equals(this.myHelper.GetTempFolder().ToUpper()))
            {
                string uniqueFileName = this.myHelper.GetUniqueFileName(this._fi.DirectoryName, ".msg");
                File.Copy(this._fileName, uniqueFileName);
                this._fileName = uniqueFileName;
            }
            if (this._fileName.Length > 0)
            {
                try
                {
                    Process process = new Process();
                    process.StartInfo.FileName = this._fileName;
                    process.Start();
                }
                catch (Win32Exception)
                {
                    MessageBox.Show(this.myHelper.RS("Error_NoMailProgramRegistered"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        private void btnAttachments_Click(object sender, EventArgs e)
        {
            // A keyboard click carries no MouseEventArgs, so Point.Empty puts the menu at the
            // button's top-left corner.
            MouseEventArgs args = e as MouseEventArgs;
            Point location = (args != null) ? args.Location : Point.Empty;
            ContextMenuStrip strip = new ContextMenuStrip();
            strip.Font = this.lblFrom.Font;
            // Counts from 0 in attachmentList order and is stored in both the Open and the Save
            // item of each attachment.
            int attachmentNumber = 0;
            foreach (string str2 in this.attachmentList)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(str2);
                FileInfo info = new FileInfo(str2);
                ToolStripItem item2 = item.DropDown.Items.Add(this.myHelper.RS("lblOpen"));
                item2.Tag = attachmentNumber;
                // Executable, script, shortcut and similar extensions get a disabled Open item,
                // while Save stays available; for example "setup.Exe" becomes "EXE" and cannot be
                // opened from the menu.
                switch (info.Extension.TrimStart('.').ToUpper())
                {
                    case "EXE":
                    case "PIF":
                    case "APPLICATION":
                    case "GADGET":
                    case "MSI":
                    case "MSP":
                    case "COM":
                    case "SCR":
                    case "HTA":
                    case "CPL":
                    case "MSC":
                    case "JAR":
                    case "VBS":
                    case "VB":
                    case "VBE":
                    case "JS":
                    case "WS":
                    case "WSF":
                    case "WSC":
                    case "WSH":
                    case "BAT":
                    case "CMD":
                    case "PS1":
                    case "PS1XML":
                    case "PS2":
                    case "PS2XML":
                    case "PSC1":
                    case "PSC2":
                    case "PSM1":
                    case "PSD1":
                    case "MSH":
                    case "MSH1":
                    case "MSH2":
                    case "MSHXML":
                    case "MSH1XML":
                    case "MSH2XML":
                    case "REG":
                    case "SCF":
                    case "INF":
                    case "LNK":
                    case "TMP":
                        item2.Enabled = false;
                        break;

                    default:
                        item2.Click += new EventHandler(this.tsAttachmentOpen_Click);
                        break;
                }
                ToolStripItem item3 = item.DropDown.Items.Add(this.myHelper.RS("lblSave"));
                item3.Tag = attachmentNumber;
                item3.Click += new EventHandler(this.tsAttachmentSave_Click);
                strip.Items.Add(item);
                attachmentNumber++;
            }
            strip.Show(this.btnAttachments, location);
        }

        private void ctlOutlookMailViewer_Load(object sender, EventArgs e)
        {
            // The top padding of 0x69 (105) pixels keeps the header controls visible above the
            // docked body, since the lowest of them, txtSubject, ends at about y 101.
            this.pnlBody.Dock = DockStyle.Fill;
            this.pnlBody.DockPadding.Top = 0x69;
            this.browser.Dock = DockStyle.Fill;
            this.browser.Navigate("about:blank");
            Thread.Sleep(500);
            this.txtBody.Dock = DockStyle.Fill;
            // Captions come from resource strings through RS, so they are set at load time and not
            // in InitializeComponent.
            this.lblFrom.Text = this.myHelper.RS("lblFrom");
            this.lblTo.Text = this.myHelper.RS("lblTo");
            this.lblCC.Text = this.myHelper.RS("lblCC");
            this.lblSubject.Text = this.myHelper.RS("lblSubject");
            this.btnShowInOutlook.Text = this.myHelper.RS("btnShowInOutlook");
        }
    }
}
