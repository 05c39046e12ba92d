/*
 * Mutable record of drawing values: a bounding box, two rendering surfaces, a blend mode, a
 * matrix, three doubles, two integers and an object. Each internal property reads or writes its
 * own backing field with no validation or side effect.
 */
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class DrawingState
	{
		private BoundingBox bounds;
		private PdfRenderingSurface surface;
		private PdfRenderingSurface otherSurface;
		private Mivoza.Pdf.Graphics.PdfBlendMode blendMode;
		private int firstInteger;
		private double firstNumber;
		private Mivoza.Pdf.Graphics.PdfMatrix matrix;
		private double secondNumber;
		private double thirdNumber;
		private int secondInteger;
		private object tag;

		/// <summary>
		/// The constructor sets nothing, so each field keeps its type's default until a setter
		/// runs.
		/// </summary>
		internal DrawingState()
		{
		}

		internal BoundingBox ClipBounds
		{
			get { return bounds; }
			set { bounds = value; }
		}

		internal PdfRenderingSurface PreviousSurface
		{
			get { return surface; }
			set { surface = value; }
		}

		/// <summary>
		/// Backed by otherSurface, a slot separate from the one behind PreviousSurface, so setting
		/// one leaves the other untouched.
		/// </summary>
		internal PdfRenderingSurface ClipMask
		{
			get { return otherSurface; }
			set { otherSurface = value; }
		}

		internal Mivoza.Pdf.Graphics.PdfBlendMode BlendMode
		{
			get { return blendMode; }
			set { blendMode = value; }
		}

		internal int SortTextFile
		{
			get { return firstInteger; }
			set { firstInteger = value; }
		}

		internal double FreePlugin
		{
			get { return firstNumber; }
			set { firstNumber = value; }
		}

		internal Mivoza.Pdf.Graphics.PdfMatrix PublishDevice
		{
			get { return matrix; }
			set { matrix = value; }
		}

		internal double Uncheck
		{
			get { return secondNumber; }
			set { secondNumber = value; }
		}

		internal double ListDevice
		{
			get { return thirdNumber; }
			set { thirdNumber = value; }
		}

		internal int ClipNestLevel
		{
			get { return secondInteger; }
			set { secondInteger = value; }
		}

		internal object HideServer
		{
			get { return tag; }
			set { tag = value; }
		}
	}
}
