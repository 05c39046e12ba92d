/*
 * Wraps a point-data dictionary: either a new one typed as point data with a cloud subtype, or one
 * taken from a loaded document. The properties read and write the dictionary directly and cache
 * nothing. PointTypes maps the Names array of name objects to the enum and back, and
 * ExtendedPoints maps the nested XPTS array to jagged double arrays and back. DisconnectSelection
 * returns the same dictionary, so a parent such as a viewport can store it.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
	/// <summary>
	/// Represents point data.
	/// </summary>
	public class PdfPointData
	{
		private PdfCosDictionary variableToken;

		/// <summary>
		/// Initializes a new instance of the PdfPointData class.
		/// </summary>
		public PdfPointData()
		{
			variableToken = new PdfCosDictionaryContainer();

			variableToken[PdfNames.Type] = PdfNames.PtData;
			variableToken[PdfNames.Subtype] = PdfNames.Cloud;
		}

		internal PdfPointData(PdfCosDictionary cosPointData)
		{
			variableToken = cosPointData;
		}

		internal PdfCosDictionary DisconnectSelection
		{
			get
			{
				return variableToken;
			}
		}

		/// <summary>
		/// Gets or sets point types.
		/// </summary>
		public PdfPointDataType[] PointTypes
		{
			get
			{
				PdfPointDataType[] retValue = null;

				// A missing or non-array Names entry yields null, not an empty array.
				PdfCosArray cosPointNamesArray = variableToken[PdfNames.Names] as PdfCosArray;

				if (cosPointNamesArray != null)
				{
					retValue = new PdfPointDataType[cosPointNamesArray.Length];

					for (int i = 0; i < retValue.Length; i++)
					{
						string value = cosPointNamesArray.GetElementAsString(i);

						// The result has one slot per element of Names; a name other than these
						// three leaves its slot at the enum's default value.
						if (value == "/LAT")
						{
							retValue[i] = PdfPointDataType.Latitude;
						}
						else if (value == "/LON")
						{
							retValue[i] = PdfPointDataType.Longitude;
						}
						else if (value == "/ALT")
						{
							retValue[i] = PdfPointDataType.Altitude;
						}
					}
				}

				return retValue;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException("PointTypes");
				}

				// Each set replaces the whole Names array; values other than the three listed are
				// skipped, so the stored array can be shorter than the input.
				PdfCosArray pointNamesArray = new PdfCosArray();

				for (int i = 0; i < value.Length; i++)
				{
					if (value[i] == PdfPointDataType.Latitude)
					{
						pointNamesArray.Add(PdfNames.LAT);
					}
					else if (value[i] == PdfPointDataType.Longitude)
					{
						pointNamesArray.Add(PdfNames.LON);
					}
					else if (value[i] == PdfPointDataType.Altitude)
					{
						pointNamesArray.Add(PdfNames.ALT);
					}
				}

				variableToken[PdfNames.Names] = pointNamesArray;
			}
		}

		public double[][] ExtendedPoints
		{
			get
			{
				double[][] retValue = null;

				PdfCosArray xptsArray = variableToken[PdfNames.XPTS] as PdfCosArray;

				if (xptsArray != null)
				{
					retValue = new double[xptsArray.Length][];

					for (int i = 0; i < xptsArray.Length; i++)
					{
						PdfCosArray xpts = xptsArray[i] as PdfCosArray;

						// A non-array row leaves null at its index, so result indexes still line
						// up with XPTS.
						if (xpts != null)
						{
							retValue[i] = xpts.ToDoubleArray();
						}
					}
				}

				return retValue;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException("ExtendedPoints");
				}

				PdfCosArray xptsArray = new PdfCosArray();
				variableToken[PdfNames.XPTS] = xptsArray;

				for (int i = 0; i < value.Length; i++)
				{
					double[] xpts = value[i];
					// Null rows are skipped, so setting {[1,2], null, [3]} stores two rows, and
					// reading it back gives length 2.
					if (xpts != null)
					{
						xptsArray.Add(new PdfCosArray(xpts));
					}
				}
			}
		}
	}
}
