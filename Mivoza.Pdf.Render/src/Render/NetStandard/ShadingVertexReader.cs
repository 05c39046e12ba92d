/*
 * Decodes the packed vertex records of a stream-based mesh shading for ShadingPainter. FreePlugin
 * must succeed first: it reads the bit widths and Decode ranges and opens a bit reader on the
 * decoded stream. Until then the reader is null, and SortTextFile and every read fail. AttachStub
 * reads a flagged vertex and HideServer reads unflagged ones; both send coordinates through the
 * given matrix and turn colours into RGB in 0..1.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.PdfFunctions;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class ShadingVertexReader
	{
		private int CoordBits;

		private int ColorBits;

		private int FlagBits;

		private int nColorComponents;

		private int CoordMask;

		private int ColorMask;

		private double xmin;

		private double xmax;

		private double ymin;

		private double ymax;

		private double[] cmin;

		private double[] cmax;

		private PdfColorSpace cspace;

		private PdfFunction[] func;

		private BitStreamReader userData;

		internal ShadingVertexReader()
		{
		}

		internal bool SortTextFile => userData.NoMoreData;

		internal bool FreePlugin(GraphicShading sh)
		{
			PdfCosStream pdfCosStream = sh.CosShading as PdfCosStream;
			if (pdfCosStream == null)
			{
				return false;
			}
			CoordBits = (int)pdfCosStream.GetKeyValueAsNumber(PdfNames.BitsPerCoordinate, 0.0);
			ColorBits = (int)pdfCosStream.GetKeyValueAsNumber(PdfNames.BitsPerComponent, 10.0);
			FlagBits = (int)pdfCosStream.GetKeyValueAsNumber(PdfNames.BitsPerFlag, 1.0);
			// A missing BitsPerCoordinate reads as 0 and fails this check, while colour and flag
			// widths default to 10 and 1.
			if (CoordBits <= 0 || CoordBits > 32 || ColorBits <= 0 || ColorBits > 31 || FlagBits < 0 || FlagBits > 32)
			{
				return false;
			}
			nColorComponents = sh.ColorSpace.ColorComponentCount;
			// More than 8 components would not fit the fixed 8-entry buffer in ProcessColor.
			if (nColorComponents > 8)
			{
				return false;
			}
			// When functions are present, each vertex carries one parametric value instead of
			// colour components.
			if (sh.Functions.Length != 0)
			{
				nColorComponents = 1;
			}
			// In C#, 1 << 32 equals 1 because the shift count is taken modulo 32. So 32 bits use
			// -1 instead, which becomes 4294967295 when ProcessCoords casts it to uint.
			CoordMask = ((CoordBits != 32) ? ((1 << CoordBits) - 1) : (-1));
			ColorMask = (1 << ColorBits) - 1;
			PdfCosArray pdfCosArray = pdfCosStream[PdfNames.Decode] as PdfCosArray;
			// Decode needs a min/max pair for x, y and each component; RGB without functions, for
			// example, needs 10 numbers.
			if (pdfCosArray == null || pdfCosArray.Length != 4 + nColorComponents * 2)
			{
				return false;
			}
			xmin = pdfCosArray.GetElementAsNumber(0);
			xmax = pdfCosArray.GetElementAsNumber(1);
			ymin = pdfCosArray.GetElementAsNumber(2);
			ymax = pdfCosArray.GetElementAsNumber(3);
			cmin = new double[nColorComponents];
			cmax = new double[nColorComponents];
			for (int i = 0; i < nColorComponents; i++)
			{
				cmin[i] = pdfCosArray.GetElementAsNumber(i * 2 + 4);
				cmax[i] = pdfCosArray.GetElementAsNumber(i * 2 + 5);
			}
			userData = new BitStreamReader(pdfCosStream.DecodedStream);
			userData.Init();
			cspace = sh.ColorSpace;
			func = sh.Functions;
			return true;
		}

		private int ProcessFlag()
		{
			return userData.ReadBits(FlagBits) & 3;
		}

		private void ProcessCoords(ref double x, ref double y)
		{
			// A raw value in 0..mask is mapped linearly onto [min, max]; with 8 bits and an x
			// range of [0 100], raw 128 gives about 50.2.
			x = xmin + userData.ReadBits(CoordBits) * (xmax - xmin) / (double)(uint)CoordMask;
			y = ymin + userData.ReadBits(CoordBits) * (ymax - ymin) / (double)(uint)CoordMask;
		}

		private void ProcessColor(ref double r, ref double g, ref double b)
		{
			double[] array = new double[8];
			for (int i = 0; i < nColorComponents; i++)
			{
				array[i] = cmin[i] + userData.ReadBits(ColorBits) * (cmax[i] - cmin[i]) / (double)ColorMask;
			}
			byte[] array2 = new byte[3];
			if (func.Length == 1)
			{
				// A single function yields all colour components.
				array = func[0].Calculate(array);
			}
			else if (func.Length > 1)
			{
				// One single-output function per colour component.
				double[] outputs = new double[8];
				for (int j = 0; j < func.Length && j < outputs.Length; j++)
				{
					outputs[j] = func[j].Calculate(array)[0];
				}
				array = outputs;
			}
			// The bytes are scaled back to 0..1 because JoinProcess interpolates doubles and
			// multiplies by 255 when it writes.
			cspace.ConvertToRgb(array, 0, array2, 0);
			r = (double)(int)array2[0] / 255.0;
			g = (double)(int)array2[1] / 255.0;
			b = (double)(int)array2[2] / 255.0;
		}

		internal int AttachStub(RgbMeshVertex p, PdfMatrix matrix)
		{
			// The flag is read first, then the coordinates and the colour, in the record's field
			// order.
			int result = ProcessFlag();
			ProcessCoords(ref p.x, ref p.y);
			matrix.TransformPoint(ref p.x, ref p.y);
			ProcessColor(ref p.r, ref p.g, ref p.b);
			userData.ByteAlign();
			return result;
		}

		internal bool HideServer(RgbMeshVertex[] patch, int startVertex, int nVertices, PdfMatrix matrix)
		{
			for (int i = startVertex; i < startVertex + nVertices; i++)
			{
				// The method returns false as soon as data runs out before a vertex; vertices
				// already read stay in the array.
				if (userData.NoMoreData)
				{
					return false;
				}
				ProcessCoords(ref patch[i].x, ref patch[i].y);
				matrix.TransformPoint(ref patch[i].x, ref patch[i].y);
				ProcessColor(ref patch[i].r, ref patch[i].g, ref patch[i].b);
				userData.ByteAlign();
			}
			return true;
		}
	}
}
