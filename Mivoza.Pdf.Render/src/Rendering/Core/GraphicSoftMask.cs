using System;

using System.ComponentModel;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using Mivoza.Pdf.PdfFunctions;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.Core
{
	/// <summary>
	/// Represent current graphic state soft mask.
	/// </summary>
	/// <remarks>
	/// Not for user code.
	/// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class GraphicSoftMask
	{
		private PdfFormXObject mask;
		private bool luminosity;
		private double[] backdropColor;

		private PdfRenderingSurface softMaskSurface;
		private BoundingBox softMaskBounds;
		[ThreadStatic]
		private object canvas;
		private int[] bounds;
		private PdfFunction transferFunction;

		/// <summary>
		/// Initializes a new instance of the <see cref="GraphicSoftMask"/> class.
		/// </summary>
		public GraphicSoftMask()
		{

		}

		/// <summary>
		/// Indicates soft mask.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfFormXObject Mask
		{
			get
			{
				return mask;
			}
			set
			{
				mask = value;
			}
		}

		/// <summary>
		/// Indicates if soft mask uses luminosity.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool Luminosity
		{
			get
			{
				return luminosity;
			}
			set
			{
				luminosity = value;
			}
		}

		/// <summary>
		/// Indicates backdrop color.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public double[] BackdropColor
		{
			get
			{
				return backdropColor;
			}
			set
			{
				backdropColor = value;
			}
		}

		/// <summary>
		/// Indicates soft mask rendering surface.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfRenderingSurface SoftMaskSurface
		{
			get
			{
				return softMaskSurface;
			}
			set
			{
				softMaskSurface = value;
			}
		}

		/// <summary>
		/// Indicates soft mask bounding box.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public BoundingBox SoftMaskBounds
		{
			get
			{
				return softMaskBounds;
			}
			set
			{
				softMaskBounds = value;
			}
		}

		/// <summary>
		/// Indicates canvas.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object Canvas
		{
			get
			{
				return canvas;
			}
			set
			{
				canvas = value;
			}
		}

		/// <summary>
		/// Indicates bounding box.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int[] Bounds
		{
			get
			{
				return bounds;
			}
			set
			{
				bounds = value;
			}
		}

		/// <summary>
		/// Indicates transfer function.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfFunction TransferFunction
		{
			get
			{
				return transferFunction;
			}
			set
			{
				transferFunction = value;
			}
		}

		// Extract soft mask information from cosDictionary
		internal static GraphicSoftMask FromDictionary(PdfCosDictionary cosDictionary)
		{
			GraphicSoftMask softMask = null;

			PdfCosStream cosStreamG = cosDictionary[PdfNames.G] as PdfCosStream;
			if (cosStreamG != null)
			{
				softMask = new GraphicSoftMask();

				softMask.Mask = new PdfFormXObject(cosStreamG);
				PdfTransparencyGroup transparencyGroup = softMask.Mask.TransparencyGroup as PdfTransparencyGroup;

				PdfColorSpace colorSpace = new PdfGrayColorSpace();
				if (transparencyGroup != null)
				{
					if (transparencyGroup.ColorSpace != null)
					{
						colorSpace = transparencyGroup.ColorSpace;
					}
				}

				PdfCosArray cosBC = cosDictionary[PdfNames.BC] as PdfCosArray;
				if (cosBC != null)
				{
					softMask.BackdropColor = CosNumberArray.ToDoubles(cosBC);
				}
				else
				{
					softMask.BackdropColor = new double[colorSpace.ColorComponentCount];
				}

				softMask.Luminosity = cosDictionary.GetKeyValueAsString(PdfNames.S, "") == "/Luminosity";

				PdfCosDictionary cosTR = cosDictionary[PdfNames.TR] as PdfCosDictionary;
				if (cosTR != null)
				{
					softMask.transferFunction = PdfFunction.CreateFromCosFunction(cosTR);
				}
			}
			return softMask;
		}
	}
}
