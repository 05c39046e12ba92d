/*
 * Describes one piece of drawn text: the fragment it produced, a type fixed to Text in the
 * constructor, and the text state in force when it was shown. That state covers spacing, scaling,
 * leading, rise and matrix, each filled in through internal setters. Its bounds come from the
 * fragment's corner points.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;

namespace Mivoza.Pdf.Content
{
	public class PdfTextVisualObject : PdfVisualObject
	{
		#region Private fields.

		PdfTextFragment _TextFragment;
		PdfTextRenderingMode _RenderingMode;
		double _CharacterSpacing;
		double _WordSpacing;
		double _HorizontalScaling;
		double _TextLeading;
		double _TextRise;
		PdfMatrix _TextMatrix;
		/// <summary>
		/// StringToEncode and Font are internal-only state kept beside the public text properties,
		/// and the constructor sets neither.
		/// </summary>
		string _StringToEncode;
		PdfCosDictionary _Font;

		#endregion Private fields.

		#region Constructor.

		internal PdfTextVisualObject(PdfTextFragment textFragment, PdfContentStreamContainer owner)
			: base(owner)
		{
			_TextFragment = textFragment;
			_Type = PdfVisualObjectType.Text;
		}

		#endregion Constructor.

		#region Public methods and properties.

		public PdfTextFragment TextFragment
		{
			get
			{
				return _TextFragment;
			}
		}

		public PdfTextRenderingMode RenderingMode
		{
			get
			{
				return _RenderingMode;
			}
			internal set
			{
				_RenderingMode = value;
			}
		}

		public double CharacterSpacing
		{
			get
			{
				return _CharacterSpacing;
			}
			internal set
			{
				_CharacterSpacing = value;
			}
		}

		public double WordSpacing
		{
			get
			{
				return _WordSpacing;
			}
			internal set
			{
				_WordSpacing = value;
			}
		}

		public double HorizontalScaling
		{
			get
			{
				return _HorizontalScaling;
			}
			internal set
			{
				_HorizontalScaling = value;
			}
		}

		public double TextLeading
		{
			get
			{
				return _TextLeading;
			}
			internal set
			{
				_TextLeading = value;
			}
		}

		public double TextRise
		{
			get
			{
				return _TextRise;
			}
			internal set
			{
				_TextRise = value;
			}
		}

		public PdfMatrix TextMatrix
		{
			get
			{
				return _TextMatrix;
			}
			internal set
			{
				_TextMatrix = value;
			}
		}

		public override PdfVisualRectangle VisualBounds
		{
			get
			{
				// Reads the fragment's corners directly, so the object must have been built with a
				// non-null fragment, unlike ToString, which tolerates null.
				return Mivoza.Pdf.NetStandard.MathHelper.BoundingBox(_TextFragment.FragmentCorners);
			}
		}
		#endregion Public methods and properties.

		public override string ToString()
		{
			// A missing fragment prints as an empty string rather than null.
			if (_TextFragment == null)
			{
				return "";
			}
			else
			{
				return _TextFragment.ToString();
			}
		}

		#region Internal properties.

		internal string StringToEncode
		{
			get
			{
				return _StringToEncode;
			}
			set
			{
				_StringToEncode = value;
			}
		}

		internal PdfCosDictionary Font
		{
			get
			{
				return _Font;
			}
			set
			{
				_Font = value;
			}
		}

		#endregion Internal properties.
	}
}
