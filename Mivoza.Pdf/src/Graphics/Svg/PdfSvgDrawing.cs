/*
 * Renders an SVG document into a PDF form XObject. The constructors load the XML once and require
 * an svg root, but nothing is drawn until RenderSvgDrawing (or the internal Complete) walks the
 * tree, and the completed flag lets that walk happen at most once. Process sizes the form from the
 * root's width, height and viewBox. ProcessElement then recurses over the children and calls a
 * Begin, Data and End step for each element name: Begin saves state and applies the transform and
 * clip, Data draws, and End restores. Path data strings, used by path elements and clip paths, are
 * tokenised by ParsePathData and turned into PdfPath calls by EvaluateLine.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.NetStandard;
using System.Globalization;
using System.Collections.Generic;

namespace Mivoza.Pdf.Graphics.Svg
{
	/// <summary>
	/// Represents the PDF form XObject which contains SVG drawing instructions.
	/// </summary>
	public class PdfSvgDrawing : PdfFormXObject
	{
		/// <summary>
		/// True once Complete has started rendering. Later calls to Complete or RenderSvgDrawing
		/// then draw nothing, so the default fonts must be set before that point.
		/// </summary>
		internal bool IsFrozen { get { return completed; } }

		#region "  Constructors  "
		/// <summary>
		/// Initializes a new instance of the PdfSvgDrawing class using the specified XML file name.
		/// </summary>
		/// <param name="fileName">File name containing SVG definition.</param>
		public PdfSvgDrawing(string fileName)
			: base(1, 1)
		{
			// The file is read only while Initialize parses it into the XML tree, so the stream
			// can close before rendering, which works on the parsed tree alone.
			using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				// Kept with a trailing backslash and passed to LoadImage whenever an image element
				// is drawn.
				this.directory = Path.GetDirectoryName(fileName) + "\\";
				Initialize(fs);
			}
		}

		/// <summary>
		/// Initializes a new instance of the PdfSvgDrawing class using the specified stream.
		/// </summary>
		/// <param name="stream">Stream which contains SVG drawing instructions.</param>
		public PdfSvgDrawing(Stream stream)
			: base(1, 1)
		{
			// A stream has no folder, so directory stays null and image loading gets null as its
			// base.
			Initialize(stream);
			directory = null;
		}
		#endregion

		#region "  Fields  "
		/// <summary>
		/// Parsed document; its Root is the svg element checked in Initialize and walked by
		/// Complete.
		/// </summary>
		private XmlDocument xml;
		/// <summary>
		/// Supplies the attribute names used as keys for every attribute and style lookup in this
		/// class.
		/// </summary>
		private XmlNameCache cache;
		private bool completed;
		/// <summary>
		/// Records the elements for which BeginElement saved the graphics state, so Restore pops
		/// the state only for those. The bool value is never read.
		/// </summary>
		private Dictionary<XmlNode, bool> stack;
		/// <summary>
		/// Base folder passed to LoadImage; null when the drawing came from a stream.
		/// </summary>
		private string directory;

		/// <summary>
		/// Fonts shared by all text spans and chosen by font-weight and font-style. DrawTextSpan
		/// changes their Size and decoration flags for the span it draws and then resets them.
		/// </summary>
		private PdfFont regular;
		private PdfFont bold;
		private PdfFont italic;
		private PdfFont boldItalic;
		#endregion

		#region "  Properties  "

		/// <summary>
		/// Gets or sets the default font which is used for rendering strings if font is not specified by SVG data.
		/// </summary>
		public PdfFont DefaultRegularFont
		{
			set
			{
				regular = value;
			}

			get
			{
				return regular;
			}
		}

		/// <summary>
		/// Gets or sets the default bold font which is used for rendering strings if font is not specified by SVG data.
		/// </summary>
		public PdfFont DefaultBoldFont
		{
			set
			{
				bold = value;
			}

			get
			{
				return bold;
			}
		}

		/// <summary>
		/// Gets or sets the default italic font which is used for rendering strings if font is not specified by SVG data.
		/// </summary>
		public PdfFont DefaultItalicFont
		{
			set
			{
				italic = value;
			}

			get
			{
				return italic;
			}
		}

		/// <summary>
		/// Gets or sets the default bold italic font which is used for rendering strings if font is not specified by SVG data.
		/// </summary>
		public PdfFont DefaultBoldItalicFont
		{
			set
			{
				boldItalic = value;
			}

			get
			{
				return boldItalic;
			}
		}
		#endregion

		#region "  Public Methods  "
		/// <summary>
		/// Renders SVG drawing to the form XObject.
		/// </summary>
		public void RenderSvgDrawing()
		{
			// -1 means no enclosing depth, so Process draws only when the root yields a positive
			// width and height.
			Complete(-1);
		}
		#endregion

		#region "  Internal Methods  "
		/// <summary>
		/// Runs the walk once. depth is only compared with zero in Process, where a positive value
		/// lets children be drawn even when the root has no usable size.
		/// </summary>
		internal void Complete(int depth)
		{
			if (!completed)
			{
				// The flag is set before processing, so a second call does nothing, whether it
				// comes during the walk or after the walk threw.
				completed = true;
				Process(xml.Root, depth);
			}
		}

		#endregion

		#region "  Private Methods  "
		private void Initialize(Stream stream)
		{
			// Default fonts are Helvetica faces at size 10; each span replaces the size with its
			// own font-size.
			regular = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			bold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);
			italic = new PdfStandardFont(PdfStandardFontFace.HelveticaItalic, 10);
			boldItalic = new PdfStandardFont(PdfStandardFontFace.HelveticaBoldItalic, 10);
			completed = false;

			xml = new XmlDocument();
			xml.Load(stream);
			cache = new XmlNameCache();
			stack = new Dictionary<XmlNode, bool>();

			// The root must be an element with local name svg; anything else makes construction
			// fail with ArgumentException.
			if (xml.Root == null || xml.Root.Name.LocalName != "svg")
			{
				throw new ArgumentException("<svg> root node is missing.");
			}
		}

		/// <summary>
		/// Sizes the form from the root element and draws its children. Example: width="50%" with
		/// viewBox="0 0 200 100" and no height gives width 50*200/100 = 100 and height 100 from the
		/// viewBox. The BBox becomes [0 0 100 100] and the content scale is min(100/200, 100/100) =
		/// 0.5.
		/// </summary>
		private void Process(XmlNode node, int depth)
		{
			// width and height can be specified as absolute dimensions with using user space units (pt),
			// or relatively with using percentages (%).

			double x1 = 0;
			double y1 = 0;
			double x2 = 0;
			double y2 = 0;

			// first try to get width and height attributes
			bool unevaluatedWidth;
			bool unevaluatedHeight;
			// The out flag reports a value that GetLength left unevaluated. The code below treats
			// such a value as a percentage of the viewBox extent.
			double width = SvgUtility.GetLength(node, cache.GetName("width"), 0, out unevaluatedWidth);
			double height = SvgUtility.GetLength(node, cache.GetName("height"), 0, out unevaluatedHeight);

			string viewBoxString = "";
			node.Attributes.TryGetValue(cache.GetName("viewBox"), out viewBoxString);
			if (viewBoxString != null)
			{
				// viewbox override any other settings
				string[] tokens = viewBoxString.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
				// With fewer than four tokens, x1..y2 stay 0, and a token that fails to parse also
				// leaves 0, so width and height must then come from their own attributes.
				if (tokens.Length >= 4)
				{
					bool ok = double.TryParse(tokens[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x1);
					bool ok0 = double.TryParse(tokens[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y1);
					bool ok1 = double.TryParse(tokens[2], NumberStyles.Float, CultureInfo.InvariantCulture, out x2);
					bool ok2 = double.TryParse(tokens[3], NumberStyles.Float, CultureInfo.InvariantCulture, out y2);
				}
			}

			// A missing or non-positive width falls back to the viewBox width. A percentage width
			// is taken against the viewBox width, which is 0 when there is no viewBox.
			if (width <= 0)
			{
				width = x2 - x1;
			}
			else
			{
				if (unevaluatedWidth)
				{
					width = width * (x2 - x1) / 100;
				}
			}

			if (height <= 0)
			{
				height = y2 - y1;
			}
			else
			{
				if (unevaluatedHeight)
				{
					height = height * (y2 - y1) / 100;
				}
			}

			// A root without a positive size draws nothing unless depth is positive.
			if ((width > 0 && height > 0) || depth > 0)
			{
				if (width > 0 && height > 0)
				{
					// The bounding box and a fresh content stream are set only for a positive
					// size. Replacing InternalStream starts the content over before
					// WritePageTransform writes the transform for this size.
					PdfCosArray bbox = new PdfCosArray(new double[] { 0, 0, width, height });
					contentStreamContainer[PdfNames.BBox] = bbox;

					Graphics.ContentStream.InternalStream = new PdfBlockStream();
					ContentStreamWriter.WritePageTransform(Graphics.ContentStream.InternalStream, 0, 0, width, height, 0);
				}

				PdfGraphics graphics = Graphics;
				// Without a viewBox, children draw directly into this form and measure percentages
				// against width by height.
				PdfSize size = new PdfSize(width, height);

				// With a usable viewBox, drawing goes into a nested form sized to the viewBox
				// extent and drawn at the origin under a uniform scale. Children then draw into
				// that form's graphics and measure percentages against the viewBox size.
				if ((x2 - x1) > 0 && (y2 - y1) > 0)
				{
					// The smaller ratio keeps the whole viewBox inside the viewport: a 200x50
					// viewBox in a 100x100 viewport scales by min(0.5, 2) = 0.5.
					double scale = Math.Min(width / (x2 - x1), height / (y2 - y1));
					Graphics.ScaleTransform(scale, scale);
					PdfFormXObject xObject = new PdfFormXObject(x2 - x1, y2 - y1);
					Graphics.DrawFormXObject(xObject, 0, 0, xObject.Width, xObject.Height);
					graphics = xObject.Graphics;
					size = new PdfSize(xObject.Width, xObject.Height);
				}

				for (int n = 0; n < node.ChildNodes.Count; n++)
				{
					ProcessElement(graphics, node.ChildNodes[n], size);
				}
			}
		}

		private void ProcessElement(PdfGraphics graphics, XmlNode node, PdfSize viewSize)
		{
			// Character data between elements is not drawn here; text content is read from the
			// text element's children by Data_Text.
			if (node.Type == XmlNodeType.Text)
			{
				return;
			}

			// Definitions and clip paths are drawn only when referenced, through use or a
			// clip-path attribute.
			if (node.Name.Value == "defs" || node.Name.Value == "clipPath")
			{
				return;
			}

			if (node.Name.Value == "use")
			{
				// The referenced definition is processed in place of the use element, so the use
				// element's own attributes are not read here. An unresolved reference yields null
				// and nothing is drawn.
				node = node.FindDefinition(cache.GetName("xlink:href"));
			}

			if (node != null)
			{
				// Order matters. Begin sets state and clipping, Data draws and may return a new
				// view size, children inherit that state and size, and End pops whatever Begin
				// pushed.
				BeginProcessElement(graphics, node);
				viewSize = ProcessElementData(graphics, node, viewSize);
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					ProcessElement(graphics, node.ChildNodes[i], viewSize);
				}
				EndProcessElement(graphics, node);
			}
		}

		/// <summary>
		/// Dispatches on the local name. Unlisted elements get no state change, and ProcessElement
		/// still visits their children.
		/// </summary>
		private void BeginProcessElement(PdfGraphics graphics, XmlNode node)
		{
			switch (node.Name.LocalName)
			{
				case "g":
					Begin_G(graphics, node);
					break;
				case "polygon":
				case "polyline":
					Begin_Polygon_Polyline(graphics, node);
					break;
				case "rect":
					Begin_Rect(graphics, node);
					break;
				case "svg":
					Begin_Svg(graphics, node);
					break;
				case "ellipse":
					Begin_Ellipse(graphics, node);
					break;
				case "circle":
					Begin_Circle(graphics, node);
					break;
				case "line":
					Begin_Line(graphics, node);
					break;
				case "path":
					Begin_Path(graphics, node);
					break;
				case "image":
					Begin_Image(graphics, node);
					break;
				case "text":
					Begin_Text(graphics, node);
					break;
			}
		}

		/// <summary>
		/// Only a nested svg changes the view size, so percentages in its children are taken
		/// against its width and height.
		/// </summary>
		private PdfSize ProcessElementData(PdfGraphics graphics, XmlNode node, PdfSize viewSize)
		{
			switch (node.Name.LocalName)
			{
				case "rect":
					Data_Rect(graphics, node, viewSize);
					break;
				case "svg":
					viewSize = Data_Svg(graphics, node);
					break;
				case "ellipse":
					Data_Ellipse(graphics, node);
					break;
				case "circle":
					Data_Circle(graphics, node);
					break;
				case "line":
					Data_Line(graphics, node);
					break;
				case "polyline":
					Data_Polygon_Polyline(graphics, node, false);
					break;
				case "polygon":
					Data_Polygon_Polyline(graphics, node, true);
					break;
				case "path":
					Data_Path(graphics, node);
					break;
				case "image":
					Data_Image(graphics, node);
					break;
				case "text":
					Data_Text(graphics, node, viewSize);
					break;
			}
			return viewSize;
		}

		/// <summary>
		/// Must mirror BeginProcessElement. g and svg always restore; the other elements restore
		/// only if BeginElement saved.
		/// </summary>
		private void EndProcessElement(PdfGraphics graphics, XmlNode node)
		{
			switch (node.Name.LocalName)
			{
				case "g":
					End_G(graphics, node);
					break;
				case "polyline":
				case "polygon":
					End_Polygon_Polyline(graphics, node);
					break;
				case "rect":
					End_Rect(graphics, node);
					break;
				case "svg":
					End_Svg(graphics, node);
					break;
				case "ellipse":
					End_Ellipse(graphics, node);
					break;
				case "circle":
					End_Circle(graphics, node);
					break;
				case "line":
					End_Line(graphics, node);
					break;
				case "path":
					End_Path(graphics, node);
					break;
				case "image":
					End_Image(graphics, node);
					break;
				case "text":
					End_Text(graphics, node);
					break;
			}
		}

		/// <summary>
		/// A group always pushes a state, so its transform and clip stay limited to its subtree;
		/// End_G pops it.
		/// </summary>
		private void Begin_G(PdfGraphics graphics, XmlNode node)
		{
			graphics.SaveGraphicsState();

			PdfMatrix transform = node.GetTransform(cache.GetName("transform"));
			if (transform != null)
			{
				graphics.MultiplyTransform(transform.M11, transform.M12, transform.M21, transform.M22, transform.TX, transform.TY);
			}

			XmlNode clipPathContainer = node.FindClipPath(cache.GetName("clip-path"));
			if (clipPathContainer != null)
			{
				SetClip(graphics, node, clipPathContainer);
			}
		}

		private void End_G(PdfGraphics graphics, XmlNode node)
		{
			graphics.RestoreGraphicsState();
		}

		/// <summary>
		/// Saves unconditionally because Data_Svg later sets a clip and transforms that End_Svg
		/// must undo.
		/// </summary>
		private void Begin_Svg(PdfGraphics graphics, XmlNode node)
		{
			graphics.SaveGraphicsState();

			XmlNode clipPathContainer = node.FindClipPath(cache.GetName("clip-path"));
			if (clipPathContainer != null)
			{
				SetClip(graphics, node, clipPathContainer);
			}
		}

		/// <summary>
		/// Clips to the nested viewport and maps its viewBox into it. Example: width 200, height
		/// 100, viewBox 0 0 100 100 and xMidYMid meet give rectRatio 1, which is not above
		/// viewportRatio 2. So scale = min(2, 1) = 1 and the content shifts right by (200-100)/2 =
		/// 50. With slice, scale = max(2, 1) = 2 and the vertical shift is (100-200)/2 = -50.
		/// </summary>
		private PdfSize Data_Svg(PdfGraphics graphics, XmlNode node)
		{
			// get width and height attributes and set new clipping area
			double width = node.GetLength(cache.GetName("width"), 0);
			// A missing width or height gives 0, which makes the clip rectangle empty.
			double height = node.GetLength(cache.GetName("height"), 0);
			PdfPath clipPath = new PdfPath();
			clipPath.AddRectangle(0, 0, width, height);
			graphics.SetClip(clipPath);

			// check viewBox attribute
			string viewBoxString = "";
			bool exists = node.Attributes.TryGetValue(cache.GetName("viewBox"), out viewBoxString);

			if (viewBoxString != null)
			{
				string[] tokens = viewBoxString.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
				// A viewBox with fewer than four tokens is ignored: the view size is just width by
				// height, with no scaling.
				if (tokens.Length < 4)
				{
					return new PdfSize(width, height);
				}
				double x1 = 0;
				bool ok1 = double.TryParse(tokens[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x1);
				double y1 = 0;
				bool ok2 = double.TryParse(tokens[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y1);
				double x2 = 0;
				bool ok3 = double.TryParse(tokens[2], NumberStyles.Float, CultureInfo.InvariantCulture, out x2);
				double y2 = 0;
				bool ok4 = double.TryParse(tokens[3], NumberStyles.Float, CultureInfo.InvariantCulture, out y2);

				// An empty or inverted viewBox gives no scaling at all.
				if ((x2 - x1) > 0 && (y2 - y1) > 0)
				{
					double rectWidth = (x2 - x1);
					double rectHeight = (y2 - y1);

					// apply default values and override them by specified values
					bool useDefaultScaling = true;
					string aspectRatioString = "";
					bool existsAspAttr = node.Attributes.TryGetValue(cache.GetName("preserveAspectRatio"), out aspectRatioString);
					if (aspectRatioString != null)
					{
						// Tokens are split on single spaces only. With three tokens the first is
						// taken as defer and skipped. Two tokens are either defer plus an
						// alignment, or an alignment plus meet or slice.
						string[] aspectRatioTokens = aspectRatioString.Split(new char[] { ' ' });
						string alignment = "none";
						string meetOrSlice = "meet";
						if (aspectRatioTokens.Length >= 3)
						{
							alignment = aspectRatioTokens[1].Trim();
							meetOrSlice = aspectRatioTokens[2].Trim();
						}
						else if (aspectRatioTokens.Length == 2)
						{
							if (aspectRatioTokens[0].Trim() == "defer")
							{
								alignment = aspectRatioTokens[1].Trim();
							}
							else
							{
								alignment = aspectRatioTokens[0].Trim();
								meetOrSlice = aspectRatioTokens[1].Trim();
							}
						}
						else if (aspectRatioTokens.Length == 1)
						{
							alignment = aspectRatioTokens[0].Trim();
						}

						// none and an empty alignment keep the default, non-uniform scaling below.
						if (alignment != "none")
						{
							if (alignment != "")
							{

								useDefaultScaling = false;
								// compute actual area of viewport
								double viewportRatio = width / height;
								double rectRatio = rectWidth / rectHeight;
								double defWidthScaling = width / rectWidth;
								double defHeightScaling = height / rectHeight;

								// The viewBox is proportionally wider than the viewport. Under
								// meet the width limits the scale and vertical room may be left;
								// under slice the height limits it and the content overflows
								// horizontally.
								if (rectRatio > viewportRatio)
								{
									if (meetOrSlice == "meet")
									{
										double scale = Math.Min(defWidthScaling, defHeightScaling);

										// rect width is fixed to viewport width
										// formular: top = top + (viewport_height  - drawing_height * scale)/2. , if alignment = YMid
										//			 top = top + (viewport_height  - drawing_height * scale), if alignment = YMax
										if (alignment == "xMinYMin" || alignment == "xMidYMin" || alignment == "xMaxYMin")
										{
											// top = 0
										}
										else if (alignment == "xMinYMid" || alignment == "xMidYMid" || alignment == "xMaxYMid")
										{
											graphics.TranslateTransform(0, (height - scale * rectHeight) / 2);
										}
										else if (alignment == "xMinYMax" || alignment == "xMidYMax" || alignment == "xMaxYMax")
										{
											graphics.TranslateTransform(0, height - scale * rectHeight);
										}
										graphics.ScaleTransform(scale, scale);
									}
									else
									{
										// rect height is fixed to viewport height
										// formular: lef = lef + (viewport_width  - drawing_width * scale)/2. , if alignment = XMid
										//			 lef = lef + (viewport_width  - drawing_width * scale), if alignment = XMax
										double scale = Math.Max(defWidthScaling, defHeightScaling);
										if (alignment == "xMinYMin" || alignment == "xMinYMid" || alignment == "xMinYMax")
										{
											// lef = 0
										}
										else if (alignment == "xMidYMin" || alignment == "xMidYMid" || alignment == "xMidYMax")
										{
											graphics.TranslateTransform((width - scale * rectWidth) / 2, 0);
										}
										else if (alignment == "xMaxYMin" || alignment == "xMaxYMid" || alignment == "xMaxYMax")
										{
											graphics.TranslateTransform(width - scale * rectWidth, 0);
										}
										graphics.ScaleTransform(scale, scale);
									}
								}
								else
								{
									// The viewBox is proportionally taller or equal, so the roles
									// swap: meet leaves horizontal room and slice overflows
									// vertically.
									if (meetOrSlice == "meet")
									{
										double scale = Math.Min(defWidthScaling, defHeightScaling);

										// rect height is fixed to viewport height
										// formular: lef = lef + (viewport_width  - drawing_width * scale)/2. , if alignment = XMid
										//			 lef = lef + (viewport_width  - drawing_width * scale), if alignment = XMax
										if (alignment == "xMinYMin" || alignment == "xMinYMid" || alignment == "xMinYMax")
										{
											// lef = 0
										}
										else if (alignment == "xMidYMin" || alignment == "xMidYMid" || alignment == "xMidYMax")
										{
											graphics.TranslateTransform((width - scale * rectWidth) / 2, 0);
										}
										else if (alignment == "xMaxYMin" || alignment == "xMaxYMid" || alignment == "xMaxYMax")
										{
											graphics.TranslateTransform(width - scale * rectWidth, 0);
										}
										graphics.ScaleTransform(scale, scale);
									}
									else
									{
										// rect width is fixed to viewport width
										// formular: top = top + (viewport_height  - drawing_height * scale)/2. , if alignment = YMid
										//			 top = top + (viewport_height  - drawing_height * scale), if alignment = YMax
										double scale = Math.Max(defWidthScaling, defHeightScaling);
										if (alignment == "xMinYMin" || alignment == "xMidYMin" || alignment == "xMaxYMin")
										{
											// top = 0
										}
										else if (alignment == "xMinYMid" || alignment == "xMidYMid" || alignment == "xMaxYMid")
										{
											graphics.TranslateTransform(0, (height - scale * rectHeight) / 2);
										}
										else if (alignment == "xMinYMax" || alignment == "xMidYMax" || alignment == "xMaxYMax")
										{
											graphics.TranslateTransform(0, height - scale * rectHeight);
										}
										graphics.ScaleTransform(scale, scale);
									}
								}

							}
						}
					}

					// Default: each axis is scaled separately, stretching the viewBox to fill the
					// viewport.
					if (useDefaultScaling)
					{
						graphics.ScaleTransform(width / (x2 - x1), height / (y2 - y1));
					}
				}
			}

			// The viewport size, not the viewBox size, is returned for the children's percentages.
			return new PdfSize(width, height);
		}

		private void End_Svg(PdfGraphics graphics, XmlNode node)
		{
			graphics.RestoreGraphicsState();
		}

		private void Begin_Rect(PdfGraphics graphics, XmlNode node)
		{
			BeginElement(graphics, node);
		}

		/// <summary>
		/// Percent x and width are taken against viewSize.Width, and percent y and height against
		/// viewSize.Height; width 50% in a 300-wide view gives 150. rx and ry are not scaled this
		/// way.
		/// </summary>
		private void Data_Rect(PdfGraphics graphics, XmlNode node, PdfSize viewSize)
		{
			// get attributes
			bool unevaluatedX;
			double x = node.GetLength(cache.GetName("x"), 0, out unevaluatedX);
			if (unevaluatedX)
			{
				x = x * viewSize.Width / 100;
			}

			bool unevaluatedY;
			double y = node.GetLength(cache.GetName("y"), 0, out unevaluatedY);
			if (unevaluatedY)
			{
				y = y * viewSize.Height / 100;
			}

			bool unevaluatedWidth;
			double width = node.GetLength(cache.GetName("width"), 0, out unevaluatedWidth);
			if (unevaluatedWidth)
			{
				width = width * viewSize.Width / 100;
			}

			bool unevaluatedHeight;
			double height = node.GetLength(cache.GetName("height"), 0, out unevaluatedHeight);
			if (unevaluatedHeight)
			{
				height = height * viewSize.Height / 100;
			}

			double radiusX = node.GetLength(cache.GetName("rx"), 0);
			double radiusY = node.GetLength(cache.GetName("ry"), 0);

			PdfPen pen = null;
			PdfBrush brush = null;
			// GetPenAndBrush receives the rectangle's bounds along with the stroke and fill names;
			// it runs even when the rectangle is not drawn.
			node.GetPenAndBrush(cache.GetName("stroke"), cache.GetName("fill"), new PdfVisualRectangle(x, y, width, height), out pen, out brush);

			if (width > 0 && height > 0)
			{
				// A missing radius copies the other, and each radius is capped at half its side.
				// Example: a 40x10 rectangle with rx=8 gets ry=8, which is capped to 5, so
				// diameters 16 and 10 are passed.
				if (radiusX > 0 || radiusY > 0)
				{
					if (radiusX <= 0)
					{
						radiusX = radiusY;
					}

					if (radiusY <= 0)
					{
						radiusY = radiusX;
					}

					if (radiusX > width / 2)
					{
						radiusX = width / 2;
					}

					if (radiusY > height / 2)
					{
						radiusY = height / 2;
					}

					// DrawRoundRectangle takes corner diameters, hence the doubling.
					graphics.DrawRoundRectangle(pen, brush, x, y, width, height, radiusX * 2, radiusY * 2);
				}
				else
				{
					graphics.DrawRectangle(pen, brush, x, y, width, height);
				}
			}
		}

		private void End_Rect(PdfGraphics graphics, XmlNode node)
		{
			Restore(graphics, node);
		}

		/// <summary>
		/// Pops the graphics state only for nodes that BeginElement recorded, which keeps saves and
		/// restores balanced; elements without a transform or clip pushed nothing.
		/// </summary>
		private void Restore(PdfGraphics graphics, XmlNode node)
		{
			if (stack.ContainsKey(node))
			{
				graphics.RestoreGraphicsState();
				bool result = stack.Remove(node);
			}
		}

		private void Begin_Image(PdfGraphics graphics, XmlNode node)
		{
			BeginElement(graphics, node);
		}

		private void End_Image(PdfGraphics graphics, XmlNode node)
		{
			Restore(graphics, node);
		}

		/// <summary>
		/// Draws the image at the origin inside a clip of width by height, both defaulting to 1.
		/// The state is saved and restored here, inside any state BeginElement pushed. Without
		/// preserveAspectRatio, or with none, the image is stretched to exactly width by height.
		/// </summary>
		private void Data_Image(PdfGraphics graphics, XmlNode node)
		{
			// get width and height attributes and set new viewport
			double width = node.GetLength(cache.GetName("width"), 1);
			double height = node.GetLength(cache.GetName("height"), 1);

			double displayedWidth = width;
			double displayedHeight = height;

			graphics.SaveGraphicsState();
			PdfPath clipPath = new PdfPath();
			clipPath.AddRectangle(0, 0, width, height);
			graphics.SetClip(clipPath);

			// load image
			PdfImage image = node.LoadImage(cache.GetName("xlink:href"), directory);

			// A null image skips drawing, but the state saved above is still restored.
			if (image != null)
			{
				double actualWidth = image.Width;
				double actualHeight = image.Height;

				// check preserveAspectRatio atribute
				string aspectRatioString = null;
				bool exists = node.Attributes.TryGetValue(cache.GetName("preserveAspectRatio"), out aspectRatioString);

				// apply default values and override them by specified values
				if (aspectRatioString != null)
				{
					string[] aspectRatioTokens = aspectRatioString.Split(new char[] { ' ' });
					string alignment = "none";
					string meetOrSlice = "meet";
					if (aspectRatioTokens.Length >= 3)
					{
						alignment = aspectRatioTokens[1].Trim();
						meetOrSlice = aspectRatioTokens[2].Trim();
					}
					else if (aspectRatioTokens.Length == 2)
					{
						if (aspectRatioTokens[0].Trim() == "defer")
						{
							alignment = aspectRatioTokens[1].Trim();
						}
						else
						{
							alignment = aspectRatioTokens[0].Trim();
							meetOrSlice = aspectRatioTokens[1].Trim();
						}
					}
					else if (aspectRatioTokens.Length == 1)
					{
						alignment = aspectRatioTokens[0].Trim();
					}

					if (alignment != "none")
					{
						if (alignment != "")
						{
							// compute actual area of viewport
							double actualRatio = actualWidth / actualHeight;
							double viewportRatio = width / height;

							// meet fits the whole image. A 200x100 viewport with a 50x50 image has
							// viewportRatio 2 above actualRatio 1, so the image is shown 100x100
							// and xMid shifts it by (200-100)/2 = 50.
							if (meetOrSlice == "meet")
							{
								if (viewportRatio > actualRatio)
								{
									// change left
									displayedHeight = height;
									displayedWidth = displayedHeight * actualRatio;
									if (alignment == "xMinYMin" || alignment == "xMinYMid" || alignment == "xMinYMax")
									{
										// move destination rectangle left to 0 value
									}
									else if (alignment == "xMidYMin" || alignment == "xMidYMid" || alignment == "xMidYMax")
									{
										// move destination rectangle left to compensate difference between both images
										graphics.TranslateTransform((width - displayedWidth) / 2, 0);
									}
									else if (alignment == "xMaxYMin" || alignment == "xMaxYMid" || alignment == "xMaxYMax")
									{
										// move destination rectangle left to compensate difference between both images
										graphics.TranslateTransform(width - displayedWidth, 0);
									}
								}
								else
								{
									// change top
									displayedWidth = width;
									displayedHeight = displayedWidth / actualRatio;
									if (alignment == "xMinYMin" || alignment == "xMidYMin" || alignment == "xMaxYMin")
									{
										// move destination rectangle top to 0 value
									}
									else if (alignment == "xMinYMid" || alignment == "xMidYMid" || alignment == "xMaxYMid")
									{
										// move destination rectangle top to compensate difference between both images
										graphics.TranslateTransform(0, (height - displayedHeight) / 2);
									}
									else if (alignment == "xMinYMax" || alignment == "xMidYMax" || alignment == "xMaxYMax")
									{
										// move destination rectangle top to compensate difference between both images
										graphics.TranslateTransform(0, height - displayedHeight);
									}
								}
							}
							else
							{
								// slice covers the viewport and lets the clip cut the excess. A
								// 100x200 viewport with a square image has viewportRatio 0.5 below
								// 1, so the image is shown 200x200 and xMid shifts it by -50.
								if (viewportRatio < actualRatio)
								{
									// change left
									displayedHeight = height;
									displayedWidth = displayedHeight * actualRatio;
									if (alignment == "xMinYMin" || alignment == "xMinYMid" || alignment == "xMinYMax")
									{
										// move destination rectangle left to 0 value
									}
									else if (alignment == "xMidYMin" || alignment == "xMidYMid" || alignment == "xMidYMax")
									{
										// move destination rectangle left to compensate difference between both images
										graphics.TranslateTransform((width - displayedWidth) / 2, 0);
									}
									else if (alignment == "xMaxYMin" || alignment == "xMaxYMid" || alignment == "xMaxYMax")
									{
										// move destination rectangle left to compensate difference between both images
										graphics.TranslateTransform(width - displayedWidth, 0);
									}
								}
								else
								{
									// change top
									displayedWidth = width;
									displayedHeight = displayedWidth / actualRatio;
									if (alignment == "xMinYMin" || alignment == "xMidYMin" || alignment == "xMaxYMin")
									{
										// move destination rectangle top to 0 value
									}
									else if (alignment == "xMinYMid" || alignment == "xMidYMid" || alignment == "xMaxYMid")
									{
										// move destination rectangle top to compensate difference between both images
										graphics.TranslateTransform(0, (height - displayedHeight) / 2);
									}
									else if (alignment == "xMinYMax" || alignment == "xMidYMax" || alignment == "xMaxYMax")
									{
										// move destination rectangle top to compensate difference between both images
										graphics.TranslateTransform(0, height - displayedHeight);
									}
								}
							}
						}
					}
				}

				PdfSize sizeRect = graphics.DrawImage(image, 0, 0, displayedWidth, displayedHeight);
			}
			graphics.RestoreGraphicsState();
		}

		private void Begin_Line(PdfGraphics graphics, XmlNode node)
		{
			BeginElement(graphics, node);
		}

		/// <summary>
		/// A line uses only the pen; the brush from GetPenAndBrush is not used. The bounds use min
		/// and max, so reversed endpoints still give a non-negative rectangle.
		/// </summary>
		private void Data_Line(PdfGraphics graphics, XmlNode node)
		{
			double x1 = node.GetLength(cache.GetName("x1"), 0);
			double y1 = node.GetLength(cache.GetName("y1"), 0);
			double x2 = node.GetLength(cache.GetName("x2"), 0);
			double y2 = node.GetLength(cache.GetName("y2"), 0);

			// For line visual bounds compute treat line as rectangle.
			double left = Math.Min(x1, x2);
			double right = Math.Max(x1, x2);
			double top = Math.Min(y1, y2);
			double bottom = Math.Max(y1, y2);
			PdfPen pen = null;
			PdfBrush brush = null;
			node.GetPenAndBrush(cache.GetName("stroke"), cache.GetName("fill"), new PdfVisualRectangle(left, top, right - left, bottom - top), out pen, out brush);
			graphics.DrawLine(pen, x1, y1, x2, y2);
		}

		private void End_Line(PdfGraphics graphics, XmlNode node)
		{
			Restore(graphics, node);
		}

		private void Begin_Ellipse(PdfGraphics graphics, XmlNode node)
		{
			BeginElement(graphics, node);
		}

		private void Data_Ellipse(PdfGraphics graphics, XmlNode node)
		{
			double cx = node.GetLength(cache.GetName("cx"), 0);
			double cy = node.GetLength(cache.GetName("cy"), 0);
			double rx = node.GetLength(cache.GetName("rx"), 0);
			double ry = node.GetLength(cache.GetName("ry"), 0);
			PdfPen pen = null;
			PdfBrush brush = null;
			node.GetPenAndBrush(cache.GetName("stroke"), cache.GetName("fill"), new PdfVisualRectangle(cx - rx, cy - ry, 2 * rx, 2 * ry), out pen, out brush);
			// Only rx is checked, so an ellipse with positive rx and zero ry is still passed to
			// DrawEllipse.
			if (rx > 0)
			{
				graphics.DrawEllipse(pen, brush, cx - rx, cy - ry, 2 * rx, 2 * ry);
			}
		}

		private void End_Ellipse(PdfGraphics graphics, XmlNode node)
		{
			Restore(graphics, node);
		}

		private void Begin_Path(PdfGraphics graphics, XmlNode node)
		{
			BeginElement(graphics, node);
		}

		/// <summary>
		/// Opacities come from style values. A percent value is divided by 100, so 50% gives 0.5,
		/// while a plain number such as 0.4 is used as is; a missing value means 1.
		/// </summary>
		private void Data_Path(PdfGraphics graphics, XmlNode node)
		{
			string strokeOpacityString = node.GetStyleValue(cache.GetName("stroke-opacity"));
			double strokeOpacity = 1;
			bool strokeOpacityPercent;
			if (strokeOpacityString.Length > 0)
			{
				strokeOpacityPercent = false;
				strokeOpacity = strokeOpacityString.ParseLength(strokeOpacity, out strokeOpacityPercent);
				if (strokeOpacityPercent)
				{
					strokeOpacity /= 100;
				}
			}

			string fillOpacityString = node.GetStyleValue(cache.GetName("fill-opacity"));
			double fillOpacity = 1;
			bool fillOpacityPercent;
			if (fillOpacityString.Length > 0)
			{
				fillOpacityPercent = false;
				fillOpacity = fillOpacityString.ParseLength(fillOpacity, out fillOpacityPercent);
				if (fillOpacityPercent)
				{
					fillOpacity /= 100;
				}
			}

			// An extended graphics state is created only when an opacity is below 1. It is pushed
			// and popped around this one DrawPath call, so it does not reach later siblings.
			PdfExtendedGraphicState graphicState = null;
			if (strokeOpacity < 1 || fillOpacity < 1)
			{
				graphicState = new PdfExtendedGraphicState();
				graphicState.StrokeAlpha = strokeOpacity;
				graphicState.FillAlpha = fillOpacity;
			}

			string pathData = "";
			if (node.Attributes.ContainsKey(cache.GetName("d")))
			{
				pathData = node.Attributes[cache.GetName("d")];
			}

			// Without d nothing is drawn, and the opacities already parsed are discarded.
			if (pathData.Length == 0)
			{
				return;
			}

			PdfPath path = new PdfPath();
			ParsePathData(path, pathData);
			PdfPen pen = null;
			PdfBrush brush = null;
			// path.AllocateCommand is passed where other shapes pass their bounding rectangle.
			node.GetPenAndBrush(cache.GetName("stroke"), cache.GetName("fill"), path.AllocateCommand, out pen, out brush);

			if (graphicState != null)
			{
				graphics.SaveGraphicsState();
				graphics.SetExtendedGraphicState(graphicState);
			}

			graphics.DrawPath(pen, brush, path);

			if (graphicState != null)
			{
				graphics.RestoreGraphicsState();
			}
		}

		private void End_Path(PdfGraphics graphics, XmlNode xmlNode)
		{
			Restore(graphics, xmlNode);
		}

		/// <summary>
		/// Scans the path string one character at a time, building each number digit by digit in
		/// tempValue with sign, div and exp, and storing finished numbers in data. A command letter
		/// flushes the pending number and sends the numbers collected since the previous letter to
		/// EvaluateLine under that letter. So the numbers after a letter are drawn only when the
		/// next letter, a Z or the end of the string arrives.
		/// </summary>
		private void ParsePathData(PdfPath path, string d)
		{
			char previousToken = '\0';
			// Large starting buffer; EnsureDataCapacity doubles it when count reaches its length.
			double[] data = new double[0x10000];
			int count = 0;

			//local variables
			bool token = false;
			// token marks that digits were read for the current number. ePresent marks that an e
			// was read and exp holds the part before it. div is the power of ten dividing the
			// digits once a decimal point set divExists.
			bool ePresent = false;
			double tempValue = 0;
			double exp = 0;
			int sign = 1;
			double div = 1;
			bool divExists = false;

			// One character can pass through several of the checks below in turn; each check tests
			// its own character.
			for (int i = 0; i < d.Length; i++)
			{
				// each character stores at most one value, so one free slot is enough
				EnsureDataCapacity(ref data, count);

				if (d[i] == 'M' || d[i] == 'm'
					|| d[i] == 'L' || d[i] == 'l'
					|| d[i] == 'H' || d[i] == 'h'
					|| d[i] == 'V' || d[i] == 'v'
					|| d[i] == 'C' || d[i] == 'c'
					|| d[i] == 'S' || d[i] == 's'
					|| d[i] == 'Q' || d[i] == 'q'
					|| d[i] == 'T' || d[i] == 't'
					|| d[i] == 'A' || d[i] == 'a')
				{

					if (token)
					{
						// Finishes a number. 1.25 is read as 125 with div 100, giving 1.25. With
						// an exponent, exp holds the mantissa and tempValue the exponent, so 1.5e2
						// gives 1.5 * 10^2 = 150.
						tempValue = sign * tempValue / div;
						if (ePresent)
						{
							tempValue = exp * Math.Pow(10, tempValue);
						}
						data[count++] = tempValue;
						tempValue = 0;
						sign = 1;
						div = 1;
						divExists = false;
					}
					token = false;
					ePresent = false;

					// call built-in path function
					EvaluateLine(path, previousToken, data, count);
					previousToken = d[i];
					count = 0;
				}

				// Z flushes and draws the pending group, then closes the subpath. previousToken
				// becomes '\0', which EvaluateLine ignores, so numbers after Z without a new
				// letter are dropped.
				if (d[i] == 'Z' || d[i] == 'z')
				{
					if (token)
					{
						tempValue = sign * tempValue / div;
						if (ePresent)
						{
							tempValue = exp * Math.Pow(10, tempValue);
						}
						data[count++] = tempValue;
						tempValue = 0;
						sign = 1;
						div = 1;
						divExists = false;
					}
					token = false;
					ePresent = false;

					// call built-in path function
					EvaluateLine(path, previousToken, data, count);
					count = 0;
					previousToken = '\0';
					path.CloseSubpath();
				}

				// Separators only finish the current number; several in a row add nothing, because
				// token is false after the first.
				if (d[i] == ' ' || d[i] == ',' || d[i] == '\t' || d[i] == '\n' || d[i] == '\r')
				{
					if (token)
					{
						tempValue = sign * tempValue / div;
						if (ePresent)
						{
							tempValue = exp * Math.Pow(10, tempValue);
						}
						data[count++] = tempValue;
						tempValue = 0;
						sign = 1;
						div = 1;
						divExists = false;
					}
					token = false;
					ePresent = false;
				}

				// Each digit after a decimal point also multiplies div by 10, adding one decimal
				// place.
				if (d[i] >= 0x30 && d[i] <= 0x39)
				{
					token = true;
					tempValue = tempValue * 10 + (d[i] - 0x30);
					if (divExists)
					{
						div = div * 10;
					}
				}

				// A minus either starts a new negative number or, after e, makes the exponent
				// negative. 10-5 gives 10 and -5, while 1e-2 keeps ePresent, skips the push and
				// yields 1 * 10^-2 = 0.01.
				if (d[i] == '-')
				{
					// push already computed number before minus token
					if (token && !ePresent)
					{
						data[count++] = sign * tempValue / div;
						tempValue = 0;
						sign = 1;
						div = 1;
						divExists = false;
					}
					token = false;
					sign = -1;
				}

				// Only a lowercase e is an exponent marker here. The digits read so far become the
				// mantissa in exp, and reading continues with the exponent.
				if (d[i] == 'e')
				{
					if (token)
					{
						exp = sign * tempValue / div;
						tempValue = 0;
						sign = 1;
						div = 1;
						divExists = false;
					}
					token = false;
					ePresent = true;
				}

				// A second decimal point ends the number and starts another: 0.5.5 gives 0.5 and
				// then 0.5.
				if (d[i] == '.')
				{
					// push already computed number as delimiter exists
					if (token && !ePresent && divExists)
					{
						data[count++] = sign * tempValue / div;
						tempValue = 0;
						sign = 1;
						div = 1;
					}
					divExists = true;
					token = false;
				}
			}
			// The last number and group have no terminating character, so they are flushed after
			// the loop.
			EnsureDataCapacity(ref data, count);
			if (token)
			{
				tempValue = sign * tempValue / div;
				if (ePresent)
				{
					tempValue = exp * Math.Pow(10, tempValue);
				}
				data[count++] = tempValue;
				tempValue = 0;
				sign = 1;
				div = 1;
				divExists = false;
			}

			// A string ending in Z has count 0 here, so its last group is not evaluated twice.
			if (count > 0)
			{
				EvaluateLine(path, previousToken, data, count);
			}
		}

		/// <summary>
		/// Doubles the buffer once count has reached its length, so data[count] is writable after
		/// the call.
		/// </summary>
		private static void EnsureDataCapacity(ref double[] data, int count)
		{
			if (count >= data.Length)
			{
				Array.Resize(ref data, data.Length * 2);
			}
		}

		/// <summary>
		/// Turns one command letter and its collected numbers into PdfPath calls. Numbers are
		/// consumed in whole groups per command and a trailing partial group is ignored, so L with
		/// 5 numbers draws two lines. Uppercase letters go through AddLineTo, AddBezierTo,
		/// StartSubpath and QuadraticCurveTo; lowercase letters go through the path methods named
		/// in their cases.
		/// </summary>
		private void EvaluateLine(PdfPath path, char token, double[] data, int count)
		{

			switch (token)
			{
				case 'A':
				case 'a':
					{
						// draw arc
						double[] point1 = null;
						double[] point2 = null;
						PdfPoint newPoint = null;

						// Each arc takes seven numbers: rx, ry, rotation, large-arc flag, sweep
						// flag, x and y. Any nonzero flag counts as true.
						for (int i = 0; i < (count / 7); i++)
						{
							double radius_x = data[i * 7 + 0];
							double radius_y = data[i * 7 + 1];
							double rotation = data[i * 7 + 2];
							bool isLargeArc = data[i * 7 + 3] != 0;
							bool sweepFlag = data[i * 7 + 4] != 0;
							double x = data[i * 7 + 5];
							double y = data[i * 7 + 6];

							// A zero radius draws a straight line to x, y as given, without adding
							// the current point even for a.
							if (radius_x == 0 || radius_y == 0)
							{
								path.AddLineTo(x, y);
							}
							else
							{
								newPoint = new PdfPoint(x, y);

								// For a, only the end point is relative; radii and rotation are
								// used as given.
								if (token == 'a')
								{
									newPoint.X += path.CurrentPoint.X;
									newPoint.Y += path.CurrentPoint.Y;
								}

								// Center parameters come from the current point and the absolute
								// end point. Entries 0 to 5 of the result feed the Bezier
								// conversion below, with the two angles negated.
								point1 = SvgUtility.ArcCenterParameters(path.CurrentPoint, newPoint, radius_x, radius_y, rotation, isLargeArc, sweepFlag);

								double cx = point1[0];
								double cy = point1[1];
								double px = point1[2];
								double py = point1[3];
								double r1 = px - cx;
								double r2 = py - cy;
								double r1x = cx * 2;
								double r2y = cy * 2;

								double alpha1 = -point1[4];
								double alpha2 = -point1[5];

								point2 = ContentStreamWriter.EllipticalArcToBeziers(r1, r2, r1x, r2y, alpha1, alpha2);

								// Together the three matrices rotate the generated points by
								// rotation around (px, py): move that point to the origin, rotate,
								// then move back.
								PdfMatrix m0 = new PdfMatrix();

								m0.Translate(-px, -py);
								m0.TransformPoints(point2);

								PdfMatrix m1 = new PdfMatrix();

								m1.Rotate(rotation);
								m1.TransformPoints(point2);

								PdfMatrix m2 = new PdfMatrix();

								m2.Translate(px, py);
								m2.TransformPoints(point2);

								// The result is read in groups of eight: a start point reached
								// with a line, then two control points and an end point for one
								// Bezier segment.
								for (int n = 0; n < point2.Length; n += 8)
								{
									path.AddLineTo(point2[n], point2[n + 1]);
									path.AddBezierTo(point2[n + 2], point2[n + 3], point2[n + 4], point2[n + 5], point2[n + 6], point2[n + 7]);
								}
							}
						}
						break;
					}

				// Absolute cubic: six numbers per curve, the two control points and then the end
				// point.
				case 'C':
					{
						// draw curve
						for (int i = 0; i < count - 5; i += 6)
						{
							path.AddBezierTo(data[i + 0], data[i + 1], data[i + 2], data[i + 3], data[i + 4], data[i + 5]);
						}
						break;
					}

				// Relative cubic: the six numbers go to ResolveMemory as given.
				case 'c':
					{
						// draw relative curve
						for (int i = 0; i < count - 5; i += 6)
						{
							path.ResolveMemory(data[i + 0], data[i + 1], data[i + 2], data[i + 3], data[i + 4], data[i + 5]);
						}
						break;
					}

				case 'L':
					{
						// draw straight line
						for (int i = 0; i < count - 1; i += 2)
						{
							path.AddLineTo(data[i + 0], data[i + 1]);
						}
						break;
					}

				case 'l':
					{
						// draw relative straight line
						for (int i = 0; i < count - 1; i += 2)
						{
							path.RemoveConfig(data[i + 0], data[i + 1]);
						}
						break;
					}

				// H keeps the current y and V keeps the current x, drawing one line per number.
				case 'H':
					{
						// draw horizontal line
						for (int i = 0; i < count; i++)
						{
							path.AddLineTo(data[i], path.CurrentPoint.Y);
						}
						break;
					}

				case 'h':
					{
						// draw relative horizontal line
						for (int i = 0; i < count; i++)
						{
							path.RemoveConfig(data[i], 0);
						}
						break;
					}

				case 'V':
					{
						// draw vertical line
						for (int i = 0; i < count; i++)
						{
							path.AddLineTo(path.CurrentPoint.X, data[i]);
						}
						break;
					}

				case 'v':
					{
						// draw relative vertical line
						for (int i = 0; i < count; i++)
						{
							path.RemoveConfig(0, data[i]);
						}
						break;
					}

				case 'M':
					{
						// This loop runs at most once because i jumps by count. The first pair
						// starts a subpath, and the next loop draws every later pair as a line.
						for (int i = 0; i < count - 1; i += count)
						{
							path.StartSubpath(data[i + 0], data[i + 1]);
						}

						for (int i = 2; i < count - 1; i += 2)
						{
							path.AddLineTo(data[i + 0], data[i + 1]);
						}

						break;
					}

				// Same split as M, with HideOptions for the first pair and RemoveConfig for the
				// rest; l uses the same RemoveConfig call.
				case 'm':
					{
						for (int i = 0; i < count - 1; i += count)
						{
							path.HideOptions(data[i + 0], data[i + 1]);
						}

						for (int i = 2; i < count - 1; i += 2)
						{
							path.RemoveConfig(data[i + 0], data[i + 1]);
						}

						break;
					}

				// Quadratic: four numbers per curve, the control point and then the end point.
				case 'Q':
					{
						for (int i = 0; i < count - 3; i += 4)
						{
							path.QuadraticCurveTo(data[i + 0], data[i + 1], data[i + 2], data[i + 3]);
						}
						break;
					}

				case 'q':
					{
						for (int i = 0; i < count - 3; i += 4)
						{
							path.Uncheck(data[i + 0], data[i + 1], data[i + 2], data[i + 3]);
						}
						break;
					}

				// T and t take pairs of numbers; S and s take groups of four.
				case 'T':
					{
						for (int i = 0; i < count - 1; i += 2)
						{
							path.ListDevice(data[i + 0], data[i + 1]);
						}
						break;
					}

				case 't':
					{
						for (int i = 0; i < count - 1; i += 2)
						{
							path.AttachStub(data[i + 0], data[i + 1]);
						}
						break;
					}

				case 'S':
					{
						for (int i = 0; i < count - 3; i += 4)
						{
							path.SortTextFile(data[i + 0], data[i + 1], data[i + 2], data[i + 3]);
						}
						break;
					}

				case 's':
					{
						for (int i = 0; i < count - 3; i += 4)
						{
							path.FreePlugin(data[i + 0], data[i + 1], data[i + 2], data[i + 3]);
						}
						break;
					}
			}//switch
		}

		private void Begin_Polygon_Polyline(PdfGraphics graphics, XmlNode node)
		{
			BeginElement(graphics, node);
		}

		/// <summary>
		/// Draws the points as one subpath. Numbers are separated by whitespace and/or a comma and
		/// taken as x, y pairs, as in "1,2 3,4".
		/// </summary>
		private void Data_Polygon_Polyline(PdfGraphics graphics, XmlNode node, bool closePath)
		{
			//string: Specify list of points. The coordinate values are in the user coordinate system. 
			//Attribute points is required and specify the list of points. 
			//The list of points is defined as any number of pairs of X, Y user-space coordinates,
			//separated by optional whitespace and/or a comma.
			PdfPath path = new PdfPath();
			string pointsString = "";
			if (node.Attributes.ContainsKey(cache.GetName("points")))
			{
				pointsString = node.Attributes[cache.GetName("points")];
			}
			// Whitespace and commas are all separators and empty tokens are dropped, so "1,2 3,4"
			// and "1 2,3 4" both give (1,2) and (3,4).
			string[] tokens = pointsString.Split(new char[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			bool first = true;
			for (int i = 0; i < tokens.Length; i += 2)
			{
				double x = 0;
				bool ok1 = double.TryParse(tokens[i], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
				double y = 0;
				// A last number without a partner gives y = 0, and a value that cannot be parsed gives 0.
				if (i + 1 < tokens.Length)
				{
					bool ok2 = double.TryParse(tokens[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
				}

				if (first)
				{
					path.StartSubpath(x, y);
					first = false;
				}
				else
				{
					path.AddLineTo(x, y);
				}
			}
			// Only polygon closes the subpath; polyline stays open. An empty points list still
			// reaches DrawPath with an empty path.
			if (closePath)
			{
				path.CloseSubpath();
			}
			PdfPen pen = null;
			PdfBrush brush = null;
			node.GetPenAndBrush(cache.GetName("stroke"), cache.GetName("fill"), path.AllocateCommand, out pen, out brush);
			graphics.DrawPath(pen, brush, path);
		}

		private void End_Polygon_Polyline(PdfGraphics graphics, XmlNode node)
		{
			Restore(graphics, node);
		}

		private void Begin_Circle(PdfGraphics graphics, XmlNode node)
		{
			BeginElement(graphics, node);
		}

		/// <summary>
		/// Drawn only for a positive r; the bounding square is the same rectangle DrawEllipse
		/// receives.
		/// </summary>
		private void Data_Circle(PdfGraphics graphics, XmlNode node)
		{
			double cx = node.GetLength(cache.GetName("cx"), 0);
			double cy = node.GetLength(cache.GetName("cy"), 0);
			double r = node.GetLength(cache.GetName("r"), 0);
			PdfPen pen = null;
			PdfBrush brush = null;
			node.GetPenAndBrush(cache.GetName("stroke"), cache.GetName("fill"), new PdfVisualRectangle(cx - r, cy - r, 2 * r, 2 * r), out pen, out brush);
			if (r > 0)
			{
				graphics.DrawEllipse(pen, brush, cx - r, cy - r, 2 * r, 2 * r);
			}
		}

		private void End_Circle(PdfGraphics graphics, XmlNode node)
		{
			Restore(graphics, node);
		}

		private void Begin_Text(PdfGraphics graphics, XmlNode node)
		{
			BeginElement(graphics, node);
		}

		/// <summary>
		/// x and y follow the same percentage rule as rect. Each child is drawn at the running
		/// position and the cursor moves by the width and dy it returns. With dx 0, two spans of
		/// widths 30 and 20 starting at x 10 are drawn at 10 and 40.
		/// </summary>
		private void Data_Text(PdfGraphics graphics, XmlNode node, PdfSize viewSize)
		{
			bool unevaluatedX;
			double x = node.GetLength(cache.GetName("x"), 0, out unevaluatedX);
			if (unevaluatedX)
			{
				x = x * viewSize.Width / 100;
			}

			bool unevaluatedY;
			double y = node.GetLength(cache.GetName("y"), 0, out unevaluatedY);
			if (unevaluatedY)
			{
				y = y * viewSize.Height / 100;
			}

			PdfSize spanSize = new PdfSize(0, 0);
			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				spanSize = DrawTextSpan(graphics, node.ChildNodes[i], x, y);
				x += spanSize.Width;
				y += spanSize.Height;
			}
		}

		/// <summary>
		/// Draws one child of a text element. The child's own x and y replace the inherited
		/// position, then dx and dy are added. The returned size is (dx plus the width of the
		/// content with a space, dy), and Data_Text adds it to its cursor. A span without a
		/// positive font-size draws nothing and returns (0, 0).
		/// </summary>
		private PdfSize DrawTextSpan(PdfGraphics graphics, XmlNode node, double x, double y)
		{
			PdfMatrix transform = node.GetTransform(cache.GetName("transform"));
			if (transform != null)
			{
				// A state is pushed only when a transform is found.
				graphics.SaveGraphicsState();
				graphics.MultiplyTransform(transform.M11, transform.M12, transform.M21, transform.M22, transform.TX, transform.TY);
			}

			PdfSize size = new PdfSize(0, 0);
			x = node.GetLength(cache.GetName("x"), x);
			y = node.GetLength(cache.GetName("y"), y);
			double dx = node.GetLength(cache.GetName("dx"), 0);
			double dy = node.GetLength(cache.GetName("dy"), 0);
			x = x + dx;
			y = y + dy;

			string prezentationAttr = node.GetStyleValue(cache.GetName("font-size"));
			double fontSize = 0;
			if (prezentationAttr.Length > 0)
			{
				fontSize = prezentationAttr.ParseLength(fontSize);
			}

			if (fontSize > 0)
			{
				// Left is used when text-anchor is missing or unknown.
				PdfStringHorizontalAlign xAlign = PdfStringHorizontalAlign.Left;
				prezentationAttr = node.GetStyleValue(cache.GetName("text-anchor"));
				switch (prezentationAttr)
				{
					case "start":
						xAlign = PdfStringHorizontalAlign.Left;
						break;
					case "middle":
						xAlign = PdfStringHorizontalAlign.Center;
						break;
					case "end":
						xAlign = PdfStringHorizontalAlign.Right;
						break;
				}

				// dominant-baseline takes precedence; alignment-baseline is read only when it is
				// empty. Unknown values keep Bottom.
				PdfStringVerticalAlign yAlign = PdfStringVerticalAlign.Bottom;
				prezentationAttr = node.GetStyleValue(cache.GetName("dominant-baseline"));
				if (prezentationAttr == "")
				{
					prezentationAttr = node.GetStyleValue(cache.GetName("alignment-baseline"));
				}
				switch (prezentationAttr)
				{
					case "baseline":
						yAlign = PdfStringVerticalAlign.Bottom;
						break;
					case "middle":
					case "central":
						yAlign = PdfStringVerticalAlign.Middle;
						break;
					case "hanging":
						yAlign = PdfStringVerticalAlign.Top;
						break;
				}

				PdfFont resolvedFont = regular;
				// resolve style
				string prezentationStyle = node.GetStyleValue(cache.GetName("font-style"));
				// Only bold, bolder and the weights 600, 700, 800 and 900 count as bold; any other
				// value, 500 included, does not.
				bool italicFlag = (prezentationStyle == "italic"
					|| prezentationStyle == "oblique");
				string prezentationWeight = node.GetStyleValue(cache.GetName("font-weight"));
				bool boldFlag = (prezentationWeight == "bold"
					|| prezentationWeight == "bolder"
					|| prezentationWeight == "600"
					|| prezentationWeight == "700"
					|| prezentationWeight == "800"
					|| prezentationWeight == "900");

				// resolve font based upon style and weight properties
				if (boldFlag && italicFlag)
				{
					resolvedFont = boldItalic;
				}
				else if (boldFlag)
				{
					resolvedFont = bold;
				}
				else if (italicFlag)
				{
					resolvedFont = italic;
				}

				// The default font objects are shared by every span, so the size is set for this
				// span and put back afterwards.
				double originalSize = resolvedFont.Size;
				resolvedFont.Size = fontSize;

				// add text decoration to the font
				prezentationAttr = node.GetStyleValue(cache.GetName("text-decoration"));
				switch (prezentationAttr)
				{
					case "underline":
						resolvedFont.Underline = true;
						break;

					case "line-through":
						resolvedFont.Strikethrough = true;
						break;
				}

				PdfPen pen = null;
				PdfBrush brush = null;
				// The bounds passed are the span's position, the content's width at this size, and
				// the font size as height.
				node.GetPenAndBrush(cache.GetName("stroke"), cache.GetName("fill"), new PdfVisualRectangle(x, y, resolvedFont.GetTextWidth(node.Content), fontSize), out pen, out brush);
				PdfStringLayoutOptions layout = new PdfStringLayoutOptions();
				layout.X = x;
				layout.Y = y;
				layout.HorizontalAlign = xAlign;
				layout.VerticalAlign = yAlign;
				PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions();
				appearance.Font = resolvedFont;
				appearance.Brush = brush;
				appearance.Pen = pen;

				// A space is appended to the drawn text, and the same string is measured, so
				// consecutive spans are separated by one space width.
				graphics.DrawString(node.Content + ' ', appearance, layout);

				double textWidthWithSpace = resolvedFont.GetTextWidth(node.Content + ' ');

				size.Width = dx + textWidthWithSpace;
				size.Height = dy;

				resolvedFont.Size = originalSize;
				// The decoration flags are set to false rather than to their earlier values, so
				// Underline or Strikethrough set on a default font does not survive a span that
				// uses that font.
				resolvedFont.Underline = false;
				resolvedFont.Strikethrough = false;
			}

			// restore
			if (node.Attributes.ContainsKey(cache.GetName("transform")))
			{
				graphics.RestoreGraphicsState();
			}

			return size;
		}

		private void End_Text(PdfGraphics graphics, XmlNode node)
		{
			Restore(graphics, node);
		}

		/// <summary>
		/// Saves state only when the element has a transform or a clip-path, and records the node
		/// so its End step calls Restore. The transform is applied before the clip, so the clip
		/// path lies in the transformed space.
		/// </summary>
		private void BeginElement(PdfGraphics graphics, XmlNode node)
		{
			PdfMatrix matrix = node.GetTransform(cache.GetName("transform"));
			XmlNode clipPathContainer = node.FindClipPath(cache.GetName("clip-path"));
			if (matrix != null || clipPathContainer != null)
			{
				graphics.SaveGraphicsState();
				stack[node] = true;
			}

			if (matrix != null)
			{
				graphics.MultiplyTransform(matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.TX, matrix.TY);
			}
			if (clipPathContainer != null)
			{
				SetClip(graphics, node, clipPathContainer);
			}
		}

		/// <summary>
		/// Combines every path and rect child of the clip container into one path; other child
		/// elements are ignored. Paths go through ParsePathData, and rects use the same radius
		/// rules as Data_Rect but without percentages.
		/// </summary>
		private void SetClip(PdfGraphics graphics, XmlNode node, XmlNode clipPathContainer)
		{
			XmlNode child = null;
			PdfPath path = new PdfPath();
			for (int i = 0; i < clipPathContainer.ChildNodes.Count; i++)
			{
				child = clipPathContainer.ChildNodes[i];

				if (child.Name.Value == "path")
				{
					string d = null;
					bool exists = child.Attributes.TryGetValue(cache.GetName("d"), out d);
					if (d != null)
					{
						ParsePathData(path, d);
					}
				}
				if (child.Name.Value == "rect")
				{
					double x = child.GetLength(cache.GetName("x"), 0);
					double y = child.GetLength(cache.GetName("y"), 0);
					double width = child.GetLength(cache.GetName("width"), 0);
					double height = child.GetLength(cache.GetName("height"), 0);
					double radiusX = child.GetLength(cache.GetName("rx"), 0);
					double radiusY = child.GetLength(cache.GetName("ry"), 0);

					if (width > 0 && height > 0)
					{
						if (radiusX > 0 || radiusY > 0)
						{
							if (radiusX <= 0)
							{
								radiusX = radiusY;
							}

							if (radiusY <= 0)
							{
								radiusY = radiusX;
							}

							if (radiusX > width / 2)
							{
								radiusX = width / 2;
							}

							if (radiusY > height / 2)
							{
								radiusY = height / 2;
							}

							path.AddRoundRectangle(x, y, width, height, radiusX * 2, radiusY * 2);
						}
						else
						{
							path.AddRectangle(x, y, width, height);
						}
					}
				}
			}
			// The container's clip-rule attribute takes precedence; otherwise the element's style
			// value is used. Any value other than evenodd means nonzero winding.
			string clipRule = null;
			bool exists2 = clipPathContainer.Attributes.TryGetValue(cache.GetName("clip-rule"), out clipRule);

			// If local clip-rule attribute does not exist use global clip rule
			if (clipRule == null)
			{
				clipRule = node.GetStyleValue(cache.GetName("clip-rule"));
			}

			graphics.SetClip(path, clipRule == "evenodd" ? PdfFillMode.EvenOdd : PdfFillMode.NonZeroWinding);
		}
		#endregion
	}
}
