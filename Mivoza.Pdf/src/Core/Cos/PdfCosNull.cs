using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// PDF null object.
	/// </summary>
	public class PdfCosNull : PdfCosObject
	{
		private static readonly PdfCosNull nullValue = new PdfCosNull();

		/// <summary>
		/// Creates a new null object.
		/// </summary>
		public PdfCosNull()
		{
			currentManager = PdfCosObjectType.Null;
		}

		/// <summary>
		/// The shared null object.
		/// </summary>
		internal static PdfCosNull Instance
		{
			get { return nullValue; }
		}

		public override string ToString()
		{
			return "null";
		}

		internal override void Save(PdfSaveContext saveContext, long objectNumber)
		{
			PdfTokenWriter.Write(saveContext.Output, "null");
		}

		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			return objectToMatch is PdfCosNull;
		}
	}
}
