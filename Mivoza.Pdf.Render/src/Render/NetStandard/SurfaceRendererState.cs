/*
 * Rasterizes strokes, fills, clip paths, images and tiling patterns onto one target surface. A
 * stack of GraphicsStateEntry values sits underneath, and its top supplies the clip rectangle, the
 * optional clip bitmap and the blend mode that the drawing calls use. Paths and images read the
 * current transform, built by ResolveMemory, and patterns read the matrix set by FreePlugin. Each
 * path or image draw clears the shared LineSegmentPool, flattens geometry through a ConfigLoader
 * into a NetworkEditor bounded by the clip rectangle, and hands it to a SelectionScope. That scope
 * receives either a SurfacePainter or, for clip paths, a PathTable over a new gray mask. Named
 * pushes and pops bracket state changes, and the bottom entry, sized to the surface bounds, is
 * never popped.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class SurfaceRendererState
	{
		/// <summary>
		/// Starts with identity transforms and one bottom state whose two BoundingBox rectangles
		/// both equal the surface bounds and whose blend mode is Normal.
		/// </summary>
		internal SurfaceRendererState(PdfRenderingSurface targetSurface)
		{
			this.surface = targetSurface;
			this.transform = new PdfMatrix();
			this.baseTransform = new PdfMatrix();
			this.patternTransform = new PdfMatrix();
			this.fillContext = new Scanline();
			this.scanlines = new LineSegmentPool();
			this.clipMask = new ConnectionTable();
			this.states = new Stack<GraphicsStateEntry>();
			ActivityDictionary clipState = new ActivityDictionary();
			clipState.propStoreMap = new BoundingBox(targetSurface.Bounds);
			clipState.variableToken = new BoundingBox(targetSurface.Bounds);
			GraphicsStateEntry nodeProvider = new GraphicsStateEntry();
			nodeProvider.rootSession = clipState;
			this.states.Push(nodeProvider);
			// Blend modes index this table directly by their integer value; slots 12 to 15 hold
			// NormalBlender instances, so every value from 0 to 15 finds a blender. Slot 0 must
			// stay a NormalBlender, because drawing code casts it with as and then sets its flag.
			this.blenders = new Blender[16];
			this.blenders[0] = new NormalBlender();
			this.blenders[1] = new MultiplyBlender();
			this.blenders[2] = new ScreenBlender();
			this.blenders[3] = new OverlayBlender();
			this.blenders[4] = new DarkenBlender();
			this.blenders[5] = new LightenBlender();
			this.blenders[6] = new ColorDodgeBlender();
			this.blenders[7] = new ColorBurnBlender();
			this.blenders[8] = new HardLightBlender();
			this.blenders[9] = new SoftLightBlender();
			this.blenders[10] = new DifferenceBlender();
			this.blenders[11] = new ExclusionBlender();
			this.blenders[12] = new NormalBlender();
			this.blenders[13] = new NormalBlender();
			this.blenders[14] = new NormalBlender();
			this.blenders[15] = new NormalBlender();
		}

		/// <summary>
		/// Opaque value stored and returned unchanged; nothing in this class reads it.
		/// </summary>
		internal object AllocateCommand
		{
			get
			{
				return this.tag;
			}
			set
			{
				this.tag = value;
			}
		}

		/// <summary>
		/// Exposes the matrix that ResolveMemory combines with each new current transform.
		/// </summary>
		internal PdfMatrix DetachDatabase
		{
			get
			{
				return this.baseTransform;
			}
		}

		internal PdfRenderingSurface HideOptions
		{
			get
			{
				return this.surface;
			}
		}

		/// <summary>
		/// Returns the top state's clip bitmap surface; the bottom entry never sets it, so this is
		/// null there unless something assigns it later.
		/// </summary>
		internal PdfGray8RenderingSurface RemoveConfig()
		{
			return this.states.Peek().rootSession.rootSession;
		}

		/// <summary>
		/// Rebuilds the current transform from a fresh copy of the base multiplied by matrix, so
		/// repeated calls do not compound and the base itself stays unchanged.
		/// </summary>
		internal void ResolveMemory(PdfMatrix matrix)
		{
			this.transform = new PdfMatrix(this.baseTransform);
			this.transform.Multiply(matrix);
		}

		/// <summary>
		/// Stores a copy, so later changes to the caller's matrix do not reach this state.
		/// </summary>
		internal void SortTextFile(PdfMatrix matrix)
		{
			this.baseTransform = new PdfMatrix(matrix);
		}

		/// <summary>
		/// Sets the matrix that SplitPage multiplies with each pattern's own matrix.
		/// </summary>
		internal void FreePlugin(PdfMatrix matrix)
		{
			this.patternTransform = new PdfMatrix(matrix);
		}

		/// <summary>
		/// Reports the top state's clip rectangle as an origin plus a size.
		/// </summary>
		internal void PublishDevice(ref int x, ref int y, ref int width, ref int height)
		{
			GraphicsStateEntry nodeProvider = this.states.Peek();
			x = nodeProvider.rootSession.variableToken.X1;
			y = nodeProvider.rootSession.variableToken.Y1;
			width = nodeProvider.rootSession.variableToken.Width;
			height = nodeProvider.rootSession.variableToken.Height;
		}

		/// <summary>
		/// Clears the whole target surface, ignoring the clip and the blend mode.
		/// </summary>
		internal void Uncheck(byte component1, byte component2, byte component3, byte component4)
		{
			this.surface.Clear(component1, component2, component3, component4);
		}

		/// <summary>
		/// Pushes a copy of the top state tagged with name, so later clip and blend changes affect
		/// only the copy until ViewAssistant pops it.
		/// </summary>
		internal void ListDevice(string name)
		{
			GraphicsStateEntry nodeProvider = new GraphicsStateEntry(this.states.Peek());
			nodeProvider.variableToken = name;
			this.states.Push(nodeProvider);
		}

		/// <summary>
		/// Changes only the top entry, so popping it restores the previous mode.
		/// </summary>
		internal void AttachStub(PdfBlendMode blendMode)
		{
			this.states.Peek().userDataLength = blendMode;
		}

		internal PdfBlendMode HideServer()
		{
			return this.states.Peek().userDataLength;
		}

		/// <summary>
		/// Pops entries down to and including the first one named name, while a null name pops
		/// exactly one. The loop stops at one remaining entry, so the bottom state survives; when
		/// no entry matches, only that bottom state is left.
		/// </summary>
		internal void ViewAssistant(string name)
		{
			while (this.states.Count > 1)
			{
				GraphicsStateEntry nodeProvider = this.states.Pop();
				if (name == null)
				{
					break;
				}
				if (nodeProvider.variableToken == name)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Strokes path: the path is flattened with an identity matrix and the current transform
		/// goes to the stroker instead. ConfigLoader gets the transform's expansion raised to at
		/// least 1; for example, 0.25 becomes 1.0. The line scale here is fixed at 1.0.
		/// </summary>
		internal void BuildControl(GraphicPath path, StrokeContext stroke, bool antiAlias, byte[] color)
		{
			// Clears the shared segment pool left by the previous draw before new segments are
			// added.
			this.scanlines.ConnectRegistry();
			double expansion = this.transform.Expansion;
			if (expansion < 1.0)
			{
				expansion = 1.0;
			}
			ConfigLoader configLoader = new ConfigLoader(expansion);
			configLoader.HideServer(path.Start, new PdfMatrix(), false);
			GraphicsStateEntry nodeProvider = this.states.Peek();
			NetworkEditor networkEditor = new NetworkEditor(this.scanlines);
			// Limits rasterization to the top state's clip rectangle.
			networkEditor.Uncheck(nodeProvider.rootSession.variableToken.X1, nodeProvider.rootSession.variableToken.Y1, nodeProvider.rootSession.variableToken.X2, nodeProvider.rootSession.variableToken.Y2);
			networkEditor.SearchForm(configLoader, stroke, this.transform, 1.0, false, false);
			NormalBlender pcitureDictionary = this.blenders[0] as NormalBlender;
			// The flag on the shared slot-0 blender is set when the color's fourth byte is 255 and
			// cleared at the end, because the same instance serves every later call.
			pcitureDictionary.variableToken = (color[3] == 255);
			SurfacePainter painter = this.surface.CreatePainter(color);
			painter.blender = this.blenders[(int)nodeProvider.userDataLength];
			// When the top state has a clip bitmap, it is loaded into clipMask and attached to the
			// scanline; otherwise the scanline's mask is set to null so an earlier call's mask is
			// not reused.
			if (nodeProvider.rootSession.rootSession != null)
			{
				this.clipMask.SaveToolbar(nodeProvider.rootSession.rootSession.Bitmap, nodeProvider.rootSession.variableToken.X1, nodeProvider.rootSession.variableToken.Y1, nodeProvider.rootSession.variableToken.Width, nodeProvider.rootSession.variableToken.Height);
				this.fillContext.urlHandle = this.clipMask;
			}
			else
			{
				this.fillContext.urlHandle = null;
			}
			// Antialiasing applies only to this fill and is reset afterwards, since fillContext is
			// shared.
			this.fillContext.captionHandle = antiAlias;
			new SelectionScope().DisconnectSelection(networkEditor, this.fillContext, painter, false);
			this.fillContext.captionHandle = false;
			pcitureDictionary.variableToken = false;
		}

		/// <summary>
		/// Fills path with the given fill mode; unlike stroking, the path is flattened with the
		/// current transform already applied.
		/// </summary>
		internal void RebuildTreeNode(GraphicPath path, PdfFillMode fillMode, bool antiAlias, byte[] color)
		{
			this.scanlines.ConnectRegistry();
			ConfigLoader configLoader = new ConfigLoader(1.0);
			configLoader.HideServer(path.Start, this.transform, true);
			GraphicsStateEntry nodeProvider = this.states.Peek();
			NetworkEditor networkEditor = new NetworkEditor(this.scanlines);
			networkEditor.Uncheck(nodeProvider.rootSession.variableToken.X1, nodeProvider.rootSession.variableToken.Y1, nodeProvider.rootSession.variableToken.X2, nodeProvider.rootSession.variableToken.Y2);
			networkEditor.FormatBookmark(configLoader, 0);
			networkEditor.FreePlugin(fillMode);
			NormalBlender pcitureDictionary = this.blenders[0] as NormalBlender;
			pcitureDictionary.variableToken = (color[3] == 255);
			SurfacePainter painter = this.surface.CreatePainter(color);
			this.fillContext.captionHandle = antiAlias;
			painter.blender = this.blenders[(int)nodeProvider.userDataLength];
			if (nodeProvider.rootSession.rootSession != null)
			{
				this.clipMask.SaveToolbar(nodeProvider.rootSession.rootSession.Bitmap, nodeProvider.rootSession.variableToken.X1, nodeProvider.rootSession.variableToken.Y1, nodeProvider.rootSession.variableToken.Width, nodeProvider.rootSession.variableToken.Height);
				this.fillContext.urlHandle = this.clipMask;
			}
			else
			{
				this.fillContext.urlHandle = null;
			}
			new SelectionScope().DisconnectSelection(networkEditor, this.fillContext, painter, false);
			this.fillContext.captionHandle = false;
			pcitureDictionary.variableToken = false;
		}

		/// <summary>
		/// Renders a clip path into a new gray mask and stores it, with its bounds, in the top
		/// state's dictionary. When accumulate is set together with the dictionary's captionHandle,
		/// the current clip rectangle and bitmap are ignored and a large fixed window is used
		/// instead.
		/// </summary>
		internal void SearchView(GraphicPath path, StrokeContext stroke, PdfFillMode fillMode, bool accumulate)
		{
			this.scanlines.ConnectRegistry();
			ConfigLoader configLoader = new ConfigLoader(1.0);
			// Strokes are flattened untransformed for the stroker, while filled paths are
			// transformed here.
			if (stroke != null)
			{
				configLoader.HideServer(path.Start, new PdfMatrix(), false);
			}
			else
			{
				configLoader.HideServer(path.Start, this.transform, true);
			}
			GraphicsStateEntry nodeProvider = this.states.Peek();
			NetworkEditor networkEditor = new NetworkEditor(this.scanlines);
			if (nodeProvider.rootSession.captionHandle && accumulate)
			{
				networkEditor.Uncheck(-999999.0, -999999.0, 999999.0, 999999.0);
			}
			else
			{
				networkEditor.Uncheck(nodeProvider.rootSession.variableToken.X1, nodeProvider.rootSession.variableToken.Y1, nodeProvider.rootSession.variableToken.X2, nodeProvider.rootSession.variableToken.Y2);
			}
			if (stroke != null)
			{
				// If the size of the horizontal scale is near zero, as with a 90-degree rotation,
				// the size of the shear term is used as the line width scale.
				double lineScale = Math.Abs(this.transform.M11);
				if (lineScale < 0.0001)
				{
					lineScale = Math.Abs(this.transform.M12);
				}
				networkEditor.SearchForm(configLoader, stroke, this.transform, lineScale, false, false);
			}
			else
			{
				networkEditor.FormatBookmark(configLoader, 0);
				networkEditor.FreePlugin(fillMode);
			}
			PdfGray8RenderingSurface maskSurface = null;
			// The rasterized extent becomes a box whose maxima are one past the last covered
			// pixel, for example urlHandle 19 gives X2 20; when RemoveConfig on generatorLength is
			// false, a default empty box results.
			BoundingBox boundingBox = (networkEditor.generatorLength.RemoveConfig ? new BoundingBox(networkEditor.generatorLength.generatorAvailable, networkEditor.generatorLength.captionHandle, networkEditor.generatorLength.urlHandle + 1, networkEditor.generatorLength.propStoreInstance + 1) : new BoundingBox());
			// Outside the accumulate case, only the box's maximum edges are clamped to the clip
			// rectangle.
			if (!(nodeProvider.rootSession.captionHandle && accumulate))
			{
				if (boundingBox.X2 > nodeProvider.rootSession.variableToken.X2)
				{
					boundingBox.X2 = nodeProvider.rootSession.variableToken.X2;
				}
				if (boundingBox.Y2 > nodeProvider.rootSession.variableToken.Y2)
				{
					boundingBox.Y2 = nodeProvider.rootSession.variableToken.Y2;
				}
			}
			// An empty box leaves maskSurface null, and that null is still passed to SaveToolbar
			// along with the box.
			if (boundingBox.X2 > boundingBox.X1 && boundingBox.Y2 > boundingBox.Y1)
			{
				// The mask surface covers just the box, and its Bounds place it at the box origin.
				maskSurface = new PdfGray8RenderingSurface(boundingBox.Width, boundingBox.Height);
				maskSurface.Bounds = boundingBox;
				PathTable pathTable = new PathTable(maskSurface);
				if (nodeProvider.rootSession.rootSession != null && (!nodeProvider.rootSession.captionHandle || !accumulate))
				{
					this.clipMask.SaveToolbar(nodeProvider.rootSession.rootSession.Bitmap, nodeProvider.rootSession.variableToken.X1, nodeProvider.rootSession.variableToken.Y1, nodeProvider.rootSession.variableToken.Width, nodeProvider.rootSession.variableToken.Height);
					this.fillContext.urlHandle = this.clipMask;
				}
				else
				{
					this.fillContext.urlHandle = null;
				}
				// Rasterizes into the mask surface through PathTable instead of a color painter.
				new SelectionScope().DisconnectSelection(networkEditor, this.fillContext, pathTable, false);
			}
			nodeProvider.rootSession.SaveToolbar(maskSurface, boundingBox, accumulate);
		}

		/// <summary>
		/// Rectangular clip: the rectangle is intersected with the current clip rectangle. When the
		/// dictionary's userDataLength exists it builds a mask for that area; otherwise the mask
		/// stays null.
		/// </summary>
		internal void ClearGroup(int x, int y, int width, int height)
		{
			BoundingBox boundingBox = new BoundingBox(x, y, x + width, y + height);
			boundingBox = BoundingBox.Intersect(boundingBox, this.states.Peek().rootSession.variableToken);
			PdfGray8RenderingSurface maskSurface = null;
			if (this.states.Peek().rootSession.userDataLength != null)
			{
				maskSurface = this.states.Peek().rootSession.userDataLength.SearchView(boundingBox);
			}
			this.states.Peek().rootSession.SaveToolbar(maskSurface, boundingBox, false);
		}

		/// <summary>
		/// Hands mask to the top state's dictionary through JoinProcess.
		/// </summary>
		internal void SearchSymbol(PdfGray8RenderingSurface mask)
		{
			this.states.Peek().rootSession.JoinProcess(mask);
		}

		/// <summary>
		/// Draws an image by rasterizing the unit square under the current transform. Each sampler
		/// matrix is the transform combined with a scale of one over the image size, then inverted
		/// to map device positions back into the image. For a 200 by 100 image, the scale is 0.005
		/// by 0.01.
		/// </summary>
		internal void FormatBookmark(ImageSampler image, ImageSampler mask, bool antiAlias)
		{
			PdfMatrix imageMatrix = new PdfMatrix(this.transform);
			imageMatrix.Multiply(PdfMatrix.ScaledMatrix(1.0 / image.EnableFunction.Width, 1.0 / image.EnableFunction.Height));
			imageMatrix.Invert();
			image.DisconnectNetwork = new SpanInterpolator(imageMatrix);
			if (mask != null)
			{
				PdfMatrix maskMatrix = new PdfMatrix(this.transform);
				maskMatrix.Multiply(PdfMatrix.ScaledMatrix(1.0 / mask.EnableFunction.Width, 1.0 / mask.EnableFunction.Height));
				maskMatrix.Invert();
				mask.DisconnectNetwork = new SpanInterpolator(maskMatrix);
				// The mask sampler gets its own inverse matrix and is prepared with FormatEditor.
				mask.FormatEditor();
			}
			this.scanlines.ConnectRegistry();
			GraphicPath graphicPath = new GraphicPath();
			graphicPath.MoveTo(0.0, 0.0);
			graphicPath.LineTo(1.0, 0.0);
			graphicPath.LineTo(1.0, 1.0);
			graphicPath.LineTo(0.0, 1.0);
			graphicPath.ClosePath();
			ConfigLoader configLoader = new ConfigLoader(1.0);
			configLoader.HideServer(graphicPath.Start, this.transform, false);
			GraphicsStateEntry nodeProvider = this.states.Peek();
			NetworkEditor networkEditor = new NetworkEditor(this.scanlines);
			networkEditor.Uncheck(nodeProvider.rootSession.variableToken.X1, nodeProvider.rootSession.variableToken.Y1, nodeProvider.rootSession.variableToken.X2, nodeProvider.rootSession.variableToken.Y2);
			networkEditor.FormatBookmark(configLoader, 0);
			// No color is given here; the image sampler is passed to BatchBuildMenu instead.
			SurfacePainter painter = this.surface.CreatePainter(null);
			painter.blender = this.blenders[(int)nodeProvider.userDataLength];
			if (nodeProvider.rootSession.rootSession != null)
			{
				this.clipMask.SaveToolbar(nodeProvider.rootSession.rootSession.Bitmap, nodeProvider.rootSession.variableToken.X1, nodeProvider.rootSession.variableToken.Y1, nodeProvider.rootSession.variableToken.Width, nodeProvider.rootSession.variableToken.Height);
				this.fillContext.urlHandle = this.clipMask;
			}
			else
			{
				this.fillContext.urlHandle = null;
			}
			SelectionScope selectionScope = new SelectionScope();
			this.fillContext.captionHandle = antiAlias;
			selectionScope.BatchBuildMenu(networkEditor, this.fillContext, painter, image);
			this.fillContext.captionHandle = false;
		}

		/// <summary>
		/// Measures the transformed unit square: width is the length of the mapped x edge and
		/// height the length of the mapped y edge, each rounded. A transform scaling by 200 and 100
		/// gives right (200,0) and corner (200,100), so 200 by 100.
		/// </summary>
		private void GetDeviceSize(out int width, out int height)
		{
			PdfPoint origin = this.transform.TransformPoint(0.0, 0.0);
			PdfPoint right = this.transform.TransformPoint(1.0, 0.0);
			PdfPoint corner = this.transform.TransformPoint(1.0, 1.0);
			width = (int)(Math.Sqrt((right.X - origin.X) * (right.X - origin.X) + (right.Y - origin.Y) * (right.Y - origin.Y)) + 0.5);
			height = (int)(Math.Sqrt((corner.X - right.X) * (corner.X - right.X) + (corner.Y - right.Y) * (corner.Y - right.Y)) + 0.5);
		}

		/// <summary>
		/// Uses bilinear sampling when the device size fits within the image or the image asks for
		/// interpolation, and nearest-neighbour otherwise. For example, a 50 by 50 image drawn at
		/// 200 by 200 without Interpolate gets NearestRgbSampler. Opacity 0.5 becomes byte 128.
		/// </summary>
		internal void OpenDialog(PdfVisualImage image, double opacity, bool antiAlias)
		{
			int width;
			int height;
			this.GetDeviceSize(out width, out height);
			ImageSampler imageSampler;
			if (width <= image.Width && height <= image.Height)
			{
				imageSampler = new BilinearRgbSampler(image, null, (byte)(opacity * 255.0 + 0.5));
			}
			else if (image.Interpolate)
			{
				imageSampler = new BilinearRgbSampler(image, null, (byte)(opacity * 255.0 + 0.5));
			}
			else
			{
				imageSampler = new NearestRgbSampler(image, null, (byte)(opacity * 255.0 + 0.5));
			}
			this.FormatBookmark(imageSampler, null, antiAlias);
		}

		/// <summary>
		/// The mask sampler follows the same size and Interpolate rules but compares against the
		/// mask's dimensions, and bit depths other than 1 and 8 leave no mask. The color sampler is
		/// always bilinear RGBA and receives the mask sampler, which is also passed to
		/// FormatBookmark.
		/// </summary>
		internal void DisconnectNetwork(PdfVisualImage image, double opacity, bool antiAlias)
		{
			int width;
			int height;
			this.GetDeviceSize(out width, out height);
			ImageSampler imageSampler;
			ImageSampler maskSet = null;
			if (image.Mask != null)
			{
				switch (image.Mask.BitsPerComponent)
				{
				case 1:
				{
					byte[] palette = new byte[] { 0, 0, 0, byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue };
					if (width <= image.Mask.Width && height <= image.Mask.Height)
					{
						ImageTable imageTable = new ImageTable();
						imageTable.ResolveMemory(new ServerToken(), true);
						maskSet = new EditorSet(image.Mask, null, imageTable, palette, (byte)(opacity * 255.0 + 0.5));
					}
					else if (image.Mask.Interpolate)
					{
						ImageTable imageTable2 = new ImageTable();
						imageTable2.ResolveMemory(new ServerToken(), true);
						maskSet = new EditorSet(image.Mask, null, imageTable2, palette, (byte)(opacity * 255.0 + 0.5));
					}
					else
					{
						maskSet = new NearestPackedIndexSampler(image.Mask, null, palette, (byte)(opacity * 255.0 + 0.5));
					}
					break;
				}
				case 8:
					if (width <= image.Mask.Width && height <= image.Mask.Height)
					{
						ImageTable imageTable3 = new ImageTable();
						imageTable3.ResolveMemory(new ServerToken(), true);
						maskSet = new ServerResolver(image.Mask, null, imageTable3, (byte)(opacity * 255.0 + 0.5));
					}
					else if (image.Mask.Interpolate)
					{
						ImageTable imageTable4 = new ImageTable();
						imageTable4.ResolveMemory(new ServerToken(), true);
						maskSet = new ServerResolver(image.Mask, null, imageTable4, (byte)(opacity * 255.0 + 0.5));
					}
					else
					{
						maskSet = new NearestIndexedByteSampler(image.Mask, null, (byte)(opacity * 255.0 + 0.5));
					}
					break;
				}
			}
			imageSampler = new BilinearRgbaSampler(image, null, (byte)(opacity * 255.0 + 0.5), maskSet);
			this.FormatBookmark(imageSampler, maskSet, antiAlias);
		}

		/// <summary>
		/// Same size rule as OpenDialog, using an ImageTable-backed ServerResolver in the first two
		/// cases and NearestIndexedByteSampler otherwise.
		/// </summary>
		internal void EnableFunction(PdfVisualImage image, double opacity, bool antiAlias)
		{
			int width;
			int height;
			this.GetDeviceSize(out width, out height);
			ImageSampler imageSampler;
			if (width <= image.Width && height <= image.Height)
			{
				ImageTable imageTable = new ImageTable();
				imageTable.ResolveMemory(new ServerToken(), true);
				imageSampler = new ServerResolver(image, null, imageTable, (byte)(opacity * 255.0 + 0.5));
			}
			else if (image.Interpolate)
			{
				ImageTable imageTable2 = new ImageTable();
				imageTable2.ResolveMemory(new ServerToken(), true);
				imageSampler = new ServerResolver(image, null, imageTable2, (byte)(opacity * 255.0 + 0.5));
			}
			else
			{
				imageSampler = new NearestIndexedByteSampler(image, null, (byte)(opacity * 255.0 + 0.5));
			}
			this.FormatBookmark(imageSampler, null, antiAlias);
		}

		/// <summary>
		/// Same size rule again, passing palette to EditorSet or to NearestPackedIndexSampler.
		/// </summary>
		internal void ClearBookmark(PdfVisualImage image, byte[] palette, double opacity, bool antiAlias)
		{
			int width;
			int height;
			this.GetDeviceSize(out width, out height);
			ImageSampler imageSampler;
			if (width <= image.Width && height <= image.Height)
			{
				ImageTable imageTable = new ImageTable();
				imageTable.ResolveMemory(new ServerToken(), true);
				imageSampler = new EditorSet(image, null, imageTable, palette, (byte)(opacity * 255.0 + 0.5));
			}
			else if (image.Interpolate)
			{
				ImageTable imageTable2 = new ImageTable();
				imageTable2.ResolveMemory(new ServerToken(), true);
				imageSampler = new EditorSet(image, null, imageTable2, palette, (byte)(opacity * 255.0 + 0.5));
			}
			else
			{
				imageSampler = new NearestPackedIndexSampler(image, null, palette, (byte)(opacity * 255.0 + 0.5));
			}
			this.FormatBookmark(imageSampler, null, antiAlias);
		}

		/// <summary>
		/// Copies the whole source, starting at its bounds origin, to destX and destY with no mask.
		/// </summary>
		internal void DetachWindow(PdfRenderingSurface source, int destX, int destY)
		{
			this.DetachWindow(source, source.Bounds.X1, source.Bounds.Y1, source.width, source.height, destX, destY, null, 0);
		}

		/// <summary>
		/// Copies a source rectangle through the top state's blender; the clip rectangle is not
		/// applied here, only the optional mask read from maskOffset.
		/// </summary>
		internal void DetachWindow(PdfRenderingSurface source, int srcX, int srcY, int width, int height, int destX, int destY, byte[] mask, int maskOffset)
		{
			SurfacePainter painter = this.surface.CreatePainter(null);
			GraphicsStateEntry nodeProvider = this.states.Peek();
			painter.blender = this.blenders[(int)nodeProvider.userDataLength];
			painter.PaintSurface(source, srcX, srcY, width, height, destX, destY, mask, maskOffset);
		}

		/// <summary>
		/// Fills the top clip rectangle with a tiling pattern. Tiles are copied into an offscreen
		/// surface the size of the clip, which is then composited at the clip origin with the clip
		/// bitmap and opacity as its mask. An empty clip returns at once.
		/// </summary>
		internal void SplitPage(GraphicPattern pattern, double opacity)
		{
			GraphicsStateEntry nodeProvider = this.states.Peek();
			if (nodeProvider.rootSession.variableToken.Width == 0 || nodeProvider.rootSession.variableToken.Height == 0)
			{
				return;
			}
			BoundingBox bounds = nodeProvider.rootSession.variableToken;
			PdfRenderingSurface tile = pattern.Tile;
			PdfMatrix matrix = new PdfMatrix(this.patternTransform);
			matrix.Multiply(pattern.Matrix);
			// A pattern is aligned when its bbox starts at the origin and spans exactly one step,
			// under a pure scale or a 90-degree rotation; aligned tiles are placed on an integer
			// grid of device steps.
			bool aligned = pattern.Bbox[0] == 0.0 && pattern.Bbox[1] == 0.0 && pattern.Bbox[2] == pattern.XStep && pattern.Bbox[3] == pattern.YStep && (matrix.IsScaled() || matrix.Is90Rotated());
			double[] tileRect = matrix.TransformRectangle(pattern.Bbox[0], pattern.Bbox[1], pattern.Bbox[2], pattern.Bbox[3]);
			double tileWidth = tileRect[2] - tileRect[0];
			double tileHeight = tileRect[3] - tileRect[1];
			// Device steps truncate toward zero and are raised to at least 1, so the divisions
			// below never divide by zero.
			int stepX = (int)tileWidth;
			int stepY = (int)tileHeight;
			if (stepX == 0)
			{
				stepX = 1;
			}
			if (stepY == 0)
			{
				stepY = 1;
			}
			PdfMatrix inverse = new PdfMatrix(matrix);
			inverse.Invert();
			// The clip area mapped into pattern space gives the tile index range, padded by the
			// bbox so partly visible tiles count. For example, area 250 to 480 with bbox 0 to 100
			// and step 100 gives columns floor(1.5)=1 to ceil(4.8)=5.
			double[] area = inverse.TransformRectangle(bounds.X1, bounds.Y1, bounds.X2, bounds.Y2);
			int firstColumn = (int)Math.Floor((area[0] - pattern.Bbox[2]) / pattern.XStep);
			int lastColumn = (int)Math.Ceiling((area[2] - pattern.Bbox[0]) / pattern.XStep);
			int firstRow = (int)Math.Floor((area[1] - pattern.Bbox[3]) / pattern.YStep);
			int lastRow = (int)Math.Ceiling((area[3] - pattern.Bbox[1]) / pattern.YStep);
			if (aligned)
			{
				int originX = (int)(matrix.TX + 0.5);
				int originY = (int)(matrix.TY + 0.5);
				// Integer division truncates toward zero, so an edge left of the origin steps one
				// more column; X1 -30 with origin 0 and step 100 gives 0, then -1. These values
				// can only widen the ranges found above.
				int startColumn = (bounds.X1 - originX) / stepX;
				if (bounds.X1 < originX)
				{
					startColumn--;
				}
				if (startColumn < firstColumn)
				{
					firstColumn = startColumn;
				}
				int endColumn = (bounds.X2 - originX) / stepX;
				if (bounds.X2 <= originX)
				{
					endColumn--;
				}
				if (endColumn > lastColumn)
				{
					lastColumn = endColumn;
				}
				int startRow = (bounds.Y1 - originY) / stepY;
				if (bounds.Y1 < originY)
				{
					startRow--;
				}
				if (startRow < firstRow)
				{
					firstRow = startRow;
				}
				int endRow = (bounds.Y2 - originY) / stepY;
				if (bounds.Y2 <= originY)
				{
					endRow--;
				}
				if (endRow > lastRow)
				{
					lastRow = endRow;
				}
			}
			// Offset of the transformed bbox corner from the pattern origin, added to each
			// transformed grid point in the non-aligned loop.
			double offsetX = tileRect[0] - matrix.TX;
			double offsetY = tileRect[1] - matrix.TY;
			// Tiles land in a surface the size of the clip rectangle, using coordinates relative
			// to bounds.X1 and bounds.Y1.
			PdfRenderingSurface patternSurface = this.surface.CreateCompatibleSurface(0, 0, bounds.Width, bounds.Height);
			SurfaceRenderer toolbarTree = new SurfaceRenderer(patternSurface);
			if (pattern.ArgbFill != 0)
			{
				tile.DetachDatabase(pattern.ArgbFill);
			}
			// If the first column starts right of the clip's left edge, one more column to its
			// left is included; rows are handled the same way.
			int tileX = (int)(matrix.TX + firstColumn * tileWidth - bounds.X1 + 0.5);
			if (tileX > 0)
			{
				firstColumn--;
			}
			int tileY = (int)(matrix.TY + firstRow * tileHeight - bounds.Y1 + 0.5);
			if (tileY > 0)
			{
				firstRow--;
			}
			// The top state's clip bitmap, if any, becomes the composite mask.
			byte[] mask = null;
			if (nodeProvider.rootSession.rootSession != null)
			{
				mask = nodeProvider.rootSession.rootSession.Bitmap;
			}
			int srcX;
			int srcY;
			int destX;
			int destY;
			int width;
			int height;
			if (aligned)
			{
				for (int column = firstColumn; column <= lastColumn; column++)
				{
					tileX = (int)(matrix.TX + column * tileWidth - bounds.X1 + 0.5);
					// Tiles wholly outside the offscreen surface are skipped, and partly visible
					// ones are cropped. A tileX of -20 with a 100-wide tile copies from srcX 20
					// into destX 0 with width 80.
					if (tileX + pattern.Tile.Bounds.Width >= 0 && tileX < bounds.Width)
					{
						if (tileX < 0)
						{
							srcX = -tileX;
							destX = 0;
							width = pattern.Tile.Bounds.Width + tileX;
						}
						else
						{
							srcX = 0;
							destX = tileX;
							width = pattern.Tile.Bounds.Width;
						}
						// Crops at the right edge too, so the copy stays inside the surface.
						if (destX + width > bounds.Width)
						{
							width = bounds.Width - destX;
						}
						for (int row = firstRow; row <= lastRow; row++)
						{
							tileY = (int)(matrix.TY + row * tileHeight - bounds.Y1 + 0.5);
							if (tileY + pattern.Tile.Bounds.Height >= 0 && tileY < bounds.Height)
							{
								if (tileY < 0)
								{
									srcY = -tileY;
									destY = 0;
									height = pattern.Tile.Bounds.Height - srcY;
								}
								else
								{
									srcY = 0;
									destY = tileY;
									height = pattern.Tile.Bounds.Height;
								}
								if (destY + height > bounds.Height)
								{
									height = bounds.Height - destY;
								}
								toolbarTree.DetachWindow(tile, srcX, srcY, width, height, destX, destY, null, 0);
							}
						}
					}
				}
			}
			else
			{
				for (int column = firstColumn; column <= lastColumn; column++)
				{
					for (int row = firstRow; row <= lastRow; row++)
					{
						// Non-aligned tiles map each grid point through the full matrix and round
						// it, so spacing can vary by a pixel.
						double pointX = column * pattern.XStep;
						double pointY = row * pattern.YStep;
						matrix.TransformPoint(ref pointX, ref pointY);
						tileX = (int)(pointX + offsetX + 0.5) - bounds.X1;
						if (tileX + pattern.Tile.width >= 0 && tileX < bounds.Width)
						{
							tileY = (int)(pointY + offsetY + 0.5) - bounds.Y1;
							if (tileY + pattern.Tile.height >= 0 && tileY < bounds.Height)
							{
								if (tileX < 0)
								{
									srcX = -tileX;
									destX = 0;
									width = pattern.Tile.width + tileX;
								}
								else
								{
									srcX = 0;
									destX = tileX;
									width = pattern.Tile.width;
								}
								if (destX + width > bounds.Width)
								{
									width = bounds.Width - destX;
								}
								if (tileY < 0)
								{
									srcY = -tileY;
									destY = 0;
									height = pattern.Tile.height - srcY;
								}
								else
								{
									srcY = 0;
									destY = tileY;
									height = pattern.Tile.height;
								}
								if (destY + height > bounds.Height)
								{
									height = bounds.Height - destY;
								}
								toolbarTree.DetachWindow(tile, srcX, srcY, width, height, destX, destY, null, 0);
							}
						}
					}
				}
			}
			// The opacity is folded into a copy of the clip bitmap, or into a uniform mask when
			// there is none; for alpha 128 a byte of 255 becomes (255+255*128)>>8 = 128.
			byte alpha = (byte)(255.0 * opacity + 0.5);
			if (mask == null && alpha != 255)
			{
				mask = new byte[bounds.Width * bounds.Height];
				for (int index = 0; index < mask.Length; index++)
				{
					mask[index] = alpha;
				}
			}
			else if (mask != null)
			{
				if (alpha != 255)
				{
					// The clone keeps the state's clip bitmap unchanged while opacity is folded
					// in.
					mask = (byte[])mask.Clone();
					for (int index = 0; index < mask.Length; index++)
					{
						mask[index] = (byte)((255 + mask[index] * alpha) >> 8);
					}
				}
			}
			// Composites the whole offscreen surface at the clip origin through the top state's
			// blender.
			this.DetachWindow(patternSurface, 0, 0, patternSurface.width, patternSurface.height, bounds.X1, bounds.Y1, mask, 0);
		}

		private object tag;

		/// <summary>
		/// Current transform used by fills, strokes, images and GetDeviceSize; ResolveMemory
		/// rebuilds it.
		/// </summary>
		private PdfMatrix transform;

		private PdfMatrix baseTransform;

		private PdfMatrix patternTransform;

		/// <summary>
		/// Never empty, since pops stop at one entry.
		/// </summary>
		private Stack<GraphicsStateEntry> states;

		private Blender[] blenders;

		/// <summary>
		/// Shared across draws; its mask and antialias settings are set per call.
		/// </summary>
		private Scanline fillContext;

		/// <summary>
		/// Reloaded from the top state's clip bitmap before each clipped draw.
		/// </summary>
		private ConnectionTable clipMask;

		/// <summary>
		/// Shared segment pool, cleared at the start of each path, clip or image draw.
		/// </summary>
		private LineSegmentPool scanlines;

		/// <summary>
		/// Target of all painting except pattern tiles, which go to an offscreen surface first.
		/// </summary>
		private PdfRenderingSurface surface;
	}
}
