/*
 * Builds AutoProfiler configuration files for fibu-doc from the given settings, finding every
 * folder relative to the running assembly. GenerateCfg first checks for a config folder beside the
 * admin folder, inside that folder's parent. It then writes one product settings file into the
 * parent and one .cfg file per configured system into the config folder. Each .cfg defines two
 * profilers over the system's transfer path: a barcode import for PDFs and a follow-up indexing
 * import for .dvImport files. The loop reuses one ConfigurationHelper and the directories resolved
 * at the start.
 */
using dratelor.fibudoc.Common.Settings;
using cyravik.AdminContract.Configuration;

using cyravik.AdminContract.Dto;
using cyravik.AutoProfiler.Logic.Configuration;
using cyravik.Contract.Configuration.AutoProfiler;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace dratelor.fibudoc.Admin
{
    public class CfgGenerator
    {
        /// <summary>
        /// Reads the server URL and the system list from the settings. It writes files as a side
        /// effect and returns nothing; a missing config folder is reported by throwing instead.
        /// </summary>
        internal static void GenerateCfg(FibudocSettings _settings)
        {
            // All paths come from where the assembly lies, not from the working directory. With
            // the assembly in ...\fibudoc\Admin, the admin folder is ...\fibudoc\Admin, the
            // fibu-doc folder is ...\fibudoc, and the config folder is ...\fibudoc\config.
            var executableFileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);

            var admindirInfo = executableFileInfo.Directory;

            var fibudocdirInfo = admindirInfo.Parent;

            var configdirInfo = new DirectoryInfo(Path.Combine(fibudocdirInfo.FullName, @"config"));

            // The check comes before any write, so a missing config folder leaves the product
            // settings file untouched and no .cfg is written.
            if(configdirInfo.Exists)
            {
                var apHelper = new ConfigurationHelper();

                var apfileInfo = new FileInfo(Path.Combine(admindirInfo.FullName, @"cyravik.AutoProfiler.exe.dvsettings"));
                var apfilepath = Path.Combine(fibudocdirInfo.FullName, @"cyravik.AutoProfiler.exe.dvsettings");
                // Written into the fibu-doc folder, not the admin folder, and before the system
                // loop. It is written even when no systems are configured. The interval of 20 is
                // fixed here and is not read from the settings.
                ProductConfigurationHelper.WriteProductConfiguration(apfilepath, new dtoProductConfiguration() { AutoProfilerServerUrl = _settings.ServerUrl, AutoProfilerInterval = 20}, true);

                // A null or empty system list skips the loop, so only the product settings file
                // from above is produced.
                if(_settings.SystemSettings != null && _settings.SystemSettings.Count > 0)
                {
                    foreach (var sysSettings in _settings.SystemSettings)
                    {
                        // For a system id of 3 named "Main", this gives "dratelor.fibudoc-3", and
                        // the description below becomes "dratelor.fibudoc-3 (Main)". The same name
                        // is used for the output file.
                        var cfgname = string.Format(@"dratelor.fibudoc-{0}", sysSettings.DratelorSystemId);

                        var apConfiguration = new AutoProfilerConfiguration()
                        {
                            Activated = true,
                            ConfigurationFileDescription = cfgname + string.Format(" ({0})", sysSettings.SystemName),
                            Editable = false,
                            LastEditedAt = DateTime.Now,
                            LastEditedBy = Environment.UserName,
                            PartnerId = 2,
                            IsNtlmUserAccount = false,
                            UserName = @"dratelor.fibudoc",
                            UserPassword = dratelor.fibudoc.Common.Helper.SettingsHelper.FIBUDOC_USERPASSWORD,
                            SystemReference = sysSettings.DratelorSystemId,
                            ConfigurationFileVersion = Application.ProductVersion,
                            AutoProfilers = new List<AutoProfilerSettings>
                            {
                                new AutoProfilerSettings()
                                {
                                    // The barcode profiler takes *.pdf files from
                                    // TransferPath\Barcode_in. It routes files into the
                                    // Barcode_backup, Barcode_target and Barcode_log folders under
                                    // the same transfer path.
                                    Enabled = true,
                                    Simulation = false,
                                    Name = "fibu-doc Barcodescan",
                                    Description = "Import von fibu-doc Barcodescans",
                                    SourceFolder = Path.Combine(sysSettings.TransferPath, @"Barcode_in"),
                                    ErrorBackupFolder = Path.Combine(sysSettings.TransferPath, @"Barcode_backup"),
                                    TargetFolder = Path.Combine(sysSettings.TransferPath, @"Barcode_target"),
                                    LogFolder = Path.Combine(sysSettings.TransferPath, @"Barcode_log"),
                                    Recursive = false,
                                    SplitAllPages = false,
                                    Scripts = null,
                                    FieldPattern = string.Empty,
                                    FilePattern = @"*.pdf",
                                    DataLookups = null,
                                    NewDocIndicator = @"FIBUDOCBARCODE",
                                    Templates = new List<ImportTemplateSettings>
                                    {
                                        new ImportTemplateSettings()
                                        {
                                            // The @@FIBUDOCBARCODE@@ token in this XML uses the
                                            // same name as the profiler's NewDocIndicator and the
                                            // barcode field defined below. Renaming one of them
                                            // without the others breaks that match.
                                            Name = "Barcodeimport",
                                            Enabled = true,
                                            XmlContent = @"<object type=""Buchhaltung-Akte"" obj.Name=""Scaneingang"" >
                                                            <object type=""Buchhaltung-Dokument"" obj.Name=""fibu-doc Barcodescan @@FIBUDOCBARCODE@@"" obj.Description=""fibu-doc Scanbeleg"" obj.Barcode=""@@FIBUDOCBARCODE@@"" doc.Filename=""@@Filename@@"" ver.Comment=""fibu-doc Belegscan mit Barcode"" />
                                                          </object>"
                                        }
                                    },
                                    DocContentParser = AutoProfilerSettings.DocContentParsers.BarcodeContentParser,
                                    DocContentParserSettings = new BarcodeParserSettings()
                                    {
                                        AutomaticRecognition = true,
                                        ConvertToPdf = true,
                                        RenderPdfPages = false,
                                        ScanInterval = 1,
                                        ExpectedBarcodes = 2,
                                        BarcodeParserList = new List<SingleBarcodeParserSettings>()
                                        {
                                            new SingleBarcodeParserSettings()
                                            {
                                                 // The field and parser names must stay equal to
                                                 // NewDocIndicator above. Pattern accepts five
                                                 // digits, an X, then six digits, such as
                                                 // 12345X678901. The two scan directions are combined
                                                 // as flags, so either reading direction is allowed.
                                                 BarcodeFieldName = "FIBUDOCBARCODE",
                                                 BarcodeScanDirection = SingleBarcodeParserSettings.ScanDirection.LeftToRight | SingleBarcodeParserSettings.ScanDirection.RightToLeft,
                                                 Description = null,
                                                 Name = "FIBUDOCBARCODE",
                                                 Enabled = true,
                                                 Pattern = @"\d{5}X\d{6}",
                                                 RecognitionBarcodeType = SingleBarcodeParserSettings.BarcodeType.Code128,
                                            },
                                        }
                                    },
                                    ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent,
                                    RetryFailedUploads = true
                                },

                                new AutoProfilerSettings()
                                {
                                    Enabled = true,
                                    Simulation = false,
                                    Name = "fibu-doc Nachverschlagwortung",
                                    Description = "Nachverschlagwortung von fibu-doc Barcodescans",
                                    SourceFolder = Path.Combine(sysSettings.TransferPath, @"dvImport_in"),
                                    ErrorBackupFolder = Path.Combine(sysSettings.TransferPath, @"dvImport_backup"),
                                    TargetFolder = Path.Combine(sysSettings.TransferPath, @"dvImport_target"),
                                    LogFolder = Path.Combine(sysSettings.TransferPath, @"dvImport_log"),
                                    Recursive = false,
                                    SplitAllPages = false,
                                    Scripts = null,
                                    FieldPattern = string.Empty,
                                    FilePattern = @"*.dvImport",
                                    DocContentParser = AutoProfilerSettings.DocContentParsers.DvImportContentParser,
                                    ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent,
                                    RetryFailedUploads = true
                                }
                            }
                        };

                        // For a system id of 7 this gives config\dratelor.fibudoc-7.cfg, an
                        // existing file of that name being replaced.
                        var apFile = Path.Combine(configdirInfo.FullName, string.Format(@"{0}.cfg", cfgname));

                        // The file is named after the system id, so two systems with the same id
                        // write to the same path. The later one in the list then takes that path.
                        apHelper.WriteAutoProfilerConfiguration(apFile, apConfiguration);
                    }
                }
            }
            else
            {
                // Raised only when the config folder is absent. Nothing has been written by this
                // method at that point.
                throw new ApplicationException("AutoProfiler config-Verzeichnis nicht gefunden!");
            }
        }
    }
}
