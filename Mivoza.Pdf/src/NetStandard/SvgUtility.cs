/*
 * Converts SVG markup held in XmlNode trees into PDF drawing objects: pens, brushes, gradient
 * pattern colours, images, transform matrices and arc geometry. GetPenAndBrush is the main path
 * for paint. It reads each property through GetStyleValue, which merges attributes, inline style
 * and document CSS up the ancestor chain. It then sends plain values to ParseColor and
 * ParseLength, and "url(...)" values through GetGradientColor, FindGradient, the linear or radial
 * builders and CreateStopFunction. The Find* lookups resolve an id against the enclosing elements
 * and their defs, nearest level first. FindDefinition and FindGradient write attributes into the
 * definition nodes they return, so later reads of those shared nodes see the copied values.
 */
using System;
using System.Collections.Generic;

using Mivoza.Pdf.Core.Xml;

using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.PdfFunctions;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Holds no fields; the only state these helpers touch is the XmlNode tree passed in, which
	/// most of them read and a few write.
	/// </summary>
	internal static class SvgUtility
	{
		/// <summary>
		/// Resolves the id named by attributeName to an element inside a defs block of an ancestor,
		/// searching from the parent outward. It returns null when the attribute is absent or no id
		/// matches. On a match, it writes the referring node's mask and transform onto the
		/// definition it found.
		/// </summary>
		internal static XmlNode FindDefinition(this XmlNode node, XmlName attributeName)
		{
			XmlNode gradientNode = null;

			XmlName idAttName = new XmlName("id");
			string href = null;
			// Reads the node's own attribute only; unlike FindReferencedElement, it ignores inline
			// style, CSS and ancestors.
			if (node.Attributes.TryGetValue(attributeName, out href))
			{
				if (href.StartsWith("url("))
				{
					// Strips the "url(" prefix and the last character, e.g. "url(#grad1)" (11
					// chars) gives Substring(4, 6) = "#grad1", and the next step removes the '#'
					// to leave "grad1".
					href = href.Substring(4, href.Length - 5);
				}
				if (href.StartsWith("#"))
				{
					href = href.Substring(1);
				}

				// The search begins at the parent, so the node's own children are never searched,
				// and the first ancestor level that yields a match wins over higher ones.
				XmlNode rootNode = node.ParentNode;

				while (rootNode != null)
				{
					for (int i = 0; i < rootNode.ChildNodes.Count; i++)
					{
						// Only children of defs elements are compared here, and any element name
						// is accepted as long as its id matches.
						if (rootNode.ChildNodes[i].Name.Value == "defs")
						{
							XmlNode defsNode = rootNode.ChildNodes[i];

							for (int j = 0; j < defsNode.ChildNodes.Count; j++)
							{
								string id = null;
								if (defsNode.ChildNodes[j].Attributes.TryGetValue(idAttName, out id))
								{
									if (id == href)
									{
										gradientNode = defsNode.ChildNodes[j];
										// This break leaves only the defs loop; the scan of this
										// level continues, so a later defs with the same id at the
										// same level replaces this match.
										break;
									}
								}
							}
						}
					}
					if (gradientNode != null)
					{
						break;
					}

					rootNode = rootNode.ParentNode;
				}
			}

			XmlName maskAttName = new XmlName("mask");
			// The definition node itself is modified, so every other element referring to the same
			// id will also see this mask value afterwards.
			if (gradientNode != null && node.Attributes.ContainsKey(maskAttName))
			{
				gradientNode.Attributes[maskAttName] = node.Attributes[maskAttName];
			}
			XmlName transformAttName = new XmlName("transform");
			// Like mask, the transform is written onto the shared definition, overwriting any
			// transform it already had.
			if (gradientNode != null && node.Attributes.ContainsKey(transformAttName))
			{
				gradientNode.Attributes[transformAttName] = node.Attributes[transformAttName];
			}
			return gradientNode;
		}

		/// <summary>
		/// Finds an element named elementName whose id matches the reference in attributeName. At
		/// each ancestor level it checks that level's direct children and the children of its defs,
		/// and returns null if nothing matches.
		/// </summary>
		internal static XmlNode FindReferencedElement(this XmlNode node, XmlName attributeName, string elementName)
		{
			XmlNode groupNode = null;

			XmlName idAttName = new XmlName("id");

			// Goes through GetStyleValue, so the reference may come from an attribute, inline
			// style or CSS on this node or on any ancestor.
			string href = GetStyleValue(node, attributeName);
			if (!string.IsNullOrEmpty(href))
			{
				if (href.StartsWith("url("))
				{
					href = href.Substring(4, href.Length - 5);
				}
				if (href.StartsWith("#"))
				{
					href = href.Substring(1);
				}

				XmlNode rootNode = node.ParentNode;
				while (rootNode != null)
				{
					for (int i = 0; i < rootNode.ChildNodes.Count; i++)
					{
						// A direct child must have both the requested element name and the id;
						// other direct children with that id are ignored.
						if (rootNode.ChildNodes[i].Name.Value == elementName)
						{
							string id = null;
							if (rootNode.ChildNodes[i].Attributes.TryGetValue(idAttName, out id))
							{
								if (id == href)
								{
									groupNode = rootNode.ChildNodes[i];
									// Breaking here ends the scan of the whole level, so a
									// direct-child match found first is never replaced by one in a
									// later defs.
									break;
								}
							}
						}

						// A defs child is checked for both id and element name; the break inside
						// exits only the defs loop, so the level scan goes on.
						if (rootNode.ChildNodes[i].Name.Value == "defs")
						{
							XmlNode defsNode = rootNode.ChildNodes[i];
							for (int j = 0; j < defsNode.ChildNodes.Count; j++)
							{
								string id = null;
								if (defsNode.ChildNodes[j].Attributes.TryGetValue(idAttName, out id))
								{
									if (defsNode.ChildNodes[j].Name.Value == elementName)
									{
										if (id == href)
										{
											groupNode = defsNode.ChildNodes[j];
											break;
										}
									}
								}
							}
						}
					}

					// Stops at the nearest ancestor level that produced a match; otherwise it
					// climbs until ParentNode is null.
					if(groupNode != null)
					{
						break;
					}

					rootNode = rootNode.ParentNode;
				}
			}

			return groupNode;
		}

		/// <summary>
		/// Resolves a clip-path reference to a clipPath element, using the same level-by-level
		/// search as FindReferencedElement, but reading the node's own attribute directly instead
		/// of going through style lookup.
		/// </summary>
		internal static XmlNode FindClipPath(this XmlNode node, XmlName attributeName)
		{
			XmlNode clipPathNode = null;

			XmlName idAttName = new XmlName("id");
			string clipPathHref = null;
			// A missing attribute leaves clipPathNode null, so callers get null both for "no clip"
			// and for "clip id not found".
			if (node.Attributes.TryGetValue(attributeName, out clipPathHref))
			{
				if (clipPathHref.StartsWith("url("))
				{
					clipPathHref = clipPathHref.Substring(4, clipPathHref.Length - 5);
				}
				if (clipPathHref.StartsWith("#"))
				{
					clipPathHref = clipPathHref.Substring(1);
				}

				XmlNode rootNode = node.ParentNode;

				while (rootNode != null)
				{
					for (int i = 0; i < rootNode.ChildNodes.Count; i++)
					{
						if (rootNode.ChildNodes[i].Name.Value == "clipPath")
						{
							string id = null;
							if (rootNode.ChildNodes[i].Attributes.TryGetValue(idAttName, out id))
							{
								if (id == clipPathHref)
								{
									clipPathNode = rootNode.ChildNodes[i];
									break;
								}
							}
						}

						if (rootNode.ChildNodes[i].Name.Value == "defs")
						{
							XmlNode defsNode = rootNode.ChildNodes[i];
							for (int j = 0; j < defsNode.ChildNodes.Count; j++)
							{
								string id = null;
								if (defsNode.ChildNodes[j].Attributes.TryGetValue(idAttName, out id))
								{
									if (defsNode.ChildNodes[j].Name.Value == "clipPath")
									{
										if (id == clipPathHref)
										{
											clipPathNode = defsNode.ChildNodes[j];
											break;
										}
									}
								}
							}
						}
					}

					if (clipPathNode != null)
					{
						break;
					}

					rootNode = rootNode.ParentNode;
				}
			}

			return clipPathNode;
		}

		/// <summary>
		/// Builds a PNG or JPEG image from an href that is either a base64 data URI or a file path.
		/// It returns null for http references, unsupported types, missing files and paths outside
		/// basePath. After loading, it attaches a soft mask when a referenced mask element holds an
		/// 8-bit grayscale image.
		/// </summary>
		internal static PdfImage LoadImage(this XmlNode node, XmlName attributeName, string basePath)
		{
			PdfImage image = null;

			XmlName idAttName = new XmlName("id");
			string href = null;
			if (node.Attributes.TryGetValue(attributeName, out href))
			{
				// For "data:image/png;base64,AAAA", the prefix becomes "data:image/png;base64" and
				// everything after the first comma is decoded.
				if (href.StartsWith("data"))
				{
					int comaIndex = href.IndexOf(',');
					if (comaIndex != -1)
					{
						string prefix = href.Substring(0, comaIndex);
						string base64 = href.Substring(comaIndex + 1);
						// Data URIs without "base64" in the prefix are not decoded and leave image
						// null.
						if (prefix.IndexOf("base64") != -1)
						{
							Stream memStream = new MemoryStream(Convert.FromBase64String(base64));

							// Both media-type checks run; a prefix naming neither PNG nor JPEG
							// leaves image null even though the bytes were decoded.
							if (prefix.IndexOf("image/png") != -1)
							{
								image = new PdfPngImage(memStream);
							}
							if (prefix.IndexOf("image/jpg") != -1 || prefix.IndexOf("image/jpeg") != -1)
							{
								image = new PdfJpegImage(memStream);
							}
						}
					}
				}
				else if (!href.StartsWith("http"))
				{
					// Any href not starting with "http" is treated as a file path; without
					// basePath, it is used as is, and a relative path resolves against the
					// process's current directory.
					bool insideBase = true;
					if (basePath != null)
					{
						// Plain string concatenation, so basePath needs its trailing separator:
						// "assets/" + "a.png" gives "assets/a.png", but "assets" + "a.png" gives
						// "assetsa.png".
						href = basePath + href;
						// A combined path that resolves outside basePath, such as basePath +
						// "../x.png", makes insideBase false, and the file is not read.
						insideBase = IsInsideFolder(basePath, href);
					}
					if (insideBase && File.Exists(href))
					{
						Stream memStream = new MemoryStream(File.ReadAllBytes(href));

						// Extension checks are case-sensitive, so "photo.PNG" or "photo.JPG"
						// matches neither branch and yields null.
						if (href.EndsWith(".png"))
						{
							image = new PdfPngImage(memStream);
						}
						if (href.EndsWith(".jpg") || href.EndsWith(".jpeg"))
						{
							image = new PdfJpegImage(memStream);
						}
					}
				}
			}

			if (image != null)
			{
				// The mask reference is looked up through style, so a mask set on an ancestor or
				// through CSS also applies to this image.
				XmlNode groupNode = SvgUtility.FindReferencedElement(node, new XmlName("mask"), "mask");
				if (groupNode != null)
				{
					if (groupNode.ChildNodes.Count > 0)
					{
						if (groupNode.ChildNodes[0].Name.Value == "image")
						{
							// Loads the mask's first child through this same method with the same
							// attribute name and basePath, so it follows the same data-URI, path
							// and folder rules and may in turn look for its own mask.
							PdfImage stencilImage = SvgUtility.LoadImage(groupNode.ChildNodes[0], attributeName, basePath);
							if (stencilImage != null)
							{
								// Only an 8-bit, single-component (grayscale) image becomes the
								// soft mask; any other mask image is loaded and then discarded,
								// leaving the image unmasked.
								if (stencilImage.BitsPerComponent == 8)
								{
									if (stencilImage.ColorSpace.ColorComponentCount == 1)
									{
										image.Mask = new PdfSoftMask(stencilImage);
									}
								}
							}
						}
					}
				}
			}
			return image;
		}

		/// <summary>
		/// Reports whether path resolves to a location inside basePath. Both are made absolute with
		/// Path.GetFullPath, so ".." segments are resolved before the prefix comparison.
		/// </summary>
		private static bool IsInsideFolder(string basePath, string path)
		{
			try
			{
				// An empty basePath stands for the current directory.
				string root = Path.GetFullPath(basePath.Length > 0 ? basePath : ".");
				// The trailing separator prevents a false prefix match: without it, root
				// "/data/img" would accept "/data/img2/a.png".
				if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
				{
					root += Path.DirectorySeparatorChar;
				}
				string full = Path.GetFullPath(path);
				// Case-insensitive comparison, so a difference only in letter case still counts as
				// inside.
				return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				// Any exception from path resolution, for example invalid characters, counts as
				// outside, so LoadImage skips the file.
				return false;
			}
		}

		/// <summary>
		/// Resolves a paint reference to a linearGradient or radialGradient element using the same
		/// ancestor and defs search as FindReferencedElement. When the gradient inherits from
		/// another through xlink:href, it returns the inherited gradient after copying the
		/// referring gradient's geometry onto it.
		/// </summary>
		internal static XmlNode FindGradient(this XmlNode node, XmlName attributeName)
		{
			XmlNode gradientNode = null;

			XmlName idAttName = new XmlName("id");
			// GetStyleValue returns "" rather than null when the property is absent, so the Length
			// test is enough here.
			string href = GetStyleValue(node, attributeName);
			if (href.Length > 0)
			{
				if (href.StartsWith("url("))
				{
					href = href.Substring(4, href.Length - 5);
				}
				if (href.StartsWith("#"))
				{
					href = href.Substring(1);
				}

				XmlNode rootNode = node.ParentNode;

				while (rootNode != null)
				{
					for (int i = 0; i < rootNode.ChildNodes.Count; i++)
					{

						// Direct children of either gradient kind are accepted; matching by id
						// alone would also pick up non-gradient elements.
						if (rootNode.ChildNodes[i].Name.Value == "linearGradient" || rootNode.ChildNodes[i].Name.Value == "radialGradient")
						{
							string id = null;
							if (rootNode.ChildNodes[i].Attributes.TryGetValue(idAttName, out id))
							{
								if (id == href)
								{
									gradientNode = rootNode.ChildNodes[i];
									break;
								}
							}
						}

						if (rootNode.ChildNodes[i].Name.Value == "defs")
						{
							XmlNode defsNode = rootNode.ChildNodes[i];
							for (int j = 0; j < defsNode.ChildNodes.Count; j++)
							{
								string id = null;
								if (defsNode.ChildNodes[j].Attributes.TryGetValue(idAttName, out id))
								{
									if (defsNode.ChildNodes[j].Name.Value == "linearGradient" || defsNode.ChildNodes[j].Name.Value == "radialGradient")
									{
										if (id == href)
										{
											gradientNode = defsNode.ChildNodes[j];
											break;
										}
									}
								}
							}
						}
					}

					if (gradientNode != null)
					{
						break;
					}

					rootNode = rootNode.ParentNode;
				}
			}

			if (gradientNode != null)
			{
                XmlName hrefAttName = new XmlName("xlink:href");
                if (gradientNode.Attributes.ContainsKey(hrefAttName))
                {
                    // Recurses with the gradient node itself as the starting point, so a chain A
                    // to B to C is followed until a gradient with no xlink:href is reached.
                    XmlNode orgNode = FindGradient(gradientNode, hrefAttName);
                    if (orgNode != null)
                    {
                        // Only the listed geometry attributes that the referring gradient actually
                        // sets are copied, overwriting the referenced node's values; stops and all
                        // other attributes remain those of the referenced gradient.
                        CopyAttributes(gradientNode, orgNode, new string[] { "gradientUnits", "x1", "y1", "x2", "y2", "cx", "cy", "r", "fx", "fy" });
                    }
                    // The result is replaced even when the referenced gradient was not found, so a
                    // broken xlink:href makes the whole lookup return null.
                    gradientNode = orgNode;
                }
			}

			return gradientNode;
		}

		/// <summary>
		/// Copies each named attribute that exists on source onto target, replacing target's value.
		/// Names missing on source leave target unchanged.
		/// </summary>
		private static void CopyAttributes(XmlNode source, XmlNode target, string[] attributeNames)
		{
			for (int i = 0; i < attributeNames.Length; i++)
			{
				XmlName name = new XmlName(attributeNames[i]);
				if (source.Attributes.ContainsKey(name))
				{
					target.Attributes[name] = source.Attributes[name];
				}
			}
		}

		/// <summary>
		/// Turns a "url(#id)" paint into a shading pattern colour sized to bounds. It returns
		/// fallback when no gradient resolves; GetPenAndBrush passes null here, so an unresolved
		/// reference removes that pen or brush.
		/// </summary>
		internal static PdfColor GetGradientColor(this XmlNode node, XmlName attributeName, PdfVisualRectangle bounds, PdfColor fallback)
		{
			PdfColor color = fallback;

			XmlNode gradientNode = FindGradient(node, attributeName);

			if (gradientNode != null)
			{
				if (gradientNode.Name.Value == "linearGradient")
				{
					color = CreateLinearGradient(gradientNode, bounds);
				}
				if (gradientNode.Name.Value == "radialGradient")
				{
					color = CreateRadialGradient(gradientNode, bounds);
				}
			}
			return color;
		}

		/// <summary>
		/// Builds an axial shading between (x1, y1) and (x2, y2). The defaults 0, 0, 1, 0 give a
		/// left-to-right gradient across the box.
		/// </summary>
		private static PdfColor CreateLinearGradient(XmlNode gradientNode, PdfVisualRectangle bounds)
		{
			// A percentage is divided by 100, so "100%" is one box width.
			bool isPercent;
			double x1 = GetLength(gradientNode, new XmlName("x1"), 0, out isPercent) / (isPercent ? 100 : 1);
			double y1 = GetLength(gradientNode, new XmlName("y1"), 0, out isPercent) / (isPercent ? 100 : 1);
			double x2 = GetLength(gradientNode, new XmlName("x2"), 1, out isPercent) / (isPercent ? 100 : 1);
			double y2 = GetLength(gradientNode, new XmlName("y2"), 0, out isPercent) / (isPercent ? 100 : 1);

			string units = "objectBoundingBox";
			// TryGetValue sets units to null on a miss, which overwrites the initial value, so the
			// default has to be assigned again here.
			if (!gradientNode.Attributes.TryGetValue(new XmlName("gradientUnits"), out units))
			{
				units = "objectBoundingBox";
			}

			// In box units, values are fractions of bounds: with Left 10, Width 100, x2 = "100%"
			// becomes 1 and then 10 + 100 * 1 = 110. In any other unit, the values stay in user
			// space.
			if (units == "objectBoundingBox")
			{
				x1 = bounds.Left + bounds.Width * x1;
				y1 = bounds.Top + bounds.Height * y1;
				x2 = bounds.Left + bounds.Width * x2;
				y2 = bounds.Top + bounds.Height * y2;
			}

			PdfFunction function = CreateStopFunction(gradientNode);

			// Both extends are on, so points before the start or past the end keep the first or
			// last stop colour.
			return new PdfPatternColor(new PdfPatternColorSpace(new PdfShadingPattern(new PdfAxialShading() { ExtendStart = true, ExtendEnd = true, ColorSpace = new PdfRgbColorSpace(), Function = function, StartPoint = new PdfPoint(x1, y1), EndPoint = new PdfPoint(x2, y2) })));
		}

		/// <summary>
		/// Builds a radial shading from a zero-radius circle at the focus (fx, fy) to the circle at
		/// (cx, cy) with radius r. The defaults centre both on the middle of the box with radius
		/// half its width.
		/// </summary>
		private static PdfColor CreateRadialGradient(XmlNode gradientNode, PdfVisualRectangle bounds)
		{
			// A percentage is divided by 100; the focus defaults to the centre, the centre to the box's middle.
			bool isPercent;
			double cx = GetLength(gradientNode, new XmlName("cx"), 0.5, out isPercent) / (isPercent ? 100 : 1);
			double cy = GetLength(gradientNode, new XmlName("cy"), 0.5, out isPercent) / (isPercent ? 100 : 1);
			double r = GetLength(gradientNode, new XmlName("r"), 0.5, out isPercent) / (isPercent ? 100 : 1);
			// The fallback is the already converted cx, and GetLength reports isPercent false for
			// a missing attribute, so an absent fx is not divided by 100 a second time.
			double fx = GetLength(gradientNode, new XmlName("fx"), cx, out isPercent) / (isPercent ? 100 : 1);
			double fy = GetLength(gradientNode, new XmlName("fy"), cy, out isPercent) / (isPercent ? 100 : 1);

			string units = "objectBoundingBox";
			if (!gradientNode.Attributes.TryGetValue(new XmlName("gradientUnits"), out units))
			{
				units = "objectBoundingBox";
			}

			if (units == "objectBoundingBox")
			{
				cx = bounds.Left + bounds.Width * cx;
				cy = bounds.Top + bounds.Height * cy;
				// The radius scales by width only: with Width 200 and Height 50, the default 0.5
				// gives r = 100, so the circle is not squashed to the box height.
				r = bounds.Width * r;
				fx = bounds.Left + bounds.Width * fx;
				fy = bounds.Top + bounds.Height * fy;
			}

			PdfFunction function = CreateStopFunction(gradientNode);

			return new PdfPatternColor(new PdfPatternColorSpace(new PdfShadingPattern(new PdfRadialShading() { ExtendStart = true, ExtendEnd = true, ColorSpace = new PdfRgbColorSpace(), Function = function, StartCircleCenter = new PdfPoint(fx, fy), StartCircleRadius = 0, EndCircleCenter = new PdfPoint(cx, cy), EndCircleRadius = r })));
		}

		/// <summary>
		/// Turns the gradient's children into an RGB function over [0, 1]. Each child is read as a
		/// stop with an offset and a stop-color. A single linear exponential function covers two
		/// stops; a stitching function of linear segments covers more.
		/// </summary>
		private static PdfFunction CreateStopFunction(XmlNode gradientNode)
		{
			PdfFunction function = null;

			List<double> domain = new List<double>();
			List<PdfColor> colors = new List<PdfColor>();

			bool usePercents = false;
			for (int i = 0; i < gradientNode.ChildNodes.Count; i++)
			{
				XmlNode stopNode = gradientNode.ChildNodes[i];
				// A stop without an offset counts as 0; "50%" yields 50 with usePercents true and
				// becomes 0.5.
				double offset = GetLength(stopNode, new XmlName("offset"), 0, out usePercents);
				if (usePercents)
				{
					offset = offset / 100;
				}

				domain.Add(offset);

				// stop-color goes through style lookup, so it may come from inline style, CSS or
				// an ancestor; if nothing is found, the stop is black.
				PdfColor color = ParseColor(GetStyleValue(stopNode, new XmlName("stop-color")), PdfRgbColor.Black);
				colors.Add(color);
			}

			// Pads the ends so the function spans 0 to 1: offsets 0.2 and 0.8 with red and blue
			// become domain [0, 0.2, 0.8, 1] with colours [red, red, blue, blue].
			if (domain[0] > 0)
			{
				domain.Insert(0, 0);
				colors.Insert(0, colors[0]);
			}

			if (domain[domain.Count - 1] < 1)
			{
				domain.Add(1);
				colors.Add(colors[colors.Count - 1]);
			}

			// Two entries remain either when exactly two stops sat at 0 and 1, or when one stop
			// was padded at one end. A single stop at offset 0 gives [0, 1] with the same colour
			// twice, which is a constant colour.
			if (domain.Count == 2)
			{
				PdfExponentialFunction exponentialFunction = new PdfExponentialFunction();
				exponentialFunction.Exponent = 1;
				exponentialFunction.Domain = new double[] { 0, 1 };

				exponentialFunction.C0 = colors[0].Components;
				exponentialFunction.C1 = colors[1].Components;

				function = exponentialFunction;
			}
			else
			{
				// Continuing the padded example: three segments (red to red, red to blue, blue to
				// blue), each mapping its sub-interval onto 0..1 through Encode [0, 1, 0, 1, 0,
				// 1].
				PdfStitchingFunction stitchingFunction = new PdfStitchingFunction();
				stitchingFunction.Domain = new double[] { 0, 1 };

				List<double> encode = new List<double>();
				for (int i = 0; i < colors.Count - 1; i++)
				{
					PdfExponentialFunction exponentialFunction = new PdfExponentialFunction();
					exponentialFunction.Exponent = 1;
					exponentialFunction.Domain = new double[] { 0, 1 };

					exponentialFunction.C0 = colors[i].Components;
					exponentialFunction.C1 = colors[i + 1].Components;

					stitchingFunction.Functions.Add(exponentialFunction);

					encode.Add(0);
					encode.Add(1);
				}
				stitchingFunction.Encode = encode.ToArray();

				// A stitching function with k segments needs k - 1 interior bounds, so both outer
				// entries are dropped: [0, 0.2, 0.8, 1] leaves Bounds [0.2, 0.8].
				domain.RemoveAt(domain.Count - 1);
				domain.RemoveAt(0);

				stitchingFunction.Bounds = domain.ToArray();

				function = stitchingFunction;
			}

			return function;
		}

		/// <summary>
		/// Reads stroke, fill and the stroke-* properties through style lookup and produces a pen
		/// and a brush. Either output is null when that paint is "none", an unresolved url, or
		/// otherwise disabled. The pen is then given its cap, join and dash settings.
		/// </summary>
		internal static void GetPenAndBrush(this XmlNode node, XmlName strokeName, XmlName fillName, PdfVisualRectangle bounds, out PdfPen pen, out PdfBrush brush)
		{
			PdfColor strokeColor = null;
			// An absent stroke gives "", which ParseColor maps to its null fallback, so by default
			// there is no pen.
			string strokeHref = GetStyleValue(node, strokeName);
			if (strokeHref.StartsWith("url"))
			{
				strokeColor = GetGradientColor(node, strokeName, bounds, null);
			}
			else
			{
				strokeColor = ParseColor(strokeHref, null);
			}

			// The default width is 1; a value such as "2mm" is converted to points by ParseLength.
			string lineWidth = ((string)GetStyleValue(node, new XmlName("stroke-width")));
			double strokeWidth = 1.0;
			if (lineWidth.Length > 0)
			{
				strokeWidth = ParseLength(lineWidth, strokeWidth);
			}

			string lineCapStr = ((string)GetStyleValue(node, new XmlName("stroke-linecap")));
			// These defaults apply when the property is missing or when ParseLineCap or
			// ParseLineJoin doesn't recognise the value.
			PdfLineCap strokeCap = PdfLineCap.Flat;
			if (lineCapStr.Length > 0)
			{
				strokeCap = ParseLineCap(lineCapStr, strokeCap);
			}

			string lineJoinStr = ((string)GetStyleValue(node, new XmlName("stroke-linejoin")));
			PdfLineJoin strokeJoin = PdfLineJoin.Miter;
			if (lineJoinStr.Length > 0)
			{
				strokeJoin = ParseLineJoin(lineJoinStr, strokeJoin);
			}

			string lineDashOffsetStr = ((string)GetStyleValue(node, new XmlName("stroke-dashoffset")));
			double dashOffset = 0.0;
			if (lineDashOffsetStr.Length > 0)
			{
				// A value that fails to parse leaves dashOffset at 0, because TryParse always
				// overwrites its out argument.
				double.TryParse(lineDashOffsetStr, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dashOffset);
			}

			string strokeDashArrayStr = ((string)GetStyleValue(node, new XmlName("stroke-dasharray")));
			double[] dashPattern = null;
			if (strokeDashArrayStr.Length > 0)
			{
				List<double> dashList = new List<double>(8);

				// Commas and spaces separate the dash values. Entries that fail to parse are dropped,
				// not turned into zero.
				var dashValuesStr = strokeDashArrayStr.Split(new char[] { ',', ' ' });
				{
					double value = 0;
					// With "5, 3", splitting on both characters gives "5", "" and "3"; the empty
					// entry fails to parse, and the pattern is [5, 3].
					for (int i = 0; i < dashValuesStr.Length; ++i)
					{
						if (double.TryParse(dashValuesStr[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
						{
							dashList.Add(value);
						}
					}
				}

				dashPattern = dashList.ToArray();
			}

			// Unlike stroke, an absent fill stays black, because ParseColor keeps this fallback
			// for an empty string.
			PdfColor fillColor = PdfRgbColor.Black;
			string fillHref = GetStyleValue(node, fillName);
			if (fillHref.StartsWith("url"))
			{
				fillColor = GetGradientColor(node, fillName, bounds, null);
			}
			else
			{
				fillColor = ParseColor(fillHref, PdfRgbColor.Black);
			}

			string fillOpacityStr = GetStyleValue(node, new XmlName("fill-opacity"));
			double fillOpacity = 1;
			if (fillOpacityStr.Length > 0)
			{
				if (!double.TryParse(fillOpacityStr, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fillOpacity))
				{
					fillOpacity = 1;
				}
			}

			// Only an opacity of exactly 0 has an effect here, removing the brush; any other
			// parsed value is read but not applied to the brush.
			if (fillOpacity == 0)
			{
				fillColor = null;
			}

			// Pattern colours, meaning gradients, need the pattern brush type; every other colour
			// space gets an ordinary brush.
			brush = fillColor != null ? (fillColor.ColorSpace.Type != PdfColorSpaceType.Pattern ? new PdfBrush(fillColor) : new PdfPatternBrush(fillColor as PdfPatternColor)) : null;

			// A stroke width of exactly 0 suppresses the pen even when a stroke colour is set.
			pen = ((strokeColor != null) && (strokeWidth != 0)) ? (strokeColor.ColorSpace.Type != PdfColorSpaceType.Pattern ? new PdfPen(strokeColor, strokeWidth) : new PdfPatternPen(strokeColor as PdfPatternColor, strokeWidth)) : null;
			if (pen != null)
			{
				pen.LineCap = strokeCap;
				pen.LineJoin = strokeJoin;
				pen.DashOffset = dashOffset;
				pen.DashPattern = dashPattern;
			}
		}

		/// <summary>
		/// Maps "round" and "square"; any other text, including "butt", returns fallback unchanged.
		/// </summary>
		internal static PdfLineCap ParseLineCap(string value, PdfLineCap fallback)
		{
			switch (value)
			{
				case "round":
					fallback = PdfLineCap.Round;
					break;
				case "square":
					fallback = PdfLineCap.Square;
					break;
			}
			return fallback;
		}
		/// <summary>
		/// Maps "round" and "bevel"; any other text, including "miter", returns fallback unchanged.
		/// </summary>
		internal static PdfLineJoin ParseLineJoin(string value, PdfLineJoin fallback)
		{
			switch (value)
			{
				case "round":
					fallback = PdfLineJoin.Round;
					break;
				case "bevel":
					fallback = PdfLineJoin.Bevel;
					break;
			}
			return fallback;
		}

		/// <summary>
		/// Convenience overload that parses a length and drops the percentage flag.
		/// </summary>
		internal static double ParseLength(this string text, double fallback)
		{
			bool usePercents;
			return ParseLength(text, 0, out usePercents);
		}

		/// <summary>
		/// Parses a number with an optional '%' and an optional unit suffix, and returns it in
		/// points. "2cm" gives 2 * 28.3465 ≈ 56.69, and "50%" gives 50 with isPercent true, leaving
		/// division by 100 to the caller.
		/// </summary>
		internal static double ParseLength(this string text, double fallback, out bool isPercent)
		{
			isPercent = false;
			double result = fallback;
			double scale = 1;

			// The '%' is removed before the unit check, so a percentage followed by a unit is
			// still read as a percentage.
			text = text.Trim();
			if (text.EndsWith("%"))
			{
				isPercent = true;
				text = text.Substring(0, text.Length - 1);
			}
			if (text.EndsWith("cm"))
			{
				scale = 28.346456692913385;//72 / 2.54 => dpi/cm
				text = text.Substring(0, text.Length - 2);
			}
			else if (text.EndsWith("mm"))
			{
				scale = 2.834645669291339;//72 / 25.4 => dpi/mm
				text = text.Substring(0, text.Length - 2);
			}
			else if (text.EndsWith("in"))
			{
				scale = 72.0;//72 => dpi/in
				text = text.Substring(0, text.Length - 2);
			}
			else if (text.EndsWith("pt") || text.EndsWith("px") || text.EndsWith("em"))
			{
				// pt, px and em are stripped with a scale of 1, so "12px" and "12em" both give 12.
				text = text.Substring(0, text.Length - 2);
			}

			// TryParse writes 0 into result on failure, so unparsable text returns 0, not
			// fallback.
			double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result);

			return result * scale;
		}

		/// <summary>
		/// Same as the four-argument overload, discarding the percentage flag.
		/// </summary>
		internal static double GetLength(this XmlNode node, XmlName attributeName, double fallback)
		{
			bool usePercent;
			return GetLength(node, attributeName, fallback, out usePercent);
		}

		/// <summary>
		/// Returns fallback, with isPercent false, only when the attribute is absent; once it
		/// exists, ParseLength decides, and unparsable text gives 0.
		/// </summary>
		internal static double GetLength(this XmlNode node, XmlName attributeName, double fallback, out bool isPercent)
		{
			isPercent = false;

			double result = fallback;
			string lenghtStr = null;
			if (node.Attributes.TryGetValue(attributeName, out lenghtStr))
			{
				result = ParseLength(lenghtStr, fallback, out isPercent);
			}

			return result;
		}

		/// <summary>
		/// Parses a colour from the node's own attribute only, without inline style, CSS or
		/// ancestors; when the attribute is absent, fallback is returned.
		/// </summary>
		internal static PdfColor GetColor(this XmlNode node, XmlName attributeName, PdfColor fallback)
		{
			PdfColor color = fallback;

			string href = null;
			if (node.Attributes.TryGetValue(attributeName, out href))
			{
				color = ParseColor(href, color);
			}

			return color;
		}

		/// <summary>
		/// Converts SVG colour text to an RGB colour. "none" gives null, meaning no paint; empty or
		/// unrecognised text gives fallback. Hex forms, rgb(...) and the named keywords are
		/// handled.
		/// </summary>
		internal static PdfColor ParseColor(string text, PdfColor fallback)
		{
			PdfColor color = fallback;

			text = text.Trim();
			if (text == "none")
			{
				color = null;
			}
			else if (text == "")
			{
			}
			else if (text.StartsWith("#"))
			{
				int r = 0;
				int g = 0;
				int b = 0;

				// Seven characters mean two hex digits per channel; any other length is read as
				// one digit per channel, e.g. "#f80" gives f, 8 and 0.
				int step = text.Length == 7 ? 2 : 1;
				int.TryParse(text.Substring(1, step), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out r);
				int.TryParse(text.Substring(1 + step, step), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out g);
				int.TryParse(text.Substring(1 + 2 * step, step), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out b);

				// A single hex digit is doubled: f becomes 15 * 16 + 15 = 255 and 8 becomes 136,
				// so "#f80" equals "#ff8800".
				if (step == 1)
				{
					r = r * 16 + r;
					g = g * 16 + g;
					b = b * 16 + b;
				}

				color = new PdfRgbColor((byte)r, (byte)g, (byte)b);
			}
			else if (text.StartsWith("rgb"))
			{
				// "rgb(10, 20, 30)" becomes "10, 20, 30" after the prefix and parentheses are
				// removed; integer parsing allows the surrounding spaces. A percentage entry fails
				// to parse and leaves that channel at 0.
				text = text.Substring(3);
				text = text.Replace("(", "");
				text = text.Replace(")", "");

				string[] rgb = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				// Anything other than exactly three comma-separated parts leaves the colour at
				// fallback.
				if (rgb.Length == 3)
				{
					int r = 0;
					int g = 0;
					int b = 0;

					int.TryParse(rgb[0], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out r);
					int.TryParse(rgb[1], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out g);
					int.TryParse(rgb[2], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out b);

					color = new PdfRgbColor((byte)r, (byte)g, (byte)b);
				}
			}
			//named colors http://www.w3.org/TR/SVG/types.html#ColorKeywords
			else if (text == "aliceblue")
			{
				color = new PdfRgbColor(240, 248, 255);
			}
			else if (text == "antiquewhite")
			{
				color = new PdfRgbColor(250, 235, 215);
			}
			else if (text == "aqua")
			{
				color = new PdfRgbColor(0, 255, 255);
			}
			else if (text == "aquamarine")
			{
				color = new PdfRgbColor(127, 255, 212);
			}
			else if (text == "azure")
			{
				color = new PdfRgbColor(240, 255, 255);
			}
			else if (text == "beige")
			{
				color = new PdfRgbColor(245, 245, 220);
			}
			else if (text == "bisque")
			{
				color = new PdfRgbColor(255, 228, 196);
			}
			else if (text == "black")
			{
				color = new PdfRgbColor(0, 0, 0);
			}
			else if (text == "blanchedalmond")
			{
				color = new PdfRgbColor(255, 235, 205);
			}
			else if (text == "blue")
			{
				color = new PdfRgbColor(0, 0, 255);
			}
			else if (text == "blueviolet")
			{
				color = new PdfRgbColor(138, 43, 226);
			}
			else if (text == "brown")
			{
				color = new PdfRgbColor(165, 42, 42);
			}
			else if (text == "burlywood")
			{
				color = new PdfRgbColor(222, 184, 135);
			}
			else if (text == "cadetblue")
			{
				color = new PdfRgbColor(95, 158, 160);
			}
			else if (text == "chartreuse")
			{
				color = new PdfRgbColor(127, 255, 0);
			}
			else if (text == "chocolate")
			{
				color = new PdfRgbColor(210, 105, 30);
			}
			else if (text == "coral")
			{
				color = new PdfRgbColor(255, 127, 80);
			}
			else if (text == "cornflowerblue")
			{
				color = new PdfRgbColor(100, 149, 237);
			}
			else if (text == "cornsilk")
			{
				color = new PdfRgbColor(255, 248, 220);
			}
			else if (text == "crimson")
			{
				color = new PdfRgbColor(220, 20, 60);
			}
			else if (text == "cyan")
			{
				color = new PdfRgbColor(0, 255, 255);
			}
			else if (text == "darkblue")
			{
				color = new PdfRgbColor(0, 0, 139);
			}
			else if (text == "darkcyan")
			{
				color = new PdfRgbColor(0, 139, 139);
			}
			else if (text == "darkgoldenrod")
			{
				color = new PdfRgbColor(184, 134, 11);
			}
			else if (text == "darkgray")
			{
				color = new PdfRgbColor(169, 169, 169);
			}
			else if (text == "darkgreen")
			{
				color = new PdfRgbColor(0, 100, 0);
			}
			else if (text == "darkgrey")
			{
				color = new PdfRgbColor(169, 169, 169);
			}
			else if (text == "darkkhaki")
			{
				color = new PdfRgbColor(189, 183, 107);
			}
			else if (text == "darkmagenta")
			{
				color = new PdfRgbColor(139, 0, 139);
			}
			else if (text == "darkolivegreen")
			{
				color = new PdfRgbColor(85, 107, 47);
			}
			else if (text == "darkorange")
			{
				color = new PdfRgbColor(255, 140, 0);
			}
			else if (text == "darkorchid")
			{
				color = new PdfRgbColor(153, 50, 204);
			}
			else if (text == "darkred")
			{
				color = new PdfRgbColor(139, 0, 0);
			}
			else if (text == "darksalmon")
			{
				color = new PdfRgbColor(233, 150, 122);
			}
			else if (text == "darkseagreen")
			{
				color = new PdfRgbColor(143, 188, 143);
			}
			else if (text == "darkslateblue")
			{
				color = new PdfRgbColor(72, 61, 139);
			}
			else if (text == "darkslategray")
			{
				color = new PdfRgbColor(47, 79, 79);
			}
			else if (text == "darkslategrey")
			{
				color = new PdfRgbColor(47, 79, 79);
			}
			else if (text == "darkturquoise")
			{
				color = new PdfRgbColor(0, 206, 209);
			}
			else if (text == "darkviolet")
			{
				color = new PdfRgbColor(148, 0, 211);
			}
			else if (text == "deeppink")
			{
				color = new PdfRgbColor(255, 20, 147);
			}
			else if (text == "deepskyblue")
			{
				color = new PdfRgbColor(0, 191, 255);
			}
			else if (text == "dimgray")
			{
				color = new PdfRgbColor(105, 105, 105);
			}
			else if (text == "dimgrey")
			{
				color = new PdfRgbColor(105, 105, 105);
			}
			else if (text == "dodgerblue")
			{
				color = new PdfRgbColor(30, 144, 255);
			}
			else if (text == "firebrick")
			{
				color = new PdfRgbColor(178, 34, 34);
			}
			else if (text == "floralwhite")
			{
				color = new PdfRgbColor(255, 250, 240);
			}
			else if (text == "forestgreen")
			{
				color = new PdfRgbColor(34, 139, 34);
			}
			else if (text == "fuchsia")
			{
				color = new PdfRgbColor(255, 0, 255);
			}
			else if (text == "gainsboro")
			{
				color = new PdfRgbColor(220, 220, 220);
			}
			else if (text == "ghostwhite")
			{
				color = new PdfRgbColor(248, 248, 255);
			}
			else if (text == "gold")
			{
				color = new PdfRgbColor(255, 215, 0);
			}
			else if (text == "goldenrod")
			{
				color = new PdfRgbColor(218, 165, 32);
			}
			else if (text == "gray")
			{
				color = new PdfRgbColor(128, 128, 128);
			}
			else if (text == "green")
			{
				color = new PdfRgbColor(0, 128, 0);
			}
			else if (text == "greenyellow")
			{
				color = new PdfRgbColor(173, 255, 47);
			}
			else if (text == "grey")
			{
				color = new PdfRgbColor(128, 128, 128);
			}
			else if (text == "honeydew")
			{
				color = new PdfRgbColor(240, 255, 240);
			}
			else if (text == "hotpink")
			{
				color = new PdfRgbColor(255, 105, 180);
			}
			else if (text == "indianred")
			{
				color = new PdfRgbColor(205, 92, 92);
			}
			else if (text == "indigo")
			{
				color = new PdfRgbColor(75, 0, 130);
			}
			else if (text == "ivory")
			{
				color = new PdfRgbColor(255, 255, 240);
			}
			else if (text == "khaki")
			{
				color = new PdfRgbColor(240, 230, 140);
			}
			else if (text == "lavender")
			{
				color = new PdfRgbColor(230, 230, 250);
			}
			else if (text == "lavenderblush")
			{
				color = new PdfRgbColor(255, 240, 245);
			}
			else if (text == "lawngreen")
			{
				color = new PdfRgbColor(124, 252, 0);
			}
			else if (text == "lemonchiffon")
			{
				color = new PdfRgbColor(255, 250, 205);
			}
			else if (text == "lightblue")
			{
				color = new PdfRgbColor(173, 216, 230);
			}
			else if (text == "lightcoral")
			{
				color = new PdfRgbColor(240, 128, 128);
			}
			else if (text == "lightcyan")
			{
				color = new PdfRgbColor(224, 255, 255);
			}
			else if (text == "lightgoldenrodyellow")
			{
				color = new PdfRgbColor(250, 250, 210);
			}
			else if (text == "lightgray")
			{
				color = new PdfRgbColor(211, 211, 211);
			}
			else if (text == "lightgreen")
			{
				color = new PdfRgbColor(144, 238, 144);
			}
			else if (text == "lightgrey")
			{
				color = new PdfRgbColor(211, 211, 211);
			}
			else if (text == "lightpink")
			{
				color = new PdfRgbColor(255, 182, 193);
			}
			else if (text == "lightsalmon")
			{
				color = new PdfRgbColor(255, 160, 122);
			}
			else if (text == "lightseagreen")
			{
				color = new PdfRgbColor(32, 178, 170);
			}
			else if (text == "lightskyblue")
			{
				color = new PdfRgbColor(135, 206, 250);
			}
			else if (text == "lightslategray")
			{
				color = new PdfRgbColor(119, 136, 153);
			}
			else if (text == "lightslategrey")
			{
				color = new PdfRgbColor(119, 136, 153);
			}
			else if (text == "lightsteelblue")
			{
				color = new PdfRgbColor(176, 196, 222);
			}
			else if (text == "lightyellow")
			{
				color = new PdfRgbColor(255, 255, 224);
			}
			else if (text == "lime")
			{
				color = new PdfRgbColor(0, 255, 0);
			}
			else if (text == "limegreen")
			{
				color = new PdfRgbColor(50, 205, 50);
			}
			else if (text == "linen")
			{
				color = new PdfRgbColor(250, 240, 230);
			}
			else if (text == "magenta")
			{
				color = new PdfRgbColor(255, 0, 255);
			}
			else if (text == "maroon")
			{
				color = new PdfRgbColor(128, 0, 0);
			}
			else if (text == "mediumaquamarine")
			{
				color = new PdfRgbColor(102, 205, 170);
			}
			else if (text == "mediumblue")
			{
				color = new PdfRgbColor(0, 0, 205);
			}
			else if (text == "mediumorchid")
			{
				color = new PdfRgbColor(186, 85, 211);
			}
			else if (text == "mediumpurple")
			{
				color = new PdfRgbColor(147, 112, 219);
			}
			else if (text == "mediumseagreen")
			{
				color = new PdfRgbColor(60, 179, 113);
			}
			else if (text == "mediumslateblue")
			{
				color = new PdfRgbColor(123, 104, 238);
			}
			else if (text == "mediumspringgreen")
			{
				color = new PdfRgbColor(0, 250, 154);
			}
			else if (text == "mediumturquoise")
			{
				color = new PdfRgbColor(72, 209, 204);
			}
			else if (text == "mediumvioletred")
			{
				color = new PdfRgbColor(199, 21, 133);
			}
			else if (text == "midnightblue")
			{
				color = new PdfRgbColor(25, 25, 112);
			}
			else if (text == "mintcream")
			{
				color = new PdfRgbColor(245, 255, 250);
			}
			else if (text == "mistyrose")
			{
				color = new PdfRgbColor(255, 228, 225);
			}
			else if (text == "moccasin")
			{
				color = new PdfRgbColor(255, 228, 181);
			}
			else if (text == "navajowhite")
			{
				color = new PdfRgbColor(255, 222, 173);
			}
			else if (text == "navy")
			{
				color = new PdfRgbColor(0, 0, 128);
			}
			else if (text == "oldlace")
			{
				color = new PdfRgbColor(253, 245, 230);
			}
			else if (text == "olive")
			{
				color = new PdfRgbColor(128, 128, 0);
			}
			else if (text == "olivedrab")
			{
				color = new PdfRgbColor(107, 142, 35);
			}
			else if (text == "orange")
			{
				color = new PdfRgbColor(255, 165, 0);
			}
			else if (text == "orangered")
			{
				color = new PdfRgbColor(255, 69, 0);
			}
			else if (text == "orchid")
			{
				color = new PdfRgbColor(218, 112, 214);
			}
			else if (text == "palegoldenrod")
			{
				color = new PdfRgbColor(238, 232, 170);
			}
			else if (text == "palegreen")
			{
				color = new PdfRgbColor(152, 251, 152);
			}
			else if (text == "paleturquoise")
			{
				color = new PdfRgbColor(175, 238, 238);
			}
			else if (text == "palevioletred")
			{
				color = new PdfRgbColor(219, 112, 147);
			}
			else if (text == "papayawhip")
			{
				color = new PdfRgbColor(255, 239, 213);
			}
			else if (text == "peachpuff")
			{
				color = new PdfRgbColor(255, 218, 185);
			}
			else if (text == "peru")
			{
				color = new PdfRgbColor(205, 133, 63);
			}
			else if (text == "pink")
			{
				color = new PdfRgbColor(255, 192, 203);
			}
			else if (text == "plum")
			{
				color = new PdfRgbColor(221, 160, 221);
			}
			else if (text == "powderblue")
			{
				color = new PdfRgbColor(176, 224, 230);
			}
			else if (text == "purple")
			{
				color = new PdfRgbColor(128, 0, 128);
			}
			else if (text == "red")
			{
				color = new PdfRgbColor(255, 0, 0);
			}
			else if (text == "rosybrown")
			{
				color = new PdfRgbColor(188, 143, 143);
			}
			else if (text == "royalblue")
			{
				color = new PdfRgbColor(65, 105, 225);
			}
			else if (text == "saddlebrown")
			{
				color = new PdfRgbColor(139, 69, 19);
			}
			else if (text == "salmon")
			{
				color = new PdfRgbColor(250, 128, 114);
			}
			else if (text == "sandybrown")
			{
				color = new PdfRgbColor(244, 164, 96);
			}
			else if (text == "seagreen")
			{
				color = new PdfRgbColor(46, 139, 87);
			}
			else if (text == "seashell")
			{
				color = new PdfRgbColor(255, 245, 238);
			}
			else if (text == "sienna")
			{
				color = new PdfRgbColor(160, 82, 45);
			}
			else if (text == "silver")
			{
				color = new PdfRgbColor(192, 192, 192);
			}
			else if (text == "skyblue")
			{
				color = new PdfRgbColor(135, 206, 235);
			}
			else if (text == "slateblue")
			{
				color = new PdfRgbColor(106, 90, 205);
			}
			else if (text == "slategray")
			{
				color = new PdfRgbColor(112, 128, 144);
			}
			else if (text == "slategrey")
			{
				color = new PdfRgbColor(112, 128, 144);
			}
			else if (text == "snow")
			{
				color = new PdfRgbColor(255, 250, 250);
			}
			else if (text == "springgreen")
			{
				color = new PdfRgbColor(0, 255, 127);
			}
			else if (text == "steelblue")
			{
				color = new PdfRgbColor(70, 130, 180);
			}
			else if (text == "tan")
			{
				color = new PdfRgbColor(210, 180, 140);
			}
			else if (text == "teal")
			{
				color = new PdfRgbColor(0, 128, 128);
			}
			else if (text == "thistle")
			{
				color = new PdfRgbColor(216, 191, 216);
			}
			else if (text == "tomato")
			{
				color = new PdfRgbColor(255, 99, 71);
			}
			else if (text == "turquoise")
			{
				color = new PdfRgbColor(64, 224, 208);
			}
			else if (text == "violet")
			{
				color = new PdfRgbColor(238, 130, 238);
			}
			else if (text == "wheat")
			{
				color = new PdfRgbColor(245, 222, 179);
			}
			else if (text == "white")
			{
				color = new PdfRgbColor(255, 255, 255);
			}
			else if (text == "whitesmoke")
			{
				color = new PdfRgbColor(245, 245, 245);
			}
			else if (text == "yellow")
			{
				color = new PdfRgbColor(255, 255, 0);
			}
			else if (text == "yellowgreen")
			{
				color = new PdfRgbColor(154, 205, 50);
			}

			// Keywords match exactly after trimming, so different letter case, such as "Red",
			// falls through every branch and returns fallback.
			return color;
		}

		/// <summary>
		/// Parses inline CSS text into property/value pairs: "fill:red; stroke:blue;" gives {fill:
		/// red, stroke: blue}. The empty part after the final ';' has an empty key and is skipped.
		/// </summary>
		internal static Dictionary<string, string> ParseStyle(string style)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();

			string[] parts = style.Split(new char[] { ';' });
			string key = "";
			for (int i = 0; i < parts.Length; i++)
			{
				// Only the text up to the second ':' is kept; memberParts[1] is the part between
				// the first and second colon.
				string[] memberParts = parts[i].Split(new char[] { ':' });
				key = memberParts[0].Trim();
				if (key != "")
				{
					// A repeated property overwrites the earlier one, so the last declaration in
					// the string wins.
					result[key] = memberParts[1].Trim();
				}
			}

			return result;
		}

		/// <summary>
		/// Parses an SVG transform list into a matrix, applying translate, rotate, scale and matrix
		/// in the order written. It returns null when the attribute is absent, so callers can tell
		/// "no transform" from an identity.
		/// </summary>
		internal static PdfMatrix GetTransform(this XmlNode node, XmlName attributeName)
		{
			PdfMatrix matrix = null;

			string transform = null;
			if (node.Attributes.TryGetValue(attributeName, out transform))
			{
				matrix = new PdfMatrix();
				// Splitting on the parentheses alternates names and argument lists:
				// "translate(10,20) scale(2)" gives "translate", "10,20", " scale", "2". That is
				// why the loop steps by two and trims each name.
				string[] parts = transform.Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < parts.Length - 1; i += 2)
				{
					// Unrecognised operations, such as skewX, fall through every branch; their
					// arguments are skipped with them.
					string operation = parts[i].Trim();

					if (operation == "translate")
					{
						string[] args = parts[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double dx = 0;
						double.TryParse(args[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dx);
						double dy = 0;
						// translate with a single argument moves only along x, leaving dy at 0.
						if (args.Length > 1)
						{
							double.TryParse(args[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dy);
						}
						matrix.Translate(dx, dy);
					}
					else if (operation == "rotate")
					{
						string[] args = parts[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double angle = 0;
						double.TryParse(args[0].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out angle);
						// Only the angle is read; any centre arguments after it are ignored.
						matrix.Rotate(angle);
					}
					else if (operation == "scale")
					{
						string[] args = parts[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double sx = 0;
						double.TryParse(args[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out sx);
						// A single scale argument is used for both axes, so "scale(2)" doubles x
						// and y.
						double sy = sx;
						if (args.Length > 1)
						{
							double.TryParse(args[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out sy);
						}
						matrix.Scale(sx, sy);
					}
					else if (operation == "matrix")
					{
						string[] args = parts[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double a = 0;
						double.TryParse(args[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out a);
						double b = 0;
						double.TryParse(args[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out b);
						double c = 0;
						double.TryParse(args[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out c);
						double d = 0;
						double.TryParse(args[3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d);
						double tx = 0;
						double.TryParse(args[4], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out tx);
						double ty = 0;
						double.TryParse(args[5], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out ty);

						// The six SVG values a b c d e f are passed in that order as a full matrix
						// and multiplied into the running matrix.
						matrix.Multiply(new PdfMatrix(a, b, c, d, tx, ty));
					}
				}
			}
			return matrix;
		}

		/// <summary>
		/// Finds a presentation property by walking from the node up through its ancestors. At each
		/// level, it merges the direct attribute, then inline style, then a CSS ".class" rule, then
		/// a CSS rule for the element name; earlier sources take precedence. It stops at the first
		/// level that supplies the property and returns "" if none does.
		/// </summary>
		internal static string GetStyleValue(this XmlNode node, XmlName propertyName)
		{
			string result = "";
			Dictionary<string, string> style = new Dictionary<string, string>();

			XmlName classAttName = new XmlName("class");
			XmlNode styleNode = node;
			while (styleNode != null)
			{
				// The direct attribute is stored first, so within one element it wins over inline
				// style and CSS for the same property.
				if (styleNode.Attributes.TryGetValue(propertyName, out result))
				{
					style[propertyName.Value] = result;
				}

				// Inline style entries only fill keys not already present, both from this
				// element's attribute and from lower levels.
				Dictionary<string, string> styleStyle = styleNode.Style;
				if (styleStyle != null)
				{
					foreach (KeyValuePair<string, string> pair in styleStyle)
					{
						if (!style.ContainsKey(pair.Key))
						{
							style[pair.Key] = pair.Value;
						}
					}
				}

				if (styleNode.Document.Css != null)
				{
					string className = null;
					if (styleNode.Attributes.TryGetValue(classAttName, out className))
					{
						// The whole class attribute is used as one selector key, so "a b" looks up
						// ".a b".
						if (styleNode.Document.Css.ContainsKey("." + className))
						{
							foreach (KeyValuePair<string, string> pair in styleNode.Document.Css["." + className])
							{
								if (!style.ContainsKey(pair.Key))
								{
									style[pair.Key] = pair.Value;
								}
							}
						}
					}

					if (styleNode.Document.Css.ContainsKey(styleNode.Name.Value))
					{
						foreach (KeyValuePair<string, string> pair in styleNode.Document.Css[styleNode.Name.Value])
						{
							if (!style.ContainsKey(pair.Key))
							{
								style[pair.Key] = pair.Value;
							}
						}
					}
				}

				// Other properties collected in the dictionary are ignored; the walk ends as soon
				// as the requested one is known, so the nearest element that defines it wins.
				if (style.TryGetValue(propertyName.Value, out result))
				{
					break;
				}

				styleNode = styleNode.ParentNode;
			}

			// TryGetValue leaves result null on the last failed lookup, so this converts "not
			// found anywhere" to "".
			if (result == null)
			{
				result = "";
			}

			return result;
		}

		/*
			rx,ry      the x and y radius of the ellipse. To draw a circle keep rx and ry identical. If the radius is larger than half the curve length, the ellipse will be scaled.

			angle      the rotation of the ellipse in degrees relative the x axis.

			fA         0 - smaller part of the arc, 1 - larger part of the arc.

			fS         0 - counter clockwise, 1 - clockwise.

			x,y        the end points for the arc.

			Center parameterization per http://www.w3.org/TR/SVG/implnote.html#ArcImplementationNotes
		 */
		internal static double[] ArcCenterParameters(PdfPoint startPoint, PdfPoint endPoint, double radiusX, double radiusY, double rotation, bool largeArc, bool sweep)
		{
			// Returns {rx, ry, cx, cy, start angle, sweep angle}, with angles in degrees and radii
			// possibly enlarged. Example: start (0,0), end (2,0), rx = ry = 1, rotation 0,
			// largeArc false, sweep true gives {1, 1, 1, 0, 180, 180}: a half circle centred at
			// (1, 0) starting at 180°.
			double[] result = new double[6];

			double x1 = startPoint.X;
			double y1 = startPoint.Y;
			double x2 = endPoint.X;
			double y2 = endPoint.Y;

			// Step 1: Compute (x1', y1')
			var dx2 = (x1 - x2) / 2.0;
			// Half the start-minus-end vector, rotated into the ellipse's frame; in the example,
			// it is (-1, 0) and stays (-1, 0) because the rotation is 0.
			var dy2 = (y1 - y2) / 2.0;
			double angle = rotation * System.Math.PI / 180.0;

			var cosAngle = System.Math.Cos(angle);
			var sinAngle = System.Math.Sin(angle);

			var x1_ = (cosAngle * dx2) + (sinAngle * dy2);
			var y1_ = (-sinAngle * dx2) + (cosAngle * dy2);

			// Step 2: Compute (cx', cy')
			var rx = System.Math.Abs(radiusX);
			var ry = System.Math.Abs(radiusY);

			var rxx = rx * rx;
			var ryy = ry * ry;
			var x1_x1_ = x1_ * x1_;
			var y1_y1_ = y1_ * y1_;

			// Adjust radii
			var radiiTest = (x1_x1_ / rxx) + (y1_y1_ / ryy);
			// Radii too small to join the endpoints are scaled up just enough: rx = ry = 0.5 with
			// endpoints 2 apart gives radiiTest = 1 / 0.25 = 4, so both radii grow by √4 to 1.
			if (radiiTest > 1)
			{
				rx = System.Math.Sqrt(radiiTest) * rx;
				ry = System.Math.Sqrt(radiiTest) * ry;
				rxx = rx * rx;
				ryy = ry * ry;
			}

			// Picks which of the two possible centres to use: the negative root when the large-arc
			// and sweep flags are equal, the positive root when they differ.
			double sign = (largeArc == sweep) ? -1 : 1;
			var sq = ((rxx * ryy) - (rxx * y1_y1_) - (ryy * x1_x1_)) / ((rxx * y1_y1_) + (ryy * x1_x1_));
			// A negative value, which can arise from rounding when the radii were just scaled to
			// fit exactly, is clamped to 0 so Sqrt doesn't return NaN; the centre then falls on
			// the chord's midpoint.
			sq = (sq < 0) ? 0 : sq;
			var coef = (sign * System.Math.Sqrt(sq));
			var cx_ = coef * ((rx * y1_) / ry);
			var cy_ = coef * -((ry * x1_) / rx);

			// Step 3: Compute (cx, cy) from (cx', cy')
			var sx2 = (x1 + x2) / 2.0;
			var sy2 = (y1 + y2) / 2.0;
			var cx = sx2 + ((cosAngle * cx_) - (sinAngle * cy_));
			var cy = sy2 + ((sinAngle * cx_) + (cosAngle * cy_));

			// Step 4: Compute θ1 and Δθ
			var ux = (x1_ - cx_) / rx;
			var uy = (y1_ - cy_) / ry;
			var vx = (-x1_ - cx_) / rx;
			var vy = (-y1_ - cy_) / ry;

			// Compute the start angle
			var n = System.Math.Sqrt((ux * ux) + (uy * uy));
			var p = ux; // (1 * ux) + (0 * uy)
			sign = (uy < 0) ? -1.0 : 1.0;
			// Start angle of the vector (1, 0) to u; Acos gives 0..π, and the sign of uy places it
			// above or below the x axis. In the example, u = (-1, 0) gives 180°.
			var angleStart = (sign * System.Math.Acos(p / n));

			// Convert from radians to degrees
			angleStart = angleStart * 180 / System.Math.PI;

			// Compute the sweep angle
			n = System.Math.Sqrt((ux * ux + uy * uy) * (vx * vx + vy * vy));
			// Dot product of u and v; the sign of their cross product gives the turning direction.
			// In the example, u = (-1, 0) and v = (1, 0) give p = -1 and a cross product of 0, so
			// Acos gives 180°.
			p = ux * vx + uy * vy;
			sign = (ux * vy - uy * vx < 0) ? -1.0 : 1.0;
			var angleEnd = (sign * System.Math.Acos(p / n));
			// Convert from radians to degrees
			angleEnd = angleEnd * 180 / System.Math.PI;
			// Forces the sweep to match the flag: negative (counter-clockwise) when sweep is false
			// and positive when it is true, e.g. 90° with sweep false becomes -270°.
			if (!sweep && angleEnd > 0)
			{
				angleEnd -= 360;
			}
			else if (sweep && angleEnd < 0)
			{
				angleEnd += 360;
			}
			// C# % keeps the dividend's sign, so negative sweeps stay negative, e.g. -450 % 360 =
			// -90, while exactly 360 becomes 0.
			angleEnd %= 360;
			angleStart %= 360;

			result[0] = rx;
			result[1] = ry;
			result[2] = cx;
			result[3] = cy;
			result[4] = angleStart;
			result[5] = angleEnd;

			return result;
		}

	}
}
