using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Spatial
{
	/// <summary>
	/// Represents rectilinear measurements.
	/// </summary>
	public class PdfRectilinearMeasure : PdfMeasure
	{
		/// <summary>
		/// These wrappers are built from the loaded dictionary's entries and replaced by the
		/// property setters.
		/// </summary>
		private PdfNumberFormatCollection cosX;
		private PdfNumberFormatCollection cosY;
		private PdfNumberFormatCollection cosD;
		private PdfNumberFormatCollection cosA;
		private PdfNumberFormatCollection cosT;
		private PdfNumberFormatCollection cosS;

		/// <summary>
		/// Initializes a new instance of the PdfRectilinearMeasure class.
		/// </summary>
		public PdfRectilinearMeasure()
		{
			cosMeasure[PdfNames.Subtype] = PdfNames.RL;
		}

		internal PdfRectilinearMeasure(PdfCosDictionary rectilinearMeasure)
		{
			cosMeasure = rectilinearMeasure;
			cosX = NumberFormats(PdfNames.X);
			cosY = NumberFormats(PdfNames.Y);
			cosD = NumberFormats(PdfNames.D);
			cosA = NumberFormats(PdfNames.A);
			cosT = NumberFormats(PdfNames.T);
			cosS = NumberFormats(PdfNames.S);
		}

		private PdfNumberFormatCollection NumberFormats(PdfCosName key)
		{
			PdfCosArray numberFormats = cosMeasure[key] as PdfCosArray;
			return numberFormats != null ? new PdfNumberFormatCollection(numberFormats) : null;
		}

		/// <summary>
		/// Gets or sets the scale for display purposes.
		/// </summary>
		public string ScaleRatio
		{
			get
			{
				// Returns null when /R is absent.
				return cosMeasure.GetKeyValueAsString("/R", null);
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException("ScaleRatio");
				}

				cosMeasure[PdfNames.R] = new PdfCosString(value);
			}
		}

		/// <summary>
		/// Gets or sets number format collection.
		/// </summary>
		public PdfNumberFormatCollection X
		{
			get
			{
				return cosX;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException("X");
				}

				// Writes straight into the measure dictionary, so later edits to the collection's
				// dictionary show up in this measure.
				cosX = value;
				cosMeasure[PdfNames.X] = cosX.DisconnectSelection;
			}
		}

		/// <summary>
		/// Gets or sets number format collection.
		/// </summary>
		public PdfNumberFormatCollection Y
		{
			get
			{
				return cosY;
			}
			set
			{
				// Unlike X, Distance and Area, null is allowed here and clears the /Y entry.
				cosY = value;
				if (cosY != null)
				{
					cosMeasure[PdfNames.Y] = cosY.DisconnectSelection;
				}
				else
				{
					cosMeasure[PdfNames.Y] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets number format collection.
		/// </summary>
		public PdfNumberFormatCollection Distance
		{
			get
			{
				return cosD;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException("Distance");
				}

				cosD = value;
				cosMeasure[PdfNames.D] = cosD.DisconnectSelection;
			}
		}

		/// <summary>
		/// Gets or sets number format collection.
		/// </summary>
		public PdfNumberFormatCollection Area
		{
			get
			{
				return cosA;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException("Area");
				}

				cosA = value;
				cosMeasure[PdfNames.A] = cosA.DisconnectSelection;
			}
		}

		/// <summary>
		/// Gets or sets number format collection.
		/// </summary>
		public PdfNumberFormatCollection Angle
		{
			get
			{
				return cosT;
			}
			set
			{
				// Null is allowed and removes /T.
				cosT = value;
				if (cosT != null)
				{
					cosMeasure[PdfNames.T] = cosT.DisconnectSelection;
				}
				else
				{
					cosMeasure[PdfNames.T] = null;
				}

			}
		}

		/// <summary>
		/// Gets or sets number format collection.
		/// </summary>
		public PdfNumberFormatCollection Slope
		{
			get
			{
				return cosS;
			}
			set
			{
				// Null is allowed and removes /S.
				cosS = value;
				if (cosS != null)
				{
					cosMeasure[PdfNames.S] = cosS.DisconnectSelection;
				}
				else
				{
					cosMeasure[PdfNames.S] = null;
				}
			}
		}

		/// <summary>
		/// Gets the origin of the X axis (typically, the lower-left corner of the viewport).
		/// </summary>
		public PdfPoint Origin
		{
			get
			{
				PdfPoint retValue = null;

				PdfCosArray cosOrigin = cosMeasure[PdfNames.O] as PdfCosArray;

				if (cosOrigin != null)
				{
					double[] origin = cosOrigin.ToDoubleArray();

					// An /O array with any length other than two gives null, as does a missing
					// one.
					if (origin.Length == 2)
					{
						retValue = new PdfPoint(origin[0], origin[1]);
					}
				}

				return retValue;
			}
		}

		public double CXY
		{
			get
			{
				// Returns 0 when /CXY is absent.
				return cosMeasure.GetKeyValueAsNumber("/CXY", 0d);
			}
			set
			{
				cosMeasure[PdfNames.CXY] = new PdfCosNumber(value);
			}
		}
	}
}
