/*
 * Reads barcodes from the pages of a TIFF or PDF source, turns them into field/value pairs with
 * the configured parsers, and builds new TIFF or PDF target documents from the pages the caller
 * picks. LoadSourceFile chooses one of three modes from the file extension and the ConvertToPdf
 * setting. StartNewTargetDocument prepares a target path and a temporary container, AppendPage
 * queues page indices, and FinishDocument writes the queued pages through tiffcp, tiff2pdf or the
 * PDF library, optionally as PDF/A. For recognition, each page becomes a temporary PNG (an
 * extracted TIFF page, an embedded PDF image or a 300 dpi render) before the barcode reader sees
 * it. Instance fields carry the mode, source handles, the page queue and the blank/no-value flags
 * between calls.
 */
using BitMiracle.LibTiff.Classic;
using BitMiracle.Tiff2Pdf;
using BitMiracle.TiffCP;
using cyravik.AutoProfiler.Logic.Licensing;
using cyravik.Branding;
using cyravik.Contract.Configuration.AutoProfiler;
using log4net;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Vintasoft.Barcode;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Standards;

namespace cyravik.AutoProfiler.Logic.DocContent.Barcode
{
	/// <summary>
	/// Keeps per-source and per-target state in instance fields, so one instance works on one
	/// source file at a time. Most methods read _barcodeParserSettings, which Init sets only when
	/// the configured parser settings are a BarcodeParserSettings.
	/// </summary>
	public class BarcodeContentParser : IDocContentParser
	{
		/// <summary>
		/// Logs through the fixed logger name used for barcode processing, so its output can be
		/// routed separately from other parsers.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger("AUTOPROFILER_BARCODE");

		private AutoProfilerSettings _apSettings;
		private BarcodeParserSettings _barcodeParserSettings;
		/// <summary>
		/// Maps an upper-cased field name to every test result gathered for it. It is replaced at
		/// the start of each page scan, so it only ever holds one page's results.
		/// </summary>
		private Dictionary<string, List<BarcodeParserTestResult>> _internalTestResults;
		/// <summary>
		/// Set by LoadSourceFile. It decides how pages are extracted for scanning, how
		/// StartNewTargetDocument names the target and how FinishDocument assembles it.
		/// </summary>
		private enum FileTypeOperationMode
		{
			TiffToTiff,
			TiffToPdf,
			PdfToPdf
		};

		private ImageProcessor _imageProcessor = null;
		private string _sourceFileName = null;
		/// <summary>
		/// True only when the entry assembly is the standalone barcode checker; in that case the 2D
		/// licence check in GetFieldsWithoutPattern is skipped.
		/// </summary>
		private static bool _isStandaloneBarcodeChecker = false;
		private FileTypeOperationMode _operationMode;
		/// <summary>
		/// Opened in LoadSourceFile for PDF sources and kept open while _pdfSourceFile extracts
		/// pages later; UnloadSourceFile closes it.
		/// </summary>
		private Stream _pSourceStream;
		private PdfFile _pdfSourceFile;
		private PdfContentExtractor _pdfContentExtractor = null;
		private PdfFixedDocument _pdfDestinationDoc;
		/// <summary>
		/// Metadata copied into every saved PDF. LoadSourceFile makes sure it exists and stamps the
		/// brand name into its Producer.
		/// </summary>
		private PdfDocumentInformation _pdfDocumentInformation;
		private string _targetFileName = null;
		/// <summary>
		/// Temporary TIFF that collects appended pages in both TIFF modes. FinishDocument either
		/// moves it to the target or converts it to PDF.
		/// </summary>
		private string _targetTempTif = null;
		/// <summary>
		/// Extra tiffcp arguments needed to read the source compression; null when none are needed.
		/// Used both for page extraction and for appending.
		/// </summary>
		private List<string> _tiffCpReadArgs = null;
		/// <summary>
		/// Page indices queued for the current target, in call order. StartNewTargetDocument resets
		/// it to null, and FinishDocument writes it out.
		/// </summary>
		private List<int> _appendPageList = null;
		/// <summary>
		/// Set by each page scan. CheckForSkipPage reads these two flags, so it only reflects the
		/// page scanned most recently.
		/// </summary>
		private bool _currentPageIsBlank = false;
		private bool _currentPageHasNoBcValues = false;
		private int _pageCount = 0;
		/// <summary>
		/// The ConvertToPdf value as configured. LoadSourceFile forces the shared setting to true
		/// for PDFs, and this copy lets TIFF sources and UnInit go back to the configured value.
		/// </summary>
		private bool _configuredConvertToPdf = false;

		/// <summary>
		/// Registers the barcode reader with one of two credential sets, picked by whether
		/// BarcodeGlobalSettings.ServerName is set, then creates the image processor later used for
		/// blank-page detection.
		/// </summary>
		public BarcodeContentParser()
		{
			if (!string.IsNullOrEmpty(BarcodeGlobalSettings.ServerName))
			{
				BarcodeGlobalSettings.RegisterBarcodeReader("Example User (Servers)", "user@mail.example",
					"BARCODE_LICENSE_KEY_SERVER_PLACEHOLDER");
			}
			else
			{
				BarcodeGlobalSettings.RegisterBarcodeReader("Example User", "user@mail.example",
					"BARCODE_LICENSE_KEY_PLACEHOLDER");
			}

			_imageProcessor = new ImageProcessor(true, 30f);
		}

		/// <summary>
		/// Runs once per process. The result holds for every instance, because it depends only on
		/// which executable started the process.
		/// </summary>
		static BarcodeContentParser()
		{
			string assemblyName = Assembly.GetEntryAssembly().GetName().Name;
			_isStandaloneBarcodeChecker = assemblyName.Equals("cyravik.BarcodeScan", StringComparison.InvariantCultureIgnoreCase);
		}

		#region Multipage implementation

		/// <summary>
		/// Only queues the index; nothing is copied until FinishDocument. Calling it twice with the
		/// same index queues the page twice.
		/// </summary>
		public void AppendPage(int pageIndex)
		{
			if (_appendPageList == null)
			{
				_appendPageList = new List<int>();
			}
			_appendPageList.Add(pageIndex);
		}

		/// <summary>
		/// Copies one source page into _targetTempTif with tiffcp. Path.GetTempFileName creates an
		/// empty file, so the first page written must not use "-a". Later pages find a non-empty
		/// file and append with "-a". The "file,index" form selects a single page.
		/// </summary>
		private void AppendTifPageToTif(int pageIndex)
		{
			List<string> readArguments = new List<string>();

			if (_tiffCpReadArgs != null && _tiffCpReadArgs.Count > 0)
				readArguments.AddRange(_tiffCpReadArgs);

			FileInfo fi = new FileInfo(_targetTempTif);
			if (fi.Exists)
			{
				if (fi.Length > 0)
					readArguments.Add("-a");
			}
			readArguments.Add(string.Format("{0},{1}", _sourceFileName, pageIndex));
			readArguments.Add(_targetTempTif);

			BitMiracle.TiffCP.Program.Main(readArguments.ToArray());
		}

		public bool CanHandleMultipage
		{
			get { return true; }
		}

		/// <summary>
		/// Writes the pages queued by AppendPage into the target chosen by StartNewTargetDocument.
		/// TIFF pages first go into the temporary TIFF, which is then moved, or converted to PDF
		/// and re-read. PDF pages are copied into _pdfDestinationDoc. When no splitting option is
		/// set, the whole source (or the full converted PDF) becomes the target, with optional
		/// PDF/A marking. Otherwise _pdfDestinationDoc is saved. A target that ends up with zero
		/// bytes raises an exception.
		/// </summary>
		public void FinishDocument()
		{
			string tifToPdfTemp = null;

			if (_appendPageList != null && _appendPageList.Count > 0)
			{
				if (_operationMode == FileTypeOperationMode.TiffToTiff
					|| _operationMode == FileTypeOperationMode.TiffToPdf)
				{
					foreach (int index in _appendPageList)
					{
						AppendTifPageToTif(index);
					}
				}
				else if (_operationMode == FileTypeOperationMode.PdfToPdf)
				{
					// Pages are extracted from the source before any is added to the destination,
					// so the destination receives them in queue order.
					List<PdfPage> appendPdfPages = new List<PdfPage>();
					foreach (int index in _appendPageList)
					{
						appendPdfPages.Add(_pdfSourceFile.ExtractPage(index));
					}

					foreach (PdfPage page in appendPdfPages)
					{
						_pdfDestinationDoc.Pages.Add(page);
					}
				}
			}
			else
			{
				log.Error("Target document has no pages!");
			}

			switch (_operationMode)
			{
				case FileTypeOperationMode.TiffToTiff:
					{
						File.Move(_targetTempTif, _targetFileName);
					}
					break;

				case FileTypeOperationMode.TiffToPdf:

					// Builds the tiff2pdf arguments: -z asks for Zip/Deflate compression and -o
					// names the output PDF, followed by the input TIFF.
					tifToPdfTemp = clsHelper.GetUniqueFileName(Path.GetTempPath(), ".pdf");
					List<string> convertArgs = new List<string>();
					convertArgs.Add("-z");
					convertArgs.Add("-o");
					convertArgs.Add(tifToPdfTemp);
					convertArgs.Add(_targetTempTif);
					BitMiracle.Tiff2Pdf.Program.Main(convertArgs.ToArray());

					// The temporary TIFF is removed only when the conversion produced a PDF, so a
					// failed conversion leaves the TIFF in place.
					if (File.Exists(tifToPdfTemp))
					{
						File.Delete(_targetTempTif);
					}

					using (FileStream pdfSourceStream = new FileStream(tifToPdfTemp, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						// In TiffToPdf mode _pdfSourceFile is replaced here by the converted PDF,
						// so its pages can be copied like those of a PDF source.
						_pdfSourceFile = new PdfFile(pdfSourceStream);

						for (int i = 0; i < _pdfSourceFile.PageCount; i++)
						{
							var page = _pdfSourceFile.ExtractPage(i);
							_pdfDestinationDoc.Pages.Add(page);
						}
						pdfSourceStream.Close();
					}

					break;
			}
			if (_operationMode == FileTypeOperationMode.PdfToPdf || _operationMode == FileTypeOperationMode.TiffToPdf)
			{
				// With no new-document indicator, no split on repeated field value and no split of
				// every page, the target is the whole document. It is taken from the converted PDF
				// if there is one, otherwise copied unchanged from the PDF source.
				if (string.IsNullOrEmpty(_apSettings.NewDocIndicator) && !_apSettings.StartNewDocWhenSameFieldValueAppears && !_apSettings.SplitAllPages)
				{
					if (!string.IsNullOrEmpty(tifToPdfTemp) && File.Exists(tifToPdfTemp))
					{
						File.Move(tifToPdfTemp, _targetFileName);
					}
					else
					{
						FileInfo fi = new FileInfo(_sourceFileName);
						fi.CopyTo(_targetFileName);
					}

					if (_barcodeParserSettings.MarkDocAsPdfA ?? false)
					{
						using (var filestream = new FileStream(_targetFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
						{
							PdfFixedDocument sourceDoc = new PdfFixedDocument(filestream);
							bool hasOutputIntent = false;

							// A GTS_PDFA1 output intent already present means the file is taken as
							// PDF/A and left as it is.
							if (sourceDoc.OutputIntents != null)
							{
								foreach (PdfOutputIntent pdfOutputIntent in sourceDoc.OutputIntents)
								{
									if (pdfOutputIntent.Type == PdfOutputIntentType.GTS_PDFA1)
									{
										hasOutputIntent = true;

										log.Debug("PDF is already in PDF/A format. Original file will be imported.");
									}
								}
							}

							if (!hasOutputIntent)
							{
								// Output goes to a separate temp file first. The original target
								// is deleted and replaced only after the save has finished, and
								// the finally block removes the temp file either way.
								string tempFileName = System.IO.Path.GetTempFileName();

								try
								{
									if (_barcodeParserSettings.RenderPdfPages)
									{
										log.Debug("Start rendering process. New PDF/A File will be imported.");
										PdfFixedDocument doc = PdfPageRenderer(sourceDoc);
										SavePdfFixedDocument(doc, tempFileName);
									}
									else
									{
										log.Debug("Original PDF will be converted to PDF/A format and imported.");
										SavePdfFixedDocument(sourceDoc, tempFileName);
									}

									filestream.Close();
									File.Delete(_targetFileName);
									File.Copy(tempFileName, _targetFileName);
								}
								finally
								{
									if (File.Exists(tempFileName))
									{
										File.Delete(tempFileName);
									}
								}
							}
						}
					}
				}
				else if (_pdfDestinationDoc != null)
				{
					// In split mode the full converted PDF is not used; the pages already copied
					// into _pdfDestinationDoc are what gets saved.
					if (!string.IsNullOrEmpty(tifToPdfTemp) && File.Exists(tifToPdfTemp))
					{
						File.Delete(tifToPdfTemp);
					}

					// The stream is opened with FileShare.ReadWrite, which lets
					// SavePdfFixedDocument open the same path again while it is still open.
					using (var filestream = new FileStream(_targetFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
					{
						bool hasOutputIntent = false;

						if (_pdfDestinationDoc.OutputIntents != null)
						{
							foreach (PdfOutputIntent pdfOutputIntent in _pdfDestinationDoc.OutputIntents)
							{
								if (pdfOutputIntent.Type == PdfOutputIntentType.GTS_PDFA1)
								{
									hasOutputIntent = true;
								}
							}
						}

						// RenderPdfAndImport rasterises every page before saving. Otherwise the
						// document is saved only when it carries no PDF/A output intent.
						if (_barcodeParserSettings.RenderPdfAndImport == true)
						{
							PdfFixedDocument doc = PdfPageRenderer(_pdfDestinationDoc);
							SavePdfFixedDocument(doc, _targetFileName);
						}
						else if (!hasOutputIntent)
						{
							SavePdfFixedDocument(_pdfDestinationDoc, _targetFileName);
						}

						filestream.Close();
					}
				}
				else
				{
					log.Error("Target PDF document has no pages!");
				}
			}

			FileInfo newTargetFileInfo = new FileInfo(_targetFileName);
			// Catches a target that exists but is empty after processing, e.g. when a save wrote
			// nothing, and raises an exception instead of leaving a 0-byte file behind.
			if (newTargetFileInfo.Exists && !(newTargetFileInfo.Length > 0))
			{
				throw new AutoProfilerRuntimeException("Die Datei '" + newTargetFileInfo.FullName + "' ist nach der Verarbeitung leer (0 KB).");
			}
		}

		/// <summary>
		/// Method for saving a PdfFixedDocument object to file. Extra function to add extra code for PdfA-saving
		/// </summary>
		private void SavePdfFixedDocument(PdfFixedDocument p, string targetFileName)
		{
			// Attaches an sRGB output intent built from the embedded ICC profile, which PDF/A-1b
			// needs. In the plain-PDF paths the intents are replaced by an empty collection again
			// before saving.
			PdfIccColorSpace sRGBColorSpace = new PdfIccColorSpace();

			sRGBColorSpace.IccProfile = clsHelper.GetEmbeddedByteaResource("srgb.profile");

			PdfOutputIntent outputIntent = new PdfOutputIntent();
			outputIntent.Type = PdfOutputIntentType.GTS_PDFA1;
			outputIntent.Info = "sRGB IEC61966-2.1";
			outputIntent.OutputConditionIdentifier = "Custom";
			outputIntent.DestinationOutputProfile = sRGBColorSpace;

			p.OutputIntents = new PdfOutputIntentCollection();
			p.OutputIntents.Add(outputIntent);

			// Document information will be imported from source pdf.
			p.DocumentInformation = this._pdfDocumentInformation;

			p.XmpMetadata = new PdfXmpMetadata();

			// When MarkDocAsPdfA is set, the document is formatted as PDF/A-1b. If the formatter
			// rejects it with PdfAAggregateException, the catch writes the same document as a
			// plain PDF to the same stream instead.
			using (var outFileStream = new FileStream(targetFileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
			{
				try
				{
					if (_barcodeParserSettings.MarkDocAsPdfA ?? false)
					{
						PdfAFormatter.Save(p, outFileStream, PdfAFormat.PdfA1b);
					}
					else
					{
						p.OutputIntents = new PdfOutputIntentCollection();
						p.Save(outFileStream);
						log.Info("BarcodeContentParser saved document in standard PDF format.");
					}
				}
				catch (PdfAAggregateException)
				{
					log.Warn("PDFInvalidPDFAFormatException: Document cannot be saved in PDF-A format. Using original document.");
					p.OutputIntents = new PdfOutputIntentCollection();
					((PdfDocument)p).Save(outFileStream);
					log.Info("BarcodeContentParser saved document in standard PDF format.");
				}

				outFileStream.Close();
			}
		}

		// Method to create a new PdfFixedDocument object with all pages of the source document rendered in 300 dpi.
		// Parameter: Source document. Return: New document containing rendered pages.
		public PdfFixedDocument PdfPageRenderer(PdfFixedDocument pdf)
		{
			// Rasterising keeps the look of each page but replaces its content with one PNG image.
			// Only the document information is carried over from the source.
			PdfFixedDocument newDocument = new PdfFixedDocument();

			newDocument.DocumentInformation = pdf.DocumentInformation;

			foreach (PdfPage page in pdf.Pages)
			{
				var renderer = new Mivoza.Pdf.Rendering.PdfPageRenderer(page);
				using (MemoryStream imageStream = new MemoryStream())
				{
					// Render the page image into a memory stream with PNG format.
					renderer.ConvertPageToImage(300, imageStream, PdfPageImageFormat.Png);
					// The stream is rewound because the PNG image reads from the current position,
					// which is the end after rendering.
					imageStream.Position = 0;

					// Create a new page with page size from the source PDF page.
					PdfPage newPage = newDocument.Pages.Add();
					// The page keeps its size in page units, and the 300 dpi image is drawn
					// stretched over the whole page.
					newPage.Width = page.Width;
					newPage.Height = page.Height;

					// Draw rendered page image on the new page.
					PdfPngImage pageImage = new PdfPngImage(imageStream);
					newPage.Graphics.DrawImage(pageImage, 0, 0, newPage.Width, newPage.Height);

					imageStream.Dispose();
				}
			}
			return newDocument;
		}
		#endregion Multipage implementation

		/// <summary>
		/// Scans one page for barcodes and returns upper-cased field names mapped to values. All
		/// enabled parsers are combined into a single reader pass. Each barcode found is then
		/// checked against every enabled parser by direction, margin zone, type and optional regex.
		/// Matches write regex groups and the parser's BarcodeFieldName into the result.
		/// testResults stays empty unless GatherTestResults is on.
		/// </summary>
		public Dictionary<string, string> GetFieldsWithoutPattern(int pageIndex, out Dictionary<string, object> testResults)
		{
			log.DebugFormat("Read barcodes on page: {0}", pageIndex + 1);
			testResults = new Dictionary<string, object>();
			_internalTestResults = new Dictionary<string, List<BarcodeParserTestResult>>();

			Vintasoft.Barcode.BarcodeType searchType = Vintasoft.Barcode.BarcodeType.None;
			Vintasoft.Barcode.ScanDirection searchDirection = Vintasoft.Barcode.ScanDirection.None;

			// Having no parsers is a configuration error and raises an exception. Parsers that are
			// merely disabled are skipped, which can leave the search type None.
			if (_barcodeParserSettings.BarcodeParserList == null || _barcodeParserSettings.BarcodeParserList.Count == 0)
			{
				throw new AutoProfilerConfigurationException("No barcode parsers defined. Please configure at least one barcode parser before scanning for barcodes.");
			}

			foreach (SingleBarcodeParserSettings singleSetting in _barcodeParserSettings.BarcodeParserList)
			{
				if (singleSetting.Enabled)
				{
					// Outside the standalone checker, an enabled parser asking for any of the
					// listed types is left out of the combined search when no 2D licence is
					// active. The loop further down still checks barcodes against that parser.
					if (!_isStandaloneBarcodeChecker)
					{
						if (((singleSetting.RecognitionBarcodeType.HasFlag(SingleBarcodeParserSettings.BarcodeType.TwoDimensional)
							|| singleSetting.RecognitionBarcodeType.HasFlag(SingleBarcodeParserSettings.BarcodeType.QR)
							|| singleSetting.RecognitionBarcodeType.HasFlag(SingleBarcodeParserSettings.BarcodeType.DataMatrix)
							|| singleSetting.RecognitionBarcodeType.HasFlag(SingleBarcodeParserSettings.BarcodeType.Aztec))
							|| singleSetting.RecognitionBarcodeType.HasFlag(SingleBarcodeParserSettings.BarcodeType.Code128))
							&& LicenseChecker.Active2dBarcodeLicense == null)
						{
							log.Error("No Autoprofiler barcode 2D license found!");
							continue;
						}
					}

					// Types and directions are ORed into flag sets, so the single reader pass
					// covers the union of all remaining parsers.
					searchType |= BarcodeEnumMapper.ToVintasoftType(singleSetting.RecognitionBarcodeType);
					searchDirection |= BarcodeEnumMapper.ToVintasoftType(singleSetting.BarcodeScanDirection);
				}
			}

			Dictionary<string, string> result = new Dictionary<string, string>();
			using (BarcodeReader barcodeReader = new BarcodeReader())
			{
				barcodeReader.Settings.InvertImageColors = false;
				barcodeReader.Settings.ScanDirection = searchDirection;
				barcodeReader.Settings.ScanInterval = _barcodeParserSettings.ScanInterval;
				// The reader is told to expect two more barcodes than configured: a setting of 3
				// becomes 5, and a setting of 0 or less becomes 2.
				if (_barcodeParserSettings.ExpectedBarcodes <= 0)
					barcodeReader.Settings.ExpectedBarcodes = 2;
				else
					barcodeReader.Settings.ExpectedBarcodes = _barcodeParserSettings.ExpectedBarcodes + 2;
				barcodeReader.Settings.AutomaticRecognition = _barcodeParserSettings.AutomaticRecognition;
				barcodeReader.Settings.ScanBarcodeTypes = searchType;

				Guid gid = Guid.NewGuid();
				// The page image goes to this temp file. It is deleted at the end unless test
				// results are gathered, because those results refer to the image by path.
				string tempFile = Path.GetTempFileName();

				if (_operationMode == FileTypeOperationMode.PdfToPdf)
				{
					FetchTempImageFromPdf(tempFile, pageIndex);
				}
				else
				{
					FetchTempImageFromTif(tempFile, pageIndex);
				}
				// Blank detection runs on the extracted page image before reading.
				// CheckForSkipPage combines it with the no-value flag set at the end of this
				// method.
				_currentPageIsBlank = _imageProcessor.IsBlank(tempFile);

				List<IBarcodeInfo> recognizedCodeList = new List<IBarcodeInfo>();
				using (FileStream fs = new FileStream(tempFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				using (var img = System.Drawing.Image.FromStream(fs))
				{
					IBarcodeInfo[] recognizedCodes = null;
					recognizedCodes = barcodeReader.ReadBarcodes(img);
					if (recognizedCodes != null && recognizedCodes.Length > 0)
					{
						foreach (var bcInfo in recognizedCodes)
							recognizedCodeList.Add(bcInfo);
					}

					if (recognizedCodeList.Count > 0)
					{
						int barcodeNumber = 0;
						foreach (IBarcodeInfo barcodeInfo in recognizedCodeList)
						{
							barcodeInfo.ShowNonDataFlagsInValue = _barcodeParserSettings.NonDataFlagValue;
							// Stays true only if no enabled parser gets through all of its filters
							// for this barcode; such barcodes are then recorded under a numbered
							// UNMATCHED_BARCODE_ key.
							bool unmatchedBarcode = true;
							barcodeNumber++;
							string value = barcodeInfo.Value;

							if (barcodeInfo.BarcodeType == Vintasoft.Barcode.BarcodeType.QR)
							{
								// QR values are re-decoded as UTF-8 unless they already contain
								// German umlauts or ß.
								value = FixEncodingForQrCode(value);
							}

							// Line breaks are escaped only for the log line; the value itself is
							// left unchanged.
							string debugValue = value.Replace("\r\n", "\\r\\n").Replace("\r", "\\r").Replace("\n", "\\n");
							log.DebugFormat("Found barcode. Type: {0}. Value: {1}", barcodeInfo.BarcodeType, debugValue);

							foreach (SingleBarcodeParserSettings singleSetting in _barcodeParserSettings.BarcodeParserList)
							{
								if (!singleSetting.Enabled)
								{
									continue;
								}

								// check for recognition direction
								if (!BarcodeEnumMapper.ToVintasoftType(singleSetting.BarcodeScanDirection).HasFlag(barcodeInfo.Direction))
								{
									continue;
								}

								// Margins are percentages of the image size, and integer division
								// happens first. A width of 2480 with MarginLeft 10 gives 2480/100
								// = 24, times 10 = 240 pixels. The barcode rectangle must lie
								// entirely inside the remaining area.
								if (singleSetting.MarginLeft > 0 || singleSetting.MarginRight > 0 || singleSetting.MarginTop > 0 || singleSetting.MarginBottom > 0)
								{
									int margLeft = img.Width / 100 * singleSetting.MarginLeft;
									int actualWidth = img.Width - ((img.Width / 100 * singleSetting.MarginRight) + margLeft);

									int margTop = img.Height / 100 * singleSetting.MarginTop;
									int actualHeight = img.Height - ((img.Height / 100 * singleSetting.MarginBottom) + margTop);

									System.Drawing.Rectangle scanableArea = new System.Drawing.Rectangle(margLeft, margTop, actualWidth, actualHeight);
									if (!scanableArea.Contains(barcodeInfo.Region.Rectangle))
									{
										log.DebugFormat("Not in scan zone for parser {0}", singleSetting.Name);
										continue;
									}
								}

								// Check for recognition barcode type
								SingleBarcodeParserSettings.BarcodeType BarcodeE = BarcodeEnumMapper.ToSettingsType(barcodeInfo.BarcodeType);
								// The barcode's type flag must be fully contained in the parser's
								// allowed types. Otherwise this parser is skipped for this
								// barcode.
								if ((BarcodeE & singleSetting.RecognitionBarcodeType) != BarcodeE)
								{
									continue;
								}

								if (singleSetting.Pattern != null)
								{
									log.DebugFormat("Check barcode against pattern {0}", singleSetting.Pattern.ToString());
									Regex r = new Regex(singleSetting.Pattern, RegexOptions.IgnoreCase);
									Match m = r.Match(value);

									if (!m.Success)
									{
										log.Debug("No match.");
										continue;
									}
									else
									{
										log.Debug("Pattern matched.");

										List<string> activeGroupNames = new List<string>(r.GetGroupNames());

										// Every match in the value is processed, not only the
										// first.
										for (; m.Success; m = m.NextMatch())
										{
											// When the pattern has both a "field" and a "value"
											// group, each match names its own field. An empty
											// value never overwrites a field that is already
											// present, but it does create a field that is missing.
											if (activeGroupNames.Contains("field") && activeGroupNames.Contains("value"))
											{
												string field = m.Groups["field"].Value.ToUpper().Trim();
												string fieldValue = m.Groups["value"].Value.Trim();

												if (!string.IsNullOrEmpty(field))
												{
													if (!result.ContainsKey(field) || !string.IsNullOrEmpty(fieldValue))
													{
														result[field] = fieldValue;
														GatherTestResults(field, new BarcodeParserTestResult()
														{
															Value = fieldValue,
															TempImageFile = tempFile,
															Confidence = barcodeInfo.Confidence,
															Position = ParseVintasoftPosition(barcodeInfo.Region),
															MatchType = BarcodeParserMatchType.Group
														});
													}
												}
											}
											else
											{
												// Without that pair, every group name except the
												// whole-match group "0" becomes a field, including
												// numbered unnamed groups. "(?<ORDER>\d+)" on "A123"
												// sets ORDER = "123". A later match overwrites
												// earlier ones.
												foreach (string groupName in activeGroupNames)
												{
													if (groupName.Equals("0"))
													{
														continue;
													}

													string matchedField = groupName.ToUpper().Trim();
													string matchedValue = m.Groups[groupName].Value.Trim();
													result[matchedField] = matchedValue;
													GatherTestResults(matchedField, new BarcodeParserTestResult()
													{
														Value = value,
														TempImageFile = tempFile,
														Confidence = barcodeInfo.Confidence,
														Position = ParseVintasoftPosition(barcodeInfo.Region),
														MatchType = BarcodeParserMatchType.Group
													});
													unmatchedBarcode = false;
													log.DebugFormat("Extract key [{0}] from barcode pattern with value {1}", matchedField, matchedValue);
												}
											}
										}
									}
								}

								// This step runs for every parser that passed the filters, with or
								// without a pattern. The full barcode value is always stored under
								// the parser's own field name as well.
								string singleSettingBarcodeFieldName = singleSetting.BarcodeFieldName.ToUpper();

								// In append mode, later barcodes for the same field are joined
								// with ";": values "A" then "B" give "A;B". Otherwise the last
								// barcode processed wins.
								if (_barcodeParserSettings.AppendMultipleMatchedBarcodes)
								{
									if (result.ContainsKey(singleSettingBarcodeFieldName))
									{
										result[singleSettingBarcodeFieldName] += ";" + value;
										log.DebugFormat("Append barcode to list. New value: {0}", result[singleSettingBarcodeFieldName]);
									}
									else
									{
										log.Debug("Add barcode to list");
										result[singleSettingBarcodeFieldName] = value;
									}

									GatherTestResults(singleSettingBarcodeFieldName, new BarcodeParserTestResult()
									{
										Value = value,
										TempImageFile = tempFile,
										Confidence = barcodeInfo.Confidence,
										Position = ParseVintasoftPosition(barcodeInfo.Region),
										MatchType = BarcodeParserMatchType.Multi
									});
									unmatchedBarcode = false;
								}
								else
								{
									log.Debug("Add barcode to list");
									result[singleSettingBarcodeFieldName] = value;
									GatherTestResults(singleSettingBarcodeFieldName, new BarcodeParserTestResult()
									{
										Value = value,
										TempImageFile = tempFile,
										Confidence = barcodeInfo.Confidence,
										Position = ParseVintasoftPosition(barcodeInfo.Region),
										MatchType = BarcodeParserMatchType.Standard
									});

									unmatchedBarcode = false;
								}
							}

							if (unmatchedBarcode)
							{
								GatherTestResults("UNMATCHED_BARCODE_" + barcodeNumber.ToString(),
									new BarcodeParserTestResult()
									{
										Value = value,
										TempImageFile = tempFile,
										Confidence = barcodeInfo.Confidence,
										Position = ParseVintasoftPosition(barcodeInfo.Region),
										MatchType = BarcodeParserMatchType.Unmatched
									});
							}
						}
					}
					fs.Close();
				}
				if (!_barcodeParserSettings.GatherTestResults)
				{
					File.Delete(tempFile);
				}
				else
				{
					// Test results are copied into the out dictionary with the lists boxed as
					// object.
					testResults = _internalTestResults.ToDictionary(x => x.Key, x => (object)x.Value);
				}
			}

			// Records whether any field was found on this page; CheckForSkipPage reads this value.
			_currentPageHasNoBcValues = (result.Count == 0) ? true : false;

			log.Debug("Read barcodes: completed");
			return result;
		}

		public int GetNumberOfPages()
		{
			log.DebugFormat("BarcodeContentParser GetNumberOfPages: found {0} pages", _pageCount);
			return _pageCount;
		}

		/// <summary>
		/// Returns no text; this parser supplies only barcode fields.
		/// </summary>
		public string GetPageText(int pageIndex)
		{
			return string.Empty;
		}

		/// <summary>
		/// Uses the flags from the most recent GetFieldsWithoutPattern call, so it has to follow
		/// that call for the same page. A blank page is one whose image is blank and that also
		/// yielded no values. The "without barcodes" rule is checked first.
		/// </summary>
		public SkipPageCheckResult CheckForSkipPage(int pageIndex)
		{
			SkipPageCheckResult res = new SkipPageCheckResult()
			{
				IsBlankPage = _currentPageIsBlank && _currentPageHasNoBcValues,
				IsPageWithoutMatchingBarcode = _currentPageHasNoBcValues
			};
			if (_barcodeParserSettings.SkipPagesWithoutMatchingBarcodes && res.IsPageWithoutMatchingBarcode)
			{
				res.SkipThisPage = true;
				log.InfoFormat("Skipping page without barcodes {0}", pageIndex + 1);
			}
			else if (_barcodeParserSettings.SkipBlankPages && res.IsBlankPage)
			{
				res.SkipThisPage = true;
				log.InfoFormat("Skipping blank page {0}", pageIndex + 1);
			}
			return res;
		}

		/// <summary>
		/// The as-cast leaves _barcodeParserSettings null when the configured settings are of
		/// another type. The configured ConvertToPdf value is remembered before LoadSourceFile
		/// changes it.
		/// </summary>
		public void Init(AutoProfilerSettings apSettings)
		{
			_apSettings = apSettings;
			_barcodeParserSettings = apSettings.DocContentParserSettings as BarcodeParserSettings;
			_configuredConvertToPdf = _barcodeParserSettings != null && _barcodeParserSettings.ConvertToPdf;
		}

		public void UnInit()
		{
			// The next cycle's parser reads the same settings object in Init.
			if (_barcodeParserSettings != null) _barcodeParserSettings.ConvertToPdf = _configuredConvertToPdf;
		}

		/// <summary>
		/// Sets the operation mode and page count for the source. For TIFF it also picks the tiffcp
		/// read arguments from the compression scheme, and for PDF it opens the file and reads its
		/// metadata. An extension other than TIF, TIFF or PDF matches no case, and the previous
		/// mode stays in effect.
		/// </summary>
		public void LoadSourceFile(string fileName)
		{
			log.DebugFormat("Load source file: {0}", fileName);

			_sourceFileName = fileName;
			string fileExtension = new FileInfo(fileName).Extension.Trim('.').ToUpper();

			switch (fileExtension)
			{
				case "TIF":
				case "TIFF":
					// Goes back to the configured value, because an earlier PDF source may have
					// forced the shared setting to true.
					_barcodeParserSettings.ConvertToPdf = _configuredConvertToPdf;
					if (_barcodeParserSettings.ConvertToPdf)
					{
						_operationMode = FileTypeOperationMode.TiffToPdf;
					}
					else
					{
						_operationMode = FileTypeOperationMode.TiffToTiff;
					}

					using (Tiff tif = Tiff.Open(_sourceFileName, "r"))
					{
						_pageCount = tif.NumberOfDirectories();
						FieldValue[] value = tif.GetField(TiffTag.COMPRESSION);
						// Only the first directory's compression is checked. OJPEG needs the "-c
						// jpeg:r" tiffcp arguments, and any scheme not listed raises an exception.
						Compression compression = (Compression)value[0].ToInt();
						switch (compression)
						{
							case Compression.NONE:
							case Compression.CCITTRLE:
							case Compression.CCITTFAX3:
							case Compression.CCITTFAX4:
							case Compression.LZW:
							case Compression.JPEG:
							case Compression.ADOBE_DEFLATE:
							case Compression.DEFLATE:
								_tiffCpReadArgs = null;
								break;
							case Compression.OJPEG:
								_tiffCpReadArgs = new List<string>();
								_tiffCpReadArgs.Add("-c");
								_tiffCpReadArgs.Add("jpeg:r");
								break;
							default:
								throw new AutoProfilerRuntimeException(string.Format("TIFF with compression scheme {0} is not supported!", compression.ToString()));
						}
						tif.Close();
					}
					break;

				case "PDF":
					_operationMode = FileTypeOperationMode.PdfToPdf;
					// PDF sources always produce PDF targets, so the shared setting is forced to
					// true; UnInit restores it.
					_barcodeParserSettings.ConvertToPdf = true;
					_pSourceStream = new FileStream(_sourceFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					_pdfSourceFile = new PdfFile(_pSourceStream);
					_pdfDocumentInformation = _pdfSourceFile.ExtractDocumentInformation();
					_pageCount = _pdfSourceFile.PageCount;
					break;
			}

			if (_pdfDocumentInformation == null)
			{
				_pdfDocumentInformation = new PdfDocumentInformation();
			}
			// The brand name is added to the Producer: an empty value becomes the brand name, and
			// "Writer" becomes "Writer (Brand)".
			if (string.IsNullOrEmpty(_pdfDocumentInformation.Producer))
			{
				_pdfDocumentInformation.Producer = BrandManager.CurrentProfile.BrandName;
			}
			else
			{
				_pdfDocumentInformation.Producer += string.Format(" ({0})", BrandManager.CurrentProfile.BrandName);
			}

		}

		/// <summary>
		/// Resets the page queue and fixes the target path. In PDF modes the last four characters
		/// of the name are dropped and ".PDF" is added. If that file exists, "(1)", "(2)" and so on
		/// are inserted until the name is free: "scan.tif" gives scan.PDF, then scan(1).PDF. The
		/// chosen path is passed back through targetDocName.
		/// </summary>
		public void StartNewTargetDocument(ref string targetDocName)
		{
			_appendPageList = null;
			if (_operationMode == FileTypeOperationMode.TiffToTiff)
			{
				_targetFileName = targetDocName;
			}
			else
			{
				FileInfo target = new FileInfo(targetDocName);
				string targetName = target.Name.Substring(0, target.Name.Length - 4);
				target = new FileInfo(Path.Combine(target.DirectoryName, targetName + ".PDF"));
				int i = 0;
				while (target.Exists)
				{
					i++;
					target = new FileInfo(Path.Combine(target.DirectoryName, targetName + string.Format("({0}){1}", i, ".PDF")));
				}

				_targetFileName = target.FullName;
				targetDocName = _targetFileName;

				_pdfDestinationDoc = new PdfFixedDocument();
			}

			if (_operationMode == FileTypeOperationMode.TiffToPdf || _operationMode == FileTypeOperationMode.TiffToTiff)
			{
				// Path.GetTempFileName creates an empty file here, which is why AppendTifPageToTif
				// checks its length before appending.
				_targetTempTif = Path.GetTempFileName();
			}

			bool noConvert = (_operationMode == FileTypeOperationMode.TiffToTiff) ? true : false;
			log.DebugFormat("Start new {0} target document: {1}", noConvert ? "TIF" : "PDF/A", _targetFileName);
		}

		/// <summary>
		/// Closes the PDF source stream kept open by LoadSourceFile and deletes the temporary TIFF
		/// if one is left.
		/// </summary>
		public void UnloadSourceFile()
		{
			log.Debug("Unload source file");
			if (_pSourceStream != null)
			{
				_pSourceStream.Close();
				_pSourceStream.Dispose();
			}

			if (File.Exists(_targetTempTif))
			{
				File.Delete(_targetTempTif);
			}
		}

		#region Help methods

		/// <summary>
		/// Builds a temp path from a dash-free GUID plus the extension. With an empty extension the
		/// trailing dot is trimmed off.
		/// </summary>
		private string GetTempFileName(string extension)
		{
			Guid gid = Guid.NewGuid();
			string newFileName = Path.Combine(Path.GetTempPath(), string.Format("{0}.{1}", gid.ToString().Replace("-", ""), extension));
			return newFileName.Trim('.');
		}

		/// <summary>
		/// Extracts the page image for barcode reading. When RenderPdfPages is off and the page
		/// holds exactly one image, that image is saved as PNG. Pages with several images or none
		/// are rendered at 300 dpi instead.
		/// </summary>
		private void FetchTempImageFromPdf(string tempFile, int pageIndex)
		{
			PdfPage currentPage = _pdfSourceFile.ExtractPage(pageIndex);
			_pdfContentExtractor = new PdfContentExtractor(currentPage);

			if (_barcodeParserSettings.RenderPdfPages)
			{
				log.InfoFormat("Rendering PDF page {0}", pageIndex + 1);

				RenderTempImageFromPdf(tempFile, currentPage);
			}
			else
			{
				PdfVisualImageCollection imageCollection = _pdfContentExtractor.ExtractImages(true);

				if (imageCollection != null && imageCollection.Count == 1)
				{
					if (_barcodeParserSettings.ConvertToBitonal)
					{
						using (MemoryStream ms = new MemoryStream())
						{
							imageCollection[0].Save(ms, PdfVisualImageSaveFormat.Png);
							ms.Position = 0;

							using (Bitmap convertedImage = ConvertToBitonal(new Bitmap(System.Drawing.Image.FromStream(ms))))
							{
								convertedImage.Save(tempFile, ImageFormat.Png);
							}
						}
					}
					else
					{
						using (FileStream newFile = new FileStream(tempFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
						{
							imageCollection[0].Save(newFile, PdfVisualImageSaveFormat.Png);
							newFile.Close();
						}
					}
				}
				else if (imageCollection != null && imageCollection.Count > 1)
				{
					log.InfoFormat("Rendering PDF page {0}", pageIndex + 1);
					RenderTempImageFromPdf(tempFile, currentPage);
				}
				else
				{
					log.WarnFormat("Source file {0}, page {1} does not contain images.", _sourceFileName, pageIndex + 1);
					log.InfoFormat("Rendering PDF page {0}", pageIndex + 1);
					RenderTempImageFromPdf(tempFile, currentPage);
				}
			}
		}

		private void RenderTempImageFromPdf(string tempFile, PdfPage pdfPage)
		{
			Mivoza.Pdf.Rendering.PdfPageRenderer renderer = new Mivoza.Pdf.Rendering.PdfPageRenderer(pdfPage);
			// For bitonal output the render goes to memory first, because it has to be converted
			// before it is written to the temp file.
			if (_barcodeParserSettings.ConvertToBitonal)
			{
				using (MemoryStream ms = new MemoryStream())
				{
					renderer.ConvertPageToImage(300, ms, PdfPageImageFormat.Png);
					ms.Position = 0;

					using (Bitmap convertedImage = ConvertToBitonal(new Bitmap(System.Drawing.Image.FromStream(ms))))
					{
						convertedImage.Save(tempFile, ImageFormat.Png);
					}
				}
			}
			else
			{
				using (FileStream newFile = new FileStream(tempFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
				{
					renderer.ConvertPageToImage(300, newFile, PdfPageImageFormat.Png);
				}
			}
		}

		/// <summary>
		/// Finds an installed GDI+ encoder by its format description, ignoring case (e.g. "TIFF").
		/// Returns null when none matches.
		/// </summary>
		private ImageCodecInfo GetCodecForString(string codecDescription)
		{
			ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
			foreach (ImageCodecInfo ici in encoders)
			{
				if (ici.FormatDescription.ToUpper() == codecDescription.ToUpper())
				{
					return ici;
				}
			}
			return null;
		}

		/// <summary>
		/// Copies one page into a single-page temp TIFF with tiffcp, using the same read arguments
		/// as appending. It then converts that page to PNG through the one-bit or the colour path.
		/// The temp TIFF is deleted in finally, even on failure.
		/// </summary>
		private void FetchTempImageFromTif(string tempFile, int pageIndex)
		{
			string extractedSingleTif = Path.GetTempFileName();

			try
			{
				List<string> readArguments = new List<string>();

				if (_tiffCpReadArgs != null && _tiffCpReadArgs.Count > 0)
					readArguments.AddRange(_tiffCpReadArgs);

				readArguments.Add(string.Format("{0},{1}", _sourceFileName, pageIndex));
				readArguments.Add(extractedSingleTif);
				BitMiracle.TiffCP.Program.Main(readArguments.ToArray());

				using (Tiff t = Tiff.Open(extractedSingleTif, "r"))
				{
					FieldValue[] imageLengthField = t.GetField(TiffTag.IMAGELENGTH);
					int height = imageLengthField[0].ToInt();

					FieldValue[] imageWidthField = t.GetField(TiffTag.IMAGEWIDTH);
					int width = imageWidthField[0].ToInt();

					FieldValue[] bitsPerPixel = t.GetField(TiffTag.BITSPERSAMPLE);
					// A missing BitsPerSample tag is treated as 1 bit per sample, so such pages
					// take the black-and-white path.
					short bpp = bitsPerPixel == null ? (short)1 : bitsPerPixel[0].ToShort();

					if (bpp == 1)
					{
						ConvertBwTifToPng(t, tempFile, width, height);
					}
					else
					{
						ConvertColorTifToPng(t, tempFile, width, height);
					}
					t.Close();
				}
			}
			finally
			{
				File.Delete(extractedSingleTif);
			}
		}

		/// <summary>
		/// ReadRGBAImage fills the raster from the bottom row up, with red in the low byte of each
		/// packed value. Rows are therefore written in reverse order, and bytes are taken from bits
		/// 16, 8 and 0, giving the B, G, R memory order of a 24bpp bitmap.
		/// </summary>
		private void ConvertColorTifToPng(Tiff t, string tempFile, int width, int height)
		{
			int[] rasters = new int[height * width];
			if (!t.ReadRGBAImage(width, height, rasters))
			{
				throw new AutoProfilerRuntimeException("Could not read color TIF image!");
			}

			using (Bitmap bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb))
			{
				System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height);
				BitmapData bmpData = bmp.LockBits(rect, ImageLockMode.ReadWrite, bmp.PixelFormat);

				// The buffer spans the full padded stride, and each row starts at y × Stride.
				// Padding bytes stay zero: width 1001 gives 3003 bytes of pixels in a stride of
				// 3004.
				byte[] buffer = new byte[bmpData.Stride * bmpData.Height];
				for (int y = 0; y < bmp.Height; y++)
				{
					int rasterOffset = y * bmp.Width;
					int bitsOffset = (bmp.Height - y - 1) * bmpData.Stride;

					for (int x = 0; x < bmp.Width; x++)
					{
						int rgba = rasters[rasterOffset++];
						buffer[bitsOffset++] = (byte)((rgba >> 16) & 0xff);
						buffer[bitsOffset++] = (byte)((rgba >> 8) & 0xff);
						buffer[bitsOffset++] = (byte)(rgba & 0xff);
					}
				}

				Marshal.Copy(buffer, 0, bmpData.Scan0, buffer.Length);

				bmp.UnlockBits(bmpData);
				if (_barcodeParserSettings.ConvertToBitonal)
				{
					using (Bitmap convertedImage = ConvertToBitonal(bmp))
					{
						convertedImage.Save(tempFile, ImageFormat.Png);
					}
				}
				else
				{
					bmp.Save(tempFile, ImageFormat.Png);
				}
			}
		}

		/// <summary>
		/// Copies raw one-bit scanlines into an indexed bitmap row by row. The palette follows the
		/// photometric tag: for MINISWHITE bit 0 is white, otherwise bit 0 is black. Other
		/// photometric values only produce a warning.
		/// </summary>
		private void ConvertBwTifToPng(Tiff t, string tempFile, int width, int height)
		{
			FieldValue[] photo = t.GetField(TiffTag.PHOTOMETRIC);
			Photometric photoint = (Photometric)photo[0].ToInt();
			if (photoint != Photometric.MINISBLACK && photoint != Photometric.MINISWHITE)
				log.WarnFormat("BarcodeContentParser: Black&White TIF image with photometric format {0} is not supported. Please check result file. MINISBLACK or MINISWHITE are recommended.", photoint);

			int stride = t.ScanlineSize();

			using (Bitmap bmp = new System.Drawing.Bitmap(width, height, PixelFormat.Format1bppIndexed))
			{
				bool isMinIsWhite = photoint == Photometric.MINISWHITE;
				ColorPalette clrPalette = bmp.Palette;
				clrPalette.Entries[0] = isMinIsWhite ? Color.White : Color.Black;
				clrPalette.Entries[1] = isMinIsWhite ? Color.Black : Color.White;
				bmp.Palette = clrPalette;

				for (int row = 0; row < height; row++)
				{
					System.Drawing.Rectangle lock_rect = new System.Drawing.Rectangle(0, row, width, 1);
					BitmapData bits = bmp.LockBits(lock_rect, ImageLockMode.WriteOnly, bmp.PixelFormat);
					byte[] buffer = new byte[stride];
					t.ReadScanline(buffer, row);
					Marshal.Copy(buffer, 0, bits.Scan0, buffer.Length);
					bmp.UnlockBits(bits);
				}

				if (_barcodeParserSettings.ConvertToBitonal)
				{
					using (Bitmap convertedImage = ConvertToBitonal(bmp))
					{
						convertedImage.Save(tempFile, ImageFormat.Png);
					}
				}
				else
				{
					bmp.Save(tempFile, ImageFormat.Png);
				}
			}
		}

		/// <summary>
		/// Packs each pixel into one bit, most significant bit first. The three bytes after the
		/// first in each 4-byte pixel are summed, and the bit is set when the sum is above 560.
		/// After eight pixels the byte is stored; a row of width 10 stores one full byte plus a
		/// byte with two bits set at the end of the row.
		/// </summary>
		private static Bitmap ConvertToBitonal(Bitmap original)
		{
			int stride;
			var sourceData = extractBytes(original, out stride);

			var tempBuffer = new Bitmap(original.Width, original.Height, PixelFormat.Format1bppIndexed);
			tempBuffer.SetResolution(original.HorizontalResolution, original.VerticalResolution);

			var destinationData = tempBuffer.LockBits(new System.Drawing.Rectangle(0, 0, tempBuffer.Width, tempBuffer.Height),
													  ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);

			int destinationDataLen = destinationData.Stride * destinationData.Height;
			byte[] destinationBuffer = new byte[destinationDataLen];

			int sourceIndex = 0;
			int destinationIndex = 0;
			int pixelTotal = 0;
			byte destinationValue = 0;
			int pixelValue = 128;
			int height = tempBuffer.Height;
			int width = tempBuffer.Width;
			int threshold = 560;

			for (int y = 0; y < height; y++)
			{
				sourceIndex = y * stride;
				destinationIndex = y * destinationData.Stride;
				destinationValue = 0;
				pixelValue = 128;

				for (int x = 0; x < width; x++)
				{
					pixelTotal = sourceData[sourceIndex + 1] + sourceData[sourceIndex + 2] + sourceData[sourceIndex + 3];

					if (pixelTotal > threshold)
						destinationValue += (byte)pixelValue;

					if (pixelValue == 1)
					{
						destinationBuffer[destinationIndex] = destinationValue;
						destinationIndex++;
						destinationValue = 0;
						pixelValue = 128;
					}
					else
					{
						pixelValue >>= 1;
					}

					sourceIndex += 4;
				}

				if (pixelValue != 128)
					destinationBuffer[destinationIndex] = destinationValue;
			}

			Marshal.Copy(destinationBuffer, 0, destinationData.Scan0, destinationDataLen);
			tempBuffer.UnlockBits(destinationData);

			return tempBuffer;
		}

		/// <summary>
		/// Returns the pixel bytes as 32bpp ARGB along with their stride. Other formats are first
		/// drawn into a temporary ARGB copy, which is disposed in finally; the caller's bitmap
		/// itself is never disposed.
		/// </summary>
		private static byte[] extractBytes(Bitmap original, out int stride)
		{
			Bitmap tempBuffer = null;

			try
			{
				if (original.PixelFormat != PixelFormat.Format32bppArgb)
				{
					tempBuffer = new Bitmap(original.Width, original.Height, PixelFormat.Format32bppArgb);
					tempBuffer.SetResolution(original.HorizontalResolution, original.VerticalResolution);

					using (var graphics = System.Drawing.Graphics.FromImage(tempBuffer))
					{
						graphics.DrawImageUnscaled(original, 0, 0);
					}
				}
				else
				{
					tempBuffer = original;
				}

				var bitmapData = tempBuffer.LockBits(new System.Drawing.Rectangle(0, 0, tempBuffer.Width, tempBuffer.Height),
													 ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

				int length = bitmapData.Stride * bitmapData.Height;
				var bitmapBytes = new byte[length];

				Marshal.Copy(bitmapData.Scan0, bitmapBytes, 0, length);
				tempBuffer.UnlockBits(bitmapData);
				stride = bitmapData.Stride;
				return bitmapBytes;
			}
			finally
			{
				if (tempBuffer != original) tempBuffer.Dispose();
			}
		}

		/// <summary>
		/// Values that already contain German umlauts or ß are returned as they are. Any other
		/// non-empty value is re-decoded as UTF-8, and null or empty input returns null.
		/// </summary>
		private string FixEncodingForQrCode(string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				if (value.IndexOfAny(new char[] { 'ä', 'ü', 'ö', 'ß', 'Ä', 'Ü', 'Ö' }) >= 0)
				{
					return value;
				}
				else
				{
					return SetEncoding(value, Encoding.UTF8);
				}
			}
			else
				return null;
		}

		/// <summary>
		/// When every char is at most 255, each one is taken as a byte and the bytes are decoded
		/// with newEncoding: "Ã¤" (0xC3, 0xA4) becomes "ä". Otherwise the system default encoding
		/// supplies the bytes.
		/// </summary>
		private string SetEncoding(string value, Encoding newEncoding)
		{
			// Check if all chars only contain chars smaller as 255. If so, each char is taken as a single byte
			bool isAsciiString = true;
			for (int i = 0; i < value.Length; i++)
				if (value[i] > 255)
				{
					isAsciiString = false;
					break;
				}

			byte[] bytes;
			if (isAsciiString)
			{
				bytes = new byte[value.Length];
				for (int i = 0; i < value.Length; i++)
					bytes[i] = (byte)value[i];
			}
			else
			{
				bytes = Encoding.Default.GetBytes(value);
			}

			return newEncoding.GetString(bytes);
		}

		/// <summary>
		/// Does nothing unless GatherTestResults is on. It creates the list for a field the first
		/// time the field appears, and any error is only logged at debug level.
		/// </summary>
		private void GatherTestResults(string fieldName, BarcodeParserTestResult results)
		{
			if (_barcodeParserSettings.GatherTestResults)
			{
				try
				{
					if (_internalTestResults.ContainsKey(fieldName) && _internalTestResults[fieldName] != null)
					{
						_internalTestResults[fieldName].Add(results);
					}
					else
					{
						_internalTestResults[fieldName] = new List<BarcodeParserTestResult>();
						_internalTestResults[fieldName].Add(results);
					}
				}
				catch (System.Exception ex)
				{
					log.DebugFormat("Error while gathering testresults. Details:{0}", ex);
				}
			}
		}

		/// <summary>
		/// Copies the barcode region's corners, angle and bounding rectangle into a test-result
		/// position; a null region gives null.
		/// </summary>
		private BarcodeParserTestResultPosition ParseVintasoftPosition(Vintasoft.Barcode.Region region)
		{
			if (region != null)
			{
				return new BarcodeParserTestResultPosition()
				{
					LeftTop = region.LeftTop,
					LeftBottom = region.LeftBottom,
					RightTop = region.RightTop,
					RightBottom = region.RightBottom,
					Angle = region.Angle,
					Rectangle = region.Rectangle
				};
			}
			else
			{
				return null;
			}
		}

		#endregion Help methods

	}

}
