/*
 * Plain data holder for one export column: its position, ID, header text and category.
 */
using System;

namespace cyravik.Services.Export {
    public class ExportColumn {
        public Int32 ColumnIndex { get; set; }
        public Int32 ColumnId { get; set; }
        public String ColumnHeader { get; set; }
        public string ColumnCategory { get; set; }
    }
}
