using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF sets text leading text state operator.
	/// </summary>
	public class PdfSetTextLeadingOperator : PdfContentStreamOperator
	{
		#region Fields
		private double m_textLeading;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetTextLeadingOperator"/> class.
		/// </summary>
		public PdfSetTextLeadingOperator() : base(PdfContentStreamOperatorType.SetTextLeading)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetTextLeadingOperator"/> class.
		/// </summary>
		public PdfSetTextLeadingOperator(double textLeading) : base(PdfContentStreamOperatorType.SetTextLeading)
		{
			m_textLeading = textLeading;
		}

		/// <summary>
		/// Gets or sets text leading.
		/// </summary>
		public double TextLeading
		{
			get { return m_textLeading; }
			// Any value, including a negative one, is accepted and written as set.
			set { m_textLeading = value; }
		}

		internal override void Write(Stream stream)
		{
			// Writes the leading as a single operand before the operator.
			NetStandard.PdfTokenWriter.WriteNumbers(stream, new double[] { m_textLeading });
			base.Write(stream);
		}
	}
}
