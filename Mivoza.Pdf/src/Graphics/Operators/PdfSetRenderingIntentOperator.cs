using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF sets color rendering intent operator.
	/// </summary>
	public class PdfSetRenderingIntentOperator : PdfContentStreamOperator
	{
		#region Fields
		private PdfCosName m_renderingIntent;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetRenderingIntentOperator"/> class.
		/// </summary>
		public PdfSetRenderingIntentOperator() : base(PdfContentStreamOperatorType.SetRenderingIntent)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetRenderingIntentOperator"/> class.
		/// </summary>
		public PdfSetRenderingIntentOperator(PdfCosName renderingIntent) : base(PdfContentStreamOperatorType.SetRenderingIntent)
		{
			m_renderingIntent = renderingIntent;
		}

		/// <summary>
		/// Gets or sets rendering intent.
		/// </summary>
		public PdfCosName RenderingIntent
		{
			get { return m_renderingIntent; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("RenderingIntent");
				}
				m_renderingIntent = value;
			}
		}

		internal override void Write(Stream stream)
		{
			// When the intent is null, nothing is written. Only the setter rejects null, and the
			// constructors do not.
			if (m_renderingIntent != null)
			{
				// The intent name is written as given, with no check that it names a known
				// rendering intent.
				NetStandard.PdfTokenWriter.Write(stream, m_renderingIntent.Value);
				stream.WriteByte(Convert.ToByte(' '));
				base.Write(stream);
			}
		}
	}
}
