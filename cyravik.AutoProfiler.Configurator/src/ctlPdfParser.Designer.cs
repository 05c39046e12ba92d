namespace cyravik.AutoProfiler.Configurator
{
    partial class ctlPdfParser
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctlPdfParser));
            this.chkRunOcr = new System.Windows.Forms.CheckBox();
            this.chkMarkAsPdfA = new System.Windows.Forms.CheckBox();
            this.chkRenderPdfPageToImage = new System.Windows.Forms.CheckBox();
            this.txtXsltPreparation = new ICSharpCode.TextEditor.TextEditorControl();
            this.lblXsltPreparation = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // chkRunOcr
            // 
            resources.ApplyResources(this.chkRunOcr, "chkRunOcr");
            this.chkRunOcr.Name = "chkRunOcr";
            this.chkRunOcr.UseVisualStyleBackColor = true;
            this.chkRunOcr.CheckedChanged += new System.EventHandler(this.TextChanged);
            // 
            // chkMarkAsPdfA
            // 
            resources.ApplyResources(this.chkMarkAsPdfA, "chkMarkAsPdfA");
            this.chkMarkAsPdfA.Name = "chkMarkAsPdfA";
            this.chkMarkAsPdfA.UseVisualStyleBackColor = true;
            this.chkMarkAsPdfA.CheckedChanged += new System.EventHandler(this.TextChanged);
            // 
            // chkRenderPdfPageToImage
            // 
            resources.ApplyResources(this.chkRenderPdfPageToImage, "chkRenderPdfPageToImage");
            this.chkRenderPdfPageToImage.Name = "chkRenderPdfPageToImage";
            this.chkRenderPdfPageToImage.UseVisualStyleBackColor = true;
            this.chkRenderPdfPageToImage.CheckedChanged += new System.EventHandler(this.TextChanged);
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
            // ctlPdfParser
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtXsltPreparation);
            this.Controls.Add(this.lblXsltPreparation);
            this.Controls.Add(this.chkRenderPdfPageToImage);
            this.Controls.Add(this.chkMarkAsPdfA);
            this.Controls.Add(this.chkRunOcr);
            this.Name = "ctlPdfParser";
            this.Load += new System.EventHandler(this.ctlPdfParser_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox chkRunOcr;
        private System.Windows.Forms.CheckBox chkMarkAsPdfA;
        private System.Windows.Forms.CheckBox chkRenderPdfPageToImage;
        private ICSharpCode.TextEditor.TextEditorControl txtXsltPreparation;
        private System.Windows.Forms.Label lblXsltPreparation;
    }
}
