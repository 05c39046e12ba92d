using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF set graphics state operator.
	/// </summary>
	public class PdfSetGraphicsStateOperator : PdfContentStreamOperator
	{
		#region Fields
		private PdfCosName m_graphicsStateID;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetGraphicsStateOperator"/> class.
		/// </summary>
		public PdfSetGraphicsStateOperator() : base(PdfContentStreamOperatorType.SetGraphicsState)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetGraphicsStateOperator"/> class.
		/// </summary>
		public PdfSetGraphicsStateOperator(PdfCosName graphicsStateID) : base(PdfContentStreamOperatorType.SetGraphicsState)
		{
			m_graphicsStateID = graphicsStateID;
		}

		/// <summary>
		/// Gets or sets graphics state ID.
		/// </summary>
		public PdfCosName GraphicsStateID
		{
			get { return m_graphicsStateID; }
			// Null is refused here. A null ID from the constructor instead causes the operator to
			// be left out of the stream.
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("GraphicsStateID");
				}
				m_graphicsStateID = value;
			}
		}

		internal override void Write(Stream stream)
		{
			// The operator is written only when a name is present, so a graphics state without an
			// ID produces no output.
			if (m_graphicsStateID != null)
			{
				// Only the name is written. This operator never adds the graphics-state dictionary
				// to the resources.
				NetStandard.PdfTokenWriter.Write(stream, m_graphicsStateID.Value);
				stream.WriteByte(Convert.ToByte(' '));
				base.Write(stream);
			}
		}
	}
}
