namespace cyravik.Services.Export {
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.TextTemplating", "17.0.0.0")]
    public class HtmlTableRow : HtmlTableRowBase {
        public virtual string TransformText() {
            this.Write("<tr class=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(RowClass));
            this.Write("\">\r\n    ");
            int colIdx = -1;
            foreach (cyravik.Contract.Common.dvObjectProperty prop in PropertyList)
            {
            colIdx++;
            if(prop.FieldId == -101)  // object name
            {
            this.Write("                <td>\r\n    ");
            for (int i = 0; i < Depth; i++)
            {
            this.Write("                  &ndash;\r\n    ");
            }
            this.Write("              &rarr; &nbsp;\r\n    ");
            if(string.IsNullOrEmpty(DocFilePath))
            {
            this.Write("                  ");
            this.Write(this.ToStringHelper.ToStringWithCulture(HtmlEnc(prop.FieldValueString)));
            this.Write("\r\n    ");
            } else {
            this.Write("                        <a href=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(DocFilePath));
            this.Write("\">\r\n                        ");
            this.Write(this.ToStringHelper.ToStringWithCulture(HtmlEnc(prop.FieldValueString)));
            this.Write("\r\n                        </a>\r\n    ");
            }
            this.Write("                </td>\r\n    ");
            } else if(prop.FieldId < 0) { 
            this.Write("            <td>\r\n                ");
            this.Write(this.ToStringHelper.ToStringWithCulture(HtmlEnc(prop.FieldValueString)));
            this.Write("\r\n            </td>\r\n    ");
            } else if(prop.FieldId > 0) {
            while(prop.Position > colIdx) {
            colIdx++;
            this.Write("            <td></td>\r\n    ");
            }
            this.Write("            <td>\r\n            ");
            this.Write(this.ToStringHelper.ToStringWithCulture(HtmlEnc(prop.FieldValueString)));
            this.Write("\r\n            </td>\r\n    ");
            }
            }
            this.Write("        <td></td> <!-- benutzerdefinierte Felder -->\r\n</tr>");
            return this.GenerationEnvironment.ToString();
        }

        public string RowClass { get; set; }
        public int Depth { get; set; }
        public System.Collections.Generic.IList<cyravik.Contract.Common.dvObjectProperty> PropertyList { get; set; }
        public string DocFilePath { get; set; }

        private string HtmlEnc(string rawString) {
            if(!string.IsNullOrEmpty(rawString)) {
                return System.Web.HttpUtility.HtmlEncode(rawString);
            } else return string.Empty;
        }
    }
}
