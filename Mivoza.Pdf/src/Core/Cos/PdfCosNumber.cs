using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// PDF number object (integer or real).
	/// </summary>
	public class PdfCosNumber : PdfCosObject
	{
		private double numberValue;

		/// <summary>
		/// Creates a new number object.
		/// </summary>
		public PdfCosNumber()
		{
			currentManager = PdfCosObjectType.Number;
		}

		/// <summary>
		/// Creates a new number object.
		/// </summary>
		public PdfCosNumber(double value)
			: this()
		{
			numberValue = value;
		}

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		public double Value
		{
			get { return numberValue; }
			set { numberValue = value; }
		}

		public override string ToString()
		{
			return PdfTokenWriter.FormatNumber(numberValue);
		}

		internal override void Save(PdfSaveContext saveContext, long objectNumber)
		{
			PdfTokenWriter.Write(saveContext.Output, PdfTokenWriter.FormatNumber(numberValue));
		}

		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosNumber other = objectToMatch as PdfCosNumber;
			return (other != null) && (other.numberValue == numberValue);
		}

		internal override PdfCosObject Copy()
		{
			return new PdfCosNumber(numberValue);
		}
	}
}
