using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF operator which sets shading that will be used in current graphics state or mask.
	/// </summary>
	public class PdfSetShadingOperator : PdfContentStreamOperator
	{
		#region Fields
		PdfCosName m_shadingID;
		PdfCosDictionaryContainer m_shadingContainer;
		PdfShading m_shading;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetShadingOperator"/> class.
		/// </summary>
		public PdfSetShadingOperator() : base(PdfContentStreamOperatorType.SetShading)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetShadingOperator"/> class.
		/// </summary>
		public PdfSetShadingOperator(PdfCosName shadingID) : this(shadingID, null)
		{
		}

		internal PdfSetShadingOperator(PdfCosName shadingID, PdfCosDictionaryContainer shadingContainer) : base(PdfContentStreamOperatorType.SetShading)
		{
			m_shadingID = shadingID;
			m_shadingContainer = shadingContainer;
		}

		/// <summary>
		/// Gets or sets identifier of the shading that should be used to fill the current graphics state.
		/// </summary>
		public PdfCosName ShadingID
		{
			get { return m_shadingID; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("ShadingID");
				}
				m_shadingID = value;
			}
		}

		/// <summary>
		/// Gets shading that should be used to fill the current graphics state.
		/// </summary>
		public PdfShading Shading
		{
			get
			{
				// The shading is built lazily from the container on first access and then cached.
				// Without a container, the property stays null.
				if (m_shading == null && m_shadingContainer != null)
				{
					// Later changes to the container are not reflected once the shading has been
					// cached.
					m_shading = PdfShading.CreateFromCosDictionary(m_shadingContainer);
				}

				return m_shading;
			}
		}

		internal override void Write(Stream stream)
		{
			// When no shading ID is set, nothing is written. This operator never registers the
			// shading in the resources.
			if (m_shadingID != null)
			{
				NetStandard.PdfTokenWriter.Write(stream, m_shadingID.Value);
				stream.WriteByte(Convert.ToByte(' '));
				base.Write(stream);
			}
		}
	}
}
