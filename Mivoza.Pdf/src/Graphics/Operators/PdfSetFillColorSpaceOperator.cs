using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF non-stroking color space operator.
	/// </summary>
	public class PdfSetFillColorSpaceOperator : PdfContentStreamOperator
	{
		#region Fields
		private PdfCosName m_colorSpaceID;
		private bool m_isColorSpaceChanged;
		private PdfColorSpace m_colorSpace;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetFillColorSpaceOperator"/> class.
		/// </summary>
		public PdfSetFillColorSpaceOperator() : base(PdfContentStreamOperatorType.SetFillColorSpace)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetFillColorSpaceOperator"/> class.
		/// </summary>
		public PdfSetFillColorSpaceOperator(PdfCosName colorSpaceID) : base(PdfContentStreamOperatorType.SetFillColorSpace)
		{
			m_colorSpaceID = colorSpaceID;
		}

		internal PdfSetFillColorSpaceOperator(PdfCosName colorSpaceID, PdfColorSpace colorSpace) : this(colorSpaceID)
		{
			m_colorSpace = colorSpace;
		}

		/// <summary>
		/// Gets or sets color space ID.
		/// </summary>
		public PdfCosName ColorSpaceID
		{
			get { return m_colorSpaceID; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("ColorSpaceID");
				}
				m_colorSpaceID = value;
			}
		}

		/// <summary>
		/// Gets or sets color space.
		/// </summary>
		public PdfColorSpace ColorSpace
		{
			get { return m_colorSpace; }
			set
			{
				// A reference comparison decides the flag. Setting the same object again clears
				// the flag, which stops re-registration. The internal constructor assigns the
				// field directly, so the flag stays false for that path.
				m_isColorSpaceChanged = value != m_colorSpace;
				m_colorSpace = value;
			}
		}

		internal override void Write(Stream stream)
		{
			// When no ID is set, nothing at all is written, not even the operator.
			if (m_colorSpaceID != null)
			{
				NetStandard.PdfTokenWriter.Write(stream, m_colorSpaceID.Value);
				stream.WriteByte(Convert.ToByte(' '));
				base.Write(stream);

				// The resource is registered only when a new colour space was assigned through the
				// property and an owning context exists. Otherwise the stream refers to a name
				// that must already be in the resources.
				if (m_isColorSpaceChanged && m_colorSpace != null)
				{
					if (Context != null)
					{
						// The Resources dictionary and its ColorSpace sub-dictionary are created
						// when absent. An existing entry under the same ID is overwritten.
						var resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
						if (resources == null)
						{
							resources = new PdfCosDictionary();
							Context.ContentStreamContainer[PdfNames.Resources] = resources;
						}

						var colorSpaces = resources[PdfNames.ColorSpace] as PdfCosDictionary;
						if (colorSpaces == null)
						{
							colorSpaces = new PdfCosDictionary();
							resources[PdfNames.ColorSpace] = colorSpaces;
						}

						colorSpaces[m_colorSpaceID] = m_colorSpace.ViewAssistant;
					}
				}
			}
		}
	}
}
