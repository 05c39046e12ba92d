/*
 * Walks a PDF content stream one operator at a time and turns its drawing operations into a flat
 * list of visual objects: paths, clips, images, shadings, text fragments and, optionally, form
 * containers. Path-building operators collect untransformed segments in currentPath until a
 * painting, clipping or end-path operator maps them through the current transform and records
 * them. Each recorded object captures the top graphics state's transform, clip, alpha and tag
 * name, plus the active marked-content id and optional content group. Form XObjects are parsed by
 * a child parser that shares the chain of forms being parsed, while the context's Resources
 * temporarily point at the form. Text operators are passed to a TextContentParser, whose fragments
 * become text objects.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Parses one content stream or form and leaves its results in VisualObjects. Path,
	/// marked-content and optional-content state carry over from one operator to the next.
	/// </summary>
	internal class VisualObjectContentParser : PdfContentParser
	{
		/// <summary>
		/// Holds one entry per open marked-content section on top of the entry pushed by the
		/// constructor. The top entry is attached to each new object, and a null entry means no
		/// group.
		/// </summary>
		private Stack<PdfOptionalContentGroup> optionalContentStack;

		/// <summary>
		/// The page or form being parsed. It is handed to every visual object created here and
		/// resolves /OC names to groups.
		/// </summary>
		private PdfContentStreamContainer contentContainer;

		private TextContentParser textParser;

		/// <summary>
		/// Segments in user space added since the last painting operator. Painting methods replace
		/// it with a new list rather than clearing it.
		/// </summary>
		private List<PdfPathItem> currentPath;

		private List<PdfVisualObject> visualObjects;

		/// <summary>
		/// -1 means no marked-content id is active. Otherwise the value is copied into each new
		/// object's ResourceKey.
		/// </summary>
		private int markedContentId;

		/// <summary>
		/// Counts the marked-content sections open while an id is active. When it drops back to
		/// zero, the id is reset to -1.
		/// </summary>
		private int markedContentDepth;

		/// <summary>
		/// The same list instance is passed down to child form parsers, so it always holds the
		/// chain of forms currently being parsed, outermost first.
		/// </summary>
		private List<PdfCosStream> activeForms;

		/// <summary>
		/// Top-level entry point: fresh graphics state, no inherited group, and the given id (-1
		/// for none).
		/// </summary>
		internal VisualObjectContentParser(PdfContentStreamContainer container, int markedContentId)
			: this(new PdfGraphicsState(), container, markedContentId, null)
		{
		}

		/// <summary>
		/// Used directly for form XObjects. The caller's state, id and group carry into the form's
		/// own objects.
		/// </summary>
		internal VisualObjectContentParser(PdfGraphicsState initialState, PdfContentStreamContainer container, int markedContentId, PdfOptionalContentGroup optionalContentGroup)
			: base(initialState)
		{
			visualObjects = new List<PdfVisualObject>();
			// The text parser is built around the same initial state object.
			textParser = new TextContentParser(initialState);
			currentPath = new List<PdfPathItem>();
			this.markedContentId = markedContentId;
			// An inherited MCID counts as one open section, so the form's own balanced sections
			// do not clear it.
			markedContentDepth = markedContentId != -1 ? 1 : 0;
			contentContainer = container;
			optionalContentStack = new Stack<PdfOptionalContentGroup>();
			// Pushed even when null, so the stack starts non-empty and the bottom entry is the
			// inherited group.
			optionalContentStack.Push(optionalContentGroup);
			activeForms = new List<PdfCosStream>();
		}

		/// <summary>
		/// Compares by reference, so only the same stream object counts as active. An equal
		/// dictionary loaded separately does not.
		/// </summary>
		private bool IsFormActive(PdfCosStream form)
		{
			for (int i = 0; i < activeForms.Count; i++)
			{
				if (ReferenceEquals(activeForms[i], form))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the top of the stack, or null if an extra EMC has emptied it.
		/// </summary>
		internal PdfOptionalContentGroup CurrentOptionalContentGroup
		{
			get
			{
				PdfOptionalContentGroup result = null;
				if (optionalContentStack.Count > 0)
				{
					result = optionalContentStack.Peek();
				}
				return result;
			}
		}

		internal List<PdfVisualObject> VisualObjects => visualObjects;

		/// <summary>
		/// Handles a single operator. Numeric operands are read from index 1 upward in this method:
		/// for example, re reads x, y, w and h from indices 1 to 4.
		/// </summary>
		public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			// The text parser gets the context on every call, so font lookups follow the current
			// Resources, which change while a form is being parsed.
			XmlFileOptions xmlFileOptions = context as XmlFileOptions;
			textParser.Context = xmlFileOptions;
			// Most operators change this top-of-stack state in place, so their effects last until
			// the matching Q.
			PdfGraphicsState pdfGraphicsState = graphicsState.Peek();
			switch (op)
			{
				// BDC. A /OC tag with a name operand switches the group, so "/OC /MC0 BDC" looks
				// up MC0 in the container. With any other tag, a name operand keeps the current
				// group. An inline dictionary can supply an MCID.
				case PdfContentStreamOperatorType.BeginMarkedContentPropertyList:
					{
						bool flag = false;
						PdfOptionalContentGroup pdfOptionalContentGroup = CurrentOptionalContentGroup;
						if (objectOperands.Count > 0)
						{
							PdfCosName pdfCosName = objectOperands[0] as PdfCosName;
							flag = (pdfCosName != null && pdfCosName.Value == "/OC");
						}
						if (objectOperands.Count > 1)
						{
							PdfCosDictionary pdfCosDictionary = objectOperands[1] as PdfCosDictionary;
							if (pdfCosDictionary != null)
							{
								int mcid = pdfCosDictionary.GetKeyValueAsInt(PdfNames.MCID, -1);
								// An id that is already active wins over nested ones. Trace:
								// "<</MCID 3>> BDC" with none active sets the id to 3 and the
								// depth to 1; a nested BMC raises the depth to 2; two EMCs bring
								// it to 0 and reset the id to -1.
								if (mcid != -1 && markedContentId == -1)
								{
									markedContentId = mcid;
								}
							}
							PdfCosName pdfCosName2 = objectOperands[1] as PdfCosName;
							if (pdfCosName2 != null && flag)
							{
								string name = pdfCosName2.Value;
								pdfOptionalContentGroup = contentContainer.GetOptionalContentGroup(name);
							}
						}
						// Counts the section that just set the id as well as sections nested
						// inside an active one.
						if (markedContentId != -1)
						{
							markedContentDepth++;
						}
						optionalContentStack.Push(pdfOptionalContentGroup);
						break;
					}
				// BMC changes no group but pushes a copy of the current one, so the later EMC pop
				// stays balanced.
				case PdfContentStreamOperatorType.BeginMarkedContent:
					if (markedContentDepth > 0)
					{
						markedContentDepth++;
					}
					optionalContentStack.Push(CurrentOptionalContentGroup);
					break;
				// EMC. Because the constructor counts an inherited id as depth 1, only an EMC
				// beyond the form's own BMC/BDC pairs clears it.
				case PdfContentStreamOperatorType.EndMarkedContent:
					if (markedContentDepth > 0)
					{
						markedContentDepth--;
					}
					if (markedContentDepth == 0)
					{
						markedContentId = -1;
					}
					if (optionalContentStack.Count > 0)
					{
						optionalContentStack.Pop();
					}
					break;
				case PdfContentStreamOperatorType.SaveGraphicsState:
					// q pushes a copy of the current state, so later changes can be undone by Q.
					graphicsState.Push(new PdfGraphicsState(pdfGraphicsState));
					break;
				case PdfContentStreamOperatorType.RestoreGraphicsState:
					graphicsState.Pop();
					break;
				// gs. TagName is recorded even when the ExtGState name cannot be found, and it
				// flows into each later object's UpdateActivator.
				case PdfContentStreamOperatorType.SetGraphicsState:
					{
						PdfCosName pdfCosName5 = objectOperands[0] as PdfCosName;
						pdfGraphicsState.TagName = pdfCosName5.Value;
						PdfCosDictionary pdfCosDictionary3 = FindExtGStateInResources((context as XmlFileOptions).Resources, pdfCosName5);
						if (pdfCosDictionary3 != null)
						{
							// The current values serve as defaults, so a dictionary without ca or
							// CA leaves that alpha unchanged.
							pdfGraphicsState.FillAlpha = pdfCosDictionary3.GetKeyValueAsNumber(PdfNames.ca, pdfGraphicsState.FillAlpha);
							pdfGraphicsState.StrokeAlpha = pdfCosDictionary3.GetKeyValueAsNumber(PdfNames.CA, pdfGraphicsState.StrokeAlpha);
							try
							{
								// The leading slash is stripped and the name is parsed
								// case-insensitively, so "/Multiply" becomes Multiply. Any failure
								// while reading or parsing leaves BlendMode as it was.
								string blendModeName = pdfCosDictionary3.GetKeyValueAsString(PdfNames.BM, "/Normal");
								pdfGraphicsState.BlendMode = (PdfBlendMode)Enum.Parse(typeof(PdfBlendMode), blendModeName.Substring(1), true);
							}
							catch
							{
							}
						}
						break;
					}
				case PdfContentStreamOperatorType.ConcatenateMatrix:
					HandleConcatenateMatrix(pdfGraphicsState, doubleOperands);
					break;
				case PdfContentStreamOperatorType.SetLineWidth:
					HandleSetLineWidth(pdfGraphicsState, doubleOperands);
					break;
				case PdfContentStreamOperatorType.SetLineCap:
					HandleSetLineCap(pdfGraphicsState, doubleOperands);
					break;
				case PdfContentStreamOperatorType.SetLineJoin:
					HandleSetLineJoin(pdfGraphicsState, doubleOperands);
					break;
				case PdfContentStreamOperatorType.SetLineDashPattern:
					HandleSetLineDashPattern(pdfGraphicsState, doubleOperands, objectOperands);
					break;
				case PdfContentStreamOperatorType.MoveTo:
				case PdfContentStreamOperatorType.LineTo:
					{
						// Points are stored untransformed. The CTM is applied only when the path
						// is painted, so a later cm affects segments already added.
						PdfPathItem pdfPathItem = new PdfPathItem((op == PdfContentStreamOperatorType.MoveTo) ? PdfPathItemType.MoveTo : PdfPathItemType.LineTo);
						pdfPathItem.Points = new PdfPoint[1]
						{
						new PdfPoint(doubleOperands[1], doubleOperands[2])
						};
						currentPath.Add(pdfPathItem);
						break;
					}
				// c stores three points. v and y store two each, because in PDF one control point
				// coincides with the current point or with the end point.
				case PdfContentStreamOperatorType.CCurveTo:
					{
						PdfPathItem pdfPathItem2 = new PdfPathItem(PdfPathItemType.CCurveTo);
						pdfPathItem2.Points = new PdfPoint[3]
						{
						new PdfPoint(doubleOperands[1], doubleOperands[2]),
						new PdfPoint(doubleOperands[3], doubleOperands[4]),
						new PdfPoint(doubleOperands[5], doubleOperands[6])
						};
						currentPath.Add(pdfPathItem2);
						break;
					}
				case PdfContentStreamOperatorType.VCurveTo:
				case PdfContentStreamOperatorType.YCurveTo:
					{
						PdfPathItem pdfPathItem3 = new PdfPathItem((op == PdfContentStreamOperatorType.VCurveTo) ? PdfPathItemType.VCurveTo : PdfPathItemType.YCurveTo);
						pdfPathItem3.Points = new PdfPoint[2]
						{
						new PdfPoint(doubleOperands[1], doubleOperands[2]),
						new PdfPoint(doubleOperands[3], doubleOperands[4])
						};
						currentPath.Add(pdfPathItem3);
						break;
					}
				// re stores opposite corners (x, y) and (x+w, y+h): "10 20 30 40 re" gives (10,20)
				// and (40,60). Negative sizes give corners in the other order.
				case PdfContentStreamOperatorType.Rectangle:
					{
						PdfPathItem pdfPathItem4 = new PdfPathItem(PdfPathItemType.Rectangle);
						pdfPathItem4.Points = new PdfPoint[2]
						{
						new PdfPoint(doubleOperands[1], doubleOperands[2]),
						new PdfPoint(doubleOperands[1] + doubleOperands[3], doubleOperands[2] + doubleOperands[4])
						};
						currentPath.Add(pdfPathItem4);
						break;
					}
				// h adds a close marker with no points.
				case PdfContentStreamOperatorType.CloseSubpath:
					{
						PdfPathItem item = new PdfPathItem(PdfPathItemType.CloseSubpath);
						currentPath.Add(item);
						break;
					}
				case PdfContentStreamOperatorType.Stroke:
					AddStrokePath(pdfGraphicsState);
					break;
				// s closes the subpath and then strokes it.
				case PdfContentStreamOperatorType.CloseStroke:
					{
						PdfPathItem item3 = new PdfPathItem(PdfPathItemType.CloseSubpath);
						currentPath.Add(item3);
						AddStrokePath(pdfGraphicsState);
						break;
					}
				// f, F and f* fill. Only f* uses even-odd; AddFillPath treats F as nonzero.
				case PdfContentStreamOperatorType.FillNonZero:
				case PdfContentStreamOperatorType.FillNonZero2:
				case PdfContentStreamOperatorType.FillOddEven:
					AddFillPath(pdfGraphicsState, op);
					break;
				case PdfContentStreamOperatorType.FillNonZeroStroke:
				case PdfContentStreamOperatorType.FillEvenOddStroke:
					AddFillStrokePath(pdfGraphicsState, op);
					break;
				// b and b* close the subpath before filling and stroking.
				case PdfContentStreamOperatorType.CloseFillNonZeroStroke:
				case PdfContentStreamOperatorType.CloseFillEvenOddStroke:
					{
						PdfPathItem item4 = new PdfPathItem(PdfPathItemType.CloseSubpath);
						currentPath.Add(item4);
						AddFillStrokePath(pdfGraphicsState, op);
						break;
					}
				case PdfContentStreamOperatorType.EndPath:
					AddEndPath(pdfGraphicsState);
					break;
				// W and W* record the clip at once but leave currentPath intact, so the following
				// painting or n operator consumes the same segments.
				case PdfContentStreamOperatorType.SetClipNonZero:
				case PdfContentStreamOperatorType.SetClipEvenOdd:
					AddClippingPath(pdfGraphicsState, op);
					break;
				// Do. A name missing from the current Resources, or a subtype other than /Image or
				// /Form, adds nothing.
				case PdfContentStreamOperatorType.DisplayXObject:
					{
						PdfCosName pdfCosName3 = objectOperands[0] as PdfCosName;
						PdfCosStream pdfCosStream = FindXObjectInResources(xmlFileOptions.Resources, pdfCosName3);
						if (pdfCosStream == null)
						{
							break;
						}
						string subtype = pdfCosStream.GetKeyValueAsString("/Subtype", "");
						if (subtype == "/Image")
						{
							// Decodes pixel data only when Uncheck is set. Otherwise the object
							// carries only the metadata filled in below.
							PdfVisualImage pdfVisualImage = xmlFileOptions.Uncheck ? PdfImageDecoder.Decode(pdfCosStream, false, true, false, null) : new PdfVisualImage();
							pdfVisualImage.ImageID = pdfCosName3.Value;
							// An image fills the unit square of user space, so mapping its corners
							// through the CTM places it on the page. With CTM [200 0 0 100 50 50],
							// the corners become (50,50), (250,50), (250,150) and (50,150).
							PdfPoint[] points = new PdfPoint[4]
							{
							new PdfPoint(0.0, 0.0),
							new PdfPoint(1.0, 0.0),
							new PdfPoint(1.0, 1.0),
							new PdfPoint(0.0, 1.0)
							};
							pdfGraphicsState.CTM.TransformPoints(points);
							pdfVisualImage.ImageCorners = points;
							pdfVisualImage.Width = pdfCosStream.GetKeyValueAsInt(PdfNames.Width, 0);
							pdfVisualImage.Height = pdfCosStream.GetKeyValueAsInt(PdfNames.Height, 0);
							// Resolution is pixels per 72 points. For example, 400 pixels shown
							// 200 points wide gives 144 dpi. A zero display size skips the
							// division and leaves Dpi unset.
							if (pdfVisualImage.DisplayWidth != 0.0)
							{
								pdfVisualImage.DpiX = pdfVisualImage.Width * 72 / pdfVisualImage.DisplayWidth;
							}
							if (pdfVisualImage.DisplayHeight != 0.0)
							{
								pdfVisualImage.DpiY = pdfVisualImage.Height * 72 / pdfVisualImage.DisplayHeight;
							}
							pdfVisualImage.BitsPerComponent = pdfCosStream.GetKeyValueAsInt(PdfNames.BitsPerComponent, 0);
							if (pdfCosStream[PdfNames.ColorSpace] != null)
							{
								pdfVisualImage.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(pdfCosStream[PdfNames.ColorSpace]);
							}
							PdfVisualObject pdfVisualObject = new PdfImageVisualObject(pdfVisualImage, contentContainer);
							// The CTM is copied so a later cm on the live state cannot move this
							// object. The clip is shared as the same object.
							pdfVisualObject.CTM = new PdfMatrix(pdfGraphicsState.CTM);
							pdfVisualObject.GraphicsState = new PdfVisualObjectGraphicsState();
							pdfVisualObject.GraphicsState.ClippingPath = pdfGraphicsState.PathVisualObject;
							pdfVisualObject.GraphicsState.FillAlpha = pdfGraphicsState.FillAlpha;
							pdfVisualObject.GraphicsState.StrokeAlpha = pdfGraphicsState.StrokeAlpha;
							pdfVisualObject.GraphicsState.UpdateActivator = pdfGraphicsState.TagName;
							pdfVisualObject.ResourceKey = markedContentId;
							pdfVisualObject.OptionalContentGroup = CurrentOptionalContentGroup;
							visualObjects.Add(pdfVisualObject);
							break;
						}
						if (subtype == "/Form")
						{
							// Skips a form that is already being parsed further up the chain,
							// which stops a form that draws itself, directly or through other
							// forms, from recursing without end.
							if (IsFormActive(pdfCosStream))
							{
								break;
							}
							// The form /Matrix is multiplied into a copy of the state, leaving the
							// caller's top state alone. The copy is also used for the container
							// object built below.
							PdfCosArray pdfCosArray6 = pdfCosStream[PdfNames.Matrix] as PdfCosArray;
							if (pdfCosArray6 != null)
							{
								PdfMatrix matrix = new PdfMatrix(pdfCosArray6.ToDoubleArray());
								pdfGraphicsState = new PdfGraphicsState(pdfGraphicsState);
								pdfGraphicsState.CTM.Multiply(matrix);
							}
							VisualObjectContentParser optionsHelper = new VisualObjectContentParser(pdfGraphicsState, new PdfFormXObject(pdfCosStream), markedContentId, CurrentOptionalContentGroup);
							// Links the form to the enclosing resources through /Parent and points
							// the context at the form while it is parsed, so names inside it
							// resolve against its own dictionary. Both are undone after parsing.
							pdfCosStream[PdfNames.Parent] = xmlFileOptions.Resources;
							PdfCosDictionary removeConfig = xmlFileOptions.Resources;
							xmlFileOptions.Resources = pdfCosStream;
							optionsHelper.Context = xmlFileOptions;
							optionsHelper.activeForms = activeForms;
							// Pushed before parsing and popped in finally, so the chain stays
							// correct even if parsing the form throws.
							activeForms.Add(pdfCosStream);
							try
							{
								optionsHelper.ParseContent(pdfCosStream.DecodedStream, true, true);
							}
							finally
							{
								activeForms.RemoveAt(activeForms.Count - 1);
							}
							pdfCosStream[PdfNames.Parent] = null;
							xmlFileOptions.Resources = removeConfig;
							// With ListDevice set, the form's objects are wrapped in one container
							// object. Otherwise they are added straight into this parser's list.
							if (xmlFileOptions.ListDevice)
							{
								PdfPoint[] points2 = null;
								double left = 0.0;
								double bottom = 0.0;
								double right = 0.0;
								double top = 0.0;
								PdfCosArray pdfCosArray7 = pdfCosStream[PdfNames.BBox] as PdfCosArray;
								if (pdfCosArray7 != null)
								{
									double[] bbox = pdfCosArray7.ToDoubleArray();
									// Normalises the BBox whatever the corner order: [100 50 0 0]
									// gives left 0, bottom 0, right 100 and top 50, so Width is
									// 100 and Height is 50 in form space. Without a BBox, the
									// corners stay null and the size is 0.
									left = Math.Min(bbox[0], bbox[2]);
									bottom = Math.Min(bbox[1], bbox[3]);
									right = Math.Max(bbox[0], bbox[2]);
									top = Math.Max(bbox[1], bbox[3]);
									points2 = new PdfPoint[4]
									{
									new PdfPoint(left, bottom),
									new PdfPoint(right, bottom),
									new PdfPoint(right, top),
									new PdfPoint(left, top)
									};
									pdfGraphicsState.CTM.TransformPoints(points2);
								}
								List<PdfVisualObject> list = new List<PdfVisualObject>();
								for (int i = 0; i < optionsHelper.VisualObjects.Count; i++)
								{
									list.Add(optionsHelper.VisualObjects[i]);
								}
								PdfFormXObjectVisualObject pdfFormXObjectVisualObject = new PdfFormXObjectVisualObject(contentContainer);
								pdfFormXObjectVisualObject.FormXObjectID = pdfCosName3.Value;
								pdfFormXObjectVisualObject.VisualObjects = new PdfVisualObjectCollection(list);
								pdfFormXObjectVisualObject.CTM = new PdfMatrix(pdfGraphicsState.CTM);
								pdfFormXObjectVisualObject.GraphicsState = new PdfVisualObjectGraphicsState();
								pdfFormXObjectVisualObject.GraphicsState.FillAlpha = pdfGraphicsState.FillAlpha;
								pdfFormXObjectVisualObject.GraphicsState.StrokeAlpha = pdfGraphicsState.StrokeAlpha;
								pdfFormXObjectVisualObject.GraphicsState.ClippingPath = pdfGraphicsState.PathVisualObject;
								pdfFormXObjectVisualObject.GraphicsState.UpdateActivator = pdfGraphicsState.TagName;
								pdfFormXObjectVisualObject.FormXObjectCorners = points2;
								pdfFormXObjectVisualObject.Width = right - left;
								pdfFormXObjectVisualObject.Height = top - bottom;
								// A /Group dictionary becomes the container's TransparencyGroup
								// through BatchBuildMenu.
								PdfCosDictionary pdfCosDictionary6 = pdfCosStream[PdfNames.Group] as PdfCosDictionary;
								if (pdfCosDictionary6 != null)
								{
									pdfFormXObjectVisualObject.TransparencyGroup = PdfGroupXObject.BatchBuildMenu(pdfCosDictionary6);
								}
								pdfFormXObjectVisualObject.ResourceKey = markedContentId;
								pdfFormXObjectVisualObject.OptionalContentGroup = CurrentOptionalContentGroup;
								visualObjects.Add(pdfFormXObjectVisualObject);
							}
							else
							{
								for (int i = 0; i < optionsHelper.VisualObjects.Count; i++)
								{
									visualObjects.Add(optionsHelper.VisualObjects[i]);
								}
							}
						}
						break;
					}
				default:
					// BI. An inline image has no resource name, so ImageID is null. Its dictionary
					// is parsed from the inherited work buffer.
					if (op == PdfContentStreamOperatorType.BeginImage)
					{
						PdfCosDictionary pdfCosDictionary = streamParser.ParseDictionary(workBuffer, 0L, 0);
						PdfVisualImage pdfVisualImage2 = new PdfVisualImage();
						pdfVisualImage2.ImageID = null;
						PdfPoint[] points3 = new PdfPoint[4]
						{
						new PdfPoint(0.0, 0.0),
						new PdfPoint(1.0, 0.0),
						new PdfPoint(1.0, 1.0),
						new PdfPoint(0.0, 1.0)
						};
						pdfGraphicsState.CTM.TransformPoints(points3);
						pdfVisualImage2.ImageCorners = points3;
						pdfVisualImage2.Width = pdfCosDictionary.GetKeyValueAsInt("/Width", 0);
						// Inline image dictionaries may use the abbreviated keys /W and /H, so
						// these are tried when the full keys give 0.
						if (pdfVisualImage2.Width == 0)
						{
							pdfVisualImage2.Width = pdfCosDictionary.GetKeyValueAsInt("/W", 0);
						}
						pdfVisualImage2.Height = pdfCosDictionary.GetKeyValueAsInt("/Height", 0);
						if (pdfVisualImage2.Height == 0)
						{
							pdfVisualImage2.Height = pdfCosDictionary.GetKeyValueAsInt("/H", 0);
						}
						if (pdfVisualImage2.DisplayWidth != 0.0)
						{
							pdfVisualImage2.DpiX = pdfVisualImage2.Width * 72 / pdfVisualImage2.DisplayWidth;
						}
						if (pdfVisualImage2.DisplayHeight != 0.0)
						{
							pdfVisualImage2.DpiY = pdfVisualImage2.Height * 72 / pdfVisualImage2.DisplayHeight;
						}
						// Pixel data, colour space and bit depth come from HandleInlineImage. If
						// it returns null, the object keeps only its size and placement.
						PdfVisualImage pdfVisualImage3 = HandleInlineImage(new PdfContentStreamContainer(xmlFileOptions.Resources as PdfCosDictionaryContainer), pdfCosDictionary, xmlFileOptions.Uncheck, null);
						if (pdfVisualImage3 != null)
						{
							pdfVisualImage2.ImageStream = pdfVisualImage3.ImageStream;
							pdfVisualImage2.ColorSpace = pdfVisualImage3.ColorSpace;
							pdfVisualImage2.BitsPerComponent = pdfVisualImage3.BitsPerComponent;
						}
						PdfVisualObject pdfVisualObject2 = new PdfImageVisualObject(pdfVisualImage2, contentContainer);
						pdfVisualObject2.CTM = new PdfMatrix(pdfGraphicsState.CTM);
						pdfVisualObject2.GraphicsState = new PdfVisualObjectGraphicsState();
						pdfVisualObject2.GraphicsState.ClippingPath = pdfGraphicsState.PathVisualObject;
						pdfVisualObject2.GraphicsState.FillAlpha = pdfGraphicsState.FillAlpha;
						pdfVisualObject2.GraphicsState.StrokeAlpha = pdfGraphicsState.StrokeAlpha;
						pdfVisualObject2.GraphicsState.UpdateActivator = pdfGraphicsState.TagName;
						pdfVisualObject2.ResourceKey = markedContentId;
						pdfVisualObject2.OptionalContentGroup = CurrentOptionalContentGroup;
						visualObjects.Add(pdfVisualObject2);
					}
					else if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
					{
						// CS and cs resolve colour space names against the current Resources,
						// which may belong to a form.
						HandleSetStrokeColorSpace(pdfGraphicsState, xmlFileOptions.Resources, objectOperands[0] as PdfCosName);
					}
					else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
					{
						HandleSetFillColorSpace(pdfGraphicsState, xmlFileOptions.Resources, objectOperands[0] as PdfCosName);
					}
					else if (op == PdfContentStreamOperatorType.SetStrokeColor)
					{
						HandleSetStrokeColor(pdfGraphicsState, doubleOperands);
					}
					else if (op == PdfContentStreamOperatorType.SetStrokeColorN)
					{
						// SCN first sets the numeric components. Under a Pattern colour space, the
						// name operand then replaces the space with a PdfPatternColorSpace that
						// holds no pattern, only the name in StrokePatternColorID and FreePlugin.
						HandleSetStrokeColor(pdfGraphicsState, doubleOperands);
						if (objectOperands.Count > 0 && pdfGraphicsState.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
						{
							PdfCosName pdfCosName4 = objectOperands[0] as PdfCosName;
							pdfGraphicsState.StrokePatternColorID = pdfCosName4.Value;
							pdfGraphicsState.StrokeColorSpace = new PdfPatternColorSpace((PdfPattern)null);
							pdfGraphicsState.StrokeColorSpace.FreePlugin = pdfCosName4.Value;
						}
					}
					else if (op == PdfContentStreamOperatorType.SetFillColor)
					{
						HandleSetFillColor(pdfGraphicsState, doubleOperands);
					}
					else if (op == PdfContentStreamOperatorType.SetFillColorN)
					{
						// Same handling as SCN, for the fill side.
						HandleSetFillColor(pdfGraphicsState, doubleOperands);
						if (objectOperands.Count > 0 && pdfGraphicsState.FillColorSpace.Type == PdfColorSpaceType.Pattern)
						{
							PdfCosName pdfCosName5 = objectOperands[0] as PdfCosName;
							pdfGraphicsState.FillPatternColorID = pdfCosName5.Value;
							pdfGraphicsState.FillColorSpace = new PdfPatternColorSpace((PdfPattern)null);
							pdfGraphicsState.FillColorSpace.FreePlugin = pdfCosName5.Value;
						}
					}
					else if (op == PdfContentStreamOperatorType.SetRgbStroke)
					{
						HandleSetRgbStroke(pdfGraphicsState, doubleOperands);
					}
					else if (op == PdfContentStreamOperatorType.SetRgbFill)
					{
						HandleSetRgbFill(pdfGraphicsState, doubleOperands);
					}
					else if (op == PdfContentStreamOperatorType.SetCmykStroke)
					{
						HandleSetCmykStroke(pdfGraphicsState, doubleOperands);
					}
					else if (op == PdfContentStreamOperatorType.SetCmykFill)
					{
						HandleSetCmykFill(pdfGraphicsState, doubleOperands);
					}
					else if (op == PdfContentStreamOperatorType.SetGrayStroke)
					{
						HandleSetGrayStroke(pdfGraphicsState, doubleOperands);
					}
					else if (op == PdfContentStreamOperatorType.SetGrayFill)
					{
						HandleSetGrayFill(pdfGraphicsState, doubleOperands);
					}
					else if (op == PdfContentStreamOperatorType.SetShading)
					{
						// sh paints a named shading as its own object under the current CTM and
						// clip. A missing name adds nothing.
						if (objectOperands.Count > 0)
						{
							PdfCosName pdfCosName6 = objectOperands[0] as PdfCosName;
							PdfCosDictionaryContainer pdfCosDictionaryContainer2 = FindShadingInResources(xmlFileOptions.Resources, pdfCosName6) as PdfCosDictionaryContainer;
							if (pdfCosDictionaryContainer2 != null)
							{
								PdfVisualObject pdfVisualObject4 = new PdfShadingVisualObject(contentContainer)
								{
									Shading = PdfShading.CreateFromCosDictionary(pdfCosDictionaryContainer2),
									ShadingID = pdfCosName6.Value,
									CTM = new PdfMatrix(pdfGraphicsState.CTM),
									GraphicsState = new PdfVisualObjectGraphicsState()
									{
										ClippingPath = pdfGraphicsState.PathVisualObject,
										FillAlpha = pdfGraphicsState.FillAlpha,
										StrokeAlpha = pdfGraphicsState.StrokeAlpha,
										UpdateActivator = pdfGraphicsState.TagName
									},
									ResourceKey = markedContentId,
									OptionalContentGroup = CurrentOptionalContentGroup
								};
								visualObjects.Add(pdfVisualObject4);
							}
						}
					}
					else if (op == PdfContentStreamOperatorType.BeginText)
					{
						// Text positioning and text-state operators only change the top graphics
						// state. Text objects read these values when text is shown.
						HandleBeginText(pdfGraphicsState);
					}
					else if (op == PdfContentStreamOperatorType.SetTextMatrix)
					{
						HandleSetTextMatrix(pdfGraphicsState, doubleOperands);
					}
					else if (op == PdfContentStreamOperatorType.MoveTextPosition)
					{
						HandleMoveTextPosition(pdfGraphicsState, doubleOperands);
					}
					else if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading)
					{
						HandleMoveTextPositionSetLeading(pdfGraphicsState, doubleOperands);
					}
					else if (op == PdfContentStreamOperatorType.MoveStartNextTextLine)
					{
						HandleMoveStartNextTextLine(pdfGraphicsState);
					}
					else if (op == PdfContentStreamOperatorType.SetCharacterSpacing)
					{
						HandleSetCharacterSpacing(pdfGraphicsState, doubleOperands);
					}
					else if (op == PdfContentStreamOperatorType.SetWordSpacing)
					{
						HandleSetWordSpacing(pdfGraphicsState, doubleOperands);
					}
					else if (op == PdfContentStreamOperatorType.SetTextHorizontalScaling)
					{
						HandleSetTextHorizontalScaling(pdfGraphicsState, doubleOperands);
					}
					else if (op == PdfContentStreamOperatorType.SetTextLeading)
					{
						HandleSetTextLeading(pdfGraphicsState, doubleOperands);
					}
					else if (op == PdfContentStreamOperatorType.SetTextRendering)
					{
						HandleSetTextRendering(pdfGraphicsState, doubleOperands);
					}
					else if (op == PdfContentStreamOperatorType.SetTextRise)
					{
						HandleSetTextRise(pdfGraphicsState, doubleOperands);
					}
					else if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
					{
						// AllocateReference hands the text parser the current state before Tf, so
						// the font lands in the state that later show operators read.
						textParser.AllocateReference(pdfGraphicsState);
						textParser.HandleOperator(op, doubleOperands, objectOperands);
					}
					else if (op == PdfContentStreamOperatorType.ShowText || op == PdfContentStreamOperatorType.ShowText2 || op == PdfContentStreamOperatorType.ShowText3 || op == PdfContentStreamOperatorType.ShowText4)
					{
						// Each fragment the text parser produces for Tj, TJ, ' or " becomes one
						// text object. Fragments are cleared afterwards so the next show operator
						// adds only its own.
						textParser.AllocateReference(pdfGraphicsState);
						textParser.HandleOperator(op, doubleOperands, objectOperands);
						for (int i = 0; i < textParser.Fragments.Count; i++)
						{
							PdfTextVisualObject pdfTextVisualObject2 = new PdfTextVisualObject(textParser.Fragments[i], contentContainer)
							{
								RenderingMode = pdfGraphicsState.TextRenderingMode,
								CTM = new PdfMatrix(pdfGraphicsState.CTM),
								TextMatrix = new PdfMatrix(pdfGraphicsState.Tm),
								GraphicsState = new PdfVisualObjectGraphicsState()
								{
									ClippingPath = pdfGraphicsState.PathVisualObject,
									FillAlpha = pdfGraphicsState.FillAlpha,
									StrokeAlpha = pdfGraphicsState.StrokeAlpha,
									UpdateActivator = pdfGraphicsState.TagName
								},
								CharacterSpacing = pdfGraphicsState.CharacterSpacing,
								WordSpacing = pdfGraphicsState.WordSpacing,
								HorizontalScaling = pdfGraphicsState.HorizontalScaling,
								TextLeading = pdfGraphicsState.TextLeading,
								TextRise = pdfGraphicsState.TextRise,
								Font = pdfGraphicsState.FontDictionary,
								StringToEncode = pdfGraphicsState.FontDictionaryID,
								ResourceKey = markedContentId,
								OptionalContentGroup = CurrentOptionalContentGroup
							};
							visualObjects.Add(pdfTextVisualObject2);
						}
						textParser.Fragments.Clear();
					}
					break;
			}
		}

		/// <summary>
		/// A Pattern stroke colour space gives a PdfPatternPen; any other gives a plain PdfPen.
		/// Cap, join, dash array and phase come from the same state.
		/// </summary>
		private void SetPen(PdfGraphicsState state, PdfPathVisualObject pathObject)
		{
			if (state.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
			{
				pathObject.Pen = new PdfPatternPen(state.StrokeColorSpace.CreateColor(state.StrokeColor) as PdfPatternColor, state.LineWidth);
			}
			else
			{
				pathObject.Pen = new PdfPen(state.StrokeColorSpace.CreateColor(state.StrokeColor), state.LineWidth);
			}
			pathObject.Pen.LineCap = state.LineCap;
			pathObject.Pen.LineJoin = state.LineJoin;
			pathObject.Pen.DashPattern = state.DashPattern;
			pathObject.Pen.DashOffset = state.DashPhase;
		}

		/// <summary>
		/// Builds a new list whose items come from PdfPathItem's copy constructor, then maps their
		/// points through the CTM in force when the painting operator runs, not when the segments
		/// were added.
		/// </summary>
		private List<PdfPathItem> TransformCurrentPath(PdfGraphicsState state)
		{
			List<PdfPathItem> list = new List<PdfPathItem>();
			for (int i = 0; i < currentPath.Count; i++)
			{
				PdfPathItem pdfPathItem = new PdfPathItem(currentPath[i]);
				if (pdfPathItem.Points != null)
				{
					for (int j = 0; j < pdfPathItem.Points.Length; j++)
					{
						pdfPathItem.Points[j] = state.CTM.TransformPoint(pdfPathItem.Points[j]);
					}
				}
				list.Add(pdfPathItem);
			}
			return list;
		}

		/// <summary>
		/// Stroke only: sets a pen, but no brush or FillMode. Resets currentPath so the next path
		/// starts empty.
		/// </summary>
		private void AddStrokePath(PdfGraphicsState state)
		{
			List<PdfPathItem> list = TransformCurrentPath(state);
			PdfPathVisualObject pdfPathVisualObject = new PdfPathVisualObject(contentContainer);
			pdfPathVisualObject.PathItems = new PdfPathItemCollection(list);
			SetPen(state, pdfPathVisualObject);
			pdfPathVisualObject.CTM = new PdfMatrix(state.CTM);
			pdfPathVisualObject.GraphicsState = new PdfVisualObjectGraphicsState();
			pdfPathVisualObject.GraphicsState.ClippingPath = state.PathVisualObject;
			pdfPathVisualObject.GraphicsState.FillAlpha = state.FillAlpha;
			pdfPathVisualObject.GraphicsState.StrokeAlpha = state.StrokeAlpha;
			pdfPathVisualObject.GraphicsState.UpdateActivator = state.TagName;
			pdfPathVisualObject.ResourceKey = markedContentId;
			pdfPathVisualObject.OptionalContentGroup = CurrentOptionalContentGroup;
			visualObjects.Add(pdfPathVisualObject);
			currentPath = new List<PdfPathItem>();
		}

		/// <summary>
		/// Fill only: sets a brush from the fill colour space (a PdfPatternBrush for patterns) and
		/// no pen.
		/// </summary>
		private void AddFillPath(PdfGraphicsState state, PdfContentStreamOperatorType op)
		{
			List<PdfPathItem> list = TransformCurrentPath(state);
			PdfPathVisualObject pdfPathVisualObject = new PdfPathVisualObject(contentContainer);
			pdfPathVisualObject.PathItems = new PdfPathItemCollection(list);
			pdfPathVisualObject.FillMode = ((op == PdfContentStreamOperatorType.FillOddEven) ? PdfFillMode.EvenOdd : PdfFillMode.NonZeroWinding);
			if (state.FillColorSpace.Type == PdfColorSpaceType.Pattern)
			{
				pdfPathVisualObject.Brush = new PdfPatternBrush(state.FillColorSpace.CreateColor(state.FillColor) as PdfPatternColor);
			}
			else
			{
				pdfPathVisualObject.Brush = new PdfBrush(state.FillColorSpace.CreateColor(state.FillColor));
			}
			pdfPathVisualObject.CTM = new PdfMatrix(state.CTM);
			pdfPathVisualObject.GraphicsState = new PdfVisualObjectGraphicsState();
			pdfPathVisualObject.GraphicsState.ClippingPath = state.PathVisualObject;
			pdfPathVisualObject.GraphicsState.FillAlpha = state.FillAlpha;
			pdfPathVisualObject.GraphicsState.StrokeAlpha = state.StrokeAlpha;
			pdfPathVisualObject.GraphicsState.UpdateActivator = state.TagName;
			pdfPathVisualObject.ResourceKey = markedContentId;
			pdfPathVisualObject.OptionalContentGroup = CurrentOptionalContentGroup;
			visualObjects.Add(pdfPathVisualObject);
			currentPath = new List<PdfPathItem>();
		}

		/// <summary>
		/// Fill and stroke: both pen and brush. Even-odd is chosen for B* and b*, nonzero for the
		/// rest.
		/// </summary>
		private void AddFillStrokePath(PdfGraphicsState state, PdfContentStreamOperatorType op)
		{
			List<PdfPathItem> list = TransformCurrentPath(state);
			PdfPathVisualObject pdfPathVisualObject = new PdfPathVisualObject(contentContainer);
			pdfPathVisualObject.PathItems = new PdfPathItemCollection(list);
			pdfPathVisualObject.FillMode = ((op == PdfContentStreamOperatorType.FillEvenOddStroke || op == PdfContentStreamOperatorType.CloseFillEvenOddStroke) ? PdfFillMode.EvenOdd : PdfFillMode.NonZeroWinding);
			SetPen(state, pdfPathVisualObject);
			if (state.FillColorSpace.Type == PdfColorSpaceType.Pattern)
			{
				pdfPathVisualObject.Brush = new PdfPatternBrush(state.FillColorSpace.CreateColor(state.FillColor) as PdfPatternColor);
			}
			else
			{
				pdfPathVisualObject.Brush = new PdfBrush(state.FillColorSpace.CreateColor(state.FillColor));
			}
			pdfPathVisualObject.CTM = new PdfMatrix(state.CTM);
			pdfPathVisualObject.GraphicsState = new PdfVisualObjectGraphicsState();
			pdfPathVisualObject.GraphicsState.ClippingPath = state.PathVisualObject;
			pdfPathVisualObject.GraphicsState.FillAlpha = state.FillAlpha;
			pdfPathVisualObject.GraphicsState.StrokeAlpha = state.StrokeAlpha;
			pdfPathVisualObject.GraphicsState.UpdateActivator = state.TagName;
			pdfPathVisualObject.ResourceKey = markedContentId;
			pdfPathVisualObject.OptionalContentGroup = CurrentOptionalContentGroup;
			visualObjects.Add(pdfPathVisualObject);
			currentPath = new List<PdfPathItem>();
		}

		/// <summary>
		/// Records the clip as an object whose own ClippingPath is the previous clip, so clips
		/// chain. It then becomes the clip of every object drawn later under this state, including
		/// the painting operator that follows W.
		/// </summary>
		private void AddClippingPath(PdfGraphicsState state, PdfContentStreamOperatorType op)
		{
			List<PdfPathItem> list = TransformCurrentPath(state);
			PdfPathVisualObject pdfPathVisualObject = new PdfPathVisualObject(contentContainer);
			pdfPathVisualObject.PathItems = new PdfPathItemCollection(list);
			pdfPathVisualObject.FillMode = ((op == PdfContentStreamOperatorType.SetClipEvenOdd) ? PdfFillMode.EvenOdd : PdfFillMode.NonZeroWinding);
			pdfPathVisualObject.IsClippingPath = true;
			pdfPathVisualObject.CTM = new PdfMatrix(state.CTM);
			pdfPathVisualObject.GraphicsState = new PdfVisualObjectGraphicsState();
			pdfPathVisualObject.GraphicsState.ClippingPath = state.PathVisualObject;
			pdfPathVisualObject.GraphicsState.FillAlpha = state.FillAlpha;
			pdfPathVisualObject.GraphicsState.StrokeAlpha = state.StrokeAlpha;
			pdfPathVisualObject.GraphicsState.UpdateActivator = state.TagName;
			pdfPathVisualObject.ResourceKey = markedContentId;
			pdfPathVisualObject.OptionalContentGroup = CurrentOptionalContentGroup;
			visualObjects.Add(pdfPathVisualObject);
			// Not resetting currentPath here is deliberate: the painting or n operator after W
			// still needs the segments.
			state.PathVisualObject = pdfPathVisualObject;
		}

		/// <summary>
		/// n. An empty path adds nothing. After W n, the last recorded object is the clip, so the
		/// path is dropped without a duplicate. Otherwise it records a path with no pen or brush.
		/// </summary>
		private void AddEndPath(PdfGraphicsState state)
		{
			if (currentPath.Count == 0)
			{
				return;
			}
			PdfPathVisualObject pdfPathVisualObject = null;
			if (visualObjects.Count > 0)
			{
				// Checks only the most recent object. Any clipping path there, whatever path it
				// came from, causes the current segments to be discarded.
				pdfPathVisualObject = (visualObjects[visualObjects.Count - 1] as PdfPathVisualObject);
				if (pdfPathVisualObject != null && pdfPathVisualObject.IsClippingPath)
				{
					currentPath = new List<PdfPathItem>();
					return;
				}
			}
			List<PdfPathItem> list = TransformCurrentPath(state);
			pdfPathVisualObject = new PdfPathVisualObject(contentContainer);
			pdfPathVisualObject.PathItems = new PdfPathItemCollection(list);
			pdfPathVisualObject.CTM = new PdfMatrix(state.CTM);
			pdfPathVisualObject.GraphicsState = new PdfVisualObjectGraphicsState();
			pdfPathVisualObject.GraphicsState.ClippingPath = state.PathVisualObject;
			pdfPathVisualObject.GraphicsState.FillAlpha = state.FillAlpha;
			pdfPathVisualObject.GraphicsState.StrokeAlpha = state.StrokeAlpha;
			pdfPathVisualObject.GraphicsState.UpdateActivator = state.TagName;
			pdfPathVisualObject.ResourceKey = markedContentId;
			pdfPathVisualObject.OptionalContentGroup = CurrentOptionalContentGroup;
			visualObjects.Add(pdfPathVisualObject);
			currentPath = new List<PdfPathItem>();
		}
	}
}
