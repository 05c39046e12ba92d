namespace cyravik.AutoProfiler.Configurator
{
    partial class ctlXRechnungParser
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctlXRechnungParser));
            this.txtXsltPreparation = new ICSharpCode.TextEditor.TextEditorControl();
            this.lblXsltPreparation = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txtXsltPreparation
            // 
            resources.ApplyResources(this.txtXsltPreparation, "txtXsltPreparation");
            this.txtXsltPreparation.IsReadOnly = false;
            this.txtXsltPreparation.Name = "txtXsltPreparation";
            this.txtXsltPreparation.TextChanged += new System.EventHandler(this.TextChanged);
            // 
            // lblXsltPreparation
            // 
            resources.ApplyResources(this.lblXsltPreparation, "lblXsltPreparation");
            this.lblXsltPreparation.Name = "lblXsltPreparation";
            // 
            // ctlXRechnungParser
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblXsltPreparation);
            this.Controls.Add(this.txtXsltPreparation);
            this.Name = "ctlXRechnungParser";
            this.Load += new System.EventHandler(this.ctlXmlParser_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ICSharpCode.TextEditor.TextEditorControl txtXsltPreparation;
        private System.Windows.Forms.Label lblXsltPreparation;
    }
}
