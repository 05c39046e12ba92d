/*
 * Adds a ribbon tab to Word, Excel and PowerPoint with two buttons that save the active document,
 * either in place or as a new file in the dvimport folder. Each click handler wraps the active
 * document in an AddinDocument, stops with a lock message when a read-only file sits in the inbox
 * or open folder, and otherwise asks for a name in frmSaveAs for documents outside those folders.
 * It then saves with Save, or with SaveAs using a name from clsHelper.GetUniqueFileName and a
 * format matching the current one. The two handlers differ only in the isNewDocument flag and the
 * error caption.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AddinExpress.MSO;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Excel = Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;

namespace cyravik.Client.OfficeAddin
{
    /// <summary>
    /// The ProgId and Guid are the COM identity under which this class is registered, so changing
    /// them makes Office see a different add-in.
    /// </summary>
    [ProgId("cyravik_Client_OfficeAddin.AddinModule")]
    [Guid("A62D24F3-EE6C-432E-A8B8-2B9C3689F94B")]
    public class AddinModule : AddinExpress.MSO.ADXAddinModule
    {
        /// <summary>
        /// Owns the ribbon tab, groups, buttons and image list, because InitializeComponent
        /// constructs each of them with this container; Dispose releases them through it.
        /// </summary>
        private IContainer components;
        private AddinExpress.MSO.ADXRibbonTab cyravikMainRibbon;
        private AddinExpress.MSO.ADXRibbonGroup cyravikSaveGroup;
        private AddinExpress.MSO.ADXRibbonButton cyravikSaveButton;
        private AddinExpress.MSO.ADXRibbonGroup cyravikSaveAsGroup;
        private AddinExpress.MSO.ADXRibbonButton cyravikSaveAsButton;
        private System.Windows.Forms.ImageList imageList1;
        /// <summary>
        /// Read once when the class loads; GetDVIMPORTFolder creates the folder if it is missing,
        /// and every new-file save from both handlers lands here.
        /// </summary>
        private static String _dvImportPath = clsHelper.GetDVIMPORTFolder();

        /// <summary>
        /// Visual styles are enabled before any control is built, so that windows shown later, such
        /// as frmSaveAs and the message boxes, use themed rendering.
        /// </summary>
        public AddinModule()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            InitializeComponent();
        }

        /// <summary>
        /// Creates the container lazily if the framework asks before one exists;
        /// InitializeComponent later assigns its own.
        /// </summary>
        public override IContainer GetContainer()
        {
            if (components == null)
                components = new Container();
            return components;
        }

        /// <summary>
        /// Runs during COM registration of the assembly and hands the type to Add-in Express, which
        /// writes the Office add-in entries.
        /// </summary>
        [ComRegisterFunction()]
        public static void AddinRegister(Type t)
        {
            AddinExpress.MSO.ADXAddinModule.ADXRegister(t);
        }
        [ComUnregisterFunction()]
        public static void AddinUnregister(Type t)
        {
            AddinExpress.MSO.ADXAddinModule.ADXUnregister(t);
        }
        public override void UninstallControls()
        {
            base.UninstallControls();
        }

        /// <summary>
        /// Null when the framework's current module is not an AddinModule.
        /// </summary>
        public static AddinModule CurrentInstance
        {
            get
            {
                return AddinExpress.MSO.ADXAddinModule.CurrentInstance as AddinModule;
            }
        }

        // List of handled host application types:
        // --> Excel.Application
        // --> Word.Application
        // --> PowerPoint.Application

        public Excel._Application ExcelApp
        {
            get
            {
                // The as-cast yields null when the host is not Excel; the handlers test these
                // three properties for null to decide which host's objects to use.
                return this.HostApplication as Excel._Application;
            }
        }

        public Word._Application WordApp
        {
            get
            {
                return this.HostApplication as Word._Application;
            }
        }

        public PowerPoint._Application PowerPointApp
        {
            get
            {
                return this.HostApplication as PowerPoint._Application;
            }
        }

		/// <summary>
		/// Save button: with isNewDocument false, AddinDocument sets IsInInbox when the file's
		/// folder equals dvimport and IsInOpen when it lies under the Open folder, and those flags
		/// choose between saving in place and saving a new copy.
		/// </summary>
		private void cyravikSaveButton_OnClick(object sender, AddinExpress.MSO.IRibbonControl control,
				bool pressed)
		{
            try
            {
                // Stays null if none of the three host properties matches, in which case the flag
                // check below throws and the catch shows the error box.
                AddinDocument addinDoc = null;
                if (WordApp != null)
                {
                    // For a document never saved, FullName is not a valid file path, so
                    // AddinDocument treats it as new and outside both folders.
                    addinDoc = new AddinDocument(WordApp.ActiveDocument.FullName, WordApp.ActiveDocument.Name, false);
                }
                else if (ExcelApp != null) 
                {
                    addinDoc = new AddinDocument(ExcelApp.ActiveWorkbook.FullName, ExcelApp.ActiveWorkbook.Name, false); 
                }
                else if (PowerPointApp != null)
                {
                    addinDoc = new AddinDocument(PowerPointApp.ActivePresentation.FullName, PowerPointApp.ActivePresentation.Name, false);
                }

                //Check if file is saved with a locked
                if ((addinDoc.IsInInbox || addinDoc.IsInOpen) && addinDoc.IsReadOnly)
                {
                    // A read-only file in the inbox or open folder cannot be written in place, so
                    // the user sees the lock message and nothing is saved; read-only files
                    // elsewhere go on to be copied into dvimport.
                    MessageBox.Show(cyravik.Client.OfficeAddin.Properties.resStrings.WriteLock, cyravik.Branding.BrandManager.CurrentProfile.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Documents outside both folders, including unsaved ones, are written as new
                // copies, so the user first confirms or edits the name.
                if (!addinDoc.IsInInbox && !addinDoc.IsInOpen)
                {
                    //If we are in a new document open the save as dialog
                    //remove the extension of the ms office document
                    if (WordApp != null)
                    {
                        // The short extension is tested first; for example "Report.docx" skips
                        // this test and loses five characters on the next line, giving "Report",
                        // while "Report.doc" loses four here and then no longer matches the next
                        // test.
                        if (addinDoc.DocumentName.EndsWith(".DOC", StringComparison.CurrentCultureIgnoreCase)) addinDoc.DocumentName = addinDoc.DocumentName.Substring(0, addinDoc.DocumentName.Length - 4);
                        if (addinDoc.DocumentName.EndsWith(".DOCX", StringComparison.CurrentCultureIgnoreCase)) addinDoc.DocumentName = addinDoc.DocumentName.Substring(0, addinDoc.DocumentName.Length - 5);
                    }
                    if (ExcelApp != null)
                    {
                        if (addinDoc.DocumentName.EndsWith(".XLS", StringComparison.CurrentCultureIgnoreCase)) addinDoc.DocumentName = addinDoc.DocumentName.Substring(0, addinDoc.DocumentName.Length - 4);
                        if (addinDoc.DocumentName.EndsWith(".XLSX", StringComparison.CurrentCultureIgnoreCase)) addinDoc.DocumentName = addinDoc.DocumentName.Substring(0, addinDoc.DocumentName.Length - 5);
                    }
                    if (PowerPointApp != null)
                    {
                        if (addinDoc.DocumentName.EndsWith(".PPT", StringComparison.CurrentCultureIgnoreCase)) addinDoc.DocumentName = addinDoc.DocumentName.Substring(0, addinDoc.DocumentName.Length - 4);
                        if (addinDoc.DocumentName.EndsWith(".PPTX", StringComparison.CurrentCultureIgnoreCase)) addinDoc.DocumentName = addinDoc.DocumentName.Substring(0, addinDoc.DocumentName.Length - 5);
                    }

                    // The form is disposed by the using block; DocName carries the name in and
                    // out, Cancel ends the click without saving, and any other result takes the
                    // edited name.
                    using (frmSaveAs frmSaveAsInstance = new frmSaveAs())
                    {
                        frmSaveAsInstance.DocName = addinDoc.DocumentName;

                        DialogResult result = frmSaveAsInstance.ShowDialog();

                        if (result == DialogResult.Cancel)
                            return;
                        addinDoc.DocumentName = frmSaveAsInstance.DocName;
                    }
                }
                

                //Save the document
                if (WordApp != null)
                {
                    // Inbox and open-folder documents keep their current path and format.
                    if (addinDoc.IsInInbox || addinDoc.IsInOpen)
                    {
                        WordApp.ActiveDocument.Save();
                    }
                    else
                    {
                        // A SaveFormat of 0 is Word's legacy binary document format, which keeps
                        // .doc; every other current format, such as macro-enabled or RTF, is
                        // written as the default .docx format.
                        var wdformat = Word.WdSaveFormat.wdFormatDocumentDefault;
                        var fileExtentsion = ".docx";
                        if (WordApp.ActiveDocument.SaveFormat == 0)
                        {
                            wdformat = Word.WdSaveFormat.wdFormatDocument;
                            fileExtentsion = ".doc";
                        }
                        // If dvimport already holds "Report.docx", the name becomes
                        // "Report(1).docx", then "Report(2).docx", so an existing file is never
                        // overwritten.
                        String filename = clsHelper.GetUniqueFileName(_dvImportPath, addinDoc.DocumentName, fileExtentsion);
                        // After SaveAs the open document points at the new dvimport file, so a
                        // later Save click finds it in the inbox and saves in place.
                        WordApp.ActiveDocument.SaveAs(filename, wdformat);
                    }
                }
                if (ExcelApp != null)
                {
                    if (addinDoc.IsInInbox || addinDoc.IsInOpen)
                    {
                        ExcelApp.ActiveWorkbook.Save();
                    }
                    else
                    {
                        // Excel 4, 5 and 8 workbooks keep their format as .xls, macro-enabled
                        // workbooks stay .xlsm, CSV stays .csv, and every other format becomes
                        // .xlsx.
                        Excel.XlFileFormat xlformat = Excel.XlFileFormat.xlOpenXMLWorkbook;
                        var fileExtentsion = ".xlsx";
                        if (ExcelApp.ActiveWorkbook.FileFormat == Excel.XlFileFormat.xlExcel4 || ExcelApp.ActiveWorkbook.FileFormat == Excel.XlFileFormat.xlExcel5 ||
                            ExcelApp.ActiveWorkbook.FileFormat == Excel.XlFileFormat.xlExcel8)
                        {
                            xlformat = ExcelApp.ActiveWorkbook.FileFormat;
                            fileExtentsion = ".xls";
                        }
                        else if (ExcelApp.ActiveWorkbook.FileFormat == Excel.XlFileFormat.xlOpenXMLWorkbookMacroEnabled)
                        {
                            xlformat = ExcelApp.ActiveWorkbook.FileFormat;
                            fileExtentsion = ".xlsm";
                        }
                        else if (ExcelApp.ActiveWorkbook.FileFormat == Excel.XlFileFormat.xlCSV)
                        {
                            xlformat = ExcelApp.ActiveWorkbook.FileFormat;
                            fileExtentsion = ".csv";
                        }
                        String filename = clsHelper.GetUniqueFileName(_dvImportPath, addinDoc.DocumentName, fileExtentsion);
                        // Type.Missing leaves the optional COM parameters at Excel's defaults, and
                        // xlNoChange keeps the workbook's access mode.
                        ExcelApp.ActiveWorkbook.SaveAs(filename, xlformat, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    }
                }
                if (PowerPointApp != null)
                {
                    if (addinDoc.IsInInbox || addinDoc.IsInOpen)
                    {
                        PowerPointApp.ActivePresentation.Save();
                    }
                    else
                    {
                        PowerPoint.PpSaveAsFileType pptFileType = PowerPoint.PpSaveAsFileType.ppSaveAsOpenXMLPresentation;
                        var fileExtentsion = ".pptx";
                        // Unlike Word and Excel, the format is chosen from the name returned by
                        // the dialog rather than the presentation's current format: "Deck.ppt"
                        // gives the legacy format, and GetUniqueFileName then drops the matching
                        // ".ppt" so the file is "Deck.ppt", not "Deck.ppt.ppt"; any other name
                        // gives .pptx.
                        if (addinDoc.DocumentName.EndsWith(".ppt", StringComparison.CurrentCultureIgnoreCase))
                        {
                            pptFileType = PowerPoint.PpSaveAsFileType.ppSaveAsPresentation;
                            fileExtentsion = ".ppt";
                        }
                        String filename = clsHelper.GetUniqueFileName(_dvImportPath, addinDoc.DocumentName, fileExtentsion);
                        PowerPointApp.ActivePresentation.SaveAs(filename, pptFileType, Microsoft.Office.Core.MsoTriState.msoTriStateMixed);
                    }
                }

            }
            catch (Exception ex)
            {
                // Places the exception message after a blank line, a "Details:" line and another
                // blank line; any failing COM call or the null document above ends here with
                // nothing further saved.
                String exeStr = String.Format("{1}{1}Details:{1}{1}{0}", ex.Message, Environment.NewLine);
                MessageBox.Show("An error occured in SaveAction: " + exeStr, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Save As button: passing isNewDocument true makes AddinDocument skip the folder checks,
        /// so both flags stay false, the lock check never stops it, the dialog always runs, and the
        /// in-place Save branches below are never reached from here.
        /// </summary>
        private void cyravikSaveAsButton_OnClick(object sender, AddinExpress.MSO.IRibbonControl control,
				bool pressed)
        {
            try
            {
                AddinDocument addinDoc = null;
                if (WordApp != null)
                {
                    addinDoc = new AddinDocument(WordApp.ActiveDocument.FullName, WordApp.ActiveDocument.Name, true);
                }
                else if (ExcelApp != null)
                {
                    addinDoc = new AddinDocument(ExcelApp.ActiveWorkbook.FullName, ExcelApp.ActiveWorkbook.Name, true);
                }
                else if (PowerPointApp != null)
                {
                    addinDoc = new AddinDocument(PowerPointApp.ActivePresentation.FullName, PowerPointApp.ActivePresentation.Name, true);
                }
                //Check if file is saved with a locked
                if ((addinDoc.IsInOpen || addinDoc.IsInInbox) && addinDoc.IsReadOnly)
                {
                    MessageBox.Show(cyravik.Client.OfficeAddin.Properties.resStrings.WriteLock, cyravik.Branding.BrandManager.CurrentProfile.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (!addinDoc.IsInInbox && !addinDoc.IsInOpen)
                {
                    //If we are in a new document open the save as dialog
                    //remove the extension of the ms office document
                    if (WordApp != null)
                    {
                        if (addinDoc.DocumentName.EndsWith(".DOC", StringComparison.CurrentCultureIgnoreCase)) addinDoc.DocumentName = addinDoc.DocumentName.Substring(0, addinDoc.DocumentName.Length - 4);
                        if (addinDoc.DocumentName.EndsWith(".DOCX", StringComparison.CurrentCultureIgnoreCase)) addinDoc.DocumentName = addinDoc.DocumentName.Substring(0, addinDoc.DocumentName.Length - 5);
                    }
                    if (ExcelApp != null)
                    {
                        if (addinDoc.DocumentName.EndsWith(".XLS", StringComparison.CurrentCultureIgnoreCase)) addinDoc.DocumentName = addinDoc.DocumentName.Substring(0, addinDoc.DocumentName.Length - 4);
                        if (addinDoc.DocumentName.EndsWith(".XLSX", StringComparison.CurrentCultureIgnoreCase)) addinDoc.DocumentName = addinDoc.DocumentName.Substring(0, addinDoc.DocumentName.Length - 5);
                    }
                    if (PowerPointApp != null)
                    {
                        if (addinDoc.DocumentName.EndsWith(".PPT", StringComparison.CurrentCultureIgnoreCase)) addinDoc.DocumentName = addinDoc.DocumentName.Substring(0, addinDoc.DocumentName.Length - 4);
                        if (addinDoc.DocumentName.EndsWith(".PPTX", StringComparison.CurrentCultureIgnoreCase)) addinDoc.DocumentName = addinDoc.DocumentName.Substring(0, addinDoc.DocumentName.Length - 5);
                    }

                    // Same dialog contract as in the Save handler: Cancel aborts, otherwise the
                    // edited name is used.
                    using (frmSaveAs frmSaveAsInstance = new frmSaveAs())
                    {
                        frmSaveAsInstance.DocName = addinDoc.DocumentName;

                        DialogResult result = frmSaveAsInstance.ShowDialog();

                        if (result == DialogResult.Cancel)
                            return;
                        addinDoc.DocumentName = frmSaveAsInstance.DocName;
                    }
                }
                if (WordApp != null)
                {
                    if (addinDoc.IsInInbox || addinDoc.IsInOpen)
                    {
                        WordApp.ActiveDocument.Save();
                    }
                    else
                    {
                        var wdformat = Word.WdSaveFormat.wdFormatDocumentDefault;
                        var fileExtentsion = ".docx";
                        // Same format rule as the Save handler: a SaveFormat of 0 keeps .doc,
                        // anything else becomes .docx.
                        if (WordApp.ActiveDocument.SaveFormat == 0)
                        {
                            wdformat = Word.WdSaveFormat.wdFormatDocument;
                            fileExtentsion = ".doc";
                        }
                        // A document already in dvimport is not replaced: Save As of "Report.docx"
                        // there produces "Report(1).docx" beside it.
                        String filename = clsHelper.GetUniqueFileName(_dvImportPath, addinDoc.DocumentName, fileExtentsion);
                        WordApp.ActiveDocument.SaveAs(filename, wdformat);
                    }
                }
                if (ExcelApp != null)
                {
                    if (addinDoc.IsInInbox || addinDoc.IsInOpen)
                    {
                        ExcelApp.ActiveWorkbook.Save();
                    }
                    else
                    {
                        Excel.XlFileFormat xlformat = Excel.XlFileFormat.xlOpenXMLWorkbook;
                        var fileExtentsion = ".xlsx";
                        // Same mapping as the Save handler: Excel 4, 5 and 8 keep .xls,
                        // macro-enabled stays .xlsm, CSV stays .csv, the rest become .xlsx.
                        if (ExcelApp.ActiveWorkbook.FileFormat == Excel.XlFileFormat.xlExcel4 || ExcelApp.ActiveWorkbook.FileFormat == Excel.XlFileFormat.xlExcel5 ||
                            ExcelApp.ActiveWorkbook.FileFormat == Excel.XlFileFormat.xlExcel8)
                        {
                            xlformat = ExcelApp.ActiveWorkbook.FileFormat;
                            fileExtentsion = ".xls";
                        }
                        else if (ExcelApp.ActiveWorkbook.FileFormat == Excel.XlFileFormat.xlOpenXMLWorkbookMacroEnabled)
                        {
                            xlformat = ExcelApp.ActiveWorkbook.FileFormat;
                            fileExtentsion = ".xlsm";
                        }
                        else if (ExcelApp.ActiveWorkbook.FileFormat == Excel.XlFileFormat.xlCSV)
                        {
                            xlformat = ExcelApp.ActiveWorkbook.FileFormat;
                            fileExtentsion = ".csv";
                        }
                        String filename = clsHelper.GetUniqueFileName(_dvImportPath, addinDoc.DocumentName, fileExtentsion);
                        ExcelApp.ActiveWorkbook.SaveAs(filename, xlformat, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    }
                }
                if (PowerPointApp != null)
                {
                    if (addinDoc.IsInInbox || addinDoc.IsInOpen)
                    {
                        PowerPointApp.ActivePresentation.Save();
                    }
                    else
                    {
                        PowerPoint.PpSaveAsFileType pptFileType = PowerPoint.PpSaveAsFileType.ppSaveAsOpenXMLPresentation;
                        var fileExtentsion = ".pptx";
                        // As in the Save handler, the format follows the name after the dialog,
                        // not the presentation's current format.
                        if (addinDoc.DocumentName.EndsWith(".ppt", StringComparison.CurrentCultureIgnoreCase))
                        {
                            pptFileType = PowerPoint.PpSaveAsFileType.ppSaveAsPresentation;
                            fileExtentsion = ".ppt";
                        }
                        String filename = clsHelper.GetUniqueFileName(_dvImportPath, addinDoc.DocumentName, fileExtentsion);
                        PowerPointApp.ActivePresentation.SaveAs(filename, pptFileType, Microsoft.Office.Core.MsoTriState.msoTriStateMixed);
                    }
                }

            }
            catch (Exception ex)
            {
                String exeStr = String.Format("{1}{1}Details:{1}{1}{0}", ex.Message, Environment.NewLine);
                // Only the caption differs from the Save handler's message, which tells the two
                // buttons apart.
                MessageBox.Show("An error occured in SaveAsAction: " + exeStr, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposing the container also disposes every ribbon control and the image list that
            // InitializeComponent registered in it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
            this.cyravikMainRibbon = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.cyravikSaveGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.cyravikSaveButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.cyravikSaveAsGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.cyravikSaveAsButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            // 
            // cyravikMainRibbon
            // 
            this.cyravikMainRibbon.Caption = "cyravik";
            this.cyravikMainRibbon.Controls.Add(this.cyravikSaveGroup);
            this.cyravikMainRibbon.Controls.Add(this.cyravikSaveAsGroup);
            this.cyravikMainRibbon.Id = "adxRibbonTab_7d5d26a2df1448a5b93dfcf2856c1ffb";
            this.cyravikMainRibbon.Ribbons = ((AddinExpress.MSO.ADXRibbons)(((AddinExpress.MSO.ADXRibbons.adxrWord2007 | AddinExpress.MSO.ADXRibbons.adxrExcel2007) 
            | AddinExpress.MSO.ADXRibbons.adxrPowerPoint2007)));
            // 
            // cyravikSaveGroup
            // 
            this.cyravikSaveGroup.Controls.Add(this.cyravikSaveButton);
            this.cyravikSaveGroup.Id = "adxRibbonGroup_ca1e1fbac14c42138d60779fba794a20";
            this.cyravikSaveGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.cyravikSaveGroup.Ribbons = ((AddinExpress.MSO.ADXRibbons)(((AddinExpress.MSO.ADXRibbons.adxrWord2007 | AddinExpress.MSO.ADXRibbons.adxrExcel2007) 
            | AddinExpress.MSO.ADXRibbons.adxrPowerPoint2007)));
            // 
            // cyravikSaveButton
            // 
            this.cyravikSaveButton.Caption = cyravik.Client.OfficeAddin.Properties.resStrings.Office_Save;
            this.cyravikSaveButton.Id = "adxRibbonButton_13c826c3d04a482e9f951e88e16efe74";
            this.cyravikSaveButton.Image = 0;
            this.cyravikSaveButton.ImageList = this.imageList1;
            this.cyravikSaveButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.cyravikSaveButton.Ribbons = ((AddinExpress.MSO.ADXRibbons)(((AddinExpress.MSO.ADXRibbons.adxrWord2007 | AddinExpress.MSO.ADXRibbons.adxrExcel2007) 
            | AddinExpress.MSO.ADXRibbons.adxrPowerPoint2007)));
            this.cyravikSaveButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.adxrxcsLarge;
            this.cyravikSaveButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.cyravikSaveButton_OnClick);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "icon_save_60.png");
            // 
            // cyravikSaveAsGroup
            // 
            this.cyravikSaveAsGroup.Controls.Add(this.cyravikSaveAsButton);
            this.cyravikSaveAsGroup.Id = "adxRibbonGroup_a7d4ed81860d40418b9b9b509c738bda";
            this.cyravikSaveAsGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.cyravikSaveAsGroup.Ribbons = ((AddinExpress.MSO.ADXRibbons)(((AddinExpress.MSO.ADXRibbons.adxrWord2007 | AddinExpress.MSO.ADXRibbons.adxrExcel2007) 
            | AddinExpress.MSO.ADXRibbons.adxrPowerPoint2007)));
            // 
            // cyravikSaveAsButton
            // 
            this.cyravikSaveAsButton.Caption = cyravik.Client.OfficeAddin.Properties.resStrings.Office_SaveAs;
            this.cyravikSaveAsButton.Id = "adxRibbonButton_05d76854fe044b3ba195b2e206372c52";
            this.cyravikSaveAsButton.Image = 0;
            this.cyravikSaveAsButton.ImageList = this.imageList1;
            this.cyravikSaveAsButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.cyravikSaveAsButton.Ribbons = ((AddinExpress.MSO.ADXRibbons)(((AddinExpress.MSO.ADXRibbons.adxrWord2007 | AddinExpress.MSO.ADXRibbons.adxrExcel2007) 
            | AddinExpress.MSO.ADXRibbons.adxrPowerPoint2007)));
            this.cyravikSaveAsButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.adxrxcsLarge;
            this.cyravikSaveAsButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.cyravikSaveAsButton_OnClick);
            // 
            // AddinModule
            // 
            this.AddinName = "cyravik.Client.OfficeAddin";
            this.DisplayAlerts = false;
            this.RegisterForAllUsers = true;
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel | AddinExpress.MSO.ADXOfficeHostApp.ohaPowerPoint | AddinExpress.MSO.ADXOfficeHostApp.ohaWord;
        }
        #endregion
    }
}
