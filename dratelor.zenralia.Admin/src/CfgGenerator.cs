/*
 * Builds the AutoProfiler configuration from CKSettings. It requires a config folder in the parent
 * of the executable's folder, and throws before writing anything if that folder is missing. It
 * first writes one product settings file with the server URL. Then it writes one .cfg file per
 * system entry, each holding six import profilers whose folders all sit under that system's
 * TransferPath. One ConfigurationHelper instance is shared by every per-system write. The product
 * settings are written before the loop, so they are written even when no system entries exist.
 */
using cyravik.AdminContract.Configuration;
using cyravik.AdminContract.Dto;
using cyravik.AutoProfiler.Logic.Configuration;
using cyravik.Contract.Configuration.AutoProfiler;
using dratelor.zenralia.Common.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace dratelor.zenralia.Admin
{
    /// <summary>
    /// Holds no state; its only member is a static method, so callers never create an instance.
    /// </summary>
    public class CfgGenerator
    {

        /// <summary>
        /// _settings must not be null once the config folder exists, because _settings.ServerUrl is
        /// read before anything else on that path. If the folder is missing, the method throws
        /// first and _settings is never read.
        /// </summary>
        internal static void GenerateCfg(CKSettings _settings)
        {

            // The starting point is the location of the running assembly, not the current working
            // directory, so the result is the same whichever folder the program was started from.
            var executableFI = (new FileInfo(Assembly.GetExecutingAssembly().Location));
            // Directory is the folder that contains the assembly file; its Parent is used for
            // every path below.
            var executableDI = executableFI.Directory;
            // The config folder and the product settings file are both looked up in the parent of
            // the executable's folder. For an executable in C:\P\Admin\ they are C:\P\config and
            // C:\P\cyravik.AutoProfiler.exe.dvsettings.
            var programFilesFolderDI = executableDI.Parent;

            // The folder is only built here, not created; the Exists check below decides between
            // writing files and throwing.
            var autoProfilerConfigFolderDI = new DirectoryInfo(Path.Combine(programFilesFolderDI.FullName, "config"));
            // Without this check the product settings would be written even though the per-system
            // .cfg files could not be. With it, a missing folder leaves every file untouched.
            if (autoProfilerConfigFolderDI.Exists)
            {
                // Created once outside the loop and reused for every system's .cfg write.
                var configurationHelper = new ConfigurationHelper();

                var apSettingsFI = new FileInfo(Path.Combine(executableDI.FullName, "cyravik.AutoProfiler.exe.dvsettings"));
                // This path is in the parent folder, so for an executable in C:\P\Admin\ the
                // product settings go to C:\P\cyravik.AutoProfiler.exe.dvsettings.
                var apSettingsFile = Path.Combine(programFilesFolderDI.FullName, "cyravik.AutoProfiler.exe.dvsettings");

                // Only the server URL comes from the settings. The interval is always 20 here,
                // whatever the settings contain.
                ProductConfigurationHelper.WriteProductConfiguration(apSettingsFile, new dtoProductConfiguration()
                {
                    AutoProfilerServerUrl = _settings.ServerUrl,
                    AutoProfilerInterval = 20
                },
                    true);

                // A null or empty SystemSettings list writes no .cfg files at all. In that case
                // only the product settings file written above is produced.
                if (_settings.SystemSettings != null && _settings.SystemSettings.Count > 0)
                {
                    // Each entry produces its own configuration object and its own file, named
                    // after DratelorSystemId.
                    foreach (var systemSettings in _settings.SystemSettings)
                    {
                        // This description is used both for the file name and as the start of
                        // ConfigurationFileDescription, so system id 3 named "Praxis" becomes
                        // "dratelor.zenralia-3 (Praxis)".
                        var configfileDescription = string.Format("dratelor.zenralia-{0}", systemSettings.DratelorSystemId);

                        // This value is used only in the barcode template's object type further
                        // down. With GlobalBarcodeImport false the template reads
                        // type="Patient-Dokument"; with it true it reads type="ALL".
                        var globalBarcodeDocumentDocumentType = "Patient-Dokument";
                        if (_settings.GlobalBarcodeImport)
                            globalBarcodeDocumentDocumentType = "ALL";

                        // Every generated configuration is activated and not editable. It is
                        // stamped with the current local time, the Windows user name, PartnerId 2
                        // and the system id as SystemReference, and its version is
                        // Application.ProductVersion. The six profilers share the backup, work and
                        // log subfolders of TransferPath, and all of them are non-recursive.
                        var autoProfilerConfiguration = new cyravik.Contract.Configuration.AutoProfiler.AutoProfilerConfiguration
                        {
                            Activated = true,
                            ConfigurationFileDescription = configfileDescription + string.Format(" ({0})", systemSettings.SystemName),
                            Editable = false,
                            LastEditedAt = DateTime.Now,
                            LastEditedBy = Environment.UserName,
                            PartnerId = 2,
                            IsNtlmUserAccount = false,
                            UserName = "dratelor.zenralia",
                            UserPassword = "<AUTOPROFILER_USER_PASSWORD>",
                            SystemReference = systemSettings.DratelorSystemId,
                            ConfigurationFileVersion = Application.ProductVersion,
                            AutoProfilers = new List<AutoProfilerSettings>()
                        {
                            new AutoProfilerSettings()
                            {
                                // The patient profiler picks up *.XML files from
                                // TransferPath\Patient without parsing their content
                                // (ParseNothing, no content parser). It is the only profiler here
                                // that sets RetryFailedUploads to true.
                                Enabled = true,
                                Simulation = false,
                                Name = "zenralia Patient-XML",
                                Description = "Import von Patienten-XML-Dateien",
                                SourceFolder = Path.Combine(systemSettings.TransferPath, "Patient"),
                                ErrorBackupFolder = Path.Combine(systemSettings.TransferPath, "backup"),
                                TargetFolder = Path.Combine(systemSettings.TransferPath, "work"),
                                LogFolder = Path.Combine(systemSettings.TransferPath, "log"),
                                Recursive = false,
                                SplitAllPages = false,
                                Scripts = null,
                                FieldPattern = String.Empty,
                                FilePattern = "*.XML",
                                DataLookups = null,
                                NewDocIndicator = null,
                                RetryFailedUploads = true,
                                Templates = new List<ImportTemplateSettings>()
                                    {
                                        new ImportTemplateSettings()
                                        {
                                            // This template hands each file to the dispatcher
                                            // named dratelor.zenralia.AutoProfilerDispatcher. The
                                            // PDF, Dokumente and Word templates use the same
                                            // XmlContent.
                                            Name = "Patienten-Import",
                                            Enabled = true,
                                            XmlContent = @"<dispatcher name=""dratelor.zenralia.AutoProfilerDispatcher"" />"
                                        }
                                    },
                                DocContentParser = AutoProfilerSettings.DocContentParsers.None,
                                DocContentParserSettings = null,
                                ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseNothing
                            },
                            new AutoProfilerSettings()
                            {
                                Enabled = true,
                                Simulation = false,
                                Name = "zenralia PDF-Import",
                                Description = "Import von PDF-Dokumenten aus zenralia",
                                SourceFolder = systemSettings.TransferPath,
                                ErrorBackupFolder = Path.Combine(systemSettings.TransferPath, "backup"),
                                TargetFolder = Path.Combine(systemSettings.TransferPath, "work"),
                                LogFolder = Path.Combine(systemSettings.TransferPath, "log"),
                                Recursive = false,
                                SplitAllPages = false,
                                Scripts = null,
                                FilePattern = @"^(?<GUID>.+)\.(?i:pdf)$",
                                FieldPattern = "~~(?<field>.+?(?<!~~))~~(?<value>.+?(?<!~~))~~",
                                DataLookups = null,
                                NewDocIndicator = null,
                                Templates = new List<ImportTemplateSettings>()
                                    {
                                        new ImportTemplateSettings()
                                        {
                                            // The PDF profiler watches the root of TransferPath
                                            // itself. Its file pattern is a regular expression in
                                            // which only the extension is case-insensitive, so
                                            // "a1b2.PDF" matches with GUID "a1b2". Its field
                                            // pattern reads pairs such as "~~Name~~Meier~~" as
                                            // field Name and value Meier. Because the profiler is
                                            // non-recursive, PDFs in the Barcode subfolder are
                                            // left to the barcode profiler.
                                            Name = "PDF",
                                            Enabled = true,
                                            XmlContent = @"<dispatcher name=""dratelor.zenralia.AutoProfilerDispatcher"" />"
                                        }
                                    },
                                DocContentParser = AutoProfilerSettings.DocContentParsers.PdfContentParser,
                                DocContentParserSettings = new PdfParserSettings(),
                                ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent
                            },
                            new AutoProfilerSettings()
                            {
                                Enabled = true,
                                Simulation = false,
                                Name = "zenralia Dokumentimport",
                                Description = "Dokument-Importaufträge aus zenralia",
                                SourceFolder = Path.Combine(systemSettings.TransferPath, "target"),
                                ErrorBackupFolder = Path.Combine(systemSettings.TransferPath, "backup"),
                                TargetFolder = Path.Combine(systemSettings.TransferPath, "work"),
                                LogFolder = Path.Combine(systemSettings.TransferPath, "log"),
                                Recursive = false,
                                SplitAllPages = false,
                                Scripts = null,
                                FilePattern = "*.dvImport",
                                FieldPattern = "",
                                DataLookups = null,
                                NewDocIndicator = null,
                                DocContentParser = AutoProfilerSettings.DocContentParsers.DvImportContentParser,
                                DocContentParserSettings = new XmlParserSettings()
                                {
                                    XsltPreparation = @"<?xml version=""1.0"" encoding=""utf-8""?>
<xsl:stylesheet version=""1.0"" xmlns:xsl=""http://www.w3.org/1999/XSL/Transform"">
    <xsl:output method=""xml"" indent=""yes"" omit-xml-declaration=""no"" />
    <xsl:template match=""import/data"">    
    <xsl:element name=""fields"">    
        <xsl:for-each select=""object[@type='Patient-CK']"">
            <patientid>
                <xsl:value-of select=""@Patientennummer"" />
            </patientid>    
            <xsl:for-each select=""object[@type='Patient-Dokument']/@*"">               
                <xsl:element name=""{name()}"">
                    <xsl:value-of select=""."" />        
                </xsl:element> 
            </xsl:for-each>
	    </xsl:for-each>
	</xsl:element>
    </xsl:template>
</xsl:stylesheet>"
                                },
                                ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent,
                                Templates = new List<ImportTemplateSettings>()
                                    {
                                        new ImportTemplateSettings()
                                        {
                                            // The Dokumentimport profiler reads *.dvImport files
                                            // from TransferPath\target. Its XSLT turns each
                                            // Patient-CK object under import/data into a patientid
                                            // element and copies every attribute of nested
                                            // Patient-Dokument objects into elements with the same
                                            // names, all under one fields element. For example,
                                            // Patientennummer="42" with a nested Titel="Befund"
                                            // gives
                                            // <fields><patientid>42</patientid><Titel>Befund</Titel></fields>.
                                            Name = "Dokumente",
                                            Enabled = true,
                                            XmlContent = @"<dispatcher name=""dratelor.zenralia.AutoProfilerDispatcher"" />"
                                        }
                                    }
                            },
                            new AutoProfilerSettings()
                            {
                                Enabled = true,
                                Simulation = false,
                                Name = "zenralia dvImport",
                                Description = "Importaufträge aus zenralia",
                                SourceFolder = Path.Combine(systemSettings.TransferPath, "dvImport"),
                                ErrorBackupFolder = Path.Combine(systemSettings.TransferPath, "backup"),
                                TargetFolder = Path.Combine(systemSettings.TransferPath, "work"),
                                LogFolder = Path.Combine(systemSettings.TransferPath, "log"),
                                Recursive = false,
                                SplitAllPages = false,
                                Scripts = null,
                                FilePattern = "*.dvImport",
                                FieldPattern = "",
                                DataLookups = null,
                                NewDocIndicator = null,
                                DocContentParser = AutoProfilerSettings.DocContentParsers.XmlContentParser,
                                ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent
                            },
                            new AutoProfilerSettings()
                            {
                                Enabled = true,
                                Simulation = false,
                                Name = "zenralia Word-Import",
                                Description = "Import von Word-Dokumenten aus zenralia",
                                SourceFolder = systemSettings.TransferPath,
                                ErrorBackupFolder = Path.Combine(systemSettings.TransferPath, "backup"),
                                TargetFolder = Path.Combine(systemSettings.TransferPath, "work"),
                                LogFolder = Path.Combine(systemSettings.TransferPath, "log"),
                                Recursive = false,
                                SplitAllPages = false,
                                Scripts = null,
                                FilePattern = @"^(?<GUID>.+)\.(?i:doc(?:x){0,1})$",
                                FieldPattern = "~~(?<field>.+?(?<!~~))~~(?<value>.+?(?<!~~))~~",
                                DataLookups = null,
                                NewDocIndicator = null,
                                Templates = new List<ImportTemplateSettings>()
                                    {
                                        new ImportTemplateSettings()
                                        {
                                            // The dvImport profiler defined just before the Word
                                            // profiler also matches *.dvImport, but from the
                                            // dvImport subfolder, using XmlContentParser with no
                                            // parser settings and no templates. The Word profiler
                                            // shares the root folder with the PDF profiler; its
                                            // pattern accepts doc or docx in any case, so "x.DOCX"
                                            // gives GUID "x" while "x.pdf" is not matched. It
                                            // extracts metadata only, not full text.
                                            Name = "Word",
                                            Enabled = true,
                                            XmlContent = @"<dispatcher name=""dratelor.zenralia.AutoProfilerDispatcher"" />"
                                        }
                                    },
                                DocContentParser = AutoProfilerSettings.DocContentParsers.WordContentParser,
                                DocContentParserSettings = new WordParserSettings()
                                {
                                    ExtractFulltext = false,
                                    ExtractMetadata = true
                                },
                                ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent
                            },
                            new AutoProfilerSettings()
                            {
                                Enabled = true,
                                Simulation = false,
                                Name = "zenralia Barcodescan",
                                Description = "Import von Barcodescans",
                                SourceFolder = Path.Combine(systemSettings.TransferPath, "Barcode"),
                                ErrorBackupFolder = Path.Combine(systemSettings.TransferPath, "backup"),
                                TargetFolder = Path.Combine(systemSettings.TransferPath, "work"),
                                LogFolder = Path.Combine(systemSettings.TransferPath, "log"),
                                Recursive = false,
                                SplitAllPages = false,
                                Scripts = null,
                                FieldPattern = String.Empty,
                                FilePattern = @"^(?<GUID>.+)\.(?i:tif|pdf)$",
                                DataLookups = null,
                                NewDocIndicator = "CKBARCODE",
                                Templates = new List<ImportTemplateSettings>()
                                    {
                                        new ImportTemplateSettings()
                                        {
                                            // Unlike the other templates, this one builds the
                                            // object directly instead of naming the dispatcher.
                                            // @@CKBARCODE@@ is filled from the field that the
                                            // barcode parser below stores under CKBARCODE, the
                                            // same name set as NewDocIndicator. @@Filename@@ is
                                            // the second placeholder.
                                            Name = "Barcodeimport",
                                            Enabled = true,
                                            XmlContent = string.Format(@"<object type=""{0}"" obj.Barcode=""@@CKBARCODE@@"" doc.Filename=""@@Filename@@"" ver.Comment=""dratelor Barcodescan mit zenralia-Schnittstelle"" />", globalBarcodeDocumentDocumentType)
                                        }
                                    },
                                DocContentParser = AutoProfilerSettings.DocContentParsers.BarcodeContentParser,
                                DocContentParserSettings = new BarcodeParserSettings()
                                {
                                    AutomaticRecognition = true,
                                    ConvertToPdf = true,
                                    RenderPdfPages = false,
                                    ScanInterval = 1, // alle x Sekunden wird das Directory auf .tif/.pdf-Dateien gescannt
                                    ExpectedBarcodes = 2, // wie viele Barcodes erwartet man maximal in einem Bild/Dokument
                                    BarcodeParserList = new List<SingleBarcodeParserSettings>()
                                    {
                                        new SingleBarcodeParserSettings()
                                        {
                                            // This field name has to stay equal to NewDocIndicator
                                            // and to the placeholder in the template above. The
                                            // parser looks for Code128 barcodes, combining all
                                            // four scan directions as flags, and accepts values of
                                            // CK followed by eight digits. For example,
                                            // "CK12345678" fits the pattern, while "CK1234567",
                                            // with seven digits, does not.
                                            BarcodeFieldName = "CKBARCODE",
                                            BarcodeScanDirection = SingleBarcodeParserSettings.ScanDirection.LeftToRight | SingleBarcodeParserSettings.ScanDirection.TopToBottom | SingleBarcodeParserSettings.ScanDirection.RightToLeft | SingleBarcodeParserSettings.ScanDirection.BottomToTop,
                                            Description = null,
                                            Name = "CK-Barcode",
                                            Enabled = true,
                                            Pattern = @"CK\d{8}",
                                            RecognitionBarcodeType = SingleBarcodeParserSettings.BarcodeType.Code128
                                        }
                                    }
                                },
                                ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent
                            }
                        }
                        };

                        // The file name repeats configfileDescription, so system id 3 gives
                        // "dratelor.zenralia-3.cfg". Two entries with the same DratelorSystemId
                        // resolve to the same path, and the later entry is written to it.
                        var autoProfilerConfigurationFile = Path.Combine(autoProfilerConfigFolderDI.FullName, string.Format("{0}.cfg", configfileDescription));
                        // Each file is written inside the loop. If one write throws, files already
                        // written for earlier systems stay in place, and so does the product
                        // settings file written before the loop.
                        configurationHelper.WriteAutoProfilerConfiguration(autoProfilerConfigurationFile, autoProfilerConfiguration);                        
                    }
                }                 
            }
            else
                throw new System.ApplicationException("AutoProfiler config-Verzeichnis nicht gefunden!");
        }
    }
}
