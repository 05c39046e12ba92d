namespace cyravik.AutoProfiler.Configurator
{
    partial class ctlBarcodeParser
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblScanInterval = new System.Windows.Forms.Label();
            this.txtScanInterval = new System.Windows.Forms.TextBox();
            this.lblExpectedBarcodes = new System.Windows.Forms.Label();
            this.txtExpectedBarcodes = new System.Windows.Forms.TextBox();
            this.chkAutomaticRecognition = new System.Windows.Forms.CheckBox();
            this.chkRenderPdfPages = new System.Windows.Forms.CheckBox();
            this.chkConvertToPdf = new System.Windows.Forms.CheckBox();
            this.chkConvertToBitonal = new System.Windows.Forms.CheckBox();
            this.chkAppendMultipleMatchedBarcodes = new System.Windows.Forms.CheckBox();
            this.chkSkipBlankPages = new System.Windows.Forms.CheckBox();
            this.chkSkipPagesWithoutMatchingBarcodes = new System.Windows.Forms.CheckBox();
            this.chkMarkDocAsPdfA = new System.Windows.Forms.CheckBox();
            this.dgvBarcodeParserList = new System.Windows.Forms.DataGridView();
            this.btnTestBarcodeParser = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvBarcodeParserList)).BeginInit();
            this.SuspendLayout();
            this.lblScanInterval.Location = new System.Drawing.Point(10, 13);
            this.lblScanInterval.Size = new System.Drawing.Size(160, 20);
            this.lblScanInterval.Text = "Scan interval";
            this.txtScanInterval.Location = new System.Drawing.Point(176, 10);
            this.txtScanInterval.Size = new System.Drawing.Size(60, 20);
            this.txtScanInterval.TextChanged += new System.EventHandler(this.TextChanged);
            this.txtScanInterval.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtNumericOnly_KeyPress);
            this.lblExpectedBarcodes.Location = new System.Drawing.Point(260, 13);
            this.lblExpectedBarcodes.Size = new System.Drawing.Size(160, 20);
            this.lblExpectedBarcodes.Text = "Expected barcodes";
            this.txtExpectedBarcodes.Location = new System.Drawing.Point(426, 10);
            this.txtExpectedBarcodes.Size = new System.Drawing.Size(60, 20);
            this.txtExpectedBarcodes.TextChanged += new System.EventHandler(this.TextChanged);
            this.txtExpectedBarcodes.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtNumericOnly_KeyPress);
            this.chkAutomaticRecognition.Location = new System.Drawing.Point(10, 40);
            this.chkAutomaticRecognition.Size = new System.Drawing.Size(240, 20);
            this.chkAutomaticRecognition.Text = "Automatic recognition";
            this.chkAutomaticRecognition.CheckedChanged += new System.EventHandler(this.TextChanged);
            this.chkRenderPdfPages.Location = new System.Drawing.Point(260, 40);
            this.chkRenderPdfPages.Size = new System.Drawing.Size(240, 20);
            this.chkRenderPdfPages.Text = "Render PDF pages";
            this.chkRenderPdfPages.CheckedChanged += new System.EventHandler(this.TextChanged);
            this.chkConvertToPdf.Location = new System.Drawing.Point(510, 40);
            this.chkConvertToPdf.Size = new System.Drawing.Size(220, 20);
            this.chkConvertToPdf.Text = "Convert to PDF";
            this.chkConvertToPdf.CheckedChanged += new System.EventHandler(this.TextChanged);
            this.chkConvertToBitonal.Location = new System.Drawing.Point(10, 64);
            this.chkConvertToBitonal.Size = new System.Drawing.Size(240, 20);
            this.chkConvertToBitonal.Text = "Convert to bitonal";
            this.chkConvertToBitonal.CheckedChanged += new System.EventHandler(this.TextChanged);
            this.chkAppendMultipleMatchedBarcodes.Location = new System.Drawing.Point(260, 64);
            this.chkAppendMultipleMatchedBarcodes.Size = new System.Drawing.Size(240, 20);
            this.chkAppendMultipleMatchedBarcodes.Text = "Append multiple matched barcodes";
            this.chkAppendMultipleMatchedBarcodes.CheckedChanged += new System.EventHandler(this.TextChanged);
            this.chkMarkDocAsPdfA.Location = new System.Drawing.Point(510, 64);
            this.chkMarkDocAsPdfA.Size = new System.Drawing.Size(220, 20);
            this.chkMarkDocAsPdfA.Text = "Mark document as PDF/A";
            this.chkMarkDocAsPdfA.CheckedChanged += new System.EventHandler(this.TextChanged);
            this.chkSkipBlankPages.Location = new System.Drawing.Point(10, 88);
            this.chkSkipBlankPages.Size = new System.Drawing.Size(240, 20);
            this.chkSkipBlankPages.Text = "Skip blank pages";
            this.chkSkipBlankPages.CheckedChanged += new System.EventHandler(this.TextChanged);
            this.chkSkipPagesWithoutMatchingBarcodes.Location = new System.Drawing.Point(260, 88);
            this.chkSkipPagesWithoutMatchingBarcodes.Size = new System.Drawing.Size(300, 20);
            this.chkSkipPagesWithoutMatchingBarcodes.Text = "Skip pages without matching barcodes";
            this.chkSkipPagesWithoutMatchingBarcodes.CheckedChanged += new System.EventHandler(this.TextChanged);
            this.dgvBarcodeParserList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.dgvBarcodeParserList.Location = new System.Drawing.Point(10, 116);
            this.dgvBarcodeParserList.Size = new System.Drawing.Size(720, 250);
            this.dgvBarcodeParserList.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.TextChanged);
            this.btnTestBarcodeParser.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnTestBarcodeParser.Location = new System.Drawing.Point(10, 374);
            this.btnTestBarcodeParser.Size = new System.Drawing.Size(150, 24);
            this.btnTestBarcodeParser.Text = "Test with a file...";
            this.btnTestBarcodeParser.Click += new System.EventHandler(this.btnTestBarcodeParser_Click);
            this.Controls.Add(this.lblScanInterval);
            this.Controls.Add(this.txtScanInterval);
            this.Controls.Add(this.lblExpectedBarcodes);
            this.Controls.Add(this.txtExpectedBarcodes);
            this.Controls.Add(this.chkAutomaticRecognition);
            this.Controls.Add(this.chkRenderPdfPages);
            this.Controls.Add(this.chkConvertToPdf);
            this.Controls.Add(this.chkConvertToBitonal);
            this.Controls.Add(this.chkAppendMultipleMatchedBarcodes);
            this.Controls.Add(this.chkMarkDocAsPdfA);
            this.Controls.Add(this.chkSkipBlankPages);
            this.Controls.Add(this.chkSkipPagesWithoutMatchingBarcodes);
            this.Controls.Add(this.dgvBarcodeParserList);
            this.Controls.Add(this.btnTestBarcodeParser);
            this.Name = "ctlBarcodeParser";
            this.Size = new System.Drawing.Size(740, 410);
            this.Load += new System.EventHandler(this.ctlBarcodeParser_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvBarcodeParserList)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblScanInterval;
        private System.Windows.Forms.TextBox txtScanInterval;
        private System.Windows.Forms.Label lblExpectedBarcodes;
        private System.Windows.Forms.TextBox txtExpectedBarcodes;
        private System.Windows.Forms.CheckBox chkAutomaticRecognition;
        private System.Windows.Forms.CheckBox chkRenderPdfPages;
        private System.Windows.Forms.CheckBox chkConvertToPdf;
        private System.Windows.Forms.CheckBox chkConvertToBitonal;
        private System.Windows.Forms.CheckBox chkAppendMultipleMatchedBarcodes;
        private System.Windows.Forms.CheckBox chkSkipBlankPages;
        private System.Windows.Forms.CheckBox chkSkipPagesWithoutMatchingBarcodes;
        private System.Windows.Forms.CheckBox chkMarkDocAsPdfA;
        private System.Windows.Forms.DataGridView dgvBarcodeParserList;
        private System.Windows.Forms.Button btnTestBarcodeParser;
    }
}
