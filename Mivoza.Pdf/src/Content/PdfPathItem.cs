/*
 * Holds one segment of a path, its kind plus its points, and turns it into either a readable
 * description or the matching content-stream operator text. Both outputs use the invariant culture
 * and at most six decimals, so 1.5 prints as 1.5 and 2.0 as 2 whatever the current locale.
 */
using System;
using System.Globalization;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	public class PdfPathItem
	{
		#region Private fields.

		PdfPathItemType _Type;
		/// <summary>
		/// The formatters read one point for MoveTo and LineTo, two for Rectangle, VCurveTo and
		/// YCurveTo, three for CCurveTo and none for CloseSubpath. An array shorter than the kind
		/// needs makes them throw.
		/// </summary>
		PdfPoint[] _Points;

		#endregion Private fields.

		#region Constructors.

		internal PdfPathItem(PdfPathItemType type)
		{
			_Type = type;
		}

		/// <summary>
		/// Copies the kind and builds a fresh array with a new point per element from each source
		/// point's X and Y, so replacing this item's points leaves the source unchanged. A null
		/// point array stays null.
		/// </summary>
		internal PdfPathItem(PdfPathItem from)
		{
			_Type = from.Type;
			if (from.Points != null)
			{
				_Points = new PdfPoint[from.Points.Length];
				for (int i = 0; i < _Points.Length; i++)
				{
					_Points[i] = new PdfPoint(from.Points[i].X, from.Points[i].Y);
				}
			}
		}

		#endregion Constructors.

		#region Public methods and properties.

		public PdfPathItemType Type
		{
			get
			{
				return _Type;
			}
		}

		public PdfPoint[] Points
		{
			get
			{
				return _Points;
			}
			internal set
			{
				_Points = value;
			}
		}

		#endregion Public methods and properties.

		public override string ToString()
		{
			string result = null;
			// A kind with no case here leaves the result null.
			switch (_Type)
			{
				case PdfPathItemType.MoveTo:
					result = string.Format(CultureInfo.InvariantCulture, "Move to X: {0:0.######} Y: {1:0.######}", _Points[0].X, _Points[0].Y);
					break;
				case PdfPathItemType.LineTo:
					result = string.Format(CultureInfo.InvariantCulture, "Line to X: {0:0.######} Y: {1:0.######}", _Points[0].X, _Points[0].Y);
					break;
				case PdfPathItemType.Rectangle:
					// A rectangle keeps two opposite corners, and width and height are their
					// differences: corners (10, 20) and (110, 70) give W: 100 H: 50.
					result = string.Format(CultureInfo.InvariantCulture, "Rectangle to X: {0:0.######} Y: {1:0.######} W: {2:0.######} H: {3:0.######}", _Points[0].X, _Points[0].Y,
						_Points[1].X - _Points[0].X, _Points[1].Y - _Points[0].Y);
					break;
				case PdfPathItemType.CCurveTo:
					result = string.Format(CultureInfo.InvariantCulture, "Curve to X1: {0:0.######} Y1: {1:0.######} X2: {2:0.######} Y2: {3:0.######} X3: {4:0.######} Y3: {5:0.######}",
						_Points[0].X, _Points[0].Y, _Points[1].X, _Points[1].Y, _Points[2].X, _Points[2].Y);
					break;
				case PdfPathItemType.VCurveTo:
					result = string.Format(CultureInfo.InvariantCulture, "Curve to X2: {0:0.######} Y2: {1:0.######} X3: {2:0.######} Y3: {3:0.######}", _Points[0].X, _Points[0].Y,
						_Points[1].X, _Points[1].Y);
					break;
				case PdfPathItemType.YCurveTo:
					result = string.Format(CultureInfo.InvariantCulture, "Curve to X1: {0:0.######} Y1: {1:0.######} X3: {2:0.######} Y3: {3:0.######}", _Points[0].X, _Points[0].Y,
						_Points[1].X, _Points[1].Y);
					break;
				case PdfPathItemType.CloseSubpath:
					result = "Close subpath";
					break;
			}

			return result;
		}

		internal string GetContentStreamString()
		{
			string result = null;

			switch (_Type)
			{
				case PdfPathItemType.MoveTo:
					result = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} m", _Points[0].X, _Points[0].Y);
					break;
				case PdfPathItemType.LineTo:
					result = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} l", _Points[0].X, _Points[0].Y);
					break;
				case PdfPathItemType.Rectangle:
					// Emits the re operator as x y width height, so corners (10, 20) and (110, 70)
					// become "10 20 100 50 re". A kind not listed yields null.
					result = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} re", _Points[0].X, _Points[0].Y,
						_Points[1].X - _Points[0].X, _Points[1].Y - _Points[0].Y);
					break;
				case PdfPathItemType.CCurveTo:
					result = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} {4:0.######} {5:0.######} c",
						_Points[0].X, _Points[0].Y, _Points[1].X, _Points[1].Y, _Points[2].X, _Points[2].Y);
					break;
				case PdfPathItemType.VCurveTo:
					result = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} v", _Points[0].X, _Points[0].Y, _Points[1].X,
						_Points[1].Y);
					break;
				case PdfPathItemType.YCurveTo:
					result = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} y", _Points[0].X, _Points[0].Y, _Points[1].X,
						_Points[1].Y);
					break;
				case PdfPathItemType.CloseSubpath:
					result = "h";
					break;
			}

			return result;
		}
	}
}
