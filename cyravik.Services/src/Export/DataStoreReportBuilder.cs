/*
 * Builds the opening HTML of an exported report in two pieces. HtmlPageHeader writes the document
 * head with screen and print styles, then a heading with the title, the export date and the export
 * user. HtmlTableHeader opens a table and writes two header rows from a column list. Each class is
 * set up through its properties before TransformText is called, which appends text through Write
 * and returns GenerationEnvironment as a string. Neither piece closes what it opens: the page
 * header stops inside body and the table header stops after the opening tbody, so the rows and
 * closing tags are not written here.
 */
#pragma warning disable 1591

namespace cyravik.Services.Export {
    using System;
    using System.Collections.Generic;
    
    
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    #line 1 "HtmlPageHeader.tt"
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "17.0.0.0")]
    public class HtmlPageHeader : HtmlPageHeaderBase
    {
#line hidden
        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string TransformText()
        {
            // The title is written twice, once here into the title element and once into the h1
            // heading below, both times through HtmlEnc so markup characters in it show as text.
            this.Write("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n    <title>");
            
            #line 11 "HtmlPageHeader.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(HtmlEnc(ExportTitle)));
            
            #line default
            #line hidden
            // Fixed style block. On screen, alternate rows are shaded through the evenrow and
            // oddrow classes, and the head1 and head2 rows are styled as headers. The print media
            // block switches to black borders on white, keeps rows from splitting across pages and
            // shows thead as a header group.
            this.Write("</title>\r\n    <style type=\"text/css\">\r\n  tr:hover td{\r\n    background-color: #D3D3D3;\r\n " +
                    " }\r\n  body {\r\n    font:10pt Calibri,Segoe-UI,Arial,sans-serif;\r\n  }\r\n  table, th, td, tr" +
                    " {\r\n  \tborder-width: 1px;\r\n    border-style: solid;\r\n    border-color: #F7F7F7;\r\n" +
                    "    border-collapse: collapse;\r\n    font:10pt Calibri,Segoe-UI,Arial,sans-serif;\r\n    pad" +
                    "ding: 2px;\r\n    white-space:nowrap;\r\n\t}\r\n\t.head1 th {\r\n    background-color: #DEDEDE;\r\n    " +
                    "border-color: #DEDEDE;\r\n    color:#D61F25;\r\n    font-size: 12pt;\r\n    font-weight: bold;" +
                    "\r\n    text-align: left;\r\n  }\r\n\t.head2 th {\r\n    background-color: #DEDEDE;\r\n    borde" +
                    "r-color: #DEDEDE;\r\n    color:#D61F25;\r\n    font-weight: bold;\r\n    text-align: left;" +
                    "\r\n  }\r\n  .evenrow td {\r\n    background-color: #F0F0F0;\r\n    color: black;\r\n  }\r\n  .oddrow" +
                    " td {\r\n    background-color: #DEDEDE;\r\n    color: black;\r\n  }\r\n  td {\r\n    white-space:n" +
                    "owrap;\r\n  }\r\n  td.light {\r\n    color: #666666;\r\n  }\r\n\r\n@@page { size:landscape }\r\n\r\n" +
                    "@@media print {\r\n  /* ... Formatdefinitionen zum Drucken ... */\r\n  body {\r\n    font:" +
                    "10pt Calibri,Segoe-UI,Arial,sans-serif;\r\n  }\r\n  table, th, td, tr {\r\n  \tborder-width: " +
                    "1px;\r\n    border-style: solid;\r\n    border-color: #000000;\r\n    border-collapse: col" +
                    "lapse;\r\n    font:10pt Calibri,Segoe-UI,Arial,sans-serif;\r\n    padding: 2px;\r\n    white-" +
                    "space:nowrap;\r\n    }\r\n  table {\r\n    page-break-inside:auto\r\n    }\r\n\t.head1 th {\r\n   " +
                    " background-color: #FFFFFF;\r\n    border-color: #000000;\r\n    color:#000000;\r\n    fo" +
                    "nt-size: 12pt;\r\n    font-weight: bold;\r\n    text-align: left;\r\n    min-width: 500px;" +
                    "\r\n  }\r\n\t.head2 th {\r\n    background-color: #FFFFFF;\r\n    border-color: #000000;\r\n    " +
                    "color:#666666;\r\n    font-weight: bold;\r\n    text-align: left;\r\n    min-width: 500px" +
                    ";\r\n  }\r\n  tr {\r\n    page-break-inside:avoid; page-break-after:auto\r\n    }\r\n  .evenrow t" +
                    "d {\r\n    background-color: #FFFFFF;\r\n    color: black;\r\n  }\r\n  .oddrow td {\r\n    backg" +
                    "round-color: #FFFFFF;\r\n    color: black;\r\n  }\r\n  thead {\r\n    display: table-header" +
                    "-group;\r\n    }\r\n}\r\n\r\n    </style>\r\n</head>\r\n<body>\r\n\r\n    <h1>");
            
            #line 336 "HtmlPageHeader.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(HtmlEnc(ExportTitle)));
            
            #line default
            #line hidden
            this.Write("</h1>\r\n\r\n    <p><font color=\"#666666\">");
            
            #line 338 "HtmlPageHeader.tt"
            // The label is written as the caller set it, followed by the formatted date in the
            // next write.
            this.Write(this.ToStringHelper.ToStringWithCulture(lblExportDate));
            
            #line default
            #line hidden
            this.Write("</font> ");
            
            #line 338 "HtmlPageHeader.tt"
            // Uses the short date and time patterns of the current culture, so the same ExportDate
            // prints day-first or month-first depending on the thread. An ExportDate left unset
            // prints the year 1.
            this.Write(this.ToStringHelper.ToStringWithCulture(ExportDate.ToShortDateString() + " " + ExportDate.ToShortTimeString()));
            
            #line default
            #line hidden
            this.Write("</p>\r\n\r\n    <p><font color=\"#666666\">");
            
            #line 340 "HtmlPageHeader.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(lblExportUser));
            
            #line default
            #line hidden
            this.Write("</font>");
            
            #line 340 "HtmlPageHeader.tt"
            // The user name is encoded, and a null or empty user leaves nothing after the label.
            this.Write(this.ToStringHelper.ToStringWithCulture(HtmlEnc(ExportUser)));
            
            #line default
            #line hidden
            this.Write("</p>\r\n");
            return this.GenerationEnvironment.ToString();
        }


        /// <summary>
        /// Feeds both the title element and the h1 heading; null or empty renders as empty text in
        /// both.
        /// </summary>
        public string ExportTitle
        {
            get;
            set;
        }

        /// <summary>
        /// The label texts are printed before the user name and the date.
        /// </summary>
        public string lblExportUser { get; set; }
        public string lblExportDate { get; set; }
        public string ExportUser { get; set; }
        public DateTime ExportDate
        {
            get;
            set;
        }


        // HTML-encodes user input
        private string HtmlEnc(string rawString)
        {
            // Null and empty both map to an empty string, so unset properties produce no text.
            // Anything else goes through HttpUtility.HtmlEncode, for example A<B & C becomes
            // A&lt;B &amp; C.
            if (!string.IsNullOrEmpty(rawString))
            {
                return System.Web.HttpUtility.HtmlEncode(rawString);
            }
            else
            {
                return string.Empty;
            }
        }
    
        
        #line default
        #line hidden
    }
    
    #line default
    #line hidden
}

namespace cyravik.Services.Export {
    using System;
    using System.Collections.Generic;
    
    
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    #line 1 "HtmlTableHeader.tt"
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "17.0.0.0")]
    public class HtmlTableHeader : HtmlTableHeaderBase
    {
#line hidden
        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string TransformText()
        {
            // First header row has one cell per column. It holds the category name only where the
            // category differs from the previous column's, so a run of columns in one category
            // shows its name once, over the run's first column.
            this.Write("<table>\r\n    <thead>\r\n        <tr class=\"head1\">\r\n            ");
            
            #line 12 "HtmlTableHeader.tt"

            // Starts as null, so a first column whose category is null gets an empty cell.
            // Example: the categories Sales, Sales, Stock give the cells Sales, empty, Stock.
            string currentColumnCategory = null;
            foreach(ExportColumn column in ColumnList) {
                // String comparison here is ordinal and case-sensitive, so Sales and sales start
                // separate runs.
                if(column.ColumnCategory != currentColumnCategory) {
                    currentColumnCategory = column.ColumnCategory;

            
            #line default
            #line hidden
            this.Write("<th>");
            
            #line 16 "HtmlTableHeader.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(HtmlEnc(currentColumnCategory)));
            
            #line default
            #line hidden
            this.Write("</th>");
            
            #line 16 "HtmlTableHeader.tt"

                }else{

            
            #line default
            #line hidden
            this.Write("<th></th>");
            
            #line 19 "HtmlTableHeader.tt"
 
                }
            }

            
            #line default
            #line hidden
            // Second header row holds every column's own header, encoded and in the same order, so
            // each cell sits under its category cell.
            this.Write("        </tr>\r\n        <tr class=\"head2\">\r\n            ");
            
            #line 24 "HtmlTableHeader.tt"
 
            foreach(ExportColumn column in ColumnList) {

            
            #line default
            #line hidden
            this.Write("<th>");
            
            #line 25 "HtmlTableHeader.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(HtmlEnc(column.ColumnHeader)));
            
            #line default
            #line hidden
            this.Write("</th>");
            
            #line 25 "HtmlTableHeader.tt"
 
            }
            
            #line default
            #line hidden
            // Stops right after opening tbody; no row markup and no closing table tags are written
            // here.
            this.Write("        </tr>\r\n    </thead>\r\n    <tbody>\r\n\r\n");
            return this.GenerationEnvironment.ToString();
        }

        /// <summary>
        /// Must be set before TransformText. Both loops enumerate it, so a null list throws
        /// NullReferenceException and an empty list yields two header rows with no cells.
        /// </summary>
        public List<ExportColumn> ColumnList {
            get {
                return _columnList;
            }
            set {
                _columnList = value;
            }
        }
        private List<ExportColumn> _columnList = null;

        // HTML-encodes column text
        private string HtmlEnc(string rawString)
        {
            // Null or empty becomes an empty string, so a column without a header or category gets
            // an empty th.
            if (!string.IsNullOrEmpty(rawString))
            {
                return System.Web.HttpUtility.HtmlEncode(rawString);
            }
            else
            {
                return string.Empty;
            }
        }
    
        
        #line default
        #line hidden
    }
    
    #line default
    #line hidden
}
