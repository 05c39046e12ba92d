/*
 * Carries settings for text extraction: an optional visual region, an internal standard-rectangle
 * counterpart that only assembly code sets, and the IncludePartialMatches switch.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	public class PdfTextExtractionOptions
	{
		#region Private fields.

		PdfVisualRectangle _ExtractionBounds;
		PdfStandardRectangle _StandardExtractionBounds;
		bool _IncludePartialMatches;

		#endregion Private fields.

		#region Public methods and properties.

		/// <summary>
		/// Constructors for PdfTextExtractionOptions.
		/// </summary>
		public PdfTextExtractionOptions()
		{
			// IncludePartialMatches defaults to true. The rectangle constructor chains here, so it
			// keeps that default.
			_IncludePartialMatches = true;
		}

		public PdfTextExtractionOptions(PdfVisualRectangle visualExtractionBounds)
			: this()
		{
			_ExtractionBounds = visualExtractionBounds;
		}

		public PdfVisualRectangle VisualExtractionBounds
		{
			get
			{
				return _ExtractionBounds;
			}
			set
			{
				_ExtractionBounds = value;
			}
		}

		/// <summary>
		/// Neither constructor sets this, so it keeps its default value until assembly code assigns
		/// it.
		/// </summary>
		internal PdfStandardRectangle StandardExtractionBounds
		{
			get
			{
				return _StandardExtractionBounds;
			}
			set
			{
				_StandardExtractionBounds = value;
			}
		}

		public bool IncludePartialMatches
		{
			get
			{
				return _IncludePartialMatches;
			}
			set
			{
				_IncludePartialMatches = value;
			}
		}

		#endregion Public methods and properties.
	}
}
