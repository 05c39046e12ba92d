using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF stroke color space operator.
	/// </summary>
	public class PdfSetStrokeColorSpaceOperator : PdfContentStreamOperator
	{
		#region Fields
		private PdfCosName m_colorSpaceID;
		private bool m_isColorSpaceChanged;
		private PdfColorSpace m_colorSpace;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetStrokeColorSpaceOperator"/> class.
		/// </summary>
		public PdfSetStrokeColorSpaceOperator() : base(PdfContentStreamOperatorType.SetStrokeColorSpace)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetStrokeColorSpaceOperator"/> class.
		/// </summary>
		public PdfSetStrokeColorSpaceOperator(PdfCosName colorSpaceID) : base(PdfContentStreamOperatorType.SetStrokeColorSpace)
		{
			m_colorSpaceID = colorSpaceID;
		}

		internal PdfSetStrokeColorSpaceOperator(PdfCosName colorSpaceID, PdfColorSpace colorSpace) : this(colorSpaceID)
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
				// it. The internal constructor does not set the flag, so that colour space is not
				// registered.
				m_isColorSpaceChanged = value != m_colorSpace;
				m_colorSpace = value;
			}
		}

		internal override void Write(Stream stream)
		{
			// When the ID is null, nothing is written.
			if (m_colorSpaceID != null)
			{
				NetStandard.PdfTokenWriter.Write(stream, m_colorSpaceID.Value);
				stream.WriteByte(Convert.ToByte(' '));
				base.Write(stream);

				// Registration needs both a changed colour space and a context. Otherwise the name
				// must already resolve in the resources.
				if (m_isColorSpaceChanged && m_colorSpace != null)
				{
					if (Context != null)
					{
						// Missing Resources and ColorSpace dictionaries are created. An existing
						// entry under the same ID is replaced.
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
