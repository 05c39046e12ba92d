namespace cyravik.AutoProfiler.Configurator
{
	partial class frmBarcodeTestResults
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmBarcodeTestResults));
			this.scBarcodeInfo = new System.Windows.Forms.SplitContainer();
			this.lblBCType = new System.Windows.Forms.Label();
			this.lblBCValue = new System.Windows.Forms.Label();
			this.lblBCAngle = new System.Windows.Forms.Label();
			this.lblBCConfidence = new System.Windows.Forms.Label();
			this.lblBCTempFileName = new System.Windows.Forms.Label();
			this.lblBCTypeLbl = new System.Windows.Forms.Label();
			this.lblBCValueLbl = new System.Windows.Forms.Label();
			this.lblBCAngleLbl = new System.Windows.Forms.Label();
			this.lblBCConfidenceLbl = new System.Windows.Forms.Label();
			this.lblBCTmpImageFileLbl = new System.Windows.Forms.Label();
			this.pbBarcode = new System.Windows.Forms.PictureBox();
			this.scBarcodeScanResults = new System.Windows.Forms.SplitContainer();
			this.tvBarcodeScanResults = new System.Windows.Forms.TreeView();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.tsbBCNext = new System.Windows.Forms.ToolStripButton();
			this.tsbBCPrev = new System.Windows.Forms.ToolStripButton();
			this.tsbBCExpand = new System.Windows.Forms.ToolStripButton();
			this.tsbBCCollapse = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbBCZoomIn = new System.Windows.Forms.ToolStripButton();
			this.tsbBCZoomOut = new System.Windows.Forms.ToolStripButton();
			((System.ComponentModel.ISupportInitialize)(this.scBarcodeInfo)).BeginInit();
			this.scBarcodeInfo.Panel1.SuspendLayout();
			this.scBarcodeInfo.Panel2.SuspendLayout();
			this.scBarcodeInfo.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbBarcode)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.scBarcodeScanResults)).BeginInit();
			this.scBarcodeScanResults.Panel1.SuspendLayout();
			this.scBarcodeScanResults.Panel2.SuspendLayout();
			this.scBarcodeScanResults.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// scBarcodeInfo
			// 
			this.scBarcodeInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.scBarcodeInfo, "scBarcodeInfo");
			this.scBarcodeInfo.Name = "scBarcodeInfo";
			// 
			// scBarcodeInfo.Panel1
			// 
			this.scBarcodeInfo.Panel1.Controls.Add(this.lblBCType);
			this.scBarcodeInfo.Panel1.Controls.Add(this.lblBCValue);
			this.scBarcodeInfo.Panel1.Controls.Add(this.lblBCAngle);
			this.scBarcodeInfo.Panel1.Controls.Add(this.lblBCConfidence);
			this.scBarcodeInfo.Panel1.Controls.Add(this.lblBCTempFileName);
			this.scBarcodeInfo.Panel1.Controls.Add(this.lblBCTypeLbl);
			this.scBarcodeInfo.Panel1.Controls.Add(this.lblBCValueLbl);
			this.scBarcodeInfo.Panel1.Controls.Add(this.lblBCAngleLbl);
			this.scBarcodeInfo.Panel1.Controls.Add(this.lblBCConfidenceLbl);
			this.scBarcodeInfo.Panel1.Controls.Add(this.lblBCTmpImageFileLbl);
			// 
			// scBarcodeInfo.Panel2
			// 
			resources.ApplyResources(this.scBarcodeInfo.Panel2, "scBarcodeInfo.Panel2");
			this.scBarcodeInfo.Panel2.Controls.Add(this.pbBarcode);
			// 
			// lblBCType
			// 
			resources.ApplyResources(this.lblBCType, "lblBCType");
			this.lblBCType.Name = "lblBCType";
			// 
			// lblBCValue
			// 
			resources.ApplyResources(this.lblBCValue, "lblBCValue");
			this.lblBCValue.Name = "lblBCValue";
			// 
			// lblBCAngle
			// 
			resources.ApplyResources(this.lblBCAngle, "lblBCAngle");
			this.lblBCAngle.Name = "lblBCAngle";
			// 
			// lblBCConfidence
			// 
			resources.ApplyResources(this.lblBCConfidence, "lblBCConfidence");
			this.lblBCConfidence.Name = "lblBCConfidence";
			// 
			// lblBCTempFileName
			// 
			resources.ApplyResources(this.lblBCTempFileName, "lblBCTempFileName");
			this.lblBCTempFileName.Name = "lblBCTempFileName";
			// 
			// lblBCTypeLbl
			// 
			resources.ApplyResources(this.lblBCTypeLbl, "lblBCTypeLbl");
			this.lblBCTypeLbl.Name = "lblBCTypeLbl";
			// 
			// lblBCValueLbl
			// 
			resources.ApplyResources(this.lblBCValueLbl, "lblBCValueLbl");
			this.lblBCValueLbl.Name = "lblBCValueLbl";
			// 
			// lblBCAngleLbl
			// 
			resources.ApplyResources(this.lblBCAngleLbl, "lblBCAngleLbl");
			this.lblBCAngleLbl.Name = "lblBCAngleLbl";
			// 
			// lblBCConfidenceLbl
			// 
			resources.ApplyResources(this.lblBCConfidenceLbl, "lblBCConfidenceLbl");
			this.lblBCConfidenceLbl.Name = "lblBCConfidenceLbl";
			// 
			// lblBCTmpImageFileLbl
			// 
			resources.ApplyResources(this.lblBCTmpImageFileLbl, "lblBCTmpImageFileLbl");
			this.lblBCTmpImageFileLbl.Name = "lblBCTmpImageFileLbl";
			this.lblBCTmpImageFileLbl.Click += new System.EventHandler(this.lblBCTmpImageFileLbl_Click);
			// 
			// pbBarcode
			// 
			resources.ApplyResources(this.pbBarcode, "pbBarcode");
			this.pbBarcode.Name = "pbBarcode";
			this.pbBarcode.TabStop = false;
			// 
			// scBarcodeScanResults
			// 
			this.scBarcodeScanResults.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.scBarcodeScanResults, "scBarcodeScanResults");
			this.scBarcodeScanResults.Name = "scBarcodeScanResults";
			// 
			// scBarcodeScanResults.Panel1
			// 
			this.scBarcodeScanResults.Panel1.Controls.Add(this.tvBarcodeScanResults);
			// 
			// scBarcodeScanResults.Panel2
			// 
			this.scBarcodeScanResults.Panel2.Controls.Add(this.scBarcodeInfo);
			// 
			// tvBarcodeScanResults
			// 
			resources.ApplyResources(this.tvBarcodeScanResults, "tvBarcodeScanResults");
			this.tvBarcodeScanResults.Name = "tvBarcodeScanResults";
			this.tvBarcodeScanResults.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvBarcodeScanResults_AfterSelect);
			this.tvBarcodeScanResults.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvBarcodeScanResults_NodeMouseClick);
			// 
			// toolStrip1
			// 
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbBCNext,
            this.tsbBCPrev,
            this.tsbBCExpand,
            this.tsbBCCollapse,
            this.toolStripSeparator1,
            this.tsbBCZoomIn,
            this.tsbBCZoomOut});
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.Name = "toolStrip1";
			// 
			// tsbBCNext
			// 
			this.tsbBCNext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbBCNext, "tsbBCNext");
			this.tsbBCNext.Name = "tsbBCNext";
			this.tsbBCNext.Click += new System.EventHandler(this.tsbBCNext_Click);
			// 
			// tsbBCPrev
			// 
			this.tsbBCPrev.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbBCPrev, "tsbBCPrev");
			this.tsbBCPrev.Name = "tsbBCPrev";
			this.tsbBCPrev.Click += new System.EventHandler(this.tsbBCPrev_Click);
			// 
			// tsbBCExpand
			// 
			this.tsbBCExpand.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbBCExpand, "tsbBCExpand");
			this.tsbBCExpand.Name = "tsbBCExpand";
			this.tsbBCExpand.Click += new System.EventHandler(this.tsbBCExpand_Click);
			// 
			// tsbBCCollapse
			// 
			this.tsbBCCollapse.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbBCCollapse, "tsbBCCollapse");
			this.tsbBCCollapse.Name = "tsbBCCollapse";
			this.tsbBCCollapse.Click += new System.EventHandler(this.tsbBCCollapse_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// tsbBCZoomIn
			// 
			this.tsbBCZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbBCZoomIn, "tsbBCZoomIn");
			this.tsbBCZoomIn.Name = "tsbBCZoomIn";
			this.tsbBCZoomIn.Click += new System.EventHandler(this.tsbBCZoomIn_Click);
			// 
			// tsbBCZoomOut
			// 
			this.tsbBCZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbBCZoomOut, "tsbBCZoomOut");
			this.tsbBCZoomOut.Name = "tsbBCZoomOut";
			this.tsbBCZoomOut.Click += new System.EventHandler(this.tsbBCZoomOut_Click);
			// 
			// frmBarcodeTestResults
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.scBarcodeScanResults);
			this.Controls.Add(this.toolStrip1);
			this.Name = "frmBarcodeTestResults";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmBarcodeTestResults_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmBarcodeTestResults_FormClosed);
			this.Load += new System.EventHandler(this.frmBarcodeTestResults_Load);
			this.scBarcodeInfo.Panel1.ResumeLayout(false);
			this.scBarcodeInfo.Panel1.PerformLayout();
			this.scBarcodeInfo.Panel2.ResumeLayout(false);
			this.scBarcodeInfo.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.scBarcodeInfo)).EndInit();
			this.scBarcodeInfo.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pbBarcode)).EndInit();
			this.scBarcodeScanResults.Panel1.ResumeLayout(false);
			this.scBarcodeScanResults.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.scBarcodeScanResults)).EndInit();
			this.scBarcodeScanResults.ResumeLayout(false);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.SplitContainer scBarcodeScanResults;
		private System.Windows.Forms.TreeView tvBarcodeScanResults;
		private System.Windows.Forms.SplitContainer scBarcodeInfo;
		private System.Windows.Forms.PictureBox pbBarcode;
		private System.Windows.Forms.Label lblBCTmpImageFileLbl;
		private System.Windows.Forms.Label lblBCConfidenceLbl;
		private System.Windows.Forms.Label lblBCAngleLbl;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton tsbBCNext;
		private System.Windows.Forms.ToolStripButton tsbBCPrev;
		private System.Windows.Forms.ToolStripButton tsbBCExpand;
		private System.Windows.Forms.ToolStripButton tsbBCCollapse;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton tsbBCZoomIn;
		private System.Windows.Forms.ToolStripButton tsbBCZoomOut;
		private System.Windows.Forms.Label lblBCTypeLbl;
		private System.Windows.Forms.Label lblBCValueLbl;
		private System.Windows.Forms.Label lblBCType;
		private System.Windows.Forms.Label lblBCValue;
		private System.Windows.Forms.Label lblBCAngle;
		private System.Windows.Forms.Label lblBCConfidence;
		private System.Windows.Forms.Label lblBCTempFileName;
	}
}
