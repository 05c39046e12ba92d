using System;
using System.Drawing;
using System.Windows.Forms;

namespace cyravik.Client.OfficeAddin
{
    /// <summary>
    /// Asks for the name under which a document is stored in the import folder. DocName holds the
    /// proposed name when shown and the name typed by the user after OK.
    /// </summary>
    public class frmSaveAs : Form
    {
        private Label lblDocName;
        private TextBox txtDocName;
        private Button btnOK;
        private Button btnCancel;

        public frmSaveAs()
        {
            InitializeComponent();
            this.Text = cyravik.Branding.BrandManager.CurrentProfile.ProductName + " - " + Properties.resStrings.Office_SaveAs;
        }

        /// <summary>
        /// The document name without extension.
        /// </summary>
        public String DocName
        {
            get { return txtDocName.Text; }
            set { txtDocName.Text = value; }
        }

        private void InitializeComponent()
        {
            this.lblDocName = new Label();
            this.txtDocName = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblDocName
            // 
            this.lblDocName.AutoSize = true;
            this.lblDocName.Location = new Point(12, 15);
            this.lblDocName.Text = "Name:";
            // 
            // txtDocName
            // 
            this.txtDocName.Location = new Point(60, 12);
            this.txtDocName.Size = new Size(300, 20);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(204, 44);
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(285, 44);
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            // 
            // frmSaveAs
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(372, 79);
            this.Controls.Add(this.lblDocName);
            this.Controls.Add(this.txtDocName);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
