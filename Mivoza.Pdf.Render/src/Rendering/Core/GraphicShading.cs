/*
 * Turns a PDF shading dictionary into data a renderer can draw. Axial and radial kinds get a
 * 256-row sampled function table plus two endpoint vertices; the other supported kinds get a flat
 * list of triangle vertices in Mesh. FromDictionary reads the shared entries (color space,
 * background, bbox, functions, extend) and dispatches on ShadingType to one builder per kind, and
 * the stream-based kinds decode bit-packed records through ReadMeshParameters and ReadDecoded.
 * Coons and tensor patches become 4 by 4 tensor patches that are halved three times in each
 * direction and emitted as quads. UseFunction is the shared switch: SampleFunctions sets it, and
 * AddVertex and GetBounds both use it to decide how many values each vertex occupies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.PdfFunctions;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.Core
{
	/// <summary>
	/// Holds one parsed shading: its color space, optional background, bbox and functions, plus
	/// either a sampled function table with two endpoint vertices or a triangle list in Mesh.
	/// Instances come from FromDictionary; the properties are plain get/set pairs over the fields
	/// below.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class GraphicShading
	{
		/// <summary>
		/// The dictionary the shading was read from; for kinds 4 to 7 FromDictionary also treats it
		/// as the stream that carries the vertex data.
		/// </summary>
		private PdfCosDictionary cosShading;
		/// <summary>
		/// The axial builder sets this to 0 and the radial builder to 1; every other kind keeps the
		/// constructor default of 2, so GetBounds singles out only 0 and 1.
		/// </summary>
		private int shadingType;
		/// <summary>
		/// Used as the width of each function-table row, the 32 by 32 grid resolution of
		/// BuildFunctionMesh, and the row width of the color grids in the patch builders.
		/// </summary>
		internal const int userDataLength = 32;
		/// <summary>
		/// Starts as 1, 1, -1, -1, where the first pair is larger than the second, and is replaced
		/// only when the dictionary has a BBox array.
		/// </summary>
		private double[] bbox;
		private PdfColorSpace colorSpace;
		private PdfMatrix shadingMatrix;
		private PdfMatrix ctm;
		private bool useBackground;
		/// <summary>
		/// Has 256 zeroed slots until FromDictionary replaces it with the dictionary's Background
		/// numbers.
		/// </summary>
		private double[] background;
		/// <summary>
		/// When true, each mesh vertex stores one parameter value to look up in functionTable
		/// instead of a full set of color components; it must be settled before any vertex is
		/// added, since AddVertex and GetBounds both read it to size a vertex.
		/// </summary>
		private bool useFunction;
		/// <summary>
		/// 256 rows of 32 slots; each sampled row holds the color components followed by a 1.
		/// </summary>
		private double[][] functionTable;
		private bool[] extend;
		/// <summary>
		/// Flat vertex list: x, y, then one value when UseFunction is set or ColorComponentCount
		/// values otherwise; every triangle appends three vertices in a row.
		/// </summary>
		private List<double> mesh;
		private PdfFunction[] functions;

		/// <summary>
		/// Allocates the fixed-size buffers up front; ColorSpace, Matrix, CTM and Functions stay
		/// null until they are assigned.
		/// </summary>
		internal GraphicShading(PdfCosDictionary cosShading)
		{
			this.cosShading = cosShading;
			bbox = new double[] { 1, 1, -1, -1 };
			useBackground = false;
			background = new double[256];
			useFunction = false;
			functionTable = new double[256][];
			for (int i = 0; i < functionTable.Length; ++i)
			{
				functionTable[i] = new double[userDataLength];
			}
			extend = new bool[2];
			shadingType = 2;
			mesh = new List<double>();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosDictionary CosShading
		{
			get { return cosShading; }
			set { cosShading = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Type
		{
			get { return shadingType; }
			set { shadingType = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfColorSpace ColorSpace
		{
			get { return colorSpace; }
			set { colorSpace = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double[] Bbox
		{
			get { return bbox; }
			set { bbox = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfMatrix Matrix
		{
			get { return shadingMatrix; }
			set { shadingMatrix = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfMatrix CTM
		{
			get { return ctm; }
			set { ctm = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool UseBackground
		{
			get { return useBackground; }
			set { useBackground = value; }
		}

		public double[] Background
		{
			get { return background; }
			set { background = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool UseFunction
		{
			get { return useFunction; }
			set { useFunction = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double[][] Function
		{
			get { return functionTable; }
			set { functionTable = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool[] Extend
		{
			get { return extend; }
			set { extend = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public List<double> Mesh
		{
			get { return mesh; }
			set { mesh = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfFunction[] Functions
		{
			get { return functions; }
			set { functions = value; }
		}

		/// <summary>
		/// Returns the box around all mesh vertex positions after mapping them through the given
		/// matrix combined with the shading Matrix. Axial and radial shadings return the inverted
		/// box 1, 1, -1, -1, and an empty mesh returns a zero box at the origin.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public BoundingBox GetBounds(PdfMatrix matrix)
		{
			int index = 0;
			double xmin, ymin, xmax, ymax;
			PdfPoint p = new PdfPoint();

			// Works on a copy so that the caller's matrix is not changed by the multiplication.
			matrix = new PdfMatrix(matrix);
			matrix.Multiply(shadingMatrix, false);

			int i;
			// Vertex stride in Mesh, e.g. RGB without a function table is 2 + 3 = 5, so 30 values
			// give 6 vertices (two triangles); with a table it is 3 (x, y, parameter).
			int decodeLength = (useFunction ? 3 : (2 + colorSpace.ColorComponentCount));

            int count = mesh.Count / decodeLength;

			if (this.Type == 0 || this.Type == 1)
			{
				return new BoundingBox(1, 1, -1, -1);
			}

			if (count == 0)
			{
				return new BoundingBox(0, 0, 0, 0);
			}

			// The first vertex seeds both min and max, so no sentinel extremes are needed; the
			// loop below therefore starts at vertex 1.
			p.X = mesh[0];
			p.Y = mesh[1];
			index += decodeLength;

			p = matrix.TransformPoint(p);

			xmin = xmax = p.X;
			ymin = ymax = p.Y;

			for (i = 1; i < count; i++)
			{
				p.X = mesh[index];
				p.Y = mesh[index + 1];
				p = matrix.TransformPoint(p);
				index += decodeLength;

				if (p.X < xmin)
				{
					xmin = p.X;
				}

				if (p.Y < ymin)
				{
					ymin = p.Y;
				}

				if (p.X > xmax)
				{
					xmax = p.X;
				}

				if (p.Y > ymax)
				{
					ymax = p.Y;
				}
			}

			return new BoundingBox(xmin, ymin, xmax, ymax);
		}

		/// <summary>
		/// One function yields all components at once; otherwise each component has its own
		/// function and contributes the first value of that function's output, so Functions must
		/// then hold at least ColorComponentCount entries.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public double[] CalculateColor(double[] input)
		{
			double[] output;

			if (functions.Length == 1)
			{
				output = functions[0].Calculate(input);
			}
			else
			{
				output = new double[colorSpace.ColorComponentCount];
				double[] item;

				for (int i = 0; i < output.Length; i++)
				{
					item = functions[i].Calculate(input);
					output[i] = item[0];
				}
			}

			return output;
		}

		/// <summary>
		/// Returns null when ColorSpace is missing or when a Function array's length differs from
		/// the color component count. A missing ShadingType reads as -1, and such a shading, like
		/// any type outside 1 to 7, is returned with an empty mesh.
		/// </summary>
		internal static GraphicShading FromDictionary(PdfCosDictionary dictionary)
		{
			List<PdfFunction> functionList = new List<PdfFunction>();
			GraphicShading shading = new GraphicShading(dictionary);
			int type = (int)dictionary.GetKeyValueAsNumber(PdfNames.ShadingType, -1);

			if (dictionary[PdfNames.ColorSpace] == null)
			{
				return null;
			}

			shading.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(dictionary[PdfNames.ColorSpace]);

			PdfCosArray background = dictionary[PdfNames.Background] as PdfCosArray;

			if (background != null)
			{
				shading.UseBackground = true;
				shading.Background = CosNumberArray.ToDoubles(background);
			}

			PdfCosArray bbox = dictionary[PdfNames.BBox] as PdfCosArray;
			if (bbox != null)
			{
				shading.Bbox = CosNumberArray.ToDoubles(bbox);
			}

			// Function may be one dictionary covering all components or an array holding one
			// function dictionary per component.
			PdfCosDictionary function = dictionary[PdfNames.Function] as PdfCosDictionary;

			if (function != null)
			{
				PdfFunction pdfFunction = PdfFunction.CreateFromCosFunction(function);
				functionList.Add(pdfFunction);
			}
			else
			{
				PdfCosArray functionArray = dictionary[PdfNames.Function] as PdfCosArray;

				if (functionArray != null)
				{
					if (functionArray.Length != shading.ColorSpace.ColorComponentCount)
					{
						return null;
					}

					for (int i = 0; i < functionArray.Length; ++i)
					{
						PdfFunction pdfFunction = PdfFunction.CreateFromCosFunction(functionArray[i] as PdfCosDictionary);
						functionList.Add(pdfFunction);
					}
				}
			}

			shading.Functions = functionList.ToArray();
			// Builders start from full-color vertices; SampleFunctions switches this on wherever a
			// lookup table is built, while BuildFunctionMesh leaves it off and stores evaluated
			// colors in each vertex.
			shading.UseFunction = false;

			// extend
			bool extend0 = false;
			bool extend1 = false;
			PdfCosArray extendArray = dictionary[PdfNames.Extend] as PdfCosArray;

			if (extendArray != null)
			{
				if (extendArray.Length == 2)
				{
					extend0 = extendArray.GetElementAsBool(0);
					extend1 = extendArray.GetElementAsBool(1);
				}
			}

			shading.Extend[0] = extend0;
			shading.Extend[1] = extend1;

			Stream decodedStream = null;

			// Only free-form, lattice, Coons and tensor kinds carry vertex data in the stream
			// body, so only they cast the dictionary to a stream.
			if (type >= 4 && type <= 7)
			{
				decodedStream = (dictionary as PdfCosStream).DecodedStream;
			}

			if (type == 1)
			{
				BuildFunctionMesh(dictionary, shading);
			}
			else if (type == 2)
			{
				BuildAxialMesh(dictionary, shading, functionList);
			}
			else if (type == 3)
			{
				BuildRadialMesh(dictionary, shading, functionList);
			}
			else if (type == 4)
			{
				BuildFreeFormTriangleMesh(dictionary, shading, functionList, decodedStream);
			}
			else if (type == 5)
			{
				BuildLatticeTriangleMesh(dictionary, shading, functionList, decodedStream);
			}
			else if (type == 6)
			{
				BuildCoonsPatchMesh(dictionary, shading, functionList, decodedStream);
			}
			else if (type == 7)
			{
				BuildTensorPatchMesh(dictionary, shading, functionList, decodedStream);
			}

			return shading;
		}

		/// <summary>
		/// Samples a function-based shading on a 32 by 32 grid over Domain, evaluates each corner
		/// color at its domain point, then maps the position through Matrix. Each cell becomes one
		/// quad, giving 2048 triangles. Domain defaults to 0..1 in both directions and Matrix to
		/// identity.
		/// </summary>
		private static void BuildFunctionMesh(PdfCosDictionary dictionary, GraphicShading shading)
		{
			double i, j, k, l;
			MeshVertex[] args = new MeshVertex[] { new MeshVertex(), new MeshVertex(), new MeshVertex(), new MeshVertex() };
			i = j = 0;
			k = l = 1;

			// domain
			PdfCosArray domain = dictionary[PdfNames.Domain] as PdfCosArray;

			if (domain != null)
			{
				if (domain.Length == 4)
				{
					var domainValues = CosNumberArray.ToDoubles(domain);
					// Domain is laid out as x min, x max, y min, y max, so i..k is the x range and
					// j..l the y range.
					i = domainValues[0];
					k = domainValues[1];
					j = domainValues[2];
					l = domainValues[3];
				}
			}

			// matrix
			var transform = new PdfMatrix();
			PdfCosArray matrix = dictionary[PdfNames.Matrix] as PdfCosArray;

			if (matrix != null)
			{
				if (matrix.Length == 6)
				{
					var matrixValues = CosNumberArray.ToDoubles(matrix);
					transform = new PdfMatrix(matrixValues[0], matrixValues[1], matrixValues[2], matrixValues[3], matrixValues[4], matrixValues[5]);
				}
			}

			PdfPoint point = new PdfPoint();
			double[] item = new double[2];
			int x, y, r;
			double x0, x1, y0, y1;

			for (y = 0; y < userDataLength; y++)
			{
				// Example: Domain 0 1 0 1 and y = 5 give y0 = 5/32 = 0.15625 and y1 = 6/32 =
				// 0.1875.
				y0 = j + (l - j) * y / userDataLength;
				y1 = j + (l - j) * (y + 1) / userDataLength;

				for (x = 0; x < userDataLength; x++)
				{
					x0 = i + (k - i) * x / userDataLength;
					x1 = i + (k - i) * (x + 1) / userDataLength;

					// Corners go round the cell in ring order, which AddQuad needs to form two
					// non-overlapping triangles.
					args[0].x = x0;
					args[0].y = y0;
					args[1].x = x1;
					args[1].y = y0;
					args[2].x = x1;
					args[2].y = y1;
					args[3].x = x0;
					args[3].y = y1;

					for (r = 0; r < 4; r++)
					{
						item[0] = args[r].x;
						item[1] = args[r].y;
						// Color is taken before the point is transformed, because the function's
						// input is the untransformed domain point.
						args[r].components = shading.CalculateColor(item);

						point.X = args[r].x;
						point.Y = args[r].y;
						point = transform.TransformPoint(point.X, point.Y);
						args[r].x = point.X;
						args[r].y = point.Y;
					}
					AddQuad(shading, args[0], args[1], args[2], args[3]);
				}
			}
		}

		/// <summary>
		/// Stores a sampled function table and the axis start and end as two vertices whose single
		/// slot is a placeholder 0. SampleFunctions turns on UseFunction, so Mesh ends up as x0,
		/// y0, 0, x1, y1, 0. Coords default to (0,0) and (1,1) and Domain to 0..1.
		/// </summary>
		internal static void BuildAxialMesh(PdfCosDictionary dictionary, GraphicShading shading, List<PdfFunction> functionList)
		{
			double x0 = 0;
			double y0 = 0;
			double x1 = 1;
			double y1 = 1;

			// coords
			PdfCosArray coords = dictionary[PdfNames.Coords] as PdfCosArray;

			if (coords != null)
			{
				if (coords.Length == 4)
				{
					var coordsArray = CosNumberArray.ToDoubles(coords);
					x0 = coordsArray[0];
					y0 = coordsArray[1];
					x1 = coordsArray[2];
					y1 = coordsArray[3];
				}
			}

			double t0 = 0;
			double t1 = 1;

			// domain
			PdfCosArray domain = dictionary[PdfNames.Domain] as PdfCosArray;

			if (domain != null)
			{
				if (domain.Length == 2)
				{
					var domainValues = CosNumberArray.ToDoubles(domain);
					t0 = domainValues[0];
					t1 = domainValues[1];
				}
			}

			// extend
			bool extend0 = false;
			bool extend1 = false;
			PdfCosArray extendArray = dictionary[PdfNames.Extend] as PdfCosArray;

			if (extendArray != null)
			{
				if (extendArray.Length == 2)
				{
					extend0 = extendArray.GetElementAsBool(0);
					extend1 = extendArray.GetElementAsBool(1);
				}
			}

			// Must run before AddVertex so that UseFunction is already true and each vertex takes
			// one component slot.
			SampleFunctions(shading, functionList, t0, t1);
			shading.Type = 0;
			shading.Extend[0] = extend0;
			shading.Extend[1] = extend1;

			MeshVertex p0 = new MeshVertex();
			p0.x = x0;
			p0.y = y0;
			p0.components[0] = 0;
			AddVertex(shading, p0);

			MeshVertex p1 = new MeshVertex();
			p1.x = x1;
			p1.y = y1;
			p1.components[0] = 0;
			AddVertex(shading, p1);
		}

		/// <summary>
		/// Same layout as the axial case, but each vertex's slot carries its circle radius, so Mesh
		/// becomes x0, y0, r0, x1, y1, r1; without a six-entry Coords both radii default to 1.
		/// </summary>
		internal static void BuildRadialMesh(PdfCosDictionary dictionary, GraphicShading shading, List<PdfFunction> functionList)
		{
			double x0 = 0;
			double y0 = 0;
			double r0 = 1;
			double x1 = 1;
			double y1 = 1;
			double r1 = 1;

			// coords
			PdfCosArray coords = dictionary[PdfNames.Coords] as PdfCosArray;

			if (coords != null)
			{
				if (coords.Length == 6)
				{
					var coordsArray = CosNumberArray.ToDoubles(coords);
					x0 = coordsArray[0];
					y0 = coordsArray[1];
					r0 = coordsArray[2];
					x1 = coordsArray[3];
					y1 = coordsArray[4];
					r1 = coordsArray[5];
				}
			}

			double t0 = 0;
			double t1 = 1;

			// domain
			PdfCosArray domain = dictionary[PdfNames.Domain] as PdfCosArray;

			if (domain != null)
			{
				if (domain.Length == 2)
				{
					var domainValues = CosNumberArray.ToDoubles(domain);
					t0 = domainValues[0];
					t1 = domainValues[1];
				}
			}

			// extend
			bool extend0 = false;
			bool extend1 = false;
			PdfCosArray extendArray = dictionary[PdfNames.Extend] as PdfCosArray;

			if (extendArray != null)
			{
				if (extendArray.Length == 2)
				{
					extend0 = extendArray.GetElementAsBool(0);
					extend1 = extendArray.GetElementAsBool(1);
				}
			}

			SampleFunctions(shading, functionList, t0, t1);
			shading.Type = 1;
			shading.Extend[0] = extend0;
			shading.Extend[1] = extend1;

			MeshVertex p0 = new MeshVertex();
			p0.x = x0;
			p0.y = y0;
			p0.components[0] = r0;
			AddVertex(shading, p0);

			MeshVertex p1 = new MeshVertex();
			p1.x = x1;
			p1.y = y1;
			p1.components[0] = r1;
			AddVertex(shading, p1);
		}

		/// <summary>
		/// Each record is a flag, x, y, then term components. Flag 0 starts a fresh triangle and
		/// reads two further full records whose own flags are read and ignored. Flag 1 builds on
		/// the last two vertices: after A, B, C a new D gives B, C, D. Flag 2 keeps the first
		/// vertex and the last one, giving A, C, D. Other flag values consume the vertex and draw
		/// nothing.
		/// </summary>
		internal static void BuildFreeFormTriangleMesh(PdfCosDictionary dictionary, GraphicShading shading, List<PdfFunction> functionList, Stream decodedStream)
		{
			int term, edgeFlag, index;
			MeshShadingParameters bits = ReadMeshParameters(dictionary);

			if (functionList.Count > 0)
			{
				term = 1;
				// With a function table each vertex carries one parameter, sampled over Decode's
				// first component range (0..1 by default).
				SampleFunctions(shading, functionList, bits.componentMin[0], bits.componentMax[0]);
			}
			else
			{
				term = shading.ColorSpace.ColorComponentCount;
			}

			MeshVertex p0 = new MeshVertex();
			MeshVertex p1 = new MeshVertex();
			MeshVertex p2 = new MeshVertex();
			MeshVertex p3 = new MeshVertex();
			BitStreamReader stream = new BitStreamReader(decodedStream);

			while (!stream.NoMoreData)
			{
				// A fresh object per record is needed because the shuffles below keep references
				// to earlier p3 objects in p0, p1 and p2.
				p3 = new MeshVertex();
				edgeFlag = stream.ReadBits(bits.bitsPerFlag);
				p3.x = ReadDecoded(stream, bits.bitsPerCoordinate, bits.xMin, bits.xMax);
				p3.y = ReadDecoded(stream, bits.bitsPerCoordinate, bits.yMin, bits.yMax);

				for (index = 0; index < term; index++)
				{
					p3.components[index] = ReadDecoded(stream, bits.bitsPerComponent, bits.componentMin[index], bits.componentMax[index]);
				}

				switch (edgeFlag)
				{
					case 0:
						{
							// AddTriangle copies values into Mesh, so the in-place writes to p1
							// and p2 below leave earlier triangles untouched.
							p0 = p3;
							int flag = stream.ReadBits(bits.bitsPerFlag);
							p1.x = ReadDecoded(stream, bits.bitsPerCoordinate, bits.xMin, bits.xMax);
							p1.y = ReadDecoded(stream, bits.bitsPerCoordinate, bits.yMin, bits.yMax);

							for (index = 0; index < term; index++)
							{
								p1.components[index] = ReadDecoded(stream, bits.bitsPerComponent, bits.componentMin[index], bits.componentMax[index]);
							}

							int nextFlag = stream.ReadBits(bits.bitsPerFlag);
							p2.x = ReadDecoded(stream, bits.bitsPerCoordinate, bits.xMin, bits.xMax);
							p2.y = ReadDecoded(stream, bits.bitsPerCoordinate, bits.yMin, bits.yMax);

							for (index = 0; index < term; index++)
							{
								p2.components[index] = ReadDecoded(stream, bits.bitsPerComponent, bits.componentMin[index], bits.componentMax[index]);
							}

							AddTriangle(shading, p0, p1, p2);
						}
						break;
					case 1:
						p0 = p1;
						p1 = p2;
						p2 = p3;
						AddTriangle(shading, p0, p1, p2);
						break;
					case 2:
						p1 = p2;
						p2 = p3;
						AddTriangle(shading, p0, p1, p2);
						break;
				}
			}
		}

		/// <summary>
		/// Reads rows of VerticesPerRow vertices with no flags and joins each row after the first
		/// to the previous one with quads; for example, 3 vertices per row and 2 rows give 2 quads,
		/// or 4 triangles.
		/// </summary>
		internal static void BuildLatticeTriangleMesh(PdfCosDictionary dictionary, GraphicShading shading, List<PdfFunction> functionList, Stream decodedStream)
		{
			int term, index, i;
			MeshShadingParameters bits = ReadMeshParameters(dictionary);

			if (functionList.Count > 0)
			{
				term = 1;
				SampleFunctions(shading, functionList, bits.componentMin[0], bits.componentMax[0]);
			}
			else
			{
				term = shading.ColorSpace.ColorComponentCount;
			}

			// A row that needs more bits than the stream holds can never be followed by a second row,
			// so such a lattice produces no quads.
			if (decodedStream != null && decodedStream.CanSeek)
			{
				// Example: 16-bit coordinates and three 8-bit components make 2*16 + 3*8 = 56 bits
				// per vertex, so a 3-vertex row needs 168 bits (21 bytes); long arithmetic keeps
				// the product from overflowing.
				long bitsPerVertex = 2L * bits.bitsPerCoordinate + (long)term * bits.bitsPerComponent;
				long availableBits = (decodedStream.Length - decodedStream.Position) * 8L;

				if ((long)bits.verticesPerRow * bitsPerVertex > availableBits)
				{
					return;
				}
			}

			MeshVertex[] cbuf = new MeshVertex[bits.verticesPerRow];
			MeshVertex[] lbuf = new MeshVertex[bits.verticesPerRow];

			for (index = 0; index < bits.verticesPerRow; index++)
			{
				cbuf[index] = new MeshVertex();
				lbuf[index] = new MeshVertex();
			}

			// True only while reading the first row, which has no earlier row to join.
			bool flag = true;
			BitStreamReader stream = new BitStreamReader(decodedStream);

			while (!stream.NoMoreData)
			{
				for (index = 0; index < bits.verticesPerRow; index++)
				{
					cbuf[index].x = ReadDecoded(stream, bits.bitsPerCoordinate, bits.xMin, bits.xMax);
					cbuf[index].y = ReadDecoded(stream, bits.bitsPerCoordinate, bits.yMin, bits.yMax);

					for (i = 0; i < term; ++i)
					{
						cbuf[index].components[i] = ReadDecoded(stream, bits.bitsPerComponent, bits.componentMin[i], bits.componentMax[i]);
					}
				}

				if (!flag)
				{
					for (index = 0; index < bits.verticesPerRow - 1; ++index)
					{
						// lbuf i, lbuf i+1, cbuf i+1, cbuf i go round the cell in the ring order
						// AddQuad expects.
						AddQuad(shading, lbuf[index], lbuf[index + 1], cbuf[index + 1], cbuf[index]);
					}
				}

				// swap
				MeshVertex[] tmpBuf = lbuf;
				// Swapping reuses the two buffers: the row just read becomes the previous row, and
				// the older one is overwritten by the next read.
				lbuf = cbuf;
				cbuf = tmpBuf;
				flag = false;
			}
		}

		/// <summary>
		/// Each record is a flag, 12 boundary points and 4 corner colors; for flags 1 to 3 the
		/// first 4 points and 2 colors come from the shared edge of the previous patch and are not
		/// in the stream. Every drawn patch becomes a tensor patch split 8 by 8, which gives 64
		/// quads or 128 triangles.
		/// </summary>
		internal static void BuildCoonsPatchMesh(PdfCosDictionary dictionary, GraphicShading shading, List<PdfFunction> functionList, Stream decodedStream)
		{
			bool hasNext;
			bool isInit = false;
			// editors keeps the previous patch's four corner colors and prev keeps copies of its
			// 12 boundary points, which is what continuing flags draw on.
			double[][] editors = MeshShadingPainter.NewGrid<double>(4, userDataLength);
			int term, index, i;
			PatchControlPoint[] prev = new PatchControlPoint[3 * 4];

			for (i=0; i < prev.Length; i++)
			{
				prev[i] = new PatchControlPoint();
			}

			MeshShadingParameters bits = ReadMeshParameters(dictionary);

			if (functionList.Count > 0)
			{
				term = 1;
				SampleFunctions(shading, functionList, bits.componentMin[0], bits.componentMax[0]);
			}
			else
			{
				term = shading.ColorSpace.ColorComponentCount;
			}

			BitStreamReader stream = new BitStreamReader(decodedStream);
			PatchControlPoint[] args = new PatchControlPoint[3 * 4];

			for (i = 0; i < args.Length; i++)
			{
				args[i] = new PatchControlPoint();
			}

			double[][] item = MeshShadingPainter.NewGrid<double>(4, userDataLength);

			while (!stream.NoMoreData)
			{
				int end, start;
				int flag = stream.ReadBits(bits.bitsPerFlag);

				// A continuing record omits points 0 to 3 and colors 0 and 1, so reading starts at
				// point 4 and color 2.
				if (flag != 0)
				{
					end = 4;
					start = 2;
				}
				else
				{
					end = 0;
					start = 0;
				}

				for (i = end; i < 12; ++i)
				{
					args[i].X = ReadDecoded(stream, bits.bitsPerCoordinate, bits.xMin, bits.xMax);
					args[i].Y = ReadDecoded(stream, bits.bitsPerCoordinate, bits.yMin, bits.yMax);
				}

				for (i = start; i < 4; ++i)
				{
					for (index = 0; index < term; ++index)
					{
						item[i][index] = ReadDecoded(stream, bits.bitsPerComponent, bits.componentMin[index], bits.componentMax[index]);
					}
				}

				hasNext = false;

				if (flag == 0)
				{
					hasNext = true;
				}
				else if (flag == 1 & isInit)
				{
					args[0] = prev[3];
					args[1] = prev[4];
					args[2] = prev[5];
					args[3] = prev[6];
					System.Array.Copy(editors[1], item[0], term);
					System.Array.Copy(editors[2], item[1], term);
					hasNext = true;
				}
				else if (flag == 2 & isInit)
				{
					args[0] = prev[6];
					args[1] = prev[7];
					args[2] = prev[8];
					args[3] = prev[9];
					System.Array.Copy(editors[2], item[0], term);
					System.Array.Copy(editors[3], item[1], term);
					hasNext = true;
				}
				else if (flag == 3 & isInit)
				{
					args[0] = prev[9];
					args[1] = prev[10];
					args[2] = prev[11];
					args[3] = prev[0];
					System.Array.Copy(editors[3], item[0], term);
					System.Array.Copy(editors[0], item[1], term);
					hasNext = true;
				}

				if (hasNext)
				{
					TensorPatch buf = NewTensorPatch(6, args);

					for (index = 0; index < 4; ++index)
					{
						System.Array.Copy(item[index], buf.colors[index], term);
					}
					// Depths 3 and 3 halve the patch three times each way: 8 strips of 8 pieces
					// each.
					SubdivideAlongRows(shading, buf, 3, 3);

					for(index = 0;index < 12;index++)
					{
						// These are copies rather than references: the next record's reads
						// overwrite args 4 to 11 in place before the shared points are taken from
						// prev.
						prev[index] = new PatchControlPoint { X = args[index].X, Y = args[index].Y };
					}

					for (index = 0; index < 4; ++index)
					{
						System.Array.Copy(item[index], editors[index], term);
					}
					isInit = true;
				}
			}
		}

		/// <summary>
		/// Follows the same record and continuation scheme as the Coons builder, but with 16 points
		/// per patch (12 read when continuing), since the four interior points come from the stream
		/// instead of being derived.
		/// </summary>
		internal static void BuildTensorPatchMesh(PdfCosDictionary dictionary, GraphicShading shading, List<PdfFunction> functionList, Stream decodedStream)
		{
			bool hasNext;
			bool isInit = false;
			double[][] editors = MeshShadingPainter.NewGrid<double>(4, userDataLength);
			int term, index, i;
			PatchControlPoint[] prev = new PatchControlPoint[4 * 4];

			for (i = 0; i < prev.Length; i++)
			{
				prev[i] = new PatchControlPoint();
			}

			MeshShadingParameters bits = ReadMeshParameters(dictionary);

			if (functionList.Count > 0)
			{
				term = 1;
				SampleFunctions(shading, functionList, bits.componentMin[0], bits.componentMax[0]);
			}
			else
			{
				term = shading.ColorSpace.ColorComponentCount;
			}

			BitStreamReader stream = new BitStreamReader(decodedStream);
			PatchControlPoint[] args = new PatchControlPoint[4 * 4];

			for (i = 0; i < args.Length; i++)
			{
				args[i] = new PatchControlPoint();
			}

			double[][] item = MeshShadingPainter.NewGrid<double>(4, userDataLength);

			while (!stream.NoMoreData)
			{
				int end, start;
				int flag = stream.ReadBits(bits.bitsPerFlag);

				if (flag != 0)
				{
					end = 4;
					start = 2;
				}
				else
				{
					end = 0;
					start = 0;
				}

				for (i = end; i < 16; ++i)
				{
					args[i].X = ReadDecoded(stream, bits.bitsPerCoordinate, bits.xMin, bits.xMax);
					args[i].Y = ReadDecoded(stream, bits.bitsPerCoordinate, bits.yMin, bits.yMax);
				}

				for (i = start; i < 4; ++i)
				{
					for (index = 0; index < term; ++index)
					{
						item[i][index] = ReadDecoded(stream, bits.bitsPerComponent, bits.componentMin[index], bits.componentMax[index]);
					}
				}

				hasNext = false;

				if (flag == 0)
				{
					hasNext = true;
				}
				else if (flag == 1 & isInit)
				{
					args[0] = prev[3];
					args[1] = prev[4];
					args[2] = prev[5];
					args[3] = prev[6];
					System.Array.Copy(editors[1], item[0], term);
					System.Array.Copy(editors[2], item[1], term);
					hasNext = true;
				}
				else if (flag == 2 & isInit)
				{
					args[0] = prev[6];
					args[1] = prev[7];
					args[2] = prev[8];
					args[3] = prev[9];
					System.Array.Copy(editors[2], item[0], term);
					System.Array.Copy(editors[3], item[1], term);
					hasNext = true;
				}
				else if (flag == 3 & isInit)
				{
					args[0] = prev[9];
					args[1] = prev[10];
					args[2] = prev[11];
					args[3] = prev[0];
					System.Array.Copy(editors[3], item[0], term);
					System.Array.Copy(editors[0], item[1], term);
					hasNext = true;
				}

				if (hasNext)
				{
					TensorPatch buf = NewTensorPatch(7, args);

					for (index = 0; index < 4; ++index)
					{
						System.Array.Copy(item[index], buf.colors[index], term);
					}
					SubdivideAlongRows(shading, buf, 3, 3);

					for (index = 0; index < 16; index++)
					{
						prev[index] = new PatchControlPoint { X = args[index].X, Y = args[index].Y };
					}

					for (index = 0; index < 4; ++index)
					{
						System.Array.Copy(item[index],editors[index], item[index].Length);
					}
					isInit = true;
				}
			}
		}

		/// <summary>
		/// Expects the corners in ring order and splits the quad along the p1 to p3 diagonal into
		/// two triangles sharing that edge, appending six vertices.
		/// </summary>
		static void AddQuad(GraphicShading shading, MeshVertex p0, MeshVertex p1, MeshVertex p2, MeshVertex p3)
		{
			AddTriangle(shading, p0, p1, p3);
			AddTriangle(shading, p1, p3, p2);
		}

		static void AddTriangle(GraphicShading shading, MeshVertex p0, MeshVertex p1, MeshVertex p2)
		{
			AddVertex(shading, p0);
			AddVertex(shading, p1);
			AddVertex(shading, p2);
		}

		/// <summary>
		/// Appends x, y and then one value when UseFunction is set or ColorComponentCount values
		/// otherwise, the same stride GetBounds uses to walk Mesh.
		/// </summary>
		static void AddVertex(GraphicShading shading, MeshVertex vertex)
		{
			int size = shading.UseFunction ? 1 : shading.ColorSpace.ColorComponentCount;
            shading.Mesh.Add(vertex.x);
            shading.Mesh.Add(vertex.y);

			for (int i = 0; i < size; ++i)
			{
                shading.Mesh.Add(vertex.components[i]);
			}
		}

		/// <summary>
		/// Switches vertices to one-slot parameter mode and fills the 256-row lookup table from
		/// either one function or one function per component.
		/// </summary>
		internal static void SampleFunctions(GraphicShading shading, List<PdfFunction> functionList, double t0, double t1)
		{
			shading.UseFunction = true;

			if (functionList.Count == 1)
			{
				SampleSingleFunction(shading, functionList[0], t0, t1);
			}
			else
			{
				SamplePerComponentFunctions(shading, functionList, t0, t1);
			}
		}

		internal static void SampleSingleFunction(GraphicShading shading, PdfFunction function, double t0, double t1)
		{
			int i;
			double[] input = { 0 };

			for (i = 0; i < 256; i++)
			{
				// Example: t0 = 0 and t1 = 1 give 0 at i = 0, 128/255 ≈ 0.502 at i = 128 and 1 at
				// i = 255; a reversed domain samples from t1 back down to t0.
				input[0] = t0 + (i / 255.0) * (t1 - t0);
				var output = function.Calculate(input);
				Array.Copy(output, 0, shading.Function[i], 0, output.Length);
				// The slot right after the last color component is set to 1, so the row needs room
				// for ColorComponentCount + 1 of its 32 slots.
				shading.Function[i][shading.ColorSpace.ColorComponentCount] = 1;
			}
		}

		internal static void SamplePerComponentFunctions(GraphicShading shading, List<PdfFunction> functionList, double t0, double t1)
		{
			int i, j;
			double[] input = { 0 };

			for (i = 0; i < 256; i++)
			{
				input[0] = t0 + (i / 255.0) * (t1 - t0);

				for (j = 0; j < functionList.Count; ++j)
				{
					var functionOutput = functionList[j].Calculate(input);
					shading.Function[i][j] = functionOutput[0];
				}

				// After the loop j equals functionList.Count, so the 1 lands directly after the
				// last sampled component.
				shading.Function[i][j] = 1;
			}
		}

		/// <summary>
		/// Starts from defaults (x, y and every component range 0..1, zero counts) and overrides
		/// them from the dictionary. Values outside the accepted sets are then replaced: fewer than
		/// 2 vertices per row become 2, flag widths other than 2, 4 or 8 become 8, and unlisted
		/// coordinate or component widths become 8.
		/// </summary>
		internal static MeshShadingParameters ReadMeshParameters(PdfCosDictionary dictionary)
		{
			int i, decodeLength;

			MeshShadingParameters bits = new MeshShadingParameters();
			bits.xMin = bits.yMin = 0;
			bits.xMax = bits.yMax = 1;

            for (i = 0; i < bits.componentMin.Length; i++)
            {
                bits.componentMin[i] = 0;
                bits.componentMax[i] = 1;
            }
			bits.verticesPerRow = (int)dictionary.GetKeyValueAsNumber(PdfNames.VerticesPerRow, 0);
			bits.bitsPerFlag = (int)dictionary.GetKeyValueAsNumber(PdfNames.BitsPerFlag, 0);
			bits.bitsPerCoordinate = (int)dictionary.GetKeyValueAsNumber(PdfNames.BitsPerCoordinate, 0);
			bits.bitsPerComponent = (int)dictionary.GetKeyValueAsNumber(PdfNames.BitsPerComponent, 0);
			PdfCosArray decode = dictionary[PdfNames.Decode] as PdfCosArray;

			if (decode != null && decode.Length >= 6)
			{
				var bitsValues = CosNumberArray.ToDoubles(decode);

				// Pairs after the four x and y entries give component ranges; for example, 10
				// entries yield 3 pairs, and an odd length drops the last value.
				decodeLength = (bitsValues.Length - 4) / 2;

				bits.xMin = bitsValues[0];
				bits.xMax = bitsValues[1];
				bits.yMin = bitsValues[2];
				bits.yMax = bitsValues[3];

				for (i = 0; i < decodeLength; i++)
				{
					bits.componentMin[i] = bitsValues[4 + i * 2];
					bits.componentMax[i] = bitsValues[5 + i * 2];
				}
			}

			if (bits.verticesPerRow < 2)
			{
				bits.verticesPerRow = 2;
			}

			if (bits.bitsPerFlag != 2 && bits.bitsPerFlag != 4 && bits.bitsPerFlag != 8)
			{
				bits.bitsPerFlag = 8;
			}

			if (bits.bitsPerCoordinate != 1 && bits.bitsPerCoordinate != 2 && bits.bitsPerCoordinate != 4 && bits.bitsPerCoordinate != 8 && bits.bitsPerCoordinate != 12 && bits.bitsPerCoordinate != 16 && bits.bitsPerCoordinate != 24 && bits.bitsPerCoordinate != 32)
			{
				bits.bitsPerCoordinate = 8;
			}

			if (bits.bitsPerComponent != 1 && bits.bitsPerComponent != 2 && bits.bitsPerComponent != 4 && bits.bitsPerComponent != 8 && bits.bitsPerComponent != 12 && bits.bitsPerComponent != 16)
			{
				bits.bitsPerComponent = 8;
			}
			return bits;
		}

		/// <summary>
		/// Scales a raw n-bit integer linearly from 0..2^n-1 onto min..max; for example, 8 bits
		/// with range 0..1 map raw 255 to 1 and raw 128 to about 0.502.
		/// </summary>
		internal static double ReadDecoded(BitStreamReader reader, int bitCount, double min, double max)
		{
			double mask = 1.0 / (System.Math.Pow(2.0, bitCount) - 1);
			return min + reader.ReadBits(bitCount) * (max - min) * mask; 
		}

		/// <summary>
		/// Places the 12 boundary points on the 4 by 4 grid: along row 0, down column 3, back along
		/// row 3, then up column 0. Type 6 derives the four interior points, and type 7 takes them
		/// from points 12 to 15 as [1][1], [1][2], [2][2], [2][1]. Any other type leaves the grid
		/// as constructed.
		/// </summary>
		internal static TensorPatch NewTensorPatch(int patchType, PatchControlPoint[] points)
		{
			TensorPatch buf = new TensorPatch();

			if (patchType == 6)
			{
				buf.points[0][0] = points[0];
				buf.points[0][1] = points[1];
				buf.points[0][2] = points[2];
				buf.points[0][3] = points[3];
				buf.points[1][3] = points[4];
				buf.points[2][3] = points[5];
				buf.points[3][3] = points[6];
				buf.points[3][2] = points[7];
				buf.points[3][1] = points[8];
				buf.points[3][0] = points[9];
				buf.points[2][0] = points[10];
				buf.points[1][0] = points[11];
				// Each call lists the nearest corner first, then its two edge neighbours and the
				// farther points in matching positions, so one formula serves all four interior
				// points by symmetry.
				buf.points[1][1] = CoonsInteriorPoint(buf.points[0][0], buf.points[0][1], buf.points[1][0], buf.points[0][3], buf.points[3][0], buf.points[3][1], buf.points[1][3], buf.points[3][3]);
				buf.points[1][2] = CoonsInteriorPoint(buf.points[0][3], buf.points[0][2], buf.points[1][3], buf.points[0][0], buf.points[3][3], buf.points[3][2], buf.points[1][0], buf.points[3][0]);
				buf.points[2][1] = CoonsInteriorPoint(buf.points[3][0], buf.points[3][1], buf.points[2][0], buf.points[3][3], buf.points[0][0], buf.points[0][1], buf.points[2][3], buf.points[0][3]);
				buf.points[2][2] = CoonsInteriorPoint(buf.points[3][3], buf.points[3][2], buf.points[2][3], buf.points[3][0], buf.points[0][3], buf.points[0][2], buf.points[2][0], buf.points[0][0]);
			}
			else if (patchType == 7)
			{
				buf.points[0][0] = points[0];
				buf.points[0][1] = points[1];
				buf.points[0][2] = points[2];
				buf.points[0][3] = points[3];
				buf.points[1][3] = points[4];
				buf.points[2][3] = points[5];
				buf.points[3][3] = points[6];
				buf.points[3][2] = points[7];
				buf.points[3][1] = points[8];
				buf.points[3][0] = points[9];
				buf.points[2][0] = points[10];
				buf.points[1][0] = points[11];
				buf.points[1][1] = points[12];
				buf.points[1][2] = points[13];
				buf.points[2][2] = points[14];
				buf.points[2][1] = points[15];
			}
			return buf;
		}

		/// <summary>
		/// Computes (-4*p0 + 6*(p1 + p2) - 2*(p3 + p4) + 3*(p5 + p6) - p7) / 9 for each axis. On an
		/// evenly spaced 3 by 3 square with points at whole-number coordinates, the inputs for
		/// [1][1] give X = (6 - 6 + 12 - 3) / 9 = 1 and likewise Y = 1, reproducing the flat grid
		/// point (1,1).
		/// </summary>
		internal static PatchControlPoint CoonsInteriorPoint(PatchControlPoint p0, PatchControlPoint p1, PatchControlPoint p2, PatchControlPoint p3, PatchControlPoint p4, PatchControlPoint p5, PatchControlPoint p6, PatchControlPoint p7)
		{
			PatchControlPoint result = new PatchControlPoint();
			result.X = -4 * p0.X;
			result.X += 6 *(p1.X + p2.X);
			result.X += -2 * (p3.X + p4.X);
			result.X += 3 * (p5.X + p6.X);
			result.X += -1 * p7.X; 
			result.X /= 9.0;


			result.Y = -4 * p0.Y;
			result.Y += 6 * (p1.Y + p2.Y);
			result.Y += -2 * (p3.Y + p4.Y);
			result.Y += 3 * (p5.Y + p6.Y);
			result.Y += -1 * p7.Y;
			result.Y /= 9.0;

			return result;
		}

		/// <summary>
		/// Halves the patch depth times with SplitAlongRows, then halves each piece subDepth times
		/// along columns, emitting 2^depth * 2^subDepth quads; both depths must be at least 1,
		/// since each count stops only when it reaches exactly zero.
		/// </summary>
		internal static void SubdivideAlongRows(GraphicShading shading, TensorPatch patch, int depth, int subDepth)
		{
			TensorPatch item0 = new TensorPatch();
			TensorPatch item1 = new TensorPatch();
			SplitAlongRows(patch, item0, item1);
			depth = depth - 1;

			if (depth == 0)
			{
				SubdivideAlongColumns(item0, shading, subDepth);
				SubdivideAlongColumns(item1, shading, subDepth);
			}
			else
			{
                SubdivideAlongRows(shading, item0, depth, subDepth);
                SubdivideAlongRows(shading, item1, depth, subDepth);
			}
		}

		/// <summary>
		/// Cuts every row curve at its midpoint, so first gets the half that starts at column 0 and
		/// second the half that ends at column 3. Corner colors follow AddPatchQuad's order
		/// ([0][0], [0][3], [3][3], [3][0]), and the two new corners on the cut take the average of
		/// the corner colors at the ends of their edge.
		/// </summary>
		internal static void SplitAlongRows(TensorPatch source, TensorPatch first, TensorPatch second)
		{
			SplitCubic(source.points[0], first.points[0], second.points[0], 1);
			SplitCubic(source.points[1], first.points[1], second.points[1], 1);
			SplitCubic(source.points[2], first.points[2], second.points[2], 1); 
			SplitCubic(source.points[3], first.points[3], second.points[3], 1);
			Array.Copy(source.colors[0], first.colors[0], source.colors[0].Length);
			Average(first.colors[1], source.colors[0], source.colors[1]);
			Average(first.colors[2], source.colors[2], source.colors[3]);
			Array.Copy(source.colors[3], first.colors[3], source.colors[3].Length);
			Array.Copy(first.colors[1], second.colors[0], first.colors[1].Length);
			Array.Copy(source.colors[1], second.colors[1], source.colors[1].Length);
			Array.Copy(source.colors[2], second.colors[2], source.colors[2].Length);
			Array.Copy(first.colors[2], second.colors[3], first.colors[2].Length);
		}

		/// <summary>
		/// The length of target sets the count, so first and second must be at least as long.
		/// </summary>
		internal static void Average(double[] target, double[] first, double[] second)
		{
			int i;

			for (i = 0; i < target.Length; ++i)
			{
				target[i] = (first[i] + second[i]) * 0.5;
			}
		}

		/// <summary>
		/// Splits a cubic Bezier at t = 0.5 by repeated midpoints, with step as the index stride.
		/// Example: X values 0, 3, 6, 9 give a first half of 0, 1.5, 3, 4.5 and a second half of
		/// 4.5, 6, 7.5, 9, and both halves share the point 4.5.
		/// </summary>
		internal static void SplitCubic(PatchControlPoint[] source, PatchControlPoint[] first, PatchControlPoint[] second, int step)
		{
			double p = (source[step].X + source[2 * step].X) * 0.5;
			double q = (source[step].Y + source[2 * step].Y) * 0.5;
			first[step].X = (source[0].X + source[step].X) * 0.5;
			first[step].Y = (source[0].Y + source[step].Y) * 0.5;
			second[2 * step].X = (source[2 * step].X + source[3 * step].X) * 0.5;
			second[2 * step].Y = (source[2 * step].Y + source[3 * step].Y) * 0.5;
			first[2 * step].X = (first[step].X + p) * 0.5;
			first[2 * step].Y = (first[step].Y + q) * 0.5;
			second[step].X = (p + second[2 * step].X) * 0.5;
			second[step].Y = (q + second[2 * step].Y) * 0.5;
			first[3 * step].X = (first[2 * step].X + second[step].X) * 0.5;
			first[3 * step].Y = (first[2 * step].Y + second[step].Y) * 0.5;
			second[0].X = (first[2 * step].X + second[step].X) * 0.5;
			second[0].Y = (first[2 * step].Y + second[step].Y) * 0.5;
			first[0].X = source[0].X; 
			first[0].Y = source[0].Y;
			second[3 * step].X = source[3 * step].X;
			second[3 * step].Y = source[3 * step].Y;
		}

		/// <summary>
		/// Halves the patch depth times along columns and sends every final piece to AddPatchQuad,
		/// producing 2^depth quads.
		/// </summary>
		internal static void SubdivideAlongColumns(TensorPatch patch, GraphicShading shading, int depth)
		{
			TensorPatch item0 = new TensorPatch();
			TensorPatch item1 = new TensorPatch();
			SplitAlongColumns(patch, item0, item1);
			depth = depth - 1;

			if (depth == 0)
			{
				AddPatchQuad(item0, shading);
				AddPatchQuad(item1, shading);
			}
			else
			{
				SubdivideAlongColumns(item0, shading, depth);
				SubdivideAlongColumns(item1, shading, depth);
			}
		}

		/// <summary>
		/// Same midpoint cut as SplitAlongRows, applied to each column, so first gets the half that
		/// holds row 0 and second the half that holds row 3; the new corner colors on the cut are
		/// averages along the left and right edges.
		/// </summary>
		internal static void SplitAlongColumns(TensorPatch source, TensorPatch first, TensorPatch second)
		{
			SplitCubic(Column(source, 0), Column(first, 0), Column(second, 0), 1);
			SplitCubic(Column(source, 1), Column(first, 1), Column(second, 1), 1);
			SplitCubic(Column(source, 2), Column(first, 2), Column(second, 2), 1);
			SplitCubic(Column(source, 3), Column(first, 3), Column(second, 3), 1);
			Array.Copy(source.colors[0], first.colors[0], source.colors[0].Length);
			Array.Copy(source.colors[1], first.colors[1], source.colors[1].Length);
			Average(first.colors[2], source.colors[1], source.colors[2]); 
			Average(first.colors[3], source.colors[0], source.colors[3]);
			Array.Copy(first.colors[3], second.colors[0], first.colors[3].Length); 
			Array.Copy(first.colors[2], second.colors[1], first.colors[2].Length);
			Array.Copy(source.colors[2], second.colors[2], source.colors[2].Length);
			Array.Copy(source.colors[3], second.colors[3], source.colors[3].Length);
		}

		/// <summary>
		/// Gathers one column top to bottom into a four-entry array so that SplitCubic, written for
		/// rows, can be applied to columns.
		/// </summary>
		private static PatchControlPoint[] Column(TensorPatch patch, int column)
		{
			return new PatchControlPoint[] { patch.points[0][column], patch.points[1][column], patch.points[2][column], patch.points[3][column] };
		}

		/// <summary>
		/// Emits only the four corner points with their colors, in ring order, and drops the
		/// interior control points; after the fixed subdivision each piece is small, so its corner
		/// quad stands in for the curved patch.
		/// </summary>
		internal static void AddPatchQuad(TensorPatch patch, GraphicShading shading)
		{
			MeshVertex p0 = new MeshVertex();
			MeshVertex p1 = new MeshVertex();
			MeshVertex p2 = new MeshVertex();
			MeshVertex p3 = new MeshVertex();
			p0.x = patch.points[0][0].X;
			p0.y = patch.points[0][0].Y;
			Array.Copy(patch.colors[0], p0.components, p0.components.Length);
			p1.x = patch.points[0][3].X;
			p1.y = patch.points[0][3].Y;
			Array.Copy(patch.colors[1], p1.components, p1.components.Length);
			p2.x = patch.points[3][3].X;
			p2.y = patch.points[3][3].Y;
			Array.Copy(patch.colors[2], p2.components, p2.components.Length);
			p3.x = patch.points[3][0].X;
			p3.y = patch.points[3][0].Y;
			Array.Copy(patch.colors[3], p3.components, p3.components.Length);
			AddQuad(shading, p0, p1, p2, p3);
		}
	}
}
