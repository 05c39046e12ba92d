using System;

namespace Mivoza.Pdf.Standards
{
	/// <summary>
	/// Specifies PDF/A error type.
	/// </summary>
	public enum PdfAError
	{
		/// <summary>
		/// Invalid PDF/A document.
		/// </summary>
		InvalidPdfADocument = 0,

		/// <summary>
		/// Document attachments are not allowed in order to document be PDF/A compliant.
		/// </summary>
		DocumentAttachmentsAreNotAllowed = 1,

		/// <summary>
		/// Optional content is not allowed in order to document be PDF/A compliant.
		/// </summary>
		OptionalContentIsNotAllowed = 2,

		/// <summary>
		/// Document additional actions are not allowed in order to document be PDF/A compliant.
		/// </summary>
		DocumentAdditionalActionsAreNotAllowed = 3,

		/// <summary>
		/// This document OpenAction type is not allowed in order to document be PDF/A compliant.
		/// </summary>
		DocumentOpenActionTypeIsNotAllowed = 4,

		/// <summary>
		/// Document XMP metadata is missing which is required in order to document be PDF/A compliant.
		/// </summary>
		DocumentMetadataIsMissing = 5,

		/// <summary>
		/// Document AcroForm, NeedAppearances key is not allowed in order to document be PDF/A compliant.
		/// </summary>
		DocumentAcroFormNeedAppearancesKeyIsNotAllowed = 6,

		/// <summary>
		/// Field widget actions are not allowed in order to document be PDF/A compliant.
		/// </summary>
		FieldWidgetActionIsNotAllowed = 7,

		/// <summary>
		/// Field widget additional actions are not allowed in order to document be PDF/A compliant.
		/// </summary>
		FieldWidgetAdditionalActionsAreNotAllowed = 8,

		/// <summary>
		/// Field widget appearance is missing which is required in order to document be PDF/A compliant.
		/// </summary>
		FieldWidgetAppearanceIsMissing = 9,

		/// <summary>
		/// Field additional actions are not allowed in order to document be PDF/A compliant.
		/// </summary>
		FieldAdditionalActionsAreNotAllowed = 10,

		/// <summary>
		/// This annotation type is not allowed in order to document be PDF/A compliant.
		/// </summary>
		AnnotationTypeIsNotAllowed = 11,

		/// <summary>
		/// Annotation additional actions are not allowed in order to document be PDF/A compliant.
		/// </summary>
		AnnotationAdditionalActionsAreNotAllowed = 12,

		/// <summary>
		/// Annotation opacity is not allowed in order to document be PDF/A compliant.
		/// </summary>
		AnnotationOpacityIsNotAllowed = 13,

		/// <summary>
		/// Annotation F key is missing which is required in order to document be PDF/A compliant.
		/// </summary>
		AnnotationFKeyIsMissing = 14,

		/// <summary>
		/// Annotation is not visible which is not allowed in order to document be PDF/A compliant.
		/// </summary>
		AnnotationIsNotVisible = 15,

		/// <summary>
		/// Annotation is hidden which is not allowed in order to document be PDF/A compliant.
		/// </summary>
		AnnotationIsHidden = 16,

		/// <summary>
		/// Annotation is not printable which is not allowed in order to document be PDF/A compliant.
		/// </summary>
		AnnotationIsNotPrintable = 17,

		/// <summary>
		/// Text annotation can be zoomed which is not allowed in order to document be PDF/A compliant. 
		/// </summary>
		TextAnnotationCanBeZoomed = 18,

		/// <summary>
		/// Text annotation can be rotated which is not allowed in order to document be PDF/A compliant. 
		/// </summary>
		TextAnnotationCanBeRotated = 19,

		/// <summary>
		/// Annotation color is not RGB color which is not allowed in order to document be PDF/A compliant.
		/// </summary>
		AnnotationColorIsNotRgb = 20,

		/// <summary>
		/// Annotation interior color is not RGB color which is not allowed in order to document be PDF/A compliant.
		/// </summary>
		AnnotationInteriorColorIsNotRgb = 21,

		/// <summary>
		/// Annotation normal appearance is missing which is required in order to document be PDF/A compliant.
		/// </summary>
		AnnotationNormalAppearanceIsMissing = 22,

		/// <summary>
		/// Annotation appearances are not allowed in order to document be PDF/A compliant.
		/// </summary>
		AnnotationAppearancesAreNotAllowed = 23,

		/// <summary>
		/// Annotation appearance is invalid which is not allowed in order to document be PDF/A compliant.
		/// </summary>
		AnnotationAppearanceIsInvalid = 24,

		/// <summary>
		/// This action type is not allowed in order to document be PDF/A compliant.
		/// </summary>
		AnnotationActionTypeIsNotAllowed = 25,

		/// <summary>
		/// XObject SMask is not allowed in order to document be PDF/A compliant.
		/// </summary>
		XObjectSoftMaskIsNotAllowed = 26,

		/// <summary>
		/// XObject Transparency Group is not allowed in order to document be PDF/A compliant.
		/// </summary>
		XObjectTransparencyGroupIsNotAllowed = 27,

		/// <summary>
		/// Extended graphics state SMask is not allowed in order to document be PDF/A compliant.
		/// </summary>
		ExtendedGraphicStateSoftMaskIsNotAllowed = 28,

		/// <summary>
		/// Extended graphics state blend mode is not allowed in order to document be PDF/A compliant.
		/// </summary>
		ExtendedGraphicStateBlendModeIsNotAllowed = 29,

		/// <summary>
		/// Extended graphics state alpha channel is not allowed in order to document be PDF/A compliant.
		/// </summary>
		ExtendedGraphicStateAlphaChannelIsNotAllowed = 30,

		/// <summary>
		/// Extended graphics state TR key is not allowed in order to document be PDF/A compliant.
		/// </summary>
		ExtendedGraphicStateTRKeyIsNotAllowed = 31,

		/// <summary>
		/// Extended graphics state TR2 key is not allowed in order to document be PDF/A compliant.
		/// </summary>
		ExtendedGraphicStateTR2KeyIsNotAllowed = 32,

		/// <summary>
		/// Extended graphics state rendering intent is not allowed in order to document be PDF/A compliant.
		/// </summary>
		ExtendedGraphicStateRenderingIntentIsNotAllowed = 33,

		/// <summary>
		/// Image alternates key is not allowed in order to document be PDF/A compliant.
		/// </summary>
		ImageAlternatesKeyIsNotAllowed = 34,

		/// <summary>
		/// Image OPI key is not allowed in order to document be PDF/A compliant.
		/// </summary>
		ImageOPIKeyIsNotAllowed = 35,

		/// <summary>
		/// Image interpolate key is not allowed in order to document be PDF/A compliant.
		/// </summary>
		ImageInterpolateKeyIsNotAllowed = 36,

		/// <summary>
		/// Image rendering intent is not allowed in order to document be PDF/A compliant.
		/// </summary>
		ImageRenderingIntentIsNotAllowed = 37,

		/// <summary>
		/// XObject OPI key is not allowed in order to document be PDF/A compliant.
		/// </summary>
		XObjectOPIKeyIsNotAllowed = 38,

		/// <summary>
		/// XObject Subtype2 key is not allowed in order to document be PDF/A compliant.
		/// </summary>
		XObjectSubtype2KeyIsNotAllowed = 39,

		/// <summary>
		/// XObject PS key is not allowed in order to document be PDF/A compliant.
		/// </summary>
		XObjectPSKeyIsNotAllowed = 40,

		/// <summary>
		/// XObject Ref key is not allowed in order to document be PDF/A compliant.
		/// </summary>
		XObjectRefKeyIsNotAllowed = 41,

		/// <summary>
		/// PostScript form XObject is not allowed in order to document be PDF/A compliant.
		/// </summary>
		PostScriptFormXObjectIsNotAllowed = 42,

		/// <summary>
		/// Standard PDF font is not allowed in order to document be PDF/A compliant.
		/// </summary>
		StandardPdfFontIsNotAllowed = 43,

		/// <summary>
		/// Type 1 font is not embedded in order to document be PDF/A compliant.
		/// </summary>
		Type1FontIsNotEmbedded = 44,

		/// <summary>
		/// True type font is not embedded in order to document be PDF/A compliant.
		/// </summary>
		TrueTypeFontIsNotEmbedded = 45,

		/// <summary>
		/// Type 0 font is not embedded in order to document be PDF/A compliant.
		/// </summary>
		Type0FontIsNotEmbedded = 46,

		/// <summary>
		/// RGB and CMYK mix is not allowed in order to document be PDF/A compliant.
		/// </summary>
		RgbCmykMixIsNotAllowed = 47,

		/// <summary>
		/// RGB output profile does not match document content in order to document be PDF/A compliant.
		/// </summary>
		RgbOutputProfileDoesNotMatchDocumentContent = 48,

		/// <summary>
		/// CMYK output profile does not match document content in order to document be PDF/A compliant.
		/// </summary>
		CmykOutputProfileDoesNotMatchDocumentContent = 49
	}
}
