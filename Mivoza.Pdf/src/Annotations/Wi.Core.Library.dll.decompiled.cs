/*
 * Declares the shared enumerations, callback delegates and a few interfaces used across the PDF
 * library's annotation, content, COS object, encoding, security, destination, signature, form,
 * graphics, barcode, optional-content, logical-structure and font code. There are no methods and
 * no shared state: each type is a set of named values or a contract. Where a member has an
 * explicit value, that number is part of the contract, because casting, bit tests and switches use
 * the value rather than the declaration order. Enums without explicit values number from zero, so
 * the first member is also what an uninitialized field holds.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Unknown is zero, so a default-initialized annotation type reads as Unknown rather than any
	/// real subtype.
	/// </summary>
	public enum PdfAnnotationType
	{
		Unknown,
		Text,
		FreeText,
		RubberStamp,
		FileAttachment,
		Square,
		Circle,
		Line,
		Link,
		Ink,
		TextMarkup,
		Widget,
		/// <summary>
		/// The leading underscore is needed because a C# identifier cannot start with a digit.
		/// </summary>
		_3D,
		Screen,
		RichMedia,
		Polyline,
		Polygon,
		Sound,
		Redaction,
		Popup
	}
	/// <summary>
	/// None is last, so default(PdfLineEndSymbol) is Circle, not None; set the value explicitly
	/// when no end symbol is wanted.
	/// </summary>
	public enum PdfLineEndSymbol
	{
		Circle,
		OpenArrow,
		ClosedArrow,
		None
	}
	public enum PdfLinkAnnotationHighlightStyle
	{
		None,
		Invert,
		Outline,
		Push
	}
	public enum PdfRichMediaActivationCondition
	{
		ExplicitActivation,
		PageOpen,
		PageVisible
	}
	public enum PdfRichMediaDeactivationCondition
	{
		ExplicitDeactivation,
		PageClose,
		PageInvisible
	}
	public enum PdfRichMediaType
	{
		ThreeD,
		Flash,
		Sound,
		Video,
		Unknown
	}
	public enum PdfSoundAnnotationDataEncoding
	{
		Raw,
		Signed,
		MuLaw,
		ALaw
	}
	/// <summary>
	/// NoState is zero and is the default; None is a separate member with value 7, so the two never
	/// compare equal.
	/// </summary>
	public enum PdfTextAnnotationState
	{
		NoState,
		Marked,
		Unmarked,
		Accepted,
		Rejected,
		Cancelled,
		Completed,
		None
	}
	public enum PdfTextMarkupAnnotationType
	{
		Highlight,
		Underline,
		Squiggly,
		StrikeOut
	}
	public enum Pdf3DDeactivationState
	{
		Uninstantiated,
		Instantiated,
		Live
	}
	public enum Pdf3DLightingStyle
	{
		Artwork,
		None,
		White,
		Day,
		Night,
		Hard,
		Primary,
		Blue,
		Red,
		Cube,
		CAD,
		Headlamp
	}
	public enum Pdf3DProjectionClippingStyle
	{
		ExplicitNearFar,
		AutomaticNearFar
	}
	public enum Pdf3DProjectionOrthoScaleStrategy
	{
		Width,
		Height,
		Min,
		Max,
		Absolute
	}
	public enum Pdf3DProjectionType
	{
		Orthographic,
		Perspective
	}
	public enum Pdf3DRenderingMode
	{
		Solid,
		SolidWireframe,
		Transparent,
		TransparentWireframe,
		BoundingBox,
		TransparentBoundingBox,
		TransparentBoundingBoxOutline,
		Wireframe,
		ShadedWireframe,
		HiddenWireframe,
		Vertices,
		ShadedVertices,
		Illustration,
		SolidOutline,
		ShadedIllustration
	}
	public enum Pdf3DStreamFormat
	{
		Unknown,
		U3D,
		PRC
	}
}
namespace Mivoza.Pdf.Content
{
	public enum PdfPathItemType
	{
		MoveTo,
		LineTo,
		Rectangle,
		CCurveTo,
		VCurveTo,
		YCurveTo,
		CloseSubpath
	}
	/// <summary>
	/// Bit flags meant to be combined with |; for example CaseSensitiveSearch | WholeWordSearch is
	/// 3, and adding RegExSearch gives 7.
	/// </summary>
	[Flags]
	public enum PdfTextSearchOptions
	{
		/// <summary>
		/// Being zero, this member is the absence of CaseSensitiveSearch rather than a bit of its
		/// own, and Enum.HasFlag(CaseInsensitiveSearch) is true for every value, so test case
		/// sensitivity by checking the CaseSensitiveSearch bit.
		/// </summary>
		CaseInsensitiveSearch = 0,
		CaseSensitiveSearch = 1,
		WholeWordSearch = 2,
		RegExSearch = 4,
		IgnoreNewLineSpace = 8
	}
	public enum PdfVisualImageFormat
	{
		Raw,
		Jpeg,
		Jpeg2000
	}
	public enum PdfVisualImageSaveFormat
	{
		Tiff,
		TiffZipCompressed,
		TiffLzwCompressed,
		Png,
		Native,
		Raw
	}
	public enum PdfVisualObjectType
	{
		Path,
		Text,
		Image,
		FormXObject,
		Shading
	}
}
namespace Mivoza.Pdf.Core.Cos
{
	public enum PdfCosObjectType
	{
		IndirectReference,
		CosContainer,
		Cos,
		Dictionary,
		Array,
		Number,
		String,
		Name,
		Bool,
		Stream,
		Null
	}
}
namespace Mivoza.Pdf.Core.Encodings
{
	public enum PdfFontEncoding
	{
		None,
		MicrosoftSymbol,
		Unicode,
		ShiftJis,
		GB2312,
		Big5,
		Wansung,
		Johab,
		AdobeStandard,
		AdobeExpert,
		AdobeCustom,
		AdobeLatin1,
		AdobeLatin2,
		MacRoman
	}
}
namespace Mivoza.Pdf.Core.Security
{
	public enum PdfEncryptionAlgorithm
	{
		None,
		RC4,
		AES,
		Unknown
	}
}
namespace Mivoza.Pdf.Core.Xml
{
	/// <summary>
	/// Internal and in its own namespace, so it only clashes with System.Xml.XmlNodeType in a file
	/// that imports both namespaces.
	/// </summary>
	internal enum XmlNodeType
	{
		Element,
		Text
	}
}
namespace Mivoza.Pdf.Destinations
{
	public enum PdfDestinationType
	{
		PageDestination,
		PageNumberDestination,
		NamedDestination
	}
	public enum PdfDestinationZoomMode
	{
		XYZ,
		Fit,
		FitH,
		FitV,
		FitR,
		FitB,
		FitBH,
		FitBV
	}
}
namespace Mivoza.Pdf.DigitalSignatures
{
	/// <summary>
	/// Returns void, so a handler can only hand results back through the event data object or other
	/// side effects; the same holds for the other signature callbacks below.
	/// </summary>
	public delegate void ComputeSignature(PdfCmsDigitalSignature digitalSignature, PdfComputeSignatureEventData eventData);

	/// <summary>
	/// Numbering starts at 1, so default(PdfDigitalSignatureAllowedChanges) is 0, which matches no
	/// named member.
	/// </summary>
	public enum PdfDigitalSignatureAllowedChanges
	{
		NoChangesAllowed = 1,
		AllowFormFilling,
		AllowFormFillingAndAnnotations
	}
	public enum PdfDigitalSignatureDigestAlgorithm
	{
		Unknown,
		Sha1,
		Sha256,
		Sha384,
		Sha512
	}
	public delegate void CrlInformationNeeded(PdfCrlEventData eventData);

	public delegate void OcspInformationNeeded(PdfOcspEventData eventData);

	public enum PdfX509CertificateIncludeOption
	{
		EndCertOnly,
		ExcludeRoot,
		WholeChain
	}
	public delegate void SignatureTimestampNeeded(PdfTimeStampEventData eventData);
}
namespace Mivoza.Pdf.DigitalSignatures.Asn1
{
	/// <summary>
	/// Values are the ASN.1 universal tag numbers, so the enum can be cast directly to and from a
	/// tag byte; numbers between the named members are simply not covered.
	/// </summary>
	public enum Asn1Tag
	{
		EndOfContent,
		Boolean,
		Integer,
		BitString,
		OctetString,
		Null,
		ObjectIdentifier,
		/// <summary>
		/// Numbering jumps from 6 to 12 here, and Set follows Sequence as 17; UtcTime and
		/// GeneralizedTime continue from IA5String as 23 and 24.
		/// </summary>
		Utf8String = 12,
		Sequence = 16,
		Set,
		PrintableString = 19,
		IA5String = 22,
		UtcTime,
		GeneralizedTime
	}
}
namespace Mivoza.Pdf.FlowDocument
{
	public enum PdfFlowTableStringCellOverflowMode
	{
		NoOverflow,
		AbsoluteOverflow
	}
}
namespace Mivoza.Pdf.Forms
{
	public enum PdfCheckStyle
	{
		Unknown,
		Check,
		Circle,
		Cross,
		Diamond,
		Square,
		Star
	}
	public enum PdfFieldType
	{
		TextBox,
		PushButton,
		CheckBox,
		RadioButton,
		ComboBox,
		ListBox,
		Signature,
		Unknown
	}
	/// <summary>
	/// Not marked [Flags], yet the values share bits: Hidden (6) is Visible's 4 plus 2, and
	/// HiddenPrintable (0x24) is 0x20 plus 4.
	/// </summary>
	public enum PdfFieldWidgetVisibility
	{
		Visible = 4,
		Hidden = 6,
		/// <summary>
		/// Zero, so this is the default value of the enum, not Visible.
		/// </summary>
		VisibleNonPrintable = 0,
		HiddenPrintable = 0x24
	}
	public enum PdfFormDataFormat
	{
		FDF,
		XFDF,
		XML
	}
	public enum PdfPushButtonHighlightMode
	{
		None,
		Invert,
		Outline,
		Push
	}
	public enum PdfPushButtonIconLayout
	{
		NoIcon,
		IconOnly,
		IconTop,
		IconBottom,
		IconLeft,
		IconRight,
		IconOverlay
	}
	public enum PdfSignatureLockType
	{
		All,
		Include,
		Exclude
	}
}
namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Auto is -1, so default(DataMatrixBarcodeSize) is Rows10Columns10 (0); set Auto explicitly to
	/// let the size be chosen.
	/// </summary>
	public enum DataMatrixBarcodeSize
	{
		Auto = -1,
		Rows10Columns10,
		Rows12Columns12,
		Rows14Columns14,
		Rows16Columns16,
		Rows18Columns18,
		Rows20Columns20,
		Rows22Columns22,
		Rows24Columns24,
		Rows26Columns26,
		Rows32Columns32,
		Rows36Columns36,
		Rows40Columns40,
		Rows44Columns44,
		Rows48Columns48,
		Rows52Columns52,
		Rows64Columns64,
		Rows72Columns72,
		Rows80Columns80,
		Rows88Columns88,
		Rows96Columns96,
		Rows104Columns104,
		Rows120Columns120,
		Rows132Columns132,
		Rows144Columns144,
		/// <summary>
		/// The 24 square sizes take 0 to 23 and the rectangular sizes follow, starting at 24 here
		/// and ending at 29.
		/// </summary>
		Rows8Columns18,
		Rows8Columns32,
		Rows12Columns26,
		Rows12Columns36,
		Rows16Columns36,
		Rows16Columns48
	}
	public enum DataMatrixEncoding
	{
		Auto,
		ASCII,
		Base256,
		Numeric
	}
	public enum Pdf417DataCompactionMode
	{
		Text,
		Numeric,
		Byte
	}
	public enum Pdf417ErrorCorrectionLevel
	{
		Level0,
		Level1,
		Level2,
		Level3,
		Level4,
		Level5,
		Level6,
		Level7,
		Level8
	}
	/// <summary>
	/// Auto is -1, so the default is Rows11Columns1 (0); members are grouped by column count, with
	/// one column at 0 to 5, two at 6 to 12, three at 13 to 22 and four at 23 to 33.
	/// </summary>
	public enum Pdf417MicroBarcodeSize
	{
		Auto = -1,
		Rows11Columns1,
		Rows14Columns1,
		Rows17Columns1,
		Rows20Columns1,
		Rows24Columns1,
		Rows28Columns1,
		Rows8Columns2,
		Rows11Columns2,
		Rows14Columns2,
		Rows17Columns2,
		Rows20Columns2,
		Rows23Columns2,
		Rows26Columns2,
		Rows6Columns3,
		Rows8Columns3,
		Rows10Columns3,
		Rows12Columns3,
		Rows15Columns3,
		Rows20Columns3,
		Rows26Columns3,
		Rows32Columns3,
		Rows38Columns3,
		Rows44Columns3,
		Rows4Columns4,
		Rows6Columns4,
		Rows8Columns4,
		Rows10Columns4,
		Rows12Columns4,
		Rows15Columns4,
		Rows20Columns4,
		Rows26Columns4,
		Rows32Columns4,
		Rows38Columns4,
		Rows44Columns4
	}
	public enum PdfBarcodeTextPosition
	{
		None,
		Top,
		TopEmbedded,
		Bottom,
		BottomEmbedded
	}
	/// <summary>
	/// None is -1 and Normal is 0, so an uninitialized blend mode is Normal rather than None.
	/// </summary>
	public enum PdfBlendMode
	{
		None = -1,
		Normal,
		Multiply,
		Screen,
		Overlay,
		Darken,
		Lighten,
		ColorDodge,
		ColorBurn,
		HardLight,
		SoftLight,
		Difference,
		Exclusion,
		Hue,
		Saturation,
		Color,
		Luminosity
	}
	public enum PdfColorSpaceType
	{
		Unknown,
		Rgb,
		Cmyk,
		Gray,
		CalGray,
		CalRgb,
		Lab,
		IccBased,
		Indexed,
		Separation,
		DeviceN,
		Pattern,
		ImageMask
	}
	/// <summary>
	/// Values are 2 and 1, so default(PdfFillMode) is 0 and matches neither member.
	/// </summary>
	public enum PdfFillMode
	{
		NonZeroWinding = 2,
		EvenOdd = 1
	}
	/// <summary>
	/// Flags: VerticalFlip | HorizontalFlip is 3 and flips on both axes, while NoFlip (0) is the
	/// empty set.
	/// </summary>
	[Flags]
	public enum PdfFlipDirection
	{
		NoFlip = 0,
		VerticalFlip = 1,
		HorizontalFlip = 2
	}
	public enum PdfGraphicAlign
	{
		Near,
		Center,
		Far
	}
	public enum PdfHatchBrushStyle
	{
		BackwardDiagonal,
		ForwardDiagonal,
		Horizontal,
		Vertical,
		Cross,
		DiagonalCross,
		CheckerBoard,
		LargeDiamond,
		SmallDiamond,
		LargeDisc,
		SmallDisc,
		LargeCircle,
		SmallCircle
	}
	/// <summary>
	/// Numbered 1 to 8, so the unset value 0 matches no orientation.
	/// </summary>
	public enum PdfImageOrientation
	{
		TopLeft = 1,
		TopRight,
		BottomRight,
		BottomLeft,
		LeftTop,
		RightTop,
		RightBottom,
		LeftBottom
	}
	public enum PdfLineCap
	{
		Flat,
		Round,
		Square
	}
	public enum PdfLineJoin
	{
		Miter,
		Round,
		Bevel
	}
	public enum PdfPageGraphicsPosition
	{
		UnderExistingPageContent,
		OverExistingPageContent
	}
	public enum PdfQrBarcodeCharacterSet
	{
		Cp437,
		ShiftJIS,
		ISO88591,
		UTF8
	}
	public enum PdfQrBarcodeErrorCorrectionLevel
	{
		L,
		M,
		Q,
		H
	}
	/// <summary>
	/// The fourteen base faces take 0 to 13; the CJK faces restart at 100, so a value of 100 or
	/// more marks a CJK face.
	/// </summary>
	public enum PdfStandardFontFace
	{
		Helvetica,
		HelveticaBold,
		HelveticaItalic,
		HelveticaBoldItalic,
		TimesRoman,
		TimesRomanBold,
		TimesRomanItalic,
		TimesRomanBoldItalic,
		Courier,
		CourierBold,
		CourierItalic,
		CourierBoldItalic,
		Symbol,
		ZapfDingbats,
		/// <summary>
		/// Each CJK family takes four consecutive values in the order regular, bold, italic, bold
		/// italic; HeiseiMinchoW3 is therefore 104, and the last member,
		/// SinoTypeSongLightBoldItalic, is 131.
		/// </summary>
		HeiseiKakuGothicW5 = 100,
		HeiseiKakuGothicW5Bold,
		HeiseiKakuGothicW5Italic,
		HeiseiKakuGothicW5BoldItalic,
		HeiseiMinchoW3,
		HeiseiMinchoW3Bold,
		HeiseiMinchoW3Italic,
		HeiseiMinchoW3BoldItalic,
		KozMinProVIRegular,
		KozMinProVIRegularBold,
		KozMinProVIRegularItalic,
		KozMinProVIRegularBoldItalic,
		HanyangSystemsGothicMedium,
		HanyangSystemsGothicMediumBold,
		HanyangSystemsGothicMediumItalic,
		HanyangSystemsGothicMediumBoldItalic,
		HanyangSystemsShinMyeongJoMedium,
		HanyangSystemsShinMyeongJoMediumBold,
		HanyangSystemsShinMyeongJoMediumItalic,
		HanyangSystemsShinMyeongJoMediumBoldItalic,
		MonotypeHeiMedium,
		MonotypeHeiMediumBold,
		MonotypeHeiMediumItalic,
		MonotypeHeiMediumBoldItalic,
		MonotypeSungLight,
		MonotypeSungLightBold,
		MonotypeSungLightItalic,
		MonotypeSungLightBoldItalic,
		SinoTypeSongLight,
		SinoTypeSongLightBold,
		SinoTypeSongLightItalic,
		SinoTypeSongLightBoldItalic
	}
	public enum PdfStringHorizontalAlign
	{
		Left,
		Center,
		Right,
		Justified
	}
	public enum PdfStringVerticalAlign
	{
		Top,
		Middle,
		Bottom
	}
}
namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Every member has an explicit, non-sequential value, so the numeric order says nothing about
	/// the declaration order, and the values must not be renumbered.
	/// </summary>
	public enum PdfContentStreamOperatorType
	{
		/// <summary>
		/// Pairs such as FillNonZero/FillNonZero2, SaveGraphicsState/SaveGraphicsState2 and
		/// ShowText through ShowText4 have distinct values, so a switch over this enum has to list
		/// each variant separately.
		/// </summary>
		CloseFillNonZeroStroke = 98,
		FillNonZeroStroke = 66,
		CloseFillEvenOddStroke = 0x622A,
		FillEvenOddStroke = 0x422A,
		BeginMarkedContentPropertyList = 4342851,
		BeginImage = 0x4249,
		BeginMarkedContent = 4345155,
		BeginText = 0x4254,
		BeginCompatibilitySection = 0x4258,
		CCurveTo = 99,
		ConcatenateMatrix = 0x636D,
		SetFillColorSpace = 0x6373,
		SetStrokeColorSpace = 0x4353,
		SetLineDashPattern = 100,
		SetType3GlyphWidth = 0x6430,
		SetType3GlyphWidthAndBoundingBox = 0x6431,
		DisplayXObject = 0x446F,
		DefineMarkedContentPropertyList = 0x4450,
		EndImage = 0x4549,
		EndMarkedContent = 4541763,
		EndText = 0x4554,
		EndCompatibilitySection = 0x4558,
		FillNonZero = 102,
		FillNonZero2 = 70,
		FillOddEven = 0x662A,
		SetGrayFill = 103,
		SetGrayStroke = 71,
		SetGraphicsState = 0x6773,
		CloseSubpath = 104,
		SetFlatnessTolerance = 105,
		BeginImageData = 0x4944,
		SetLineJoin = 106,
		SetLineCap = 74,
		SetCmykFill = 107,
		SetCmykStroke = 75,
		LineTo = 108,
		MoveTo = 109,
		SetMiterLimit = 77,
		DefineMarkedContent = 0x4D50,
		EndPath = 110,
		SaveGraphicsState = 113,
		SaveGraphicsState2 = 0x7171,
		RestoreGraphicsState = 81,
		Rectangle = 0x7265,
		SetRgbFill = 0x7267,
		SetRgbStroke = 0x5247,
		SetRenderingIntent = 0x7269,
		CloseStroke = 115,
		Stroke = 83,
		SetFillColor = 0x7363,
		SetStrokeColor = 0x5343,
		SetFillColorN = 0x73636E,
		SetStrokeColorN = 0x53434E,
		SetShading = 0x7368,
		MoveStartNextTextLine = 0x542A,
		SetCharacterSpacing = 0x5463,
		MoveTextPosition = 0x5464,
		MoveTextPositionSetLeading = 0x5444,
		SetTextFontAndSize = 0x5466,
		ShowText = 0x546A,
		ShowText2 = 0x544A,
		SetTextLeading = 0x544C,
		SetTextMatrix = 0x546D,
		SetTextRendering = 0x5472,
		SetTextRise = 0x5473,
		SetWordSpacing = 0x5477,
		SetTextHorizontalScaling = 0x547A,
		VCurveTo = 118,
		SetLineWidth = 119,
		SetClipNonZero = 87,
		SetClipEvenOdd = 0x572A,
		YCurveTo = 121,
		ShowText3 = 39,
		ShowText4 = 34
	}
}
namespace Mivoza.Pdf.Graphics.OptionalContent
{
	public enum PdfOptionalContentGroupDefaultState
	{
		On,
		Off,
		None
	}
	public enum PdfOptionalContentGroupExportState
	{
		ExportWhenVisible,
		AlwaysExport,
		NeverExport
	}
	public enum PdfOptionalContentGroupPrintState
	{
		PrintWhenVisible,
		AlwaysPrint,
		NeverPrint
	}
	public enum PdfOptionalContentGroupVisibilityState
	{
		VisibleWhenOn,
		AlwaysVisible,
		NeverVisible
	}
}
namespace Mivoza.Pdf.Graphics.Text
{
	/// <summary>
	/// Default is -1 and FillText is 0, so an uninitialized field means FillText; the clipping
	/// modes run from FillAndClipText at 4 to ClipText at 7.
	/// </summary>
	public enum PdfTextRenderingMode
	{
		Default = -1,
		FillText,
		StrokeText,
		FillStrokeText,
		NoFillNoStrokeText,
		FillAndClipText,
		StrokeAndClipText,
		FillStrokeAndClipText,
		ClipText
	}
}
namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// Exposes the COS object behind a piece of structure element content; the type is fully
	/// qualified because Mivoza.Pdf.Core.Cos is not imported here.
	/// </summary>
	public interface IPdfStructureElementContent
	{
		Mivoza.Pdf.Core.Cos.PdfCosObject CosContent { get; }
	}
	public enum PdfStandardArtifactSubtype
	{
		Unknown,
		Header,
		Footer,
		Watermark,
		PageNum,
		Bates,
		LineNum,
		Redaction
	}
	public enum PdfStandardArtifactType
	{
		Pagination,
		Layout,
		Page,
		Inline
	}
	public enum PdfStandardLayoutBlockAlign
	{
		Before,
		Middle,
		After,
		Justify
	}
	public enum PdfStandardLayoutBorderStyle
	{
		None,
		Hidden,
		Dotted,
		Dashed,
		Solid,
		Double,
		Groove,
		Ridge,
		Inset,
		Outset
	}
	public enum PdfStandardLayoutInlineAlign
	{
		Start,
		Center,
		End
	}
	public enum PdfStandardLayoutPlacement
	{
		Block,
		Inline,
		Before,
		Start,
		End
	}
	public enum PdfStandardLayoutRubyAlign
	{
		Start,
		Center,
		End,
		Justify,
		Distribute
	}
	public enum PdfStandardLayoutRubyPosition
	{
		Before,
		After,
		Warichu,
		Inline
	}
	public enum PdfStandardLayoutTextAlign
	{
		Start,
		Center,
		End,
		Justify
	}
	public enum PdfStandardLayoutTextDecorationType
	{
		None,
		Underline,
		Overline,
		LineThrough
	}
	public enum PdfStandardLayoutTextPosition
	{
		Superscript,
		Subscript,
		Normal
	}
	public enum PdfStandardLayoutWritingMode
	{
		LeftToRightTopToBottom,
		RightToLeftTopToBottom,
		TopToBottomLeftToRight,
		TopToBottomRightToLeft,
		LeftToRightBottomToTop,
		RightToLeftBottomToTop,
		BottomToTopRightToLeft,
		BottomToTopLeftToRight
	}
	public enum PdfStandardListNumbering
	{
		None,
		Unordered,
		Disc,
		Circle,
		Square,
		Ordered,
		Decimal,
		UpperRoman,
		LowerRoman,
		UpperAlpha,
		LowerAlpha
	}
	public enum PdfStandardPrintFieldChecked
	{
		Off,
		On,
		Neutral
	}
	public enum PdfStandardPrintFieldRole
	{
		NotSet,
		Radiobutton,
		Checkbox,
		Pushbutton,
		Textbox,
		Listbox
	}
	public enum PdfStandardTableScope
	{
		Row,
		Column,
		Both
	}
}
namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Internal contract whose properties are read-only ints and whose methods take and return int
	/// tokens or the NetworkResolver and ImageDataBlock types.
	/// </summary>
	internal interface ActivatorType
	{
		int ExtractSymbol { get; }

		int SortMemory { get; }

		int FreeStore { get; }

		int DisposeAddin { get; }

		int NavigateMenu { get; }

		int DisposePane { get; }

		int GenerateConfig { get; }

		int SelectDisk { get; }

		int ResolveAddin { get; }

		int SearchOptions { get; }

		int AllocateMethod { get; }

		int EnableStub { get; }

		int TogglePage(int variableToken);

		int AttachCommand(int variableToken);

		int CloseMenuItem(int variableToken, int rootSession);

		int RebuildView(int variableToken, int rootSession);

		int EnableNode(int variableToken);

		int EditBuilder(int variableToken);

		int BatchBuildToolbox(int variableToken);

		void QuotePath(int variableToken, int rootSession);

		void JoinFunction();

		NetworkResolver ConnectWindow(NetworkResolver variableToken);

		int CopyPage(int variableToken);

		int DeployGroup(int variableToken);

		/// <summary>
		/// Overloaded with the parameterless GenerateActivity below, which returns int instead; the
		/// compiler picks the overload by whether an argument is passed.
		/// </summary>
		NetworkResolver GenerateActivity(NetworkResolver variableToken);

		int GenerateActivity();

		int DisposeNetwork(int variableToken);

		ImageDataBlock DeleteSolution(ImageDataBlock variableToken, int rootSession);

		ImageDataBlock DetachSymbol(ImageDataBlock variableToken, int rootSession);
	}
	/// <summary>
	/// Values start at 254 and have gaps, so a number inside a gap casts to an unnamed value and
	/// formats as digits.
	/// </summary>
	internal enum ActivityAttribute
	{
		variableToken = 254,
		rootSession,
		userDataLength,
		propStoreMap,
		generatorAvailable,
		captionHandle,
		/// <summary>
		/// Explicit 262 leaves 260 and 261 unnamed after captionHandle (259).
		/// </summary>
		urlHandle = 262,
		propStoreInstance,
		activeHandler,
		parentQuery,
		dataAvailable,
		nextContainer = 269,
		categoryHandle,
		idCount,
		parentGenerator,
		generatorLength,
		filterList,
		firstUri = 277,
		sessionCollection,
		nextVersion,
		captionInstance,
		activeAddress,
		reasonHeader,
		generator,
		parentValues,
		lastWrapper,
		colorDisposed,
		colorSet,
		windowLength,
		versionHandle,
		activeId,
		variableInitialized,
		currentManager,
		optionsPosition,
		/// <summary>
		/// Jumps to 296 after optionsPosition (293), and the explicit values that follow leave
		/// further gaps up to rootPath.
		/// </summary>
		syncObjectHeader = 296,
		categorySet = 297,
		addressMap = 301,
		activeUrl = 305,
		childHandler = 306,
		previousPropStore = 315,
		namesMap,
		timerSet,
		categoryList,
		categoryEnabled,
		childUri,
		childGenerator,
		propStoreInitialized,
		dataInstance,
		lockEnabled,
		nodeCollection,
		handlerLength = 332,
		currentReason,
		colorCollection,
		keywordsCollection = 336,
		captionDisposed,
		timerHandle,
		activeSession,
		propStoreCache,
		nextAddress,
		rootFont,
		/// <summary>
		/// Restarts the numbering at 512; the members after it run to reasonInstance at 521, then
		/// resume at 529.
		/// </summary>
		rootPath = 512,
		keywordsAvailable,
		parentUrl,
		categoryMap,
		previousFilter = 517,
		nodeInstance,
		rootUrl,
		versionMap,
		reasonInstance,
		userDataCount = 529,
		parentReason,
		firstVersion,
		currentCancel,
		/// <summary>
		/// The only member far outside the other ranges.
		/// </summary>
		firstVariable = 33432
	}
	internal enum AddinAttribute
	{
		variableToken,
		rootSession,
		userDataLength,
		propStoreMap,
		generatorAvailable
	}
	/// <summary>
	/// The save context parameters are typed as object, so the compiler does not check what an
	/// implementation receives there.
	/// </summary>
	internal interface AddinEditor
	{
		long Number { get; set; }

		bool ProcessObject(object saveContext);

		long AssignObjectNumber(object saveContext, long objectNumber);

		long AssignObjectNumberNoCheck(object saveContext, long objectNumber);

		void Write(object saveContext, long objectNumber);

		void WriteNoCheck(object saveContext, long objectNumber);
	}
	internal enum AssistantFactory
	{
		variableToken,
		rootSession,
		userDataLength,
		propStoreMap,
		generatorAvailable,
		captionHandle
	}
	/// <summary>
	/// Flags where variableToken (0) is the empty set and each following member is one bit.
	/// </summary>
	[Flags]
	internal enum CommandTable
	{
		variableToken = 0,
		rootSession = 1,
		userDataLength = 2,
		propStoreMap = 4,
		generatorAvailable = 8,
		captionHandle = 0x10,
		urlHandle = 0x20,
		/// <summary>
		/// 0x3F is the union of every single bit above, 1 | 2 | 4 | 8 | 0x10 | 0x20.
		/// </summary>
		propStoreInstance = 0x3F
	}
	/// <summary>
	/// Flags, but the values are not in bit order; check a bit with &amp;, not by comparing sizes.
	/// </summary>
	[Flags]
	internal enum ComponentSettings
	{
		variableToken = 1,
		rootSession = 2,
		userDataLength = 4,
		propStoreMap = 0x4000,
		generatorAvailable = 0x8000,
		captionHandle = 0x10000,
		/// <summary>
		/// urlHandle and idCount are both 0x2000000, so they compare equal and formatting or
		/// parsing that bit cannot tell them apart.
		/// </summary>
		urlHandle = 0x2000000,
		propStoreInstance = 0x1000,
		activeHandler = 0x2000,
		parentQuery = 0x100000,
		dataAvailable = 0x400000,
		nextContainer = 0x800000,
		categoryHandle = 0x1000000,
		idCount = 0x2000000,
		parentGenerator = 0x20000,
		generatorLength = 0x40000,
		filterList = 0x80000,
		firstUri = 0x200000,
		sessionCollection = 0x4000000
	}
	internal enum ConfigSerializer
	{
		variableToken,
		rootSession,
		userDataLength,
		propStoreMap,
		generatorAvailable,
		captionHandle,
		urlHandle,
		/// <summary>
		/// Explicit 8 after urlHandle (6) leaves 7 unnamed.
		/// </summary>
		propStoreInstance = 8
	}
	/// <summary>
	/// Callback that receives the source stream, the save context and an object number, and returns
	/// nothing.
	/// </summary>
	internal delegate void ConfigStack(Stream sourceStream, PdfSaveContext saveContext, long objectNumber);
	internal enum ConnectionStack
	{
		variableToken,
		rootSession,
		userDataLength,
		propStoreMap,
		generatorAvailable,
		captionHandle,
		urlHandle,
		propStoreInstance,
		activeHandler,
		parentQuery,
		dataAvailable,
		nextContainer,
		categoryHandle,
		idCount,
		parentGenerator,
		generatorLength,
		filterList,
		firstUri,
		sessionCollection,
		nextVersion,
		captionInstance,
		activeAddress,
		reasonHeader,
		generator
	}
	/// <summary>
	/// Numbering starts at 2, so 0 and 1 are unnamed and the default value matches no member.
	/// </summary>
	internal enum Control
	{
		variableToken = 2,
		rootSession,
		userDataLength,
		propStoreMap
	}
}
namespace Mivoza.Pdf.Graphics.FormattedContent
{
	public enum PdfFormattedParagraphLineSpacing
	{
		Single,
		Exact,
		Multiple
	}
}
namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	/// <summary>
	/// EditorBrowsable(Never) hides this enum from IntelliSense completion while keeping it public;
	/// every member has an explicit 32-bit value, so none may be renumbered.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum OtfTableTag
	{
		Ttcf = 0x74746366,
		Otto = 0x4F54544F,
		True = 0x74727565,
		Typ1 = 0x74797031,
		Avar = 0x61766172,
		Head = 0x68656164,
		Maxp = 0x6D617870,
		Cmap = 0x636D6170,
		Colr = 0x434F4C52,
		Cpal = 0x4350414C,
		Cblc = 0x43424C43,
		Cbdt = 0x43424454,
		Dsig = 0x44534947,
		Name = 0x6E616D65,
		Post = 0x706F7374,
		Hhea = 0x68686561,
		Hmtx = 0x686D7478,
		Os2 = 0x4F532F32,
		Loca = 0x6C6F6361,
		Glyf = 0x676C7966,
		Cff = 0x43464620,
		Cvt = 0x63767420,
		Kern = 0x6B65726E,
		Gsub = 0x47535542,
		Gpos = 0x47504F53,
		Prep = 0x70726570,
		Fpgm = 0x6670676D,
		Svg = 0x53564720
	}
}
