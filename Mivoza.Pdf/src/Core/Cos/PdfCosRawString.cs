using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Text written to the file exactly as given (for example a hex string "&lt;0A1B&gt;").
	/// </summary>
	public class PdfCosRawString : PdfCosObject
	{
		private string rawValue;

		/// <summary>
		/// Creates a new raw string.
		/// </summary>
		public PdfCosRawString(string value)
		{
			currentManager = PdfCosObjectType.String;
			rawValue = value;
		}

		/// <summary>
		/// Gets the raw text.
		/// </summary>
		public string Value
		{
			get { return rawValue; }
		}

		public override string ToString()
		{
			return rawValue;
		}

		internal override void Save(PdfSaveContext saveContext, long objectNumber)
		{
			PdfTokenWriter.Write(saveContext.Output, rawValue);
		}

		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosRawString other = objectToMatch as PdfCosRawString;
			return (other != null) && (other.rawValue == rawValue);
		}

		internal override PdfCosObject Copy()
		{
			return new PdfCosRawString(rawValue);
		}
	}
}
