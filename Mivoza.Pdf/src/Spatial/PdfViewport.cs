using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Spatial
{
	/// <summary>
	/// Represents viewport.
	/// </summary>
	public class PdfViewport
	{
		private PdfCosDictionary variableToken;
		private PdfStandardRectangle cosBBox;
		private PdfMeasure cosMeasure;
		private PdfPointData cosPtData;

		/// <summary>
		/// Initializes a new instance of the PdfViewport class.
		/// </summary>
		public PdfViewport()
		{
			variableToken = new PdfCosDictionaryContainer();

			variableToken[PdfNames.Type] = PdfNames.Viewport;

			// A zero rectangle is set at once so that every new viewport has a /BBox entry.
			Bounds = new PdfStandardRectangle(0d, 0d, 0d, 0d);
		}

		internal PdfViewport(PdfCosDictionary viewport)
		{
			variableToken = viewport;

			// Wrappers are built once here; later changes made directly to the dictionary do not
			// refresh them.
			PdfCosArray cosBBoxArray = variableToken[PdfNames.BBox] as PdfCosArray;

			if (cosBBoxArray != null)
			{
				cosBBox = new PdfStandardRectangle();
				cosBBox.MediaBoxArray = cosBBoxArray;
			}

			PdfCosDictionary cosMeasureDic = variableToken[PdfNames.Measure] as PdfCosDictionary;
			if (cosMeasureDic != null)
			{
				// InsertGroup picks the PdfMeasure type for the stored dictionary.
				cosMeasure = PdfMeasure.InsertGroup(cosMeasureDic);
			}

			PdfCosDictionary cosPtDataDic = variableToken[PdfNames.PtData] as PdfCosDictionary;
			if (cosPtDataDic != null)
			{
				cosPtData = new PdfPointData(cosPtDataDic);
			}
		}

		internal PdfCosDictionary ViewportDictionary
		{
			get
			{
				return variableToken;
			}
		}

		/// <summary>
		/// Gets or sets the rectangular bounds of the viewport on the default page coordinate system.
		/// </summary>
		public PdfStandardRectangle Bounds
		{
			get
			{
				return cosBBox;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException("Bounds");
				}

				cosBBox = value;
				// The rectangle's own array is stored, so changes to that rectangle reach the
				// viewport dictionary.
				variableToken[PdfNames.BBox] = cosBBox.MediaBoxArray;
			}
		}

		/// <summary>
		/// Gets or sets the text string that shall uniquely identify the viewport to the interactive user.
		/// </summary>
		public string Name
		{
			get
			{
				return variableToken.GetKeyValueAsString("/Name", null);
			}
			set
			{
				// Null removes /Name instead of storing an empty string.
				if (value != null)
				{
					variableToken[PdfNames.Name] = new PdfCosString(value);
				}
				else
				{
					variableToken[PdfNames.Name] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets rectilinear measurements.
		/// </summary>
		public PdfMeasure Measure
		{
			get
			{
				return cosMeasure;
			}
			set
			{
				cosMeasure = value;
				if (cosMeasure != null)
				{
					variableToken[PdfNames.Measure] = cosMeasure.NavigateMemory;
				}
				else
				{
					variableToken[PdfNames.Measure] = null;
				}

			}
		}

		/// <summary>
		/// Gets or sets point data.
		/// </summary>
		public PdfPointData PointData
		{
			get
			{
				return cosPtData;
			}
			set
			{
				cosPtData = value;
				if (cosPtData != null)
				{
					variableToken[PdfNames.PtData] = cosPtData.DisconnectSelection;
				}
				else
				{
					variableToken[PdfNames.PtData] = null;
				}
			}
		}
	}
}
