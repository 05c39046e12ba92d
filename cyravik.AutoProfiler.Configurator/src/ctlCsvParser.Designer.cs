namespace cyravik.AutoProfiler.Configurator
{
    partial class ctlCsvParser
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctlCsvParser));
            this.chkFirstLineContainsHeaders = new System.Windows.Forms.CheckBox();
            this.lblDelimiterChar = new System.Windows.Forms.Label();
            this.txtDelimiterChar = new System.Windows.Forms.TextBox();
            this.lblQuoteChar = new System.Windows.Forms.Label();
            this.txtQuoteChar = new System.Windows.Forms.TextBox();
            this.lblDataStartsAtRow = new System.Windows.Forms.Label();
            this.txtDataStartsAtRow = new System.Windows.Forms.TextBox();
            this.lblDataRowCounterMode = new System.Windows.Forms.Label();
            this.cboEncoding = new System.Windows.Forms.ComboBox();
            this.lblEncoding = new System.Windows.Forms.Label();
            this.lblQuoteInfo = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // chkFirstLineContainsHeaders
            // 
            resources.ApplyResources(this.chkFirstLineContainsHeaders, "chkFirstLineContainsHeaders");
            this.chkFirstLineContainsHeaders.Name = "chkFirstLineContainsHeaders";
            this.chkFirstLineContainsHeaders.UseVisualStyleBackColor = true;
            this.chkFirstLineContainsHeaders.CheckedChanged += new System.EventHandler(this.TextChanged);
            this.chkFirstLineContainsHeaders.TextChanged += new System.EventHandler(this.TextChanged);
            // 
            // lblDelimiterChar
            // 
            this.lblDelimiterChar.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.lblDelimiterChar, "lblDelimiterChar");
            this.lblDelimiterChar.Name = "lblDelimiterChar";
            // 
            // txtDelimiterChar
            // 
            resources.ApplyResources(this.txtDelimiterChar, "txtDelimiterChar");
            this.txtDelimiterChar.Name = "txtDelimiterChar";
            this.txtDelimiterChar.TextChanged += new System.EventHandler(this.TextChanged);
            // 
            // lblQuoteChar
            // 
            this.lblQuoteChar.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.lblQuoteChar, "lblQuoteChar");
            this.lblQuoteChar.Name = "lblQuoteChar";
            // 
            // txtQuoteChar
            // 
            resources.ApplyResources(this.txtQuoteChar, "txtQuoteChar");
            this.txtQuoteChar.Name = "txtQuoteChar";
            this.txtQuoteChar.TextChanged += new System.EventHandler(this.TextChanged);
            // 
            // lblDataStartsAtRow
            // 
            resources.ApplyResources(this.lblDataStartsAtRow, "lblDataStartsAtRow");
            this.lblDataStartsAtRow.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDataStartsAtRow.Name = "lblDataStartsAtRow";
            // 
            // txtDataStartsAtRow
            // 
            resources.ApplyResources(this.txtDataStartsAtRow, "txtDataStartsAtRow");
            this.txtDataStartsAtRow.Name = "txtDataStartsAtRow";
            this.txtDataStartsAtRow.TextChanged += new System.EventHandler(this.TextChanged);
            this.txtDataStartsAtRow.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtNumericOnly_KeyPress);
            // 
            // lblDataRowCounterMode
            // 
            resources.ApplyResources(this.lblDataRowCounterMode, "lblDataRowCounterMode");
            this.lblDataRowCounterMode.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDataRowCounterMode.Name = "lblDataRowCounterMode";
            // 
            // cboEncoding
            // 
            this.cboEncoding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboEncoding.FormattingEnabled = true;
            this.cboEncoding.Items.AddRange(new object[] {
            resources.GetString("cboEncoding.Items"),
            resources.GetString("cboEncoding.Items1"),
            resources.GetString("cboEncoding.Items2"),
            resources.GetString("cboEncoding.Items3")});
            resources.ApplyResources(this.cboEncoding, "cboEncoding");
            this.cboEncoding.Name = "cboEncoding";
            this.cboEncoding.SelectedIndexChanged += new System.EventHandler(this.TextChanged);
            // 
            // lblEncoding
            // 
            resources.ApplyResources(this.lblEncoding, "lblEncoding");
            this.lblEncoding.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblEncoding.Name = "lblEncoding";
            // 
            // lblQuoteInfo
            // 
            resources.ApplyResources(this.lblQuoteInfo, "lblQuoteInfo");
            this.lblQuoteInfo.Name = "lblQuoteInfo";
            // 
            // ctlCsvParser
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblQuoteInfo);
            this.Controls.Add(this.lblEncoding);
            this.Controls.Add(this.cboEncoding);
            this.Controls.Add(this.lblDataRowCounterMode);
            this.Controls.Add(this.lblDataStartsAtRow);
            this.Controls.Add(this.txtDataStartsAtRow);
            this.Controls.Add(this.lblQuoteChar);
            this.Controls.Add(this.txtQuoteChar);
            this.Controls.Add(this.lblDelimiterChar);
            this.Controls.Add(this.txtDelimiterChar);
            this.Controls.Add(this.chkFirstLineContainsHeaders);
            this.Name = "ctlCsvParser";
            this.Load += new System.EventHandler(this.ctlCsvParser_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox chkFirstLineContainsHeaders;
        private System.Windows.Forms.Label lblDelimiterChar;
        public System.Windows.Forms.TextBox txtDelimiterChar;
        private System.Windows.Forms.Label lblQuoteChar;
        public System.Windows.Forms.TextBox txtQuoteChar;
        private System.Windows.Forms.Label lblDataStartsAtRow;
        public System.Windows.Forms.TextBox txtDataStartsAtRow;
        private System.Windows.Forms.Label lblDataRowCounterMode;
        private System.Windows.Forms.ComboBox cboEncoding;
        private System.Windows.Forms.Label lblEncoding;
        private System.Windows.Forms.Label lblQuoteInfo;
    }
}
