namespace cyravik.AutoProfiler.Logic.DocContent.Barcode
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Settings for an Single barcode parser entry.
    /// </summary>
    public class SingleBarcodeParserSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// A new instance has RecognitionBarcodeType and BarcodeScanDirection set to None, so no
        /// code type or direction is selected until assigned. Both enums are flags and combine with
        /// bitwise OR, e.g. LeftToRight | TopToBottom = 0x3 and Code128 | QR = 0x4 | 0x2000000 =
        /// 0x2000004. BarcodeType is based on uint because Aztec uses bit 31 (0x80000000), which
        /// lies outside the range of int. Its values skip bits and are not declared in numeric
        /// order (PDF417 0x20000 follows EAN8 0x100000), so test for a type with a bitwise AND,
        /// e.g. (RecognitionBarcodeType &amp; BarcodeType.QR) != 0, rather than by position or
        /// equality.
        /// </summary>
        private string _name;

        /// <summary>
        /// Creates a new instance of <see cref="SingleBarcodeParserSettings"/>.
        /// </summary>
        public SingleBarcodeParserSettings()
        {
        }

        /// <summary>
        /// Gets or sets the name for this Single barcode parser configuration.
        /// </summary>
        public string Name
        {
            get { return _name; }
            // Raised on every assignment, even with an unchanged value; the other settings change
            // without notice.
            set
            {
                _name = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the description for this Single barcode parser configuration.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets if this configuration is enabled.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the supported barcode types, which should be recognized.
        /// </summary>
        public BarcodeType RecognitionBarcodeType { get; set; }

        /// <summary>
        /// Gets or sets the field name, to which the recognized barcode content is applied later-on.
        /// </summary>
        public String BarcodeFieldName { get; set; }

        /// <summary>
        /// Gets or sets the expected pattern of the barcode content. Used to validate the correct barcode has been recognized. Parsing of separator sheets uses this field to identify possible multiple barcodes on the separator sheet.
        /// </summary>
        public string Pattern { get; set; } 

        /// <summary>
        /// Gets or sets the supported direction of the barcode.
        /// </summary>
        public ScanDirection BarcodeScanDirection { get; set; }

        /// <summary>
        /// Null or empty names show as "BarcodeParser" in lists; any other name, including
        /// whitespace, is returned as is.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(Name))
                return "BarcodeParser";
            return Name;
        }
        /// <summary>
        /// System definition for notifying clients of a property change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Defines supported directions for parsing a barcode.
        /// </summary>
        [Flags]
        public enum ScanDirection
        {
            /// <summary>
            /// No scan direction. 
            /// </summary>
            None = 0,
            /// <summary>
            /// Search from the left side of the document.
            /// </summary>
            LeftToRight = 0x1,
            /// <summary>
            /// Search from the top of the document.
            /// </summary>
            TopToBottom = 0x2,
            /// <summary>
            /// Search from the right side of the document.
            /// </summary>
            RightToLeft = 0x4,
            /// <summary>
            /// Search from the bottom of the document.
            /// </summary>
            BottomToTop = 0x8,
            /// <summary>
            /// Search angle by 45 degree and 135 degree angle.
            /// </summary>
            Angle45and135 = 0x10,
        }

        /// <summary>
        /// Defines supported barcode types.
        /// </summary>
        [Flags]
        public enum BarcodeType : uint
        {
            /// <summary>
            /// No barcode type specified.
            /// </summary>
            None = 0x0,
            /// <summary>
            /// Codabar
            /// </summary>
            Codabar = 0x1,
            /// <summary>
            /// Code11
            /// </summary>
            Code11 = 0x2,
            /// <summary>
            /// Code128
            /// </summary>
            Code128 = 0x4,
            /// <summary>
            /// Standard2of5
            /// </summary>
            Standard2of5 = 0x8,
            /// <summary>
            /// Interleaved2of5
            /// </summary>
            Interleaved2of5 = 0x10,
            /// <summary>
            /// Code39
            /// </summary>
            Code39 = 0x20,
            /// <summary>
            /// Code93
            /// </summary>
            Code93 = 0x40,
            /// <summary>
            /// Postnet
            /// </summary>
            Postnet = 0x1000,
            /// <summary>
            /// EAN13
            /// </summary>
            EAN13 = 0x80000,
            /// <summary>
            /// EAN8
            /// </summary>
            EAN8 = 0x100000,
            /// <summary>
            /// PDF417
            /// </summary>
            PDF417 = 0x20000,
            /// <summary>
            /// PDF417 compact
            /// </summary>
            PDF417Compact = 0x40000,
            /// <summary>
            /// DataMatrix
            /// </summary>
            DataMatrix = 0x1000000,
            /// <summary>
            /// QR
            /// </summary>
            QR = 0x2000000,
            /// <summary>
            /// Aztec
            /// </summary>
            Aztec = 0x80000000
        }
    }
}
