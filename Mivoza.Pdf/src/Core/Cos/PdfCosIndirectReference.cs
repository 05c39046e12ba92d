using System;
using System.Globalization;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Reference to an indirect object ("n g R").
	/// </summary>
	public class PdfCosIndirectReference : PdfCosObject
	{
		private int objectNumber;
		private int generationNumber;

		/// <summary>
		/// Creates a new indirect reference.
		/// </summary>
		public PdfCosIndirectReference(int objectNumber, int generationNumber)
		{
			currentManager = PdfCosObjectType.IndirectReference;
			this.objectNumber = objectNumber;
			this.generationNumber = generationNumber;
		}

		/// <summary>
		/// Gets the object number.
		/// </summary>
		public int ObjectNumber
		{
			get { return objectNumber; }
		}

		/// <summary>
		/// Gets the generation number.
		/// </summary>
		public int GenerationNumber
		{
			get { return generationNumber; }
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} {1} R", objectNumber, generationNumber);
		}

		internal override void Save(PdfSaveContext saveContext, long objectNumber)
		{
			PdfTokenWriter.Write(saveContext.Output, this.ToString());
		}

		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosIndirectReference other = objectToMatch as PdfCosIndirectReference;
			return (other != null) && (other.objectNumber == objectNumber) && (other.generationNumber == generationNumber);
		}
	}
}
