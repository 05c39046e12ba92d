/*
 * Renders a DocumentationObject tree into a paginated PDF flow document and writes it to the given
 * path. CreateDocumentation prepares translations, fonts, icons, branded headers and footers and a
 * title page, then walks the tree through CreateDocumentationObject. That walk groups values by
 * region, adds region headings, and sends each value by content type to the table, enumeration,
 * list-table or paragraph builder. Those calls share state in fields: the pending list table and
 * its buffered rows, the yes/no icon flags set by CheckTrueOrFalse and read by the next image
 * cell, first-item and page-break flags, and the integers collected for the rule legend. After the
 * walk the pending list table is flushed, the legend is drawn for one title, the table of contents
 * is appended and the file is saved, while a PageCompleted handler rewrites header and footer text
 * as each page finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Resources;
using System.Globalization;
using System.Reflection;
using Mivoza.Pdf;
using System.Drawing.Imaging;
using System.IO;
using cyravik.Contract.Documentation;
using Mivoza.Pdf.Graphics;
using cyravik.Contract.Common;
using cyravik.Services.Documentation.Server;
using Mivoza.Pdf.FlowDocument;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.LogicalStructure;
using System.Data.Common;

namespace cyravik.Services.Documentation
{
    /// <summary>
    /// create the pdf file for the documentation
    /// </summary>
    public class DocumentationCreator
    {       
        #region private members
        //fast FontCreation Code
        private PdfStandardFont _headingFont = null;
        private PdfStandardFont _standardFont = null;
        private PdfStandardFont _xmlFont = null;
        /// <summary>
        /// Body size 12 and heading size 18 are assigned in CreateDocumentation before the fonts
        /// above are built from them.
        /// </summary>
        private int _fontSize;
        private int _headingFontSize;

        //key of the current region
        private int _regionKeys;
        //Parse strings
        private List<string> AccessRightsTranslatedKeyWords = new List<string>();
        //contains the file path
        private string _pdfPath;
        //true/false icons
        private bool _trueIcon;
        /// <summary>
        /// _trueIcon and this flag are set by CheckTrueOrFalse for a value of exactly True or False
        /// and are read and reset by CreateTable, CreateEnumartion and the list-table row builder.
        /// A flag left set carries over to the next value that reaches those checks, so the order
        /// of calls decides which cell shows the icon.
        /// </summary>
        private bool _falseIcon;
        //lang param
        private string _language;
        //the flow document
        public PdfFlowDocument _pdf = null;
        //name of the first header
        private string _cfgName;
        //true to use autoNumber
        private bool autoNumber = true;
        //contains all language key values
        private List<string> _keys = new List<string>();
        //indicates if all keys are loaded in the memory
        private bool _isLoaded = false;
        //indicates if a new page already should be started
        private bool _ignoreFirstStartNewPage = false;
        //indicates if a new head page already should be started
        private bool _ignoreHeadFirstStartNewPage = false;
        //indicates if a new footer should be added
        private bool _stopFooter = false;

        //column heads of the current list table
        private string[] _tableHeads;
        //ResourceManager to translate the keys
        private ResourceManager _resTemplate;
        //all items of the same stile
        private PdfFlowTableContent _ptc = null;
        /// <summary>
        /// The main object of the pdf
        /// </summary>
        private DocumentationObject _docu;
        /// <summary>
        /// holds the value after the first entry
        /// </summary>
        private bool _firstItem = false;
        /// <summary>
        /// store all ids
        /// </summary>
        private List<int> _savedList = new List<int>();
        /// <summary>
        /// Filled in CreateDocumentation; each entry is also translated into
        /// AccessRightsTranslatedKeyWords, in the same order.
        /// </summary>
        private string[] AccessRightsKeyWords;
        /// <summary>
        /// Dark grey brush (61, 61, 61) shared by headings, text cells, title page lines and the
        /// contents page.
        /// </summary>
        private PdfBrush _cyravikBlackColor;
        /// <summary>
        /// Logo from the branding resources, converted to PNG in CreateDocumentation and drawn on
        /// the title page.
        /// </summary>
        private PdfPngImage _imgPdfBmpImage;
        /// <summary>
        /// Yes and no icons are converted from bitmaps to GIF once and reused by every cell that
        /// shows a boolean value.
        /// </summary>
        private PdfGifImage _yesPdfBmpImage;
        private PdfGifImage _noPdfBmpImage;
        /// <summary>
        /// Incremented in _pdf_PageCompleted for each finished page, and written as the page number
        /// into the main footer until the contents page is generated.
        /// </summary>
        private int _currentPage;
        /// <summary>
        /// saves the first key
        /// </summary>
        private bool _saveFirstKey = true;
        /// <summary>
        /// contains all DocumentationValues
        /// </summary>
        private List<DocumentationValue> _dvRow = new List<DocumentationValue>();
        /// <summary>
        /// contains all rows of the current list table
        /// </summary>
        private List<PdfFlowTableRow> _listValueRow = new List<PdfFlowTableRow>();
        /// <summary>
        /// checks if it is only to landscape 
        /// </summary>
        private bool _landscapeFormat = false;
        /// <summary>
        /// ResourceManager for the General Strings
        /// </summary>
        private ResourceManager _resGeneralTemplate = new ResourceManager("cyravik.Services.Resources.Documentation.General_DocumentationStrings", Assembly.GetExecutingAssembly());
        /// <summary>
        /// CultureInfo for translation
        /// </summary>
        private CultureInfo ci = new CultureInfo("");
        /// <summary>
        /// The server documentation classes (Documentation/Server) mark their members with the kinds of
        /// another version; each is drawn as the kind of the same shape: a name with its value as a table
        /// row, a list as the list table, a heading as a heading and a head line as a paragraph.
        /// </summary>
        private static readonly Dictionary<DocumentationContentType, DocumentationContentType> _drawnAs = new Dictionary<DocumentationContentType, DocumentationContentType>
        {
            { DocumentationContentType.KeyValue, DocumentationContentType.Table },
            { DocumentationContentType.Value, DocumentationContentType.Table },
            { DocumentationContentType.HeadAndValue, DocumentationContentType.Table },
            { DocumentationContentType.TextList, DocumentationContentType.Table },
            { DocumentationContentType.Fixed, DocumentationContentType.Table },
            { DocumentationContentType.TableColumn, DocumentationContentType.List },
            { DocumentationContentType.TableList, DocumentationContentType.List },
            { DocumentationContentType.Head, DocumentationContentType.Heading },
            { DocumentationContentType.Header, DocumentationContentType.Heading },
            { DocumentationContentType.TextListHead, DocumentationContentType.Heading },
            { DocumentationContentType.TableHead, DocumentationContentType.Paragraph }
        };
        #endregion

        #region member methods
        /// <summary>
        /// begin to create the pdf file
        /// </summary>
        /// <param name="docuObject"></param>
        /// <param name="pdfPath"></param>
        /// <param name="language"></param>
        /// <param name="titleHead"></param>
        /// <param name="cfgName"></param>
        public void CreateDocumentation(DocumentationObject docuObject, string pdfPath, string language, string titleHead, string cfgName)
        {
            // The arguments are kept in fields because later methods and the page event read them:
            // _pdfPath names the output file and the document title, and _cfgName becomes the
            // running header text.
            _docu = docuObject;
            _cfgName = cfgName;
            _pdfPath = pdfPath;
            _language = language;
            // The title selects which resource set supplies translations. This must happen before
            // the first ParseString call below, because ParseString loads and caches the key list
            // from _resTemplate and _language only once.
            if (titleHead == "cyravik.AutoProfiler")
            {
                _resTemplate = new ResourceManager("cyravik.Services.Resources.Documentation.AutoProfiler_DocumentationStrings", Assembly.GetExecutingAssembly());
            }
            else
            {
                _resTemplate = new ResourceManager("cyravik.Services.Resources.Documentation.Server_DocumentationString", Assembly.GetExecutingAssembly());
            }            
            // The class-level culture is replaced with the requested language; it is used for the
            // General strings such as the Documentation caption, the date label and the contents
            // header.
            ci = new CultureInfo(_language);
            AccessRightsKeyWords = new string[]
            {
                "Read","Edit","Share","Create","Delete","Link", "AccessRights"
            };
            // This loop is also the first ParseString call, so it triggers the one-time load of
            // the resource keys for the chosen language.
            foreach (string s in AccessRightsKeyWords)
            {
                AccessRightsTranslatedKeyWords.Add(ParseString(s));
            }

            // Each icon bitmap is written into its own memory stream as GIF, and the stream is
            // rewound to position 0 so that the PDF image reads it from its start.
            Bitmap bmpYes = GeneralIcons.drop_yes;
            Bitmap bmpNo = GeneralIcons.drop_no;
            MemoryStream ms = new MemoryStream();
            bmpYes.Save(ms, ImageFormat.Gif);
            bmpYes.Dispose();
            ms.Position = 0;
            _yesPdfBmpImage = new PdfGifImage(ms);
            MemoryStream ms2 = new MemoryStream();
            bmpNo.Save(ms2, ImageFormat.Gif);
            bmpNo.Dispose();
            ms2.Position = 0;
            _noPdfBmpImage = new PdfGifImage(ms2);
            
            // The logo is converted the same way but as PNG.
            Bitmap bmpDQLogo = Branding.ServerBrandManager.GlobalProfile.ResManager.GetObject("LOGO_256") as Bitmap;
            MemoryStream ms3 = new MemoryStream();
            bmpDQLogo.Save(ms3, ImageFormat.Png);
            bmpDQLogo.Dispose();
            ms3.Position = 0;
            _imgPdfBmpImage = new PdfPngImage(ms3);

            // The brand colour is a hex string; HexToColor reads its first six hex digits after
            // removing '#'. For example "#1A2B3C" gives R=26, G=43, B=60, and this colour fills
            // every header and footer band below.
            String productColor1 = Branding.ServerBrandManager.GlobalProfile.ProductColor1;
            Color pC1 = HexToColor(productColor1);
            PdfColor pC1rgb = new PdfRgbColor(pC1.R,pC1.G, pC1.B);

            PdfFlowDocumentDefaults defaults = new PdfFlowDocumentDefaults();
            // Top and bottom page margins of 62 are part of the defaults, so they apply to every
            // page created by the flow document.
            defaults.PageDefaults.Margins.Top = 62;
            defaults.PageDefaults.Margins.Bottom = 62;
            _pdf = new PdfFlowDocument(defaults);
            _pdf.Language = _language;
            
            //Create instance of ViewerPreferences
            //This example will show the documents title in title bar
            _pdf.ViewerPreferences = new PdfViewerPreferences();
            _pdf.ViewerPreferences.DisplayDocumentTitle = true;
            
            // The handler runs for each finished page and rewrites the shared main header and
            // footer cells, switching to contents-page texts once _stopFooter is set.
            _pdf.PageCompleted += new EventHandler<PdfFlowPageEventArgs>(_pdf_PageCompleted);

            _fontSize = 12;
            _headingFontSize = 18;

            // Courier 12 is used for XML, Base64 and connection string values, Helvetica Bold 18
            // for headings, and Helvetica 12 for ordinary cells.
            _xmlFont = new PdfStandardFont(PdfStandardFontFace.Courier, 12);
            _headingFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, _headingFontSize);
            _standardFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, _fontSize);

            _cyravikBlackColor = new PdfBrush(new PdfRgbColor(61,61,61));
            
            _pdf.DocumentInformation = new PdfDocumentInformation();
            // The document title joins the translated prefix with the file name only, e.g. a path
            // ending in report.pdf gives the translation of "Documentation of " followed by
            // "report.pdf".
            _pdf.DocumentInformation.Title = ParseString("Documentation of ") + Path.GetFileName(_pdfPath);
            _pdf.DocumentInformation.Producer = Branding.ServerBrandManager.GlobalProfile.VendorName;
            _pdf.DocumentInformation.CreationDate = DateTime.Now;

            // Create MetaData
            _pdf.XmpMetadata = new PdfXmpMetadata();

            //header page on page 1
            PdfFlowDocumentHeader fdhp1 = new PdfFlowDocumentHeader();
            // Header and footer tables get ExtendLeft and ExtendRight of 36, matching the 36-point
            // inner margins given to their text cells below.
            fdhp1.ExtendLeft = 36;
            fdhp1.ExtendRight = 36;
            // The first page header is one empty coloured band of height 40; the page event edits
            // only MainHeader, so this band stays empty.
            PdfFlowTableContent ftcp1 = new Mivoza.Pdf.FlowDocument.PdfFlowTableContent(columnCount: 1);
            ftcp1.MinRowHeight = 40;
            ftcp1.Background = new PdfBrush(pC1rgb);
            ftcp1.Rows.AddRowWithCells("");
            fdhp1.Content.Add(ftcp1);

            //header
            PdfFlowDocumentHeader fdh = new PdfFlowDocumentHeader();
            fdh.ExtendLeft = 36;
            fdh.ExtendRight = 36;
            // The main header holds a single empty cell; _pdf_PageCompleted later fills it with
            // the configuration name or the contents title and styles it through
            // LoadMainHeaderConfig.
            PdfFlowTableContent ftch = new Mivoza.Pdf.FlowDocument.PdfFlowTableContent(columnCount: 1);
            ftch.MinRowHeight = 40;
            ftch.Background = new PdfBrush(pC1rgb);
            ftch.Rows.AddRowWithCells("");
            fdh.Content.Add(ftch);

            //footer page 1
            PdfFlowDocumentFooter fdf = new PdfFlowDocumentFooter();
            fdf.ExtendLeft = 36;
            fdf.ExtendRight = 36;
            // The first page footer has three rows: the right column shows the licence holder's
            // name, then street, then zip code and city, and the left column's middle row carries
            // the translated title.
            PdfFlowTableContent ftcf = new Mivoza.Pdf.FlowDocument.PdfFlowTableContent(columnCount: 2);
            ftcf.Background = new PdfBrush(pC1rgb);
            ftcf.Rows.AddRowWithCells("", Common.StaticObjects.License.LicenseHolderName);
            ftcf.Rows[0].MinHeight = 14;
            ftcf.Rows.AddRowWithCells(ParseString(titleHead), Common.StaticObjects.License.LicenseHolderStreet);
            ftcf.Rows[1].MinHeight = 13;
            ftcf.Rows.AddRowWithCells("", Common.StaticObjects.License.LicenseHolderZipCode + " " + Common.StaticObjects.License.LicenseHolderCity);
            ftcf.Rows[2].MinHeight = 13;
            // Cells are reached by row and column index and cast to string cells, so these lines
            // depend on the three rows just added, each with two string cells.
            PdfFlowTableStringCell pftStringCell = ftcf.Rows[1].Cells[0] as PdfFlowTableStringCell;
            pftStringCell.Content = String.Format(ParseString(titleHead));
            pftStringCell.Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            pftStringCell.Font.Italic = true;
            pftStringCell.HorizontalAlign = PdfGraphicAlign.Near;
            pftStringCell.VerticalAlign = PdfGraphicAlign.Center;
            pftStringCell.Color = new PdfBrush(PdfRgbColor.White);
            pftStringCell.InnerMargins.Left = 36;
            // The three right-hand cells get the same white, right-aligned style with a 36-point
            // right margin.
            PdfFlowTableStringCell pftStringCellA = ftcf.Rows[0].Cells[1] as PdfFlowTableStringCell;
            pftStringCellA.Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            pftStringCellA.HorizontalAlign = PdfGraphicAlign.Far;
            pftStringCellA.VerticalAlign = PdfGraphicAlign.Center;
            pftStringCellA.Color = new PdfBrush(PdfRgbColor.White);
            pftStringCellA.InnerMargins.Right = 36;
            PdfFlowTableStringCell pftStringCellB = ftcf.Rows[1].Cells[1] as PdfFlowTableStringCell;
            pftStringCellB.Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            pftStringCellB.HorizontalAlign = PdfGraphicAlign.Far;
            pftStringCellB.VerticalAlign = PdfGraphicAlign.Center;
            pftStringCellB.Color = new PdfBrush(PdfRgbColor.White);
            pftStringCellB.InnerMargins.Right = 36;
            PdfFlowTableStringCell pftStringCellC = ftcf.Rows[2].Cells[1] as PdfFlowTableStringCell;
            pftStringCellC.Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            pftStringCellC.HorizontalAlign = PdfGraphicAlign.Far;
            pftStringCellC.VerticalAlign = PdfGraphicAlign.Center;
            pftStringCellC.Color = new PdfBrush(PdfRgbColor.White);
            pftStringCellC.InnerMargins.Right = 36;
            fdf.Content.Add(ftcf);

            //footer
            PdfFlowDocumentFooter fdfp1 = new PdfFlowDocumentFooter();
            fdfp1.ExtendLeft = 36;
            fdfp1.ExtendRight = 36;
            // The footer for all later pages is a single row: the translated title on the left and
            // an empty right cell that the page event fills with the page number.
            PdfFlowTableContent ftcfp1 = new Mivoza.Pdf.FlowDocument.PdfFlowTableContent(columnCount: 2);
            ftcfp1.MinRowHeight = 40;
            ftcfp1.Background = new PdfBrush(pC1rgb);
            ftcfp1.Rows.AddRowWithCells(ParseString(titleHead), "");
            PdfFlowTableStringCell pftStringCell1 = ftcfp1.Rows[0].Cells[0] as PdfFlowTableStringCell;
            pftStringCell1.Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            pftStringCell1.Font.Italic = true;
            pftStringCell1.Color = new PdfBrush(PdfRgbColor.White);
            pftStringCell1.HorizontalAlign = PdfGraphicAlign.Near;
            pftStringCell1.VerticalAlign = PdfGraphicAlign.Center;
            pftStringCell1.InnerMargins.Left = 36;
            PdfFlowTableStringCell pftStringCell2 = ftcfp1.Rows[0].Cells[1] as PdfFlowTableStringCell;
            pftStringCell2.Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            pftStringCell2.Font.Italic = true;
            pftStringCell2.Color = new PdfBrush(PdfRgbColor.White);
            pftStringCell2.HorizontalAlign = PdfGraphicAlign.Far;
            pftStringCell2.VerticalAlign = PdfGraphicAlign.Center;
            fdfp1.Content.Add(ftcfp1);

            // Main and even-page slots share one header object and one footer object, so edits
            // made in _pdf_PageCompleted show on odd and even pages alike; only the first page
            // uses its own pair.
            _pdf.HeadersFooters.MainHeader = fdh;
            _pdf.HeadersFooters.EvenPagesHeader = fdh;
            _pdf.HeadersFooters.FirstPageHeader = fdhp1;
            _pdf.HeadersFooters.MainFooter = fdfp1;
            _pdf.HeadersFooters.EvenPagesFooter = fdfp1;
            _pdf.HeadersFooters.FirstPageFooter = fdf;

            //Print cyravik logo
            PdfFlowImageContent imgc = new PdfFlowImageContent(_imgPdfBmpImage);
            // The title page is the logo, 256 wide and centred, followed by the title, the
            // configuration name, the translated Documentation caption and the creation time line.
            imgc.ImageWidth = 256;
            imgc.HorizontalAlign = PdfGraphicAlign.Center;
            _pdf.AddContent(imgc);
            // A plain string becomes one paragraph with one text block, which is why
            // Paragraphs[0].Blocks[0] is styled directly in each of these title lines.
            PdfFormattedContent t1 = new PdfFormattedContent(titleHead);
            t1.Paragraphs[0].HorizontalAlign = PdfStringHorizontalAlign.Center;
            ((PdfFormattedTextBlock)t1.Paragraphs[0].Blocks[0]).Font = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 28);
            ((PdfFormattedTextBlock)t1.Paragraphs[0].Blocks[0]).TextColor = _cyravikBlackColor;
            t1.Paragraphs[0].SpacingBefore = 60;
            PdfFlowTextContent fct = new PdfFlowTextContent(t1);
            _pdf.AddContent(fct);
            PdfFormattedContent t2 = new PdfFormattedContent(cfgName);
            t2.Paragraphs[0].HorizontalAlign = PdfStringHorizontalAlign.Center;
            ((PdfFormattedTextBlock)t2.Paragraphs[0].Blocks[0]).Font = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 28);
            ((PdfFormattedTextBlock)t2.Paragraphs[0].Blocks[0]).TextColor = _cyravikBlackColor;
            t2.Paragraphs[0].SpacingBefore = 8;
            PdfFlowTextContent fct1 = new PdfFlowTextContent(t2);
            _pdf.AddContent(fct1);
            PdfFormattedContent t3 = new PdfFormattedContent(_resGeneralTemplate.GetString("Documentation", ci));
            t3.Paragraphs[0].HorizontalAlign = PdfStringHorizontalAlign.Center;
            ((PdfFormattedTextBlock)t3.Paragraphs[0].Blocks[0]).Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 23);
            ((PdfFormattedTextBlock)t3.Paragraphs[0].Blocks[0]).TextColor = _cyravikBlackColor;
            t3.Paragraphs[0].SpacingBefore = 8;
            PdfFlowTextContent fct2 = new PdfFlowTextContent(t3);
            _pdf.AddContent(fct2);

            string time = "";
            // German gets a day/month/year, 24-hour format followed by the word Uhr; every other
            // language gets month/day/year with a 12-hour clock and AM/PM from the invariant
            // culture, e.g. 14:05 is written as "02:05 PM".
            if (_language == "de")
            {
                time = DateTime.Now.ToString("dd/MM/yyyy HH:mm ") + "Uhr";
            }
            else
            {
                time = DateTime.Now.ToString("MM/dd/yyyy hh:mm tt", CultureInfo.InvariantCulture);
            }
            PdfFormattedContent t4 = new PdfFormattedContent(_resGeneralTemplate.GetString("DateTime", ci) + " " + time);
            t4.Paragraphs[0].HorizontalAlign = PdfStringHorizontalAlign.Center;
            ((PdfFormattedTextBlock)t4.Paragraphs[0].Blocks[0]).Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 15);
            ((PdfFormattedTextBlock)t4.Paragraphs[0].Blocks[0]).TextColor = _cyravikBlackColor;
            t4.Paragraphs[0].SpacingBefore = 3;
            PdfFlowTextContent fct3 = new PdfFlowTextContent(t4);
            _pdf.AddContent(fct3);

            //new page for doc
            _pdf.CloseCurrentPage();

            //start documentation creation
            CreateDocumentationObject(docuObject, 1);
            // A list table still pending at the end (the last rule's items) is added too.
            AddPendingListTable();
            //create the rule legend
            if (titleHead == "cyravik.Server")
            {
                // The legend reads _savedList, which CreateEnumartion fills during the walk, so it
                // must run after CreateDocumentationObject.
                CreateRuleLegend();
            }
            //generation of index
            GenerateIndex();
            //save the file
            using (FileStream fs = new FileStream(_pdfPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {               
                _pdf.Save(fs);
                fs.Close();
            }
        }
   
        /// <summary>
        /// Method to create the rule legend with table.
        /// </summary>
        private void CreateRuleLegend()
        {
            string[] readRights = new string[]
            {
                "ShowObjectEntry", "ShowPublicObjectDetails", "ShowObjectDetails", "ShowDocumentPreview", "PrintDocument", "DownloadDocument", "OpenDocument", "ShowApprovedDocumentPreview", "ShowNotes","ShowVersionList","ShowHistory","ShowWorkflowLog"
            };
            foreach (string s in readRights)
            {
                ParseString(s);
            }
            string[] editRights = new string[]
            {
                "EditObjectEntry","EditObjectDetails","EditDocument","EditNotes"
            };
            foreach (string s in editRights)
            {
                ParseString(s);
            }
            string[] linkRights = new string[]
            {
                "ExportDocument","MailDocument","ShareDocument"
            };
            foreach (string s in linkRights)
            {
                ParseString(s);
            }
            string[] createRights = new string[]
            {
                ParseString("CreateNewObject") 
            };
            string[] deleteRights = new string[]
            {
                ParseString("DeleteObject") 
            };
            string[] accessRights = new string[]
            {
                ParseString("ApproveDocument"), ParseString("EditObjectRelations") 
            };
            string[] iloRights = new string[]
            {
                ParseString("ManageAccess")
            };
            // The legend opens a new page and gets a level-1 auto-numbered heading, so it is
            // listed in the table of contents.
            _pdf.StartNewPage();
            PdfFormattedContent fc = new PdfFormattedContent(ParseString("AccessRightsLegend"));           
            LoadFormattedContent(fc, _headingFont);
            PdfFlowHeadingContent pfhc = new PdfFlowHeadingContent(fc);
            pfhc.Level = 1;
            pfhc.AutoNumber = autoNumber;
            _pdf.AddContent(pfhc);
            //fill table
            string intToString = "";
            AccessRights ar = new AccessRights();
            List<string> type = new List<string>();
            foreach (System.Reflection.PropertyInfo p in ar.GetType().GetProperties())
            {
                type.Add(p.Name);
            }
            // Six fixed rule values are drawn first, in this order; each distinct value collected
            // in _savedList that is not already present is appended after them, so duplicates
            // yield a single table.
            List<int> standardIntsToRead = new List<int>()
            {
                16579071,16580607,16578943,16578575,15,0
            };
            List<int> uniqueRuleValues = _savedList.Distinct().ToList();
            foreach (int i in uniqueRuleValues)
            {
                if (!standardIntsToRead.Contains(i))
                {
                    standardIntsToRead.Add(i);
                }
            }
            foreach (int i in standardIntsToRead)
            {
                // Each rule value becomes its own two-column table: the first row holds the label
                // and the first granted right, and CreateAllOtherRows adds one row for each
                // further granted right with an empty left cell.
                PdfFlowTableContent ftc = new PdfFlowTableContent(columnCount: 2);
                // One row using individual cells: 
                PdfFlowTableRow row1 = new PdfFlowTableRow();
                PdfFlowTableStringCell cell1 = new PdfFlowTableStringCell();
                PdfFlowTableStringCell cell2 = new PdfFlowTableStringCell();
                row1.Cells.Add(cell1);
                row1.Cells.Add(cell2);
                // AccessRights is rebuilt from the integer and read through reflection; every
                // property other than AccessRight is unboxed with (bool), so each of them must be
                // a bool.
                ar = new AccessRights(i);
                PropertyInfo[] myPropInfo = ar.GetType().GetProperties();
                List<ServerDocumentationTranslatedAccessRights> lsdar = new List<ServerDocumentationTranslatedAccessRights>();
                foreach (PropertyInfo p in myPropInfo)
                {
                    if (p.Name != "AccessRight")
                    {
                        ServerDocumentationTranslatedAccessRights sdar = new ServerDocumentationTranslatedAccessRights();
                        sdar.RightName = p.Name;
                        object value1 = p.GetValue(ar);
                        sdar.Value = (bool)value1;
                        lsdar.Add(sdar);
                    }
                }
                // Only the rights whose value is true are listed in the table.
                List<ServerDocumentationTranslatedAccessRights> lsdartrue = new List<ServerDocumentationTranslatedAccessRights>();
                foreach (ServerDocumentationTranslatedAccessRights sr in lsdar)
                {
                    if (sr.Value)
                    {
                        lsdartrue.Add(sr);
                    }
                }
                PdfBrush pb = new PdfBrush();
                // The six fixed values get a translated label and a background colour; any other
                // value is labelled with its decimal number on white, e.g. a collected value 7
                // gets the label "7".
                if (i == 16579071)
                {
                    intToString = ParseString("Fullaccess");
                    pb.Color = PdfRgbColor.LightGreen;
                }
                else if (i == 16580607)
                {
                    intToString = ParseString("Shareaccess");
                    pb.Color = PdfRgbColor.LightSkyBlue;
                }
                else if (i == 16578943)
                {
                    intToString = ParseString("Fullaccess/Nodelete");
                    pb.Color = PdfRgbColor.LightSeaGreen;
                }
                else if (i == 15)
                {
                    intToString = ParseString("RestrictedRead");
                    pb.Color = PdfRgbColor.LightYellow;
                }
                else if (i == 16578575)
                {
                    intToString = ParseString("Read");
                    pb.Color = PdfRgbColor.LightYellow;
                }
                else if (i == 0)
                {
                    intToString = ParseString("NoAccess");
                    pb.Color = PdfRgbColor.IndianRed;
                }
                else
                {
                    intToString = i.ToString();
                    pb.Color = PdfRgbColor.White;
                }
                (row1.Cells[0] as PdfFlowTableStringCell).Content = intToString;
                (row1.Cells[0] as PdfFlowTableStringCell).Background = pb;
                LoadGeneralCell(row1.Cells[0] as PdfFlowTableStringCell, _headingFont);
                (row1.Cells[1] as PdfFlowTableStringCell).Content = lsdartrue.Count > 0 ? ParseString(lsdartrue[0].RightName) : "";
                (row1.Cells[1] as PdfFlowTableStringCell).Background = pb;
                LoadGeneralCell(row1.Cells[1] as PdfFlowTableStringCell, _standardFont);
                ftc.Rows.Add(row1);
                CreateAllOtherRows(ftc, lsdartrue, pb);                
                // An empty paragraph with a 10-point top margin separates consecutive legend
                // tables.
                PdfFormattedContent fc1 = new PdfFormattedContent("");
                PdfFlowTextContent fct = new PdfFlowTextContent(fc1);
                fct.OuterMargins.Top = 10;
                _pdf.AddContent(fct);
                ftc.Border = new PdfPen(pb.Color, 1);
                // The label doubles as a named destination. CreateEnumartion links translated
                // access values to it by the same text, and for other values it links to the last
                // word without parentheses, so text ending in "(7)" reaches the table labelled
                // "7".
                ftc.DestinationName = intToString;
                _pdf.AddContent(ftc);
            }
        }
       
        /// <summary>
        /// create rows in table
        /// </summary>
        /// <param name="ftc"></param>
        /// <param name="ltar"></param>
        private void CreateAllOtherRows(PdfFlowTableContent ftc, List<ServerDocumentationTranslatedAccessRights> ltar, PdfBrush pb)
        {
            // The first granted right is already in the head row, so it is removed from the
            // caller's list before the others are added; the list passed in is changed by this
            // call.
            if (ltar.Count > 0)
            {
                ltar.Remove(ltar[0]);
            }
            foreach (ServerDocumentationTranslatedAccessRights sr in ltar)
            {
                // Only the right-hand cell gets the shared text style; the left cell keeps just
                // the background brush.
                PdfFlowTableRow ro1 = new PdfFlowTableRow();
                PdfFlowTableStringCell cell3 = new PdfFlowTableStringCell();
                PdfFlowTableStringCell cell4 = new PdfFlowTableStringCell();
                ro1.Cells.Add(cell3);
                ro1.Cells.Add(cell4);
                (ro1.Cells[0] as PdfFlowTableStringCell).Content = "";
                (ro1.Cells[0] as PdfFlowTableStringCell).Background = pb;
                (ro1.Cells[1] as PdfFlowTableStringCell).Content = ParseString(sr.RightName);
                (ro1.Cells[1] as PdfFlowTableStringCell).Background = pb;
                LoadGeneralCell(ro1.Cells[1] as PdfFlowTableStringCell, _standardFont);
                ftc.Rows.Add(ro1);
            }
        }

        /// <summary>
        /// Method to generate the index / toc
        /// </summary>
        private void GenerateIndex()
        {
            // Reset so that no later page is sized as landscape.
            _landscapeFormat = false;
            // A structure element handles tagging for a table of contents.
            PdfStructureElement pse = new PdfStructureElement("Sect");
            pse.Title = "Table of Contents";
            // Create TOC settings.
            PdfFlowDocumentTOCSettings tocSettings = new PdfFlowDocumentTOCSettings();
            // Generate document outline.
            tocSettings.GenerateDocumentOutline = true;
            // The contents page is placed after the document with dotted leaders, Helvetica 12 and
            // an indent of 10 per heading level, and a document outline is generated from the same
            // headings.
            tocSettings.GenerateContentsPage = true;
            tocSettings.ContentsTextFont = new PdfStandardFont(PdfStandardFontFace.Helvetica,12);
            tocSettings.ContentsTextColor = _cyravikBlackColor;
            tocSettings.ContentsPagePosition = FlowDocumentTOCPagePosition.AfterDocument;
            tocSettings.ContentsEntryFiller = '.';
            tocSettings.ParentStructureElementForTableOfContents = pse;
            tocSettings.ContentsHeadingIndent = 10;
            // Setting this before generation makes pages completed while the contents is laid out
            // show the translated contents title in the header and no page number.
            _stopFooter = true;
            _pdf.GenerateTableOfContents(tocSettings);            
        }

        /// <summary>
        /// Adds the pending list table, with its buffered rows, if one was created.
        /// </summary>
        private void AddPendingListTable()
        {
            // Rows are buffered in _listValueRow and copied after the head row here, so the table
            // is added to the document only when it is flushed. This happens on a region change,
            // before a heading, and once after the walk; clearing _ptc and _firstItem lets the
            // next list value start a new table with its own head row, category and chapter
            // heading.
            if (_ptc != null)
            {
                foreach (PdfFlowTableRow row in _listValueRow)
                {
                    _ptc.Rows.Add(row);
                }
                _listValueRow = new List<PdfFlowTableRow>();
                _pdf.AddContent(_ptc);
                _ptc = null;
                _firstItem = false;
            }
        }

        /// <summary>
        /// This method reads out the docu and makes the regiontitle chapters
        /// </summary>
        private void CreateDocumentationObject(DocumentationObject docu, int level)
        {
            // GroupBy keeps the order in which each region first appears, and values inside a
            // group keep their original order.
            var docuValue = from v in docu.Values
                            group v by v.Format.Region into RDV
                            select RDV;
            foreach (var rvg in docuValue)
            {
                //saves only the first
                if (docu.Regions != null && docu.Regions.Count > 0)
                {
                    // _saveFirstKey and _regionKeys persist across recursive calls. The first
                    // group seen, and the first one after each flush, records its key; a later
                    // group whose key differs from the recorded one flushes the pending list
                    // table.
                    if (_saveFirstKey)
                    {
                        _regionKeys = rvg.Key;
                        _saveFirstKey = false;
                    }
                    //if the value is false create a table
                    if (_regionKeys != rvg.Key)
                    {
                        _saveFirstKey = true;
                        AddPendingListTable();
                    }
                    DocumentationRegionAttribute dra = docu.Regions.First(r => r.ID == rvg.Key);
                    //construct the chapter stuff
                    CreateRegionTOC(dra, (dra.ID == 0 ? level : level + 1));
                }
                foreach (var v in rvg)
                {
                    DocumentationContentType drawnAs;
                    // The mapped kind is written back into v.Format, so the checks below only see
                    // the drawn kinds, Enumeration, or any kind absent from the map.
                    if (_drawnAs.TryGetValue(v.Format.ContentType, out drawnAs))
                    {
                        v.Format.ContentType = drawnAs;
                    }
                    // A Heading value only flushes the pending list table here; no branch below
                    // draws Heading, so its text reaches the page only through SetRegionAndIndex
                    // when its format marks it as an index entry.
                    if (v.Format.ContentType == DocumentationContentType.Heading)
                    {
                        AddPendingListTable();
                    }
                    // A list of nested objects recurses one level deeper for each element,
                    // skipping elements with null Values; an empty list is skipped, and a single
                    // nested object recurses at the same level.
                    if (v.Value is List<DocumentationObject>)
                    {
                        List<DocumentationObject> lDO = (List<DocumentationObject>)v.Value;
                        if (lDO.Count == 0)
                        {
                            continue;
                        }
                        foreach (DocumentationObject vDO in lDO)
                        {
                            if (vDO.Values != null)
                            {
                                CreateDocumentationObject(vDO, level + 1);
                            }
                        }
                    }
                    else if (v.Value is DocumentationObject)
                    {
                        CreateDocumentationObject(v.Value as DocumentationObject, level);
                    }
                    else
                    {    
                        // List values make their chapter heading inside CreateTableList, once per
                        // table, so the general heading step is skipped for them.
                        if (v.Format.ContentType != DocumentationContentType.List)
                        {
                            SetRegionAndIndex(v, level);
                        }
                        // The translation prefix is applied before any builder runs, so every
                        // builder sees the prefixed value.
                        TranslateValue(v);
                        if (v.Format.ContentType == DocumentationContentType.Table)
                        {
                            CreateTable(v);
                        }
                        else if (v.Format.ContentType == DocumentationContentType.Enumeration)
                        {
                            CreateEnumartion(v);
                        }
                        else if (v.Format.ContentType == DocumentationContentType.List)
                        {
                            CreateTableList(v, level);
                        }
                        else if (v.Format.ContentType == DocumentationContentType.Paragraph)
                        {
                            CreateParagraph(v, level);
                        }
                    }
                }
            }           
        }

        /// <summary>
        /// creates a paragraph
        /// </summary>
        /// <param name="dv"></param>
        /// <param name="level"></param>
        private void CreateParagraph(DocumentationValue dv, int level)
        {
            // A null value draws nothing.
            if (dv.Value != null)
            {
                TranslateString(dv);
                PdfFormattedContent fc;
                // With a head string the text reads "Head: Value" with both parts translated, e.g.
                // head Path and value C:\x give "Path: C:\x" when neither is a resource key.
                if (!string.IsNullOrEmpty(dv.Format.HeadStringBeforeValue))
                {
                    fc = new PdfFormattedContent(ParseString(dv.Format.HeadStringBeforeValue) + ": " + ParseString(dv.Value.ToString()));
                }
                else
                {
                    fc = new PdfFormattedContent(ParseString(dv.Value.ToString()));
                }
                LoadFormattedContent(fc, new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 12));
                // A positive LeftAlign indents the paragraph by that amount.
                if (dv.Format.LeftAlign > 0)
                {
                    SetLeftAlign(dv, fc);
                }                
                //test if the string is a path, if the path is linked with the actual document 
                if (dv.Format.DetectLinked)
                {
                    char[] c = new char[2] { ' ', ',' };
                    string[] sValues = dv.Value.ToString().Split(c, StringSplitOptions.RemoveEmptyEntries);
                    string valueKey = "";
                    sValues = dv.Value.ToString().Split(c, StringSplitOptions.RemoveEmptyEntries);
                    valueKey = sValues.Last().Trim(new char[2] { '(', ')' });

                    PdfGoToAction pga = new PdfGoToAction();
                    PdfNamedDestination pndVersion = new PdfNamedDestination();
                    pndVersion.Name = valueKey;
                    pga.Destination = pndVersion;
                    fc.Paragraphs[0].Blocks[0].Action = pga;
                    (fc.Paragraphs[0].Blocks[0] as PdfFormattedTextBlock).Font = _standardFont;
                    (fc.Paragraphs[0].Blocks[0] as PdfFormattedTextBlock).TextColor = new PdfBrush(PdfRgbColor.DarkBlue);
                }
                PdfFlowTextContent fct = new PdfFlowTextContent(fc);
                _pdf.AddContent(fct);
            }
        }

        /// <summary>
        /// set the left align of the formatted content
        /// </summary>
        /// <param name="dv"></param>
        ///  <param name="fc"></param>
        private void SetLeftAlign(DocumentationValue dv, PdfFormattedContent fc)
        {
            // Only the first paragraph is indented; the builders here create single-paragraph
            // content.
            fc.Paragraphs[0].LeftIndentation = dv.Format.LeftAlign;
        }

        /// <summary>
        /// set the left align of the PdfFlowTableContent of dv is enumeration
        /// </summary>
        /// <param name="dv"></param>
        /// <param name="ptc"></param>
        private void SetLeftAlign(DocumentationValue dv, PdfFlowTableContent ptc)
        {
            // The outer margin shifts the whole table, both columns together.
            ptc.OuterMargins.Left = dv.Format.LeftAlign;
        }

        /// <summary>
        /// translate a value
        /// </summary>
        /// <param name="dv"></param>
        private void TranslateValue(DocumentationValue dv)
        {
            // A non-empty TranslateString is a key prefix: prefix State. and value On give
            // "State.On", which the builders later pass to ParseString. If that key already
            // translates to exactly True or False, the value becomes that word so that
            // CheckTrueOrFalse turns it into a yes or no icon.
            if (dv.Value != null)
            {
                if (!string.IsNullOrEmpty(dv.Format.TranslateString))
                {
                    dv.Value = dv.Format.TranslateString + dv.Value.ToString();
                    //Change type of formatted true false                 
                    if (ParseString(dv.Value.ToString()) == "True")
                    {
                        dv.Value = "True";
                    }
                    else if (ParseString(dv.Value.ToString()) == "False")
                    {
                        dv.Value = "False";
                    }
                }
            }
        }

        /// <summary>
        /// create Tableslist.
        /// <remarks>You need at leat one paragraph between two tableslist</remarks>
        /// </summary>
        /// <param name="dv"></param>
        private void CreateTableList(DocumentationValue dv, int level)
        {
            PdfFormattedContent fc = new PdfFormattedContent(string.Empty);
            PdfFlowTextContent fct = new PdfFlowTextContent(fc);
            fct.OuterMargins.Top = 10;

            // Convert.ToString of a null object gives an empty string, so the ToString calls below
            // do not fail on a missing value.
            if (dv.Value == null)
            {
                dv.Value = Convert.ToString(dv.Value);
            }
            // _firstItem limits the category line and the chapter heading to the first value of a
            // list table. Because a drawn category already sets it, a value with both a category
            // and an index flag shows only the category; AddPendingListTable clears it for the
            // next table.
            if (!string.IsNullOrEmpty(dv.Format.Category))
            {
                if (!_firstItem)
                {
                    HasCategory(dv);
                    // show only one category
                    _firstItem = true;
                }
            }
            if (dv.Format.HeadIndex || dv.Format.SubIndex)
            {
                if (!_firstItem)
                {
                    SetRegionAndIndex(dv, level);
                    // show only one chapter
                    _firstItem = true;
                }
            }
            
            // Values are masked and marked before translation, so a censored True becomes
            // "********" and shows no icon.
            dv.Value = FilterPassword(dv.Format.CensorValue, dv.Value.ToString());
            dv.Value = RemovePasswordCs(dv.Value.ToString(), dv.Format.ValueType);
            CheckTrueOrFalse(dv);
            TranslateString(dv);
            
            // A value with TableHeads opens a row object. Its comma list, e.g. "Name,Type,Active",
            // gives a three-column table whose head row holds each translated name; the table is
            // created only while none is pending, so later head values reuse the first table's
            // columns.
            if (!string.IsNullOrEmpty(dv.Format.TableHeads))
            {
                // The head value opens each row's object, so values still buffered from members
                // without a list of their own do not join its row.
                _dvRow = new List<DocumentationValue>();
                //only one head must be there
                if (_ptc == null)
                {
                    PdfFlowTableRow row = new PdfFlowTableRow();
                    // split string
                    string strColumnHeads = dv.Format.TableHeads;
                    _tableHeads = strColumnHeads.Split(',');
                    // build the table
                    _ptc = new PdfFlowTableContent(columnCount: _tableHeads.Count());
                    _ptc.Border = new PdfPen(new PdfRgbColor(61,61,61), 1);
                    foreach (string s in _tableHeads)
                    {
                        PdfFlowTableStringCell pftsc = new PdfFlowTableStringCell();
                        pftsc.Content = ParseString(s);
                        LoadGeneralCell(pftsc, new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 12));
                        row.Cells.Add(pftsc);
                    }
                    _ptc.Rows.Add(row);
                }
            }
                //if the value is normal
            else
            {
                //add the row without calculating the size
                _dvRow.Add(dv);
                //if it is the last item
                if (dv.Format.LastItem)
                {
                    // zx counts only values that carry a ColumnWidth, so the n-th such value sets
                    // column n, not the column at its own position; e.g. values without width,
                    // width 30 and width 40 set column 0 to 30 and column 1 to 40. A head value
                    // must have created _ptc before this point.
                    int zx = 0;
                    PdfFlowTableRow row = new PdfFlowTableRow();
                    row.MinHeight = 20;
                    foreach (DocumentationValue actdv in _dvRow)
                    {
                        //Width recognition
                        if (actdv.Format.ColumnWidth > 0)
                        {
                            _ptc.Columns[zx].Width = actdv.Format.ColumnWidth;
                            zx++;
                        }
                        // if valueType is string
                        if (actdv.Format.ValueType == DocumentationValueType.String)
                        {
                            PdfFlowTableStringCell pftsc = new PdfFlowTableStringCell();
                            pftsc.Content = ParseString(actdv.Value.ToString());
                            LoadGeneralCell(pftsc, _standardFont);
                            row.Cells.Add(pftsc);
                        }
                        // if valueType is file
                        else if (actdv.Format.ValueType == DocumentationValueType.File)
                        {
                            if (!string.IsNullOrEmpty(actdv.Value.ToString()))
                            {
                                // A yes/no value, marked by CheckTrueOrFalse when the value was
                                // stored, is shown as an icon. Any other file value is decoded
                                // as a Base64 image.
                                if (actdv.Value.ToString() == "True" || actdv.Value.ToString() == "False")
                                {
                                    if (actdv.Value.ToString() == "True")
                                    {
                                        PdfFlowTableImageCell pftic = new PdfFlowTableImageCell(_yesPdfBmpImage);
                                        LoadImageCell(pftic, _yesPdfBmpImage, PdfGraphicAlign.Center);
                                        row.Cells.Add(pftic);
                                    }
                                    else
                                    {
                                        PdfFlowTableImageCell pftic = new PdfFlowTableImageCell(_noPdfBmpImage);
                                        LoadImageCell(pftic, _yesPdfBmpImage, PdfGraphicAlign.Center);
                                        row.Cells.Add(pftic);
                                    }
                                    // The flags from the last CheckTrueOrFalse are cleared once a
                                    // yes/no cell of the row is rendered.
                                    _trueIcon = false;
                                    _falseIcon = false;
                                }
                                else
                                {
                                    // Any other non-empty File value is decoded as Base64 image
                                    // data and shown at its own size.
                                    MemoryStream ms = SaveByteArrayAsImage(actdv.Value.ToString());
                                    if (ms != null)
                                    {
                                        ms.Position = 0;
                                        PdfImage pi = PdfImage.Load(ms);
                                        PdfFlowTableImageCell pftic = new PdfFlowTableImageCell(pi);
                                        LoadImageCell(pftic, pi, PdfGraphicAlign.Center);
                                        row.Cells.Add(pftic);
                                    }
                                }
                            }
                            else
                            {
                                // An empty File value becomes an empty text cell, keeping the
                                // column position.
                                PdfFlowTableStringCell pftsc = new PdfFlowTableStringCell();
                                pftsc.Content = actdv.Value.ToString();
                                LoadGeneralCell(pftsc, _standardFont);
                                row.Cells.Add(pftsc);
                            }
                            
                        }
                    }
                    //add the row
                    _listValueRow.Add(row);
                    _dvRow = new List<DocumentationValue>();
                }
            }
        }

        /// <summary>
        /// load the image into the tablecell
        /// </summary>
        /// <param name="imageCell"></param>
        /// <param name="pdfImage"></param>
        private void LoadImageCell(PdfFlowTableImageCell imageCell, PdfImage pdfImage, PdfGraphicAlign horizontalAlign)
        {
            // The cell is sized to the image's own width and height and centred vertically; a null
            // image leaves the cell as it is.
            if (pdfImage != null)
            {
                imageCell.ImageHeight = pdfImage.Height;
                imageCell.ImageWidth = pdfImage.Width;
                imageCell.HorizontalAlign = horizontalAlign;
                imageCell.VerticalAlign = PdfGraphicAlign.Center;
            }
        }

        /// <summary>
        /// load general cell configuration
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="font"></param>
        private void LoadGeneralCell(PdfFlowTableStringCell cell, PdfStandardFont font)
        {
            // Shared text-cell style: the given font, wrapping that also breaks long words, inner
            // margins of 4 on top and 3 on the left, dark grey text, top-left alignment.
            cell.Font = font;
            cell.Multiline = true;
            cell.ForceLongWordsWrap = true;
            cell.InnerMargins.Top = 4;
            cell.InnerMargins.Left = 3;
            cell.Color = _cyravikBlackColor;
            cell.HorizontalAlign = PdfGraphicAlign.Near;
            cell.VerticalAlign = PdfGraphicAlign.Near;
        }

        /// <summary>
        /// PageCreated event set tag for the format page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _pdf_PageCreated(object sender, PdfFlowPageEventArgs e)
        {
            //Recognition if landscape or portrait format for page
            if (_landscapeFormat)
            {
                // 612 by 792 is US Letter with width and height swapped, i.e. a landscape page.
                e.Page.Height = 612;
                e.Page.Width = 792;
            }
        }

        /// <summary>
        /// Event when page is finished
        /// </summary>
        private void _pdf_PageCompleted(object sender, PdfFlowPageEventArgs e)
        {
            _currentPage++;
            PdfFlowDocument flowdoc = (PdfFlowDocument)sender;
            // Only the first table of MainHeader and MainFooter is edited; these are the same
            // objects registered for even pages, so the change covers both.
            PdfFlowTableContent headerTable = flowdoc.HeadersFooters.MainHeader.Content[0] as PdfFlowTableContent;            
            LoadMainHeaderConfig(headerTable);
            // During the body pass the header shows _cfgName and the footer the page count, e.g.
            // the fifth completed page writes "5". Once GenerateIndex has set _stopFooter, the
            // number is blanked and the header shows the translated contents title.
            if (!_stopFooter)
            {
                (headerTable.Rows[0].Cells[0] as PdfFlowTableStringCell).Content = String.Format(_cfgName);
                PdfFlowTableContent footerTable = flowdoc.HeadersFooters.MainFooter.Content[0] as PdfFlowTableContent;
                (footerTable.Rows[0].Cells[1] as PdfFlowTableStringCell).Content = String.Format("{0}",_currentPage);
                (footerTable.Rows[0].Cells[1] as PdfFlowTableStringCell).Color = new PdfBrush(PdfRgbColor.White);
                (footerTable.Rows[0].Cells[1] as PdfFlowTableStringCell).InnerMargins.Right = 36;
            }
            else
            {
                PdfFlowTableContent footerTable = flowdoc.HeadersFooters.MainFooter.Content[0] as PdfFlowTableContent;
                (footerTable.Rows[0].Cells[1] as PdfFlowTableStringCell).Content = String.Format("", "");
                (headerTable.Rows[0].Cells[0] as PdfFlowTableStringCell).Content = String.Format(_resGeneralTemplate.GetString("TableOfContent", ci));
            }

            
        }

        /// <summary>
        /// Styles the header text white, Helvetica 24, left aligned and vertically centred with a
        /// 36-point left margin; it is applied again for each completed page.
        /// </summary>
        private void LoadMainHeaderConfig(PdfFlowTableContent mainHeaderTable)
        {
            ((mainHeaderTable.Rows[0].Cells[0] as PdfFlowTableStringCell)).Color = new PdfBrush(PdfRgbColor.White);
            (mainHeaderTable.Rows[0].Cells[0] as PdfFlowTableStringCell).HorizontalAlign = PdfGraphicAlign.Near;
            (mainHeaderTable.Rows[0].Cells[0] as PdfFlowTableStringCell).VerticalAlign = PdfGraphicAlign.Center;
            (mainHeaderTable.Rows[0].Cells[0] as PdfFlowTableStringCell).Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 24);
            (mainHeaderTable.Rows[0].Cells[0] as PdfFlowTableStringCell).InnerMargins.Left = 36;
        }

        /// <summary>
        /// method to handle the region config to create an TOC
        /// </summary>
        private void CreateRegionTOC(DocumentationRegionAttribute region, int level)
        {
            // Only regions with CreateIndex produce a heading. The first one follows the
            // title-page break without a new page, and every later one starts a new page, because
            // _ignoreFirstStartNewPage is set after the first heading.
            if (region != null)
            {
                if (region.CreateIndex)
                {
                    if (_ignoreFirstStartNewPage)
                    {
                        _pdf.StartNewPage();
                    }
                    PdfFormattedContent fc = new PdfFormattedContent(ParseString(region.Title));
                    fc.Paragraphs[0].HorizontalAlign = PdfStringHorizontalAlign.Left;
                    fc.Paragraphs[0].SpacingAfter = 20;
                    fc.Paragraphs[0].SpacingBefore = 5;
                    ((PdfFormattedTextBlock)fc.Paragraphs[0].Blocks[0]).Font = new PdfStandardFont(_headingFont);
                    ((PdfFormattedTextBlock)fc.Paragraphs[0].Blocks[0]).TextColor = _cyravikBlackColor;
                    PdfFlowHeadingContent pfhc = new PdfFlowHeadingContent(fc);
                    pfhc.AutoNumber = autoNumber;
                    // TopLevel lifts the heading one level, e.g. level 2 becomes heading level 1.
                    if (region.TopLevel)
                    {
                        pfhc.Level = level - 1;
                    }
                    else
                    {
                        pfhc.Level = level;
                    }
                    _pdf.AddContent(pfhc);
                    _ignoreFirstStartNewPage = true;
                }
            }
        }

        /// <summary>
        /// set region and subitems as toc item
        /// </summary>
        /// <param name="dv"></param>
        private void SetRegionAndIndex(DocumentationValue dv, int level)
        {
            // A null format or value, or DocumentationHideList, produces no heading.
            if ((dv.Format != null) && (dv.Value != null))
            {
                if (!dv.Format.DocumentationHideList)
                {
                    // A SubIndex value is a heading one level below the current one, and AddLvl
                    // adds further depth, e.g. level 2 with AddLvl 1 gives heading level 4;
                    // StartNewPage breaks the page before it every time it is set.
                    if (dv.Format.SubIndex)
                    {
                        if (dv.Format.StartNewPage)
                        {
                            _pdf.StartNewPage();
                        }
                        PdfFormattedContent fc;
                        if (!string.IsNullOrEmpty(dv.Format.HeadStringBeforeValue))
                        {
                            fc = new PdfFormattedContent(ParseString(dv.Format.HeadStringBeforeValue) + ": " + ParseString(dv.Value.ToString()));
                        }
                        else
                        {
                            fc = new PdfFormattedContent(ParseString(dv.Value.ToString()));
                        }
                        LoadFormattedContent(fc, new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 15));
                        PdfFlowHeadingContent pfhc = new PdfFlowHeadingContent(fc);
                        if (dv.Format.AddLvl > 0)
                        {
                            pfhc.Level = ((level + 1) + dv.Format.AddLvl);
                            level--;
                        }
                        else
                        {
                            pfhc.Level = level + 1;
                        }                        
                        pfhc.AutoNumber = autoNumber;
                        _pdf.AddContent(pfhc);
                    }
                    else if (dv.Format.HeadIndex)
                    {
                        // HeadIndex headings use the current level. The first one never breaks the
                        // page; later ones break it only when StartNewPage is set.
                        if (_ignoreHeadFirstStartNewPage)
                        {
                            if (dv.Format.StartNewPage)
                            {
                                _pdf.StartNewPage();
                            }
                        }
                        PdfFormattedContent fc;
                        if (!string.IsNullOrEmpty(dv.Format.HeadStringBeforeValue))
                        {
                            fc = new PdfFormattedContent(ParseString(dv.Format.HeadStringBeforeValue) + ": " + ParseString(dv.Value.ToString()));
                        }
                        else
                        {
                            fc = new PdfFormattedContent(ParseString(dv.Value.ToString()));
                        }
                        LoadFormattedContent(fc, _headingFont);
                       
                        PdfFlowHeadingContent pfhc = new PdfFlowHeadingContent(fc);
                        pfhc.Level = level;
                        pfhc.AutoNumber = autoNumber;                        
                        _pdf.AddContent(pfhc);
                        _ignoreHeadFirstStartNewPage = true;
                    }
                    else
                    {
                        // A value with neither index flag gets no heading.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Styles the single paragraph as a left-aligned heading line with 20 points before and 5
        /// after, in the given font and the dark grey colour.
        /// </summary>
        private void LoadFormattedContent(PdfFormattedContent fc, PdfStandardFont font)
        {
            fc.Paragraphs[0].HorizontalAlign = PdfStringHorizontalAlign.Left;
            fc.Paragraphs[0].SpacingAfter = 5;
            fc.Paragraphs[0].SpacingBefore = 20;
            ((PdfFormattedTextBlock)fc.Paragraphs[0].Blocks[0]).Font = new PdfStandardFont(font);
            ((PdfFormattedTextBlock)fc.Paragraphs[0].Blocks[0]).TextColor = _cyravikBlackColor;
        }

        /// <summary>
        /// create the table
        /// </summary>
        /// <param name="dv"></param>
        private void CreateTable(DocumentationValue dv)
        {
            // A null or empty value adds no table; ShowEmptyValue only turns a null value into an
            // empty string here.
            if ((dv.Value == null) || (string.IsNullOrEmpty(dv.Value.ToString())))
            {
                if (dv.Format.ShowEmptyValue)
                {
                    dv.Value = Convert.ToString(dv.Value);
                }
            }
            else
            {
                // Masking runs before CheckTrueOrFalse, so a censored boolean shows asterisks
                // instead of an icon.
                dv.Value = FilterPassword(dv.Format.CensorValue, dv.Value.ToString());
                dv.Value = RemovePasswordCs(dv.Value.ToString(), dv.Format.ValueType);
                StartNewTable(dv.Format.StartNewTable);
                HasCategory(dv);
                CheckTrueOrFalse(dv);
                TranslateString(dv);
                // Each value is its own two-column table with widths 35 and 65, so consecutive
                // values stack as separate one-row tables; StartNewTable puts an empty paragraph
                // between them when requested.
                PdfFlowTableContent pftc = new PdfFlowTableContent(columnCount: 2);
                pftc.Border = new PdfPen(new PdfRgbColor(61,61,61), 1);
                pftc.Columns[0].Width = 35;
                pftc.Columns[1].Width = 65;
                PdfFlowTableRow row = pftc.Rows.AddRowWithCells(ParseString(dv.Name), ParseString(dv.Value.ToString()));
                LoadGeneralCell(row.Cells[0] as PdfFlowTableStringCell, _standardFont);
                row.MinHeight = 20;
                //If value type is base 64
                if (dv.Format.ValueType == DocumentationValueType.Base64 && dv.Format.WrapRow)
                {
                    if (!string.IsNullOrEmpty(dv.Value.ToString()))
                    {
                        row.Cells[0].ColSpan = 100;
                        row.Cells[0].HorizontalAlign = PdfGraphicAlign.Center;
                        PdfFlowTableRow row1 = row.Table.Rows.AddRowWithCells(ParseString(dv.Value.ToString()));
                        LoadGeneralCell(row1.Cells[0] as PdfFlowTableStringCell, _xmlFont);
                        row1.Cells[0].ColSpan = 100;
                    }
                    else
                    {
                        // A null table is skipped by the add step at the end of the method.
                        pftc = null;
                    }
                }
                    //Loads table 
                else if (dv.Format.ValueType == DocumentationValueType.Base64 || dv.Format.ValueType == DocumentationValueType.XML || dv.Format.ValueType == DocumentationValueType.ConnectionString)
                {
                    LoadGeneralCell(row.Cells[1] as PdfFlowTableStringCell, _xmlFont);
                }
                else if (dv.Format.ValueType == DocumentationValueType.File)
                {
                    if (!string.IsNullOrEmpty(dv.Value.ToString()))
                    {
                        // The icon flags set by CheckTrueOrFalse just above select the yes or no
                        // image, and both are cleared once used; any other non-empty value is
                        // decoded as a Base64 image that replaces the text cell.
                        if (_trueIcon || _falseIcon)
                        {
                            if (_trueIcon)
                            {
                                PdfFlowTableImageCell pftic = new PdfFlowTableImageCell(_yesPdfBmpImage);
                                LoadImageCell(pftic, _yesPdfBmpImage, PdfGraphicAlign.Near);
                                row.Cells[1] = pftic;
                            }
                            else
                            {
                                PdfFlowTableImageCell pftic = new PdfFlowTableImageCell(_noPdfBmpImage);
                                LoadImageCell(pftic, _noPdfBmpImage, PdfGraphicAlign.Near);
                                row.Cells[1] = pftic;
                            }
                            _trueIcon = false;
                            _falseIcon = false;
                        }
                        else
                        {
                            MemoryStream ms = SaveByteArrayAsImage(dv.Value.ToString());
                            if (ms != null)
                            {
                                ms.Position = 0;
                                PdfImage pi = PdfImage.Load(ms);
                                PdfFlowTableImageCell pftic = new PdfFlowTableImageCell(pi);
                                LoadImageCell(pftic, pi, PdfGraphicAlign.Near);
                                row.Cells[1] = pftic;
                            }
                        }
                    }
                    else
                    {
                        // An empty File value keeps its text cell with the standard style.
                        LoadGeneralCell(row.Cells[1] as PdfFlowTableStringCell, _standardFont);
                    }
                }
                else
                {
                    LoadGeneralCell(row.Cells[1] as PdfFlowTableStringCell, _standardFont);
                }
                //do not overwrite settings
                if (pftc != null)
                {
                    _pdf.AddContent(pftc);
                }
            }
        }

        private void TranslateString(DocumentationValue dv)
        {
            // With SplitString, a value of two or more pieces (split on spaces and commas) is
            // rebuilt with each piece translated and joined by ", ", e.g. "Read Edit" gives the
            // two translations separated by a comma; a single piece is left as it is here.
            if (dv.Format.SplitString)
            {
                char[] c = new char[2] { ' ', ',' };
                string[] sValues = dv.Value.ToString().Split(c, StringSplitOptions.RemoveEmptyEntries);
                string valueString = "";
                if (sValues.Count() > 1)
                {
                    for (int i = 0; i < sValues.Count(); i++)
                    {
                        string value1 = ParseString(sValues[i]);
                        if (i != sValues.Count() - 1)
                        {
                            valueString += value1 + ", ";
                        }
                        else
                        {
                            valueString += value1;
                        }
                    }
                    dv.Value = valueString;
                }
            }
        }

        private DocumentationValue CheckTrueOrFalse(DocumentationValue dv)
        {
            // Exactly True or False switches the value type to File and sets the matching icon
            // flag; the image itself is chosen later by the builder that reads the flags. The same
            // object is returned.
            if (dv.Value.ToString() == "True" || dv.Value.ToString() == "False")
            {
                dv.Format.ValueType = DocumentationValueType.File;
                if (dv.Value.ToString() == "True")
                {
                    _trueIcon = true;
                    return dv;
                }
                else
                {
                    _falseIcon = true;
                    return dv;
                }                
            }
            return dv;
        }

        private void HasCategory(DocumentationValue dv)
        {
            // Draws the category as a bold 15 line with 20 points before and 5 after. CreateTable
            // and CreateEnumartion call it for every value that has a category, while
            // CreateTableList draws it once per table.
            if (!string.IsNullOrEmpty(dv.Format.Category))
            {
                PdfFormattedContent fc = new PdfFormattedContent(ParseString(dv.Format.Category));
                fc.Paragraphs[0].HorizontalAlign = PdfStringHorizontalAlign.Left;
                fc.Paragraphs[0].SpacingAfter = 5;
                fc.Paragraphs[0].SpacingBefore = 20;
                ((PdfFormattedTextBlock)fc.Paragraphs[0].Blocks[0]).Font = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 15);
                ((PdfFormattedTextBlock)fc.Paragraphs[0].Blocks[0]).TextColor = _cyravikBlackColor;
                PdfFlowTextContent fct = new PdfFlowTextContent(fc);
                _pdf.AddContent(fct);
            }
        }

        /// <summary>
        /// split the tables
        /// </summary>
        /// <param name="b"></param>
        private void StartNewTable(bool b)
        {
            // An empty paragraph separates this table from the one before it.
            if (b)
            {
                PdfFormattedContent fc = new PdfFormattedContent("");
                PdfFlowTextContent fct = new PdfFlowTextContent(fc);
                _pdf.AddContent(fct);
            }
        }

        /// <summary>
        /// create the enumeration
        /// </summary>
        /// <param name="dv"></param>
        private void CreateEnumartion(DocumentationValue dv)
        {
            // AddToList values are only collected for the rule legend and are not drawn;
            // Convert.ToInt32 needs a numeric value, e.g. "42" is stored as 42.
            if (dv.Format.AddToList)
            {
                _savedList.Add(Convert.ToInt32(dv.Value));
            }
            else if ((dv.Value == null) || (string.IsNullOrEmpty(dv.Value.ToString())))
            {
                // An empty value draws no row; only the requested space after it is added.
                if (dv.Format.ShowEmptyValue)
                {
                    dv.Value = Convert.ToString(dv.Value);
                }
                SpaceAfter(dv);
            }
            else
            {
                // Here translation runs before masking, and the category is drawn for every value.
                HasCategory(dv);
                TranslateString(dv);
                dv.Value = FilterPassword(dv.Format.CensorValue, dv.Value.ToString());
                dv.Value = RemovePasswordCs(dv.Value.ToString(), dv.Format.ValueType);
                CheckTrueOrFalse(dv);
                if (dv.Format.ValueType == DocumentationValueType.String)
                {
                    // Text values become a two-column table with widths 40 and 60, labelled "Name:
                    // ".
                    PdfFlowTableContent pftc = new PdfFlowTableContent(columnCount: 2);
                    pftc.Columns[0].Width = 40;
                    pftc.Columns[1].Width = 60;
                    PdfFlowTableRow rows = new PdfFlowTableRow();
                    string[] sValues = new string[0];
                    char[] c = new char[2] { ' ', ',' };
                    // With SplitString the translated value is compared with each translated
                    // access label to choose the link colour. An unknown text links to its last
                    // word without parentheses and is shown in dark blue; the link targets the
                    // legend table whose DestinationName is the same text.
                    if (dv.Format.SplitString)
                    {
                        rows = pftc.Rows.AddRowWithCells(ParseString(dv.Name) + ": ", "");
                        string value = ParseString(dv.Value.ToString());                        
                        PdfBrush pb = new PdfBrush();
                        if (value == ParseString("Fullaccess"))
                        {
                            pb.Color = PdfRgbColor.Green;
                        }
                        else if (value == ParseString("Shareaccess"))
                        {
                            pb.Color = PdfRgbColor.Blue;
                        }
                        else if (value == ParseString("Fullaccess/Nodelete"))
                        {
                            pb.Color = PdfRgbColor.DarkOliveGreen;
                        }
                        else if (value == ParseString("RestrictedRead"))
                        {
                            pb.Color = new PdfRgbColor(215, 209, 39);
                        }
                        else if (value == ParseString("Read"))
                        {
                            pb.Color = PdfRgbColor.YellowGreen;
                        }
                        else if (value == ParseString("NoAccess"))
                        {
                            pb.Color = PdfRgbColor.IndianRed;
                        }
                        else
                        {
                            sValues = value.Split(c, StringSplitOptions.RemoveEmptyEntries);
                            value = sValues.Last().Trim(new char[2] { '(', ')' });
                            pb.Color = PdfRgbColor.DarkBlue;
                        }
                        PdfFormattedContent fc = new PdfFormattedContent(ParseString(dv.Value.ToString()));
                        PdfGoToAction pga = new PdfGoToAction();
                        PdfNamedDestination pndVersion = new PdfNamedDestination();
                        pndVersion.Name = value;
                        pga.Destination = pndVersion;
                        fc.Paragraphs[0].Blocks[0].Action = pga;
                        (fc.Paragraphs[0].Blocks[0] as PdfFormattedTextBlock).Font = _standardFont;
                        (fc.Paragraphs[0].Blocks[0] as PdfFormattedTextBlock).TextColor = pb;
                        PdfFlowTextContent fct = new PdfFlowTextContent(fc);
                        // The linked text sits in a composite cell given the same margins and
                        // alignment that LoadGeneralCell gives text cells.
                        PdfFlowTableCompositeCell compositeCell = new PdfFlowTableCompositeCell();
                        compositeCell.InnerMargins.Top = 4;
                        compositeCell.InnerMargins.Left = 3;
                        compositeCell.HorizontalAlign = PdfGraphicAlign.Near;
                        compositeCell.VerticalAlign = PdfGraphicAlign.Near;
                        compositeCell.Content.Add(fct);
                        rows.Cells[1] = compositeCell;
                    }
                    else if (dv.Format.SetLinked)
                    {
                        // The table itself becomes a named destination under the raw value, so a
                        // DetectLinked paragraph whose last word equals that value links here.
                        pftc.DestinationName = dv.Value.ToString();
                        rows = pftc.Rows.AddRowWithCells(ParseString(dv.Name) + ": ", ParseString(dv.Value.ToString()));
                        LoadGeneralCell(rows.Cells[1] as PdfFlowTableStringCell, _standardFont);
                    }
                    else
                    {
                        rows = pftc.Rows.AddRowWithCells(ParseString(dv.Name) + ": ", ParseString(dv.Value.ToString()));
                        LoadGeneralCell(rows.Cells[1] as PdfFlowTableStringCell, _standardFont);
                    }
                    LoadGeneralCell(rows.Cells[0] as PdfFlowTableStringCell, _standardFont);

                    // set only for enum!!
                    if (dv.Format.LeftAlign > 0)
                    {
                        SetLeftAlign(dv, pftc);
                    }
                    rows.MinHeight = 20;
                    _pdf.AddContent(pftc);                    
                }
                else if (dv.Format.ValueType == DocumentationValueType.File)
                {
                    PdfImage pi = null;
                    // The icon flags choose the yes or no image and are then cleared; otherwise
                    // the value is decoded as a Base64 image. If no image is made, pi stays null
                    // and LoadImageCell leaves the cell unsized.
                    if (_trueIcon || _falseIcon)
                    {
                        if (_trueIcon)
                        {
                            pi = _yesPdfBmpImage;
                        }
                        else
                        {
                            pi = _noPdfBmpImage;
                        }
                        _trueIcon = false;
                        _falseIcon = false;
                    }
                    else
                    {
                        MemoryStream ms = SaveByteArrayAsImage(dv.Value.ToString());
                        if (ms != null)
                        {
                            ms.Position = 0;
                            pi = PdfImage.Load(ms);
                        }
                    }
                    PdfFlowTableImageCell pftic = new PdfFlowTableImageCell(pi);
                    PdfFlowTableContent pftc = new PdfFlowTableContent(columnCount: 2);
                    pftc.Columns[0].Width = 40;
                    pftc.Columns[1].Width = 60;
                    PdfFlowTableRow r = pftc.Rows.AddRowWithCells(ParseString(dv.Name) + ": ", "");
                    LoadGeneralCell(r.Cells[0] as PdfFlowTableStringCell, _standardFont);
                    LoadImageCell(pftic, pi, PdfGraphicAlign.Near);
                    r.Cells[1] = pftic;
                    r.Cells[1].HorizontalAlign = PdfGraphicAlign.Near;
                    r.Cells[1].VerticalAlign = PdfGraphicAlign.Near;
                    r.MinHeight = 20;
                    if (dv.Format.LeftAlign > 0)
                    {
                        SetLeftAlign(dv, pftc);
                    }
                    _pdf.AddContent(pftc);
                }
                // The spacing is added after text and image rows alike.
                SpaceAfter(dv);
            }
        }

        /// <summary>
        /// add a space after the block
        /// </summary>
        /// <param name="dv"></param>
        private void SpaceAfter(DocumentationValue dv)
        {
            // A positive SpaceAfter adds an empty paragraph whose SpacingAfter equals that amount;
            // zero or less adds nothing.
            if (dv.Format.SpaceAfter > 0)
            {
                PdfFormattedContent fc = new PdfFormattedContent("");
                fc.Paragraphs[0].SpacingAfter = dv.Format.SpaceAfter;
                PdfFlowTextContent fct = new PdfFlowTextContent(fc);
                _pdf.AddContent(fct);
            }
        }

        /// <summary>
        /// translate base64string to image
        /// </summary>
        /// <param name="base64String"></param>
        private MemoryStream SaveByteArrayAsImage(string base64String)
        {
            // Convert.FromBase64String throws FormatException on text that is not Base64. Any
            // image GDI+ can read is re-encoded as PNG, and the returned stream is left at its
            // end, which is why callers rewind it before PdfImage.Load.
            byte[] imgByte = Convert.FromBase64String(base64String);
            if (imgByte != null)
            {
                Image image;
                using (MemoryStream imgMs = new MemoryStream(imgByte))
                {
                    // GDI+ images normally need their source stream kept open, so the image is
                    // saved again while that stream is still open.
                    image = Image.FromStream(imgMs);
                    MemoryStream ms = new MemoryStream();
                    image.Save(ms, ImageFormat.Png);
                    return ms;
                }
            }
            return null;
        }

        /// <summary>
        /// check value if password
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string FilterPassword(bool b, string value)
        {
            // When censoring, an empty or null value becomes a single space and any other value is
            // replaced as a whole by eight asterisks, e.g. "secret" gives "********"; without the
            // flag the value is returned unchanged.
            if (b)
            {
                if (string.IsNullOrEmpty(value))
                {
                    string pw = " ";
                    return pw;
                }
                else
                {
                    string valuewithoutpw = value;
                    valuewithoutpw = valuewithoutpw.Replace(value, "********");
                    return valuewithoutpw;
                }
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Method to remove password
        /// </summary>
        /// <param name="value"></param>
        /// <param name="dvt"></param>
        /// <returns></returns>
        public string RemovePasswordCs(string value, DocumentationValueType dvt)
        {
            // Only ConnectionString values are changed, and text the builder cannot parse is
            // returned unchanged. Parsed text is rebuilt by the builder even when no password key
            // is present, so its form can differ from the input. The first of pw, password and pwd
            // found, in that order, is masked.
            if (dvt == DocumentationValueType.ConnectionString)
            {
                if (!IsConnectionString(value))
                {
                    return value;
                }
                else
                {
                    DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                    builder.ConnectionString = value;
                    if (builder.ContainsKey("pw"))
                    {
                        builder["pw"] = "*********";
                        return builder.ConnectionString;
                    }
                    else if (builder.ContainsKey("password"))
                    {
                        builder["password"] = "*********";
                        return builder.ConnectionString;
                    }
                    else if (builder.ContainsKey("pwd"))
                    {
                        builder["pwd"] = "*********";
                        return builder.ConnectionString;
                    }
                    return builder.ConnectionString;
                }
            }
            return value;
        }

        /// <summary>
        /// check if string is connectionstring
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool IsConnectionString(string value)
        {
            // Validity only means DbConnectionStringBuilder accepted the key=value syntax; no
            // connection is opened, and empty or null text counts as invalid.
            bool validCS = false; // Assume it's not valid, until we can prove otherwise.
            // No point going any further if value is empty.
            if (!String.IsNullOrEmpty(value))
            {
                try
                {
                    // Pass the connection string to an ADO.NET object so that it can try to parse it. 
                    DbConnectionStringBuilder cs = new DbConnectionStringBuilder();
                    cs.ConnectionString = value;
                    validCS = true; // If we get this far without an exception being thrown, then we can assume that value is a valid connection string.
                }
                catch (Exception)
                {
                    validCS = false;
                }
            }
            return validCS;
        }

        /// <summary>
        /// method to translate tags to their translated values
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string ParseString(string value)
        {
            if (value != "true" || value != "false")
            // Check if _keys is loaded
            {
                // On the first call the whole resource set for _language is loaded and its keys
                // cached in _keys; the set is then released, and later lookups go through
                // GetString. Because of the cache, changing _language or _resTemplate afterwards
                // does not refresh the key list.
                if (!_isLoaded)
                {
                    _resTemplate.IgnoreCase = true;
                    CultureInfo ci = new CultureInfo(_language);
                    ResourceSet myResourceSet = _resTemplate.GetResourceSet(ci, true, true);
                    foreach (System.Collections.DictionaryEntry entry in myResourceSet)
                    {
                        _keys.Add((string)entry.Key);
                    }
                    _resTemplate.ReleaseAllResources();
                    _isLoaded = true;
                }
                // Check if key is in string
                if (_keys.Contains(value))
                {
                    value = _resTemplate.GetString(value, new CultureInfo(_language));
                    return value;
                }
                else
                {
                    //for reasons of compatibility
                    if (value.Contains("Documentation.ConstrItem.Fieldname."))
                    {
                        value = value.Replace("Documentation.ConstrItem.Fieldname.", "");
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Converts a Hex-String into a .Net Color
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public static Color HexToColor(string hexString)
        {
            // Every '#' is removed, and the first six characters are read as red, green and blue
            // hex pairs; fewer than six characters makes Substring throw, and any extra characters
            // are ignored. For example "FF8000" gives (255, 128, 0), fully opaque.
            if (hexString.IndexOf('#') != -1)
                hexString = hexString.Replace("#", "");

            int red, green, blue;

            red = int.Parse(hexString.Substring(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            green = int.Parse(hexString.Substring(2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            blue = int.Parse(hexString.Substring(4, 2), System.Globalization.NumberStyles.AllowHexSpecifier);

            return Color.FromArgb(red, green, blue);
        }
        #endregion
    }
}
