using System;
using System.Linq;

namespace cyravik.Contract.Plugins.ServiceExtensionPlugin
{
    /// <summary>
    /// Class wrapping all settings for a single barcode parser beneath the main import directory.
    /// </summary>
    [Serializable]
    public class SingleBarcodeParserSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SingleBarcodeParserSettings"/> class.
        /// </summary>
        public SingleBarcodeParserSettings()
        {
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the type of the barcode.
        /// </summary>
        /// <value>The type of the barcode.</value>
        public BarcodeType RecognitionBarcodeType { get; set; }

        /// <summary>
        /// Gets or sets the barcode field name.
        /// </summary>
        /// <value>The barcode field name.</value>
        public string BarcodeFieldName { get; set; }

        /// <summary>
        /// Gets or sets the pattern.
        /// </summary>
        /// <value>The pattern.</value>
        public string Pattern { get; set; }

        /// <summary>
        /// Gets or sets the barcode scan direction.
        /// </summary>
        /// <value>The barcode scan direction.</value>
        public ScanDirection BarcodeScanDirection { get; set; }

        /// <summary>
        /// Specifies which barcode types are supported/should be scanned.
        /// </summary>
        [Flags]
        public enum BarcodeType : uint
        {
            /// <summary>
            /// The none
            /// </summary>
            None = 0x00000000,
            /// <summary>
            /// The codabar
            /// </summary>
            Codabar = 0x00000001,
            /// <summary>
            /// The code11
            /// </summary>
            Code11 = 0x00000002,
            /// <summary>
            /// The code128
            /// </summary>
            Code128 = 0x00000004,
            /// <summary>
            /// The s2of5
            /// </summary>
            Standard2of5 = 0x00000008,
            /// <summary>
            /// The i2of5
            /// </summary>
            Interleaved2of5 = 0x00000010,
            /// <summary>
            /// The code39
            /// </summary>
            Code39 = 0x00000020,
            /// <summary>
            /// The code93
            /// </summary>
            Code93 = 0x00000040,
            /// <summary>
            /// The postnet
            /// </summary>
            Postnet = 0x00001000,
            /// <summary>
            /// The ean13
            /// </summary>
            EAN13 = 0x00080000,
            /// <summary>
            /// The ean8
            /// </summary>
            EAN8 = 0x00100000,
            /// <summary>
            /// The pdf417
            /// </summary>
            PDF417 = 0x00020000,
            /// <summary>
            /// The pdf417 compact
            /// </summary>
            PDF417Compact = 0x00040000,
            /// <summary>
            /// The data matrix
            /// </summary>
            DataMatrix = 0x01000000,
            /// <summary>
            /// The qr
            /// </summary>
            QR = 0x02000000,
            /// <summary>
            /// The aztec
            /// </summary>
            Aztec = 0x80000000,
        }

        /// <summary>
        /// Specifies the direction the barcode will be scanned in, what area the barcode is read from.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The image is divided in the Letterbox area, the LeftToRight, the TopToBottom, the RightToLeft an
        /// the BottomToTop area. The LeftToRight area stretches from the upper left corner to the lower left
        /// corner. The TopToBottom area starts in the upper left corner and ends in the upper right corner.
        /// The RightToLeft area goes from the upper right corner to the lower right corner and the BottomToTop
        /// area from the lower left corner to the lower right corner. The LetterBox is the place in the middle
        /// of the page which is "unguarded". The letter box is reserved for stamps and other handwritten
        /// things. E.g. castings of stamps or stapleholes can interfere with the barcode recognition. The design
        /// of the barcode template have to consider this.
        /// The Angle45and135 area starts at the lower left corner, it passes the letter box and ends at
        /// the upper right corner. A barcode can be rotate for this area at 45 degrees for a more region.
        /// </para>
        /// <para>
        /// At the moment the angle 45° and 135° is realised like in the left to right area. The image will not
        /// rotate before searching that mean there are 90° white space in the design of the barcode template on
        /// the left and right side. In other case mixtures of barcode lines with the field text is possible.
        /// And so the barcode cannot be read. Not from every service is the letter box defined
        /// </para>
        /// <para>
        /// With this enumeration flags the values can be combined
        /// </para>
        /// </remarks>
        [Flags]
        public enum ScanDirection
        {
            /// <summary>
            /// No barcode scan direction
            /// </summary>
            None = 0x0000,

            /// <summary>
            /// The left to right direction
            /// </summary>
            LeftToRight = 0x0001,

            /// <summary>
            /// The top to bottom direction
            /// </summary>
            TopToBottom = 0x0002,

            /// <summary>
            /// The right to left direction
            /// </summary>
            RightToLeft = 0x0004,

            /// <summary>
            /// The bottom to top direction
            /// </summary>
            BottomToTop = 0x0008,

            /// <summary>
            /// Rotate the picture and search from left
            /// </summary>
            Angle45and135 = 0x0010,
        }
    }
}
