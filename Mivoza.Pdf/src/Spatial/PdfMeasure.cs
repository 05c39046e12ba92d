using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
	/// <summary>
	/// Base class of the measure dictionaries (/Measure) of a viewport.
	/// </summary>
	public class PdfMeasure
	{
		/// <summary>
		/// The measure dictionary.
		/// </summary>
		protected PdfCosDictionary cosMeasure;

		/// <summary>
		/// Initializes a new instance of the PdfMeasure class.
		/// </summary>
		protected PdfMeasure()
		{
			cosMeasure = new PdfCosDictionary();
			cosMeasure[PdfNames.Type] = PdfNames.Measure;
		}

		internal PdfMeasure(PdfCosDictionary measure)
		{
			cosMeasure = measure;
		}

		internal PdfCosDictionary NavigateMemory
		{
			get { return cosMeasure; }
		}

		/// <summary>
		/// Wraps a stored measure dictionary: /RL gives a rectilinear measure, any other subtype
		/// the base class.
		/// </summary>
		internal static PdfMeasure InsertGroup(PdfCosDictionary measure)
		{
			PdfCosName subtype = measure[PdfNames.Subtype] as PdfCosName;
			if (subtype == null || subtype.Value == "/RL")
			{
				return new PdfRectilinearMeasure(measure);
			}
			return new PdfMeasure(measure);
		}
	}

	/// <summary>
	/// Number format array of a measure (/X, /Y, /D, /A, /T, /S entries).
	/// </summary>
	public class PdfNumberFormatCollection
	{
		private PdfCosArray numberFormats;

		/// <summary>
		/// Initializes a new instance of the PdfNumberFormatCollection class.
		/// </summary>
		public PdfNumberFormatCollection()
		{
			numberFormats = new PdfCosArray();
		}

		internal PdfNumberFormatCollection(PdfCosArray numberFormats)
		{
			this.numberFormats = numberFormats;
		}

		internal PdfCosArray DisconnectSelection
		{
			get { return numberFormats; }
		}
	}
}
