/*
 * Downloads the latest version of the first workflow object's document and, if it is a PDF,
 * renders extra pages from the object's properties and the current workflow's log. It appends
 * those pages after the original pages and uploads the result as a new version of the same object.
 * RunAction drives the whole run: it calls the API through the host's RunApiMethod, writes the
 * download to one temp file, saves the rendered pages to a second and writes the merged PDF to a
 * third. It then swaps the first workflow object for one that points at the new version. The
 * public properties are configuration fields set before RunAction, and they only affect the
 * optional header text, header image and image stamp. A missing input or any exception gives
 * Failure, and the three temp files created at the start are deleted in every case.
 */
using cyravik.Contract;
using cyravik.Contract.Plugins.WorkflowActionPlugin;
using cyravik.Contract.WorkflowModel;
using cyravik.Workflow.AppendWorkflowLogAction.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mivoza.Pdf;
using Mivoza.Pdf.FlowDocument;
using Mivoza.Pdf.Graphics;
using cyravik.Contract.Operations.Documents;
using GetVersionList = cyravik.Contract.Operations.Documents.GetVersionList;
using cyravik.Contract.Dto;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics.FormattedContent;
using cyravik.Contract.Operations.Workflow;
using WorkflowActionObject = cyravik.Contract.Plugins.WorkflowActionPlugin.WorkflowActionObject;
using cyravik.Contract.Operations.Browsing;
using dvObjectProperty = cyravik.Contract.Common.dvObjectProperty;
using ServiceStack;
using System.Net;

namespace cyravik.Workflow.AppendWorkflowLogAction
{
    /// <summary>
    /// Registers the class as a workflow action; the class and name strings are the identifiers the
    /// host sees, and the description is what it shows for the action.
    /// </summary>
    [WorkflowActionInfo(WorkflowActionClass = "cyravik.Workflow.AppendWorkflowLogAction", WorkflowActionName = "AppendWorkflowLogAction", WorkflowActionDescription = "Appends the current workflow's log to a separate page of the PDF document")]
    public class AppendWorkflowLogAction : IWorkflowAction
    {
        /// <summary>
        /// Used only when it is neither null nor empty. It then becomes the first paragraph of the
        /// appended pages, in bold Helvetica styled by HeaderTextSize and HeaderTextColor.
        /// </summary>
        [WorkflowActionConfiguration(FieldName = "HeaderText", FieldType = "S", Category = "LogConfiguration", Required = false, FieldDescription = "Specifies whether a header text should be preprended to the log")]
        public string HeaderText { get; set; }

        /// <summary>
        /// Parsed with System.Drawing.ColorTranslator.FromHtml, so for example "#FF0000" becomes
        /// RGB 255,0,0. If parsing throws, a warning is logged and the header stays black. Any
        /// alpha part of the parsed color is dropped.
        /// </summary>
        [WorkflowActionConfiguration(FieldName = "HeaderTextColor", FieldType = "S", Category = "LogConfiguration", Required = false, FieldDescription = "Specifies the header text color in HTML syntax. Defaults to black if not set.")]
        public string HeaderTextColor { get; set; }

        /// <summary>
        /// Only values above 0 replace the font size of 10. An unset value (0) or a negative value
        /// keeps size 10.
        /// </summary>
        [WorkflowActionConfiguration(FieldName = "HeaderTextSize", FieldType = "N", Category = "LogConfiguration", Required = false, FieldDescription = "Specifies the header text font size. Defaults to 10 if not set.")]
        public int HeaderTextSize { get; set; }

        /// <summary>
        /// Tried first as given. If no file exists there, it is combined with the directory of the
        /// executing assembly. On the appended pages it is drawn in a 200 by 80 box, and if it
        /// cannot be found or loaded only a warning is logged.
        /// </summary>
        [WorkflowActionConfiguration(FieldName = "HeaderImage", FieldType = "S", Category = "LogConfiguration", Required = false, FieldDescription = "Full path to an image file (PNG, BMP, GIF, JPG) to be appended at the top of the first log page")]
        public string HeaderImage { get; set; }

        /// <summary>
        /// Takes effect only when HeaderImage is also set. The image is then drawn at native size
        /// on the first original page. That path opens the file without an existence check, so a
        /// missing image throws and the step returns Failure.
        /// </summary>
        [WorkflowActionConfiguration(FieldName = "StampImageOnFirstPageOfOriginalDocument", FieldType = "B", Category = "LogConfiguration", Required = false, FieldDescription = "Specifies if the HeaderImage is also to be stamped into the first page of the original document")]
        public bool StampImageOnFirstPageOfOriginalDocument { get; set; }

        /// <summary>
        /// When false, the object property with FieldId -104 is left out of the property table. The
        /// flag has no effect on the per-entry metadata tables.
        /// </summary>
        [WorkflowActionConfiguration(FieldName = "ShowUserCreatedInLog", FieldType = "B", Category = "LogConfiguration", Required = false, FieldDescription = "Specifies if the User who created the object should be included in metadata output")]
        public bool ShowUserCreatedInLog { get; set; }

        /// <summary>
        /// Must be assigned before RunAction runs. Every workflow object, workflow instance, log,
        /// API call, download and upload in RunAction goes through it.
        /// </summary>
        public IWorkflowActionHost WorkflowActionHost { get; set; }

        /// <summary>
        /// Returns WorkflowActionHost unchanged; RunAction uses both names for the same host.
        /// </summary>
        internal IWorkflowActionHost _h
        {
            get { return WorkflowActionHost; }
        }

        /// <summary>
        /// Called to run the workflow action
        /// </summary>
        public WorkflowActionResult RunAction()
        {
            // Three temp files: tmpFile holds the downloaded (and possibly stamped) original,
            // tmpFile2 the rendered pages, and tmpFile3 the merged result that is uploaded.
            // GetTempFileName already creates each file, so the finally block has to delete them.
            // These calls sit outside the try, so an exception here reaches the caller instead of
            // becoming Failure.
            string tmpFile = Path.GetTempFileName();
            string tmpFile3 = Path.GetTempFileName();
            string tmpFile2 = Path.GetTempFileName();
            // Failure paths either return directly or set result in the catch; this value only
            // survives if the try body reaches its end.
            WorkflowActionResult result = WorkflowActionResult.Success;

            try
            {
                // Only the first workflow object is processed. Without one there is nothing to
                // append to, so the step ends with Failure instead of throwing.
                if (_h.WorkflowObjects == null || _h.WorkflowObjects.Count == 0)
                {
                    _h.Log.Error(Resources.ErrorNoPdfDocument);
                    return WorkflowActionResult.Failure;
                }

                // The request is freshly built, so this branch depends only on the initial
                // FilterByVersionId. When it is 0, the request asks for the latest version of the
                // first workflow object only.
                GetVersionList getVersionListReq = new GetVersionList();
                if (getVersionListReq.FilterByVersionId == 0)
                {
                    getVersionListReq.FilterByObjectId = _h.WorkflowObjects[0].ObjectId;
                    getVersionListReq.LatestOnly = true;
                }

                var getVersionListResponse = _h.RunApiMethod<Contract.Operations.Documents.GetVersionListResponse>(getVersionListReq);

                // Exactly one version is needed. An empty list and a list with several entries
                // both end with the same error as a non-PDF document.
                if (getVersionListResponse.ResultList == null || getVersionListResponse.ResultList.Count != 1)
                {
                    _h.Log.Error(Resources.ErrorNoPdfDocument);
                    return WorkflowActionResult.Failure;
                }

                dtoVersions versionDto = getVersionListResponse.ResultList[0];

                // if the selected document is not a PDF, then leave this task
                if (!versionDto.Fileextension.Equals("PDF", StringComparison.CurrentCultureIgnoreCase))
                {
                    _h.Log.Error(Resources.ErrorNoPdfDocument);
                    return WorkflowActionResult.Failure;
                }

                // These properties feed the two-column property table built further down. They are
                // requested for display, and the loop there reads FieldPrompt,
                // FormattedValueString, Category, Visible, FieldId and Position from them.
                GetObjectProperties getObjectPropertiesReq = new GetObjectProperties()
                {
                    ObjectId = versionDto.Object,
                    Purpose = GetObjectProperties.RequestPurpose.DisplayObject
                };

                // Uses WorkflowActionHost directly, which is the same instance as _h.
                GetObjectPropertiesResponse getObjectPropertiesResponse = WorkflowActionHost.RunApiMethod<GetObjectPropertiesResponse>(getObjectPropertiesReq);

                // Asks for the exact version found above, as an attachment and not as a preview.
                // CheckOut is false, so the object is not locked while it is read.
                GetDocument getDocumentReq = new GetDocument()
                {
                    CheckOut = false,
                    DownloadAsAttachment = true,
                    DownloadPreviewDocument = false,
                    VersionId = versionDto.Versionid
                };

                // The status check comes after the response stream is opened. Any status other
                // than OK throws, which the outer catch turns into Failure.
                using (HttpWebResponse getDocumentResp = WorkflowActionHost.GetDocumentForWorkflow(getDocumentReq))
                {
                    using (Stream responseStm = getDocumentResp.GetResponseStream())
                    {
                        using (BinaryReader responseSr = new BinaryReader(responseStm))
                        {
                            if (getDocumentResp.StatusCode != HttpStatusCode.OK)
                                throw new WebException("Got response status code: " + getDocumentResp.StatusCode.ToString());

                            using (FileStream fs = new FileStream(tmpFile, FileMode.Create, FileAccess.Write, FileShare.None))
                            {
                                // Copies the body in 64 KiB chunks until Read returns 0. Each
                                // chunk is flushed, so tmpFile holds the complete document once
                                // the loop ends.
                                const int bufferSize = 65536;
                                byte[] buffer = new byte[bufferSize];
                                int n;
                                while ((n = responseSr.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    fs.Write(buffer, 0, n);
                                    fs.Flush();
                                }

                                fs.Close();
                                // Closing here and again through the using blocks is harmless; the
                                // response is no longer needed once the body is on disk.
                                getDocumentResp.Close();
                            }
                        }
                    }
                }

                // Requests only the listed event codes and a single page of at most 1000 entries
                // starting at page 0. Entries beyond that first page do not appear in the appended
                // log.
                GetWorkflowLog getWorkflowLogReq = new GetWorkflowLog()
                {
                    WorkflowId = _h.WorkflowInstance.Workflowid,
                    FilterEvents = new List<int>() { 3, 1, 5, 2 },
                    PageSize = 1000,
                    PageNumber = 0
                };

                GetWorkflowLogResponse getWorkflowLogResponse = WorkflowActionHost.RunApiMethod<GetWorkflowLogResponse>(getWorkflowLogReq);

                // FileShare.ReadWrite lets the later stamping step open tmpFile for reading while
                // this stream is still open.
                using (FileStream fsInput = new FileStream(tmpFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    try
                    {
                        // doc is also the merge target further down, unless the stamping branch
                        // replaces it with a freshly loaded copy. A document without pages throws
                        // on Pages[0], and the outer catch turns that into Failure.
                        PdfFixedDocument doc = new PdfFixedDocument(fsInput);
                        PdfPage firstPage = doc.Pages[0];

                        // Create desired document defaults.
                        PdfFlowDocumentDefaults pdfFlowDocumentDefaults = new PdfFlowDocumentDefaults();
                        // Copying the first page's width and height makes the appended pages the
                        // same size as the original's first page.
                        pdfFlowDocumentDefaults.PageDefaults.Width = firstPage.Width;
                        pdfFlowDocumentDefaults.PageDefaults.Height = firstPage.Height;

                        // Create the flow document.
                        PdfFlowDocument flowDocument = new PdfFlowDocument(pdfFlowDocumentDefaults);
                        // fontBold is for headlines and log column titles and font for values and
                        // log cells. fontSmall is for metadata tables, and fontSmallBold (bold
                        // italic) for property prompts and category rows.
                        PdfStandardFont fontBold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);
                        PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
                        PdfStandardFont fontSmall = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
                        PdfStandardFont fontSmallBold = new PdfStandardFont(PdfStandardFontFace.HelveticaBoldItalic, 8);

                        if (!string.IsNullOrEmpty(HeaderText))
                        {
                            PdfStandardFont boldFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);
                            PdfBrush headerBrush = new PdfBrush(PdfRgbColor.Black);
                            // Changing boldFont.Size is enough here because the font object is
                            // created only for this header block.
                            if (HeaderTextSize > 0)
                            {
                                boldFont.Size = HeaderTextSize;
                            }

                            if (!string.IsNullOrEmpty(HeaderTextColor))
                            {
                                try
                                {
                                    var col = System.Drawing.ColorTranslator.FromHtml(HeaderTextColor);

                                    PdfRgbColor rgbColor = new PdfRgbColor(col.R, col.G, col.B);
                                    headerBrush = new PdfBrush(rgbColor);
                                }
                                catch (Exception ex)
                                {
                                    _h.Log.WarnFormat("Error during color conversion for '{0}': {1}. Using black instead", HeaderTextColor, ex.Message);
                                }
                            }

                            PdfFormattedContent pfcHeader = new PdfFormattedContent();
                            PdfFormattedTextBlock headerBlock = new PdfFormattedTextBlock(HeaderText, boldFont);
                            headerBlock.TextColor = headerBrush;
                            PdfFormattedParagraph headerParagraph = new PdfFormattedParagraph();
                            headerParagraph.Blocks.Add(headerBlock);
                            pfcHeader.Paragraphs.Add(headerParagraph);
                            PdfFlowContent contentHeader = new PdfFlowTextContent(pfcHeader);

                            flowDocument.AddContent(contentHeader);
                        }

                        if (!string.IsNullOrEmpty(HeaderImage))
                        {
                            string headerImageFileName = HeaderImage;
                            // A relative name that does not resolve against the current directory
                            // is looked up next to the executing assembly instead.
                            if (!File.Exists(headerImageFileName))
                            {
                                FileInfo fi = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                                // If HeaderImage is an absolute path, Path.Combine returns it
                                // unchanged, so a missing absolute path stays missing and ends in
                                // the warning below.
                                headerImageFileName = Path.Combine(fi.DirectoryName, HeaderImage);
                            }

                            // if we cannot find the file in the original path, try to find it in the directory of the assemlby instead
                            if (File.Exists(headerImageFileName))
                            {
                                try
                                {
                                    // Any load or layout error in this block is only logged as a
                                    // warning, and the document is still built without the image.
                                    FileStream fsImage = new FileStream(headerImageFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                                    PdfImage image2 = PdfImage.Load(fsImage);
                                    // The image is scaled into a fixed box 200 wide and 80 high,
                                    // whatever its native size.
                                    PdfFlowImageContent flowImage = new PdfFlowImageContent(image2, 200, 80);
                                    flowDocument.AddContent(flowImage);
                                    fsImage.Close();
                                }
                                catch (Exception ex)
                                {
                                    _h.Log.WarnFormat("Error appending image {0} to document. Details: {1}", HeaderImage, ex.Message);
                                }
                            }
                            else
                            {
                                _h.Log.WarnFormat("Header image {0} not found", HeaderImage);
                            }
                        }

                        PdfFormattedContent pfcHeadLine = new PdfFormattedContent();
                        // The resource string is a format with three arguments: the workflow name,
                        // the instance creation date and time, and the current local date and
                        // time, each built from short date plus short time.
                        pfcHeadLine.Paragraphs.Add(new PdfFormattedParagraph(String.Format(Resources.DocHeadLine, _h.WorkflowInstance.Workflowname, _h.WorkflowInstance.Datecreated.ToShortDateString() + " " + _h.WorkflowInstance.Datecreated.ToShortTimeString(), DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString()), fontBold));
                        PdfFlowContent flowHeadLine = new PdfFlowTextContent(pfcHeadLine);
                        flowDocument.AddContent(flowHeadLine);

                        PdfFormattedContent pfcLine = new PdfFormattedContent();
                        // An empty paragraph serves as vertical space between the headline and the
                        // property table.
                        pfcLine.Paragraphs.Add(new PdfFormattedParagraph());
                        PdfFlowContent nlLine = new PdfFlowTextContent(pfcLine);
                        flowDocument.AddContent(nlLine);

                        // Two columns, prompt and value, with a 0.5 point black border and 50
                        // points of margin on both sides.
                        PdfFlowTableContent outerTable = new PdfFlowTableContent(2);
                        outerTable.Border = new PdfPen(PdfRgbColor.Black, 0.5);
                        outerTable.OuterMargins.Left = 50;
                        outerTable.OuterMargins.Right = 50;

                        outerTable.Columns[0].VerticalAlign = PdfGraphicAlign.Center;
                        outerTable.Columns[1].VerticalAlign = PdfGraphicAlign.Center;
                        outerTable.Columns[1].HorizontalAlign = PdfGraphicAlign.Near;

                        // Remembers the last category written so that a category row is inserted
                        // only when the category changes. The same variable is reset and reused
                        // for the metadata tables later.
                        string lastCategory = null;

                        // Properties are laid out in Position order, so categories form runs only
                        // if their properties sit next to each other by Position. A null
                        // ObjectPropertyList throws, which ends in Failure.
                        foreach (dvObjectProperty field in getObjectPropertiesResponse.ObjectPropertyList.OrderBy(f => f.Position))
                        {
                            string fieldPrompt = field.FieldPrompt;
                            string fieldValue = field.FormattedValueString;
                            // Categories starting with "&SYS" (any case) keep only the text from
                            // the first space on, leading space included, so "&SYS Base" shows as
                            // " Base". Such a category with no space makes IndexOf return -1, and
                            // Substring then throws, which ends in Failure.
                            string category = String.IsNullOrEmpty(field.Category) || !field.Category.ToUpper().StartsWith("&SYS") ? field.Category : field.Category.Substring(field.Category.IndexOf(" "));

                            // Properties with an empty formatted value are skipped. In other
                            // values every "00:00:00" is removed, so a date at midnight shows only
                            // its date part, followed by a trailing space.
                            if (!String.IsNullOrEmpty(fieldValue))
                            {
                                if (fieldValue.Contains("00:00:00"))
                                {
                                    fieldValue = fieldValue.Replace("00:00:00", "");
                                }
                            }
                            else
                            {
                                continue;
                            }

                            // The visibility check runs after the value check, so a hidden
                            // property is skipped whether or not it has a value.
                            if (field.Visible == false)
                                continue;

                            if (field.FieldId == -104)
                            {
                                if (!ShowUserCreatedInLog)
                                {
                                    // do not display the user that created the object
                                    continue;
                                }
                            }

                            // Properties with these fixed FieldIds (-105, -106, -111, -202 and
                            // -203) are always left out of the table, whatever the configuration.
                            if (field.FieldId == -105)
                            {
                                continue;
                            }
                            if (field.FieldId == -106)
                            {
                                continue;
                            }
                            if (field.FieldId == -111)
                            {
                                continue;
                            }
                            if (field.FieldId == -202)
                            {
                                continue;
                            }
                            if (field.FieldId == -203)
                            {
                                continue;
                            }
                            // A category row spans both columns, uses the small bold italic font,
                            // has a 2 point bottom border and a minimum height of 15.
                            if (category != lastCategory)
                            {
                                PdfFlowTableStringCell cell_Category = new PdfFlowTableStringCell(category);
                                cell_Category.Multiline = true;
                                cell_Category.Borders = new PdfFlowContentBorders();
                                cell_Category.Borders.Bottom = new PdfPen(PdfRgbColor.Black, 2);

                                PdfFlowTableRow row_category = outerTable.HeaderRows.AddRowWithCells(cell_Category);

                                (row_category.Cells[0] as PdfFlowTableStringCell).Font = fontSmallBold;
                                row_category.Cells[0].ColSpan = 2;
                                row_category.MinHeight = 15;

                                lastCategory = category;
                            }

                            PdfFlowTableStringCell cell_Property = new PdfFlowTableStringCell(fieldPrompt);
                            cell_Property.Multiline = true;
                            PdfFlowTableStringCell cell_Value = new PdfFlowTableStringCell(fieldValue);
                            cell_Value.Multiline = true;

                            // Property rows go into HeaderRows just like the category rows, so
                            // both keep the order in which the loop adds them.
                            PdfFlowTableRow row = outerTable.HeaderRows.AddRowWithCells(cell_Property, cell_Value);

                            (row.Cells[0] as PdfFlowTableStringCell).Font = fontSmallBold;
                            (row.Cells[1] as PdfFlowTableStringCell).Font = font;
                            row.Cells[0].InnerMargins.Left = 2;
                            row.Cells[0].InnerMargins.Top = 2;
                            row.Cells[0].InnerMargins.Bottom = 2;
                            row.Cells[1].InnerMargins.Left = 2;
                            row.Cells[1].InnerMargins.Top = 2;
                            row.Cells[1].InnerMargins.Bottom = 2;
                        }

                        // The property table is added after the headline and spacer, and before
                        // the log section.
                        flowDocument.AddContent(outerTable);



                        // The empty first paragraph separates the log headline from the property
                        // table above it.
                        PdfFormattedContent pfcLogHead = new PdfFormattedContent();
                        pfcLogHead.Paragraphs.Add(new PdfFormattedParagraph());
                        pfcLogHead.Paragraphs.Add(new PdfFormattedParagraph(Resources.LogHeadLine, fontBold));
                        PdfFlowContent flowLogHead = new PdfFlowTextContent(pfcLogHead);
                        flowDocument.AddContent(flowLogHead);

                        // Five columns: date, task, user, result and message. All are vertically
                        // centered and near-aligned, and the first row holds the column titles
                        // from the resources in fontBold.
                        PdfFlowTableContent table = new PdfFlowTableContent(5);
                        table.Border = new PdfPen(PdfRgbColor.Black, 0.5);
                        (table.DefaultCell as PdfFlowTableStringCell).Font = font;

                        table.Columns[0].VerticalAlign = PdfGraphicAlign.Center;
                        table.Columns[0].HorizontalAlign = PdfGraphicAlign.Near;
                        table.Columns[1].VerticalAlign = PdfGraphicAlign.Center;
                        table.Columns[1].HorizontalAlign = PdfGraphicAlign.Near;
                        table.Columns[2].VerticalAlign = PdfGraphicAlign.Center;
                        table.Columns[2].HorizontalAlign = PdfGraphicAlign.Near;
                        table.Columns[3].VerticalAlign = PdfGraphicAlign.Center;
                        table.Columns[3].HorizontalAlign = PdfGraphicAlign.Near;
                        table.Columns[4].VerticalAlign = PdfGraphicAlign.Center;
                        table.Columns[4].HorizontalAlign = PdfGraphicAlign.Near;

                        PdfFlowTableRow row1 = table.Rows.AddRowWithCells(Resources.colDate, Resources.colTask, Resources.colUser, Resources.colResult, Resources.colMessage);
                        (row1.Cells[0] as PdfFlowTableStringCell).Font = fontBold;
                        (row1.Cells[0] as PdfFlowTableStringCell).Multiline = true;
                        (row1.Cells[1] as PdfFlowTableStringCell).Font = fontBold;
                        (row1.Cells[1] as PdfFlowTableStringCell).Multiline = true;
                        (row1.Cells[2] as PdfFlowTableStringCell).Font = fontBold;
                        (row1.Cells[2] as PdfFlowTableStringCell).Multiline = true;
                        (row1.Cells[3] as PdfFlowTableStringCell).Font = fontBold;
                        (row1.Cells[3] as PdfFlowTableStringCell).Multiline = true;
                        (row1.Cells[4] as PdfFlowTableStringCell).Font = fontBold;
                        (row1.Cells[4] as PdfFlowTableStringCell).Multiline = true;

                        // Entries are ordered by Workflowlogid ascending. A null ResultList
                        // throws, and the outer catch turns that into Failure.
                        foreach (dtoWorkflowlog record in getWorkflowLogResponse.ResultList.OrderBy(x => x.Workflowlogid))
                        {
                            // The date and time use the current culture's short formats, the same
                            // way as the headline.
                            string date = record.Logtimestamp.ToShortDateString() + " " + record.Logtimestamp.ToShortTimeString();
                            string task = record.Currenttaskdisplayname;
                            string user = record.Logusername;
                            string result2 = record.Taskresult;
                            string message = record.Logmessage;

                            PdfFlowTableRow row2 = table.Rows.AddRowWithCells(date, task, user, result2, message);
                            (row2.Cells[0] as PdfFlowTableStringCell).Font = font;
                            (row2.Cells[0] as PdfFlowTableStringCell).Multiline = true;
                            (row2.Cells[1] as PdfFlowTableStringCell).Font = font;
                            (row2.Cells[1] as PdfFlowTableStringCell).Multiline = true;
                            (row2.Cells[2] as PdfFlowTableStringCell).Font = font;
                            (row2.Cells[2] as PdfFlowTableStringCell).Multiline = true;
                            (row2.Cells[3] as PdfFlowTableStringCell).Font = font;
                            (row2.Cells[3] as PdfFlowTableStringCell).Multiline = true;
                            (row2.Cells[4] as PdfFlowTableStringCell).Font = font;
                            (row2.Cells[4] as PdfFlowTableStringCell).Multiline = true;

                            // Metadata is a JSON list of properties. Any error while parsing it or
                            // building its table is swallowed. That entry then shows without
                            // metadata, because metaTable is only attached at the very end.
                            if (!String.IsNullOrEmpty(record.Metadata))
                            {
                                try
                                {
                                    var objProp = record.Metadata.FromJson<IList<dvObjectProperty>>();
                                    if (objProp != null && objProp.Count > 0)
                                    {
                                        // One nested two-column table per log entry, in the small
                                        // font, attached below the entry's row.
                                        PdfFlowTableContent metaTable = new PdfFlowTableContent(2);
                                        metaTable.Border = new PdfPen(PdfRgbColor.Black, 0.5);
                                        (metaTable.DefaultCell as PdfFlowTableStringCell).Font = fontSmall;

                                        metaTable.Columns[0].VerticalAlign = PdfGraphicAlign.Center;
                                        metaTable.Columns[1].VerticalAlign = PdfGraphicAlign.Center;
                                        metaTable.Columns[1].HorizontalAlign = PdfGraphicAlign.Near;

                                        // Despite its name, this turns true as soon as any
                                        // property passes the value check below. Without one, no
                                        // metadata row is added for this entry.
                                        bool foundAtLeastOneCategory = false;

                                        // Resetting here means the first property of every entry's
                                        // metadata table gets a category prefix, independent of
                                        // earlier entries.
                                        lastCategory = null;

                                        // Ordered by FieldId, not Position. A null FieldType
                                        // throws on ToUpper, which skips the whole metadata table
                                        // for this entry.
                                        foreach (dvObjectProperty meta in objProp.OrderBy(x => x.FieldId))
                                        {
                                            // Inside this switch, continue skips to the next
                                            // property in the foreach, while break only leaves the
                                            // switch. Properties with no value for their type are
                                            // dropped, and types other than B, C, D, N and S pass
                                            // through.
                                            switch (meta.FieldType.ToUpper())
                                            {
                                                case "B":
                                                    if (!meta.FieldValueBool.HasValue)
                                                        continue;
                                                    else
                                                        break;

                                                case "C":
                                                    if (!meta.FieldValueCurrency.HasValue)
                                                        continue;
                                                    else
                                                        break;

                                                case "D":
                                                    if (!meta.FieldValueDateTime.HasValue)
                                                        continue;
                                                    else
                                                        break;

                                                case "N":
                                                    if (!meta.FieldValueNumeric.HasValue)
                                                        continue;
                                                    else
                                                        break;

                                                case "S":
                                                    if (String.IsNullOrEmpty(meta.FieldValueString))
                                                        continue;
                                                    else
                                                        break;
                                            }
                                            foundAtLeastOneCategory = true;
                                            string fieldDescription = meta.FieldPrompt;
                                            // The first property of each run of equal categories
                                            // gets a bracketed prefix, so category "Invoice" with
                                            // prompt "Amount" becomes "[Invoice] Amount".
                                            if (meta.Category != lastCategory)
                                            {
                                                fieldDescription = String.Format("[{0}] {1}", meta.Category, fieldDescription);
                                                lastCategory = CheckForSystemCategory(meta.Category);
                                            }

                                            string value = null;
                                            // Only an empty FieldType reaches this branch, because
                                            // a null one already threw above. It adds a row with
                                            // no cells.
                                            if (String.IsNullOrEmpty(meta.FieldType))
                                            {
                                                metaTable.Rows.AddRowWithCells();
                                            }
                                            else
                                            {
                                                switch (meta.FieldType.ToUpper())
                                                {
                                                    case "B":
                                                        // TranslateBool turns the nullable flag into "Ja" or
                                                        // "Nein".
                                                        value = TranslateBool(meta.FieldValueBool);
                                                        break;

                                                    case "C":
                                                        // Both the currency and the numeric values use the
                                                        // current culture's default ToString format.
                                                        value = meta.FieldValueCurrency.Value.ToString();
                                                        break;

                                                    case "D":
                                                        // Only the date part is shown; any time of day is
                                                        // dropped.
                                                        value = meta.FieldValueDateTime.Value.ToShortDateString();
                                                        break;

                                                    case "N":
                                                        // For list fields, the value's position in
                                                        // ListValuesNumeric picks the text at the same index
                                                        // in LookupValues. For example, values [10,20,30]
                                                        // with lookups ["A","B","C"] turn 20 into "B", while
                                                        // 25 is not found and shows as "25".
                                                        if (meta.IsListType && meta.ListValuesNumeric != null && meta.LookupValues != null)
                                                        {
                                                            bool fieldHasNumericValue = meta.FieldValueNumeric.HasValue;
                                                            if (fieldHasNumericValue)
                                                            {
                                                                var index = meta.ListValuesNumeric.ToList().IndexOf(meta.FieldValueNumeric.Value);
                                                                if (index != -1)
                                                                {
                                                                    value = meta.LookupValues[index];
                                                                }
                                                                else
                                                                {
                                                                    value = meta.FieldValueNumeric.Value.ToString();
                                                                }
                                                            }
                                                            else
                                                            {
                                                                value = meta.FieldValueNumeric.Value.ToString();
                                                            }
                                                        }
                                                        else
                                                        {
                                                            value = meta.FieldValueNumeric.Value.ToString();
                                                        }
                                                        break;

                                                    case "S":
                                                    default:
                                                        value = meta.FieldValueString;
                                                        break;
                                                }

                                                // Metadata rows use fontSmall for both cells, a
                                                // minimum height of 10 and 1 point inner margins,
                                                // which is tighter than the property table.
                                                PdfFlowTableStringCell cell_Property = new PdfFlowTableStringCell(fieldDescription);
                                                cell_Property.Font = fontSmall;
                                                cell_Property.Multiline = true;
                                                PdfFlowTableStringCell cell_Value = new PdfFlowTableStringCell(value);
                                                cell_Value.Font = fontSmall;
                                                cell_Value.Multiline = true;

                                                PdfFlowTableRow row2b = metaTable.Rows.AddRowWithCells(cell_Property, cell_Value);
                                                row2b.MinHeight = 10;
                                                row2b.Cells[0].InnerMargins.Left = 1;
                                                row2b.Cells[0].InnerMargins.Top = 1;
                                                row2b.Cells[0].InnerMargins.Bottom = 1;
                                                row2b.Cells[1].InnerMargins.Left = 1;
                                                row2b.Cells[1].InnerMargins.Top = 1;
                                                row2b.Cells[1].InnerMargins.Bottom = 1;
                                            }
                                        }
                                        // The nested table goes into a single cell spanning all
                                        // five log columns, directly under its log entry.
                                        if (foundAtLeastOneCategory)
                                        {
                                            PdfFlowTableRow rowSpanRow = table.Rows.AddRowWithCells(metaTable);
                                            rowSpanRow.Cells[0].ColSpan = 5;
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        // The log table is the last content; the flow document breaks it across as
                        // many pages as it needs.
                        flowDocument.AddContent(table);

                        // The rendered pages are written to tmpFile2. The input stream is closed
                        // here, and the finally block closes it once more.
                        using (FileStream fs = new FileStream(tmpFile2, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                        {
                            flowDocument.Save(fs);

                            fs.Close();
                            fsInput.Close();
                        }

                        // Optional stamping reloads the original from tmpFile into doc, replacing
                        // the earlier instance. The stamped document is therefore the one the
                        // rendered pages are appended to below.
                        if (StampImageOnFirstPageOfOriginalDocument && !string.IsNullOrEmpty(HeaderImage))
                        {
                            string headerImageFileName = HeaderImage;
                            if (!File.Exists(headerImageFileName))
                            {
                                FileInfo fi = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                                headerImageFileName = Path.Combine(fi.DirectoryName, HeaderImage);
                            }
                        
                            // The stamped copy goes to a separate file because tmpFile is still
                            // being read as input.
                            string tmpFile4 = Path.GetTempFileName();

                            using (Stream fsInput4 = new FileStream(tmpFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                using (Stream fsInputImage = new FileStream(headerImageFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                                {
                                    using (Stream fsOutput4 = new FileStream(tmpFile4, FileMode.Create, FileAccess.Write, FileShare.None))
                                    {
                                        doc = new PdfFixedDocument(fsInput4);
                                        PdfPage p3 = doc.Pages[0];

                                        PdfImage secondaryImage = PdfImage.Load(fsInputImage);
                                        // Drawn at x 75, y 20 using the image's own width and
                                        // height as the size, without scaling to the page.
                                        p3.Graphics.DrawImage(secondaryImage, 75, 20, secondaryImage.Width, secondaryImage.Height);
                                        // The page's drawing is finished before the document is
                                        // saved.
                                        p3.Graphics.CompressAndClose();

                                        doc.Save(fsOutput4);

                                        fsOutput4.Close();
                                        fsInputImage.Close();
                                        fsInput4.Close();
                                    }
                                }
                            }

                            // The original is deleted first so that the stamped file can be moved
                            // into its place under the same name, which the finally block later
                            // deletes.
                            File.Delete(tmpFile);
                            File.Move(tmpFile4, tmpFile);
                        }

                        // Each page of the rendered document in tmpFile2 is extracted and appended
                        // to doc, so the new pages follow all the original pages. The merged PDF
                        // is written to tmpFile3.
                        using (FileStream finput = new FileStream(tmpFile2, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            using (FileStream foutput = new FileStream(tmpFile3, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                            {
                                try
                                {
                                    PdfFile doc2 = new PdfFile(finput);

                                    for (int i = 0; i < doc2.PageCount; i++)
                                    {
                                        PdfPage page = doc2.ExtractPage(i);
                                        doc.Pages.Add(page);
                                    }

                                    doc.Save(foutput);
                                }
                                finally
                                {
                                    finput.Close();
                                    foutput.Close();
                                }
                            }
                        }
                    }
                    finally
                    {
                        fsInput.Close();
                    }
                }

                // Starts a new version of the same object under its original file name, with the
                // comment "Workflow" and no check-in. The response supplies the upload GUID the
                // file content is sent with.
                Contract.Operations.Documents.SetVersion setPdfReq = new Contract.Operations.Documents.SetVersion()
                {
                    CheckIn = false,
                    ObjectId = versionDto.Object,
                    VersionComment = "Workflow",
                    VersionOriginalFilename = versionDto.Originalfilename
                };

                var setPdfResponse = (cyravik.Contract.Operations.Documents.SetVersionResponse)_h.RunApiMethod<Contract.Operations.Documents.SetVersionResponse>(setPdfReq);

                // The merged file is uploaded under that GUID. This must complete before the
                // finally block deletes tmpFile3.
                _h.ImportLocalFileWithUploadGuid(tmpFile3, setPdfResponse.DocUploadGuid);

                // The version list is queried again so the workflow can continue with the version
                // that was just created.
                getVersionListReq = new GetVersionList()
                {
                    FilterByObjectId = versionDto.Object,
                    LatestOnly = true
                };

                getVersionListResponse = (cyravik.Contract.Operations.Documents.GetVersionListResponse)_h.RunApiMethod<Contract.Operations.Documents.GetVersionListResponse>(getVersionListReq);

                // The processed object is removed from the front. The object for the new version
                // is appended at the end, after any other workflow objects.
                _h.WorkflowObjects.RemoveAt(0);

                versionDto = getVersionListResponse.ResultList[0];

                WorkflowActionObject woNew = new WorkflowActionObject(versionDto.Object, versionDto.Versionid, null);
                _h.WorkflowObjects.Add(woNew);

                result = WorkflowActionResult.Success;
            }
            catch (Exception)
            {
                // Any exception, including download, PDF or API failures, ends the step with
                // Failure. The temp files are still cleaned up.
                result = WorkflowActionResult.Failure;
            }
            finally
            {
                // Runs on every path, including the early Failure returns. Each file is deleted
                // only if it still exists.
                if (File.Exists(tmpFile))
                    File.Delete(tmpFile);

                if (File.Exists(tmpFile2))
                    File.Delete(tmpFile2);
                
                if (File.Exists(tmpFile3))
                    File.Delete(tmpFile3);
            }

            return result;
        }

        private string CheckForSystemCategory(string category)
        {
            if (category.Contains("&SYS"))
            {
                category.Replace("&SYS", "");
                return category;
            }

            return category;
        }

        /// <summary>
        /// Returns "Ja" only for true; false and null both give "Nein".
        /// </summary>
        private string TranslateBool(bool? fieldValueBool)
        {
            if (fieldValueBool == true)
            {
                return "Ja";
            }

            return "Nein";
        }
    }
}
