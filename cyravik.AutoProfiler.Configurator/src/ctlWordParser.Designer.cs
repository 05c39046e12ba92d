namespace cyravik.AutoProfiler.Configurator
{
    partial class ctlWordParser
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctlWordParser));
            this.chkExtractFulltext = new System.Windows.Forms.CheckBox();
            this.chkExtractMetadata = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // chkExtractFulltext
            // 
            resources.ApplyResources(this.chkExtractFulltext, "chkExtractFulltext");
            this.chkExtractFulltext.Name = "chkExtractFulltext";
            this.chkExtractFulltext.UseVisualStyleBackColor = true;
            this.chkExtractFulltext.CheckedChanged += new System.EventHandler(this.TextChanged);
            // 
            // chkExtractMetadata
            // 
            resources.ApplyResources(this.chkExtractMetadata, "chkExtractMetadata");
            this.chkExtractMetadata.Name = "chkExtractMetadata";
            this.chkExtractMetadata.UseVisualStyleBackColor = true;
            this.chkExtractMetadata.CheckedChanged += new System.EventHandler(this.TextChanged);
            // 
            // ctlWordParser
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkExtractMetadata);
            this.Controls.Add(this.chkExtractFulltext);
            this.Name = "ctlWordParser";
            this.Load += new System.EventHandler(this.ctlPdfParser_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.CheckBox chkExtractFulltext;
        private System.Windows.Forms.CheckBox chkExtractMetadata;
    }
}
