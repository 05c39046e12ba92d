/*
 * Interprets a PDF content stream for rendering. HandleOperator updates a stack of
 * PdfRenderingGraphicsState objects and builds the current path. It passes finished paths, clips,
 * images, shadings, forms and glyph runs to handler delegates that the owner assigns. A clip
 * request is held as a pending path and applied only after the next painting or end-path operator,
 * and restores close clip levels through endPath. Text operators keep matrices on the state, and
 * ShowText turns string bytes into positioned glyph entries before handing them to processText.
 * Fonts are resolved through a per-parser name cache and a caller-supplied cache keyed by object
 * number, and errors are recorded, thrown or both according to the handling mode.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{    
	/// <summary>
	/// The handler delegates must all be assigned before parsing starts, because HandleOperator and
	/// ApplyGraphicsState invoke them without null checks. The graphicsState stack, context and
	/// HandleInlineImage used throughout are not declared here and come from the PdfContentParser
	/// base.
	/// </summary>
	internal class RenderingContentParser : PdfContentParser
	{
	    /// <summary>
	    /// Page number written into every PdfRenderingError this parser records.
	    /// </summary>
	    private int pageIndex;
	    /// <summary>
	    /// Error list supplied by the caller; errors are appended to it even in modes that throw
	    /// right afterwards.
	    /// </summary>
	    private List<PdfRenderingError> renderingErrors;
		private string categoryList = Guid.NewGuid().ToString();
		/// <summary>
		/// Scratch buffer of 64 doubles that Font.GetMetrics fills for each glyph and ShowGlyph
		/// reads element 2 of; it is reused, so its contents only hold for the glyph just measured.
		/// </summary>
		private double[] categoryEnabled;
		/// <summary>
		/// Path currently being built; NewPath replaces it with a new object after every painting
		/// or end-path operator.
		/// </summary>
		private GraphicPath childUri;
		/// <summary>
		/// Pending clip path set by the clip operators, or null when none is waiting; the next
		/// painting or end-path operator applies and clears it, and a restore clears it without
		/// applying.
		/// </summary>
		private GraphicPath childGenerator;
		/// <summary>
		/// Fill rule that goes with the pending clip held in childGenerator.
		/// </summary>
		private PdfFillMode propStoreInitialized;
		/// <summary>
		/// Clip depth at which this parser started; HandleEndParsing closes only the levels above
		/// it.
		/// </summary>
		private int dataInstance;
		/// <summary>
		/// Running count of begin-text operators, copied into the state's TestNetwork on each one;
		/// the second constructor seeds it from the given state so the count continues from there.
		/// </summary>
		private int lockEnabled;
        /// <summary>
        /// Decoder context handed to every image decode; the XObject image branch also reads
        /// DecodeForNextGenEngine from it.
        /// </summary>
        protected PdfImageDecoderContext nodeCollection;
        /// <summary>
        /// Error handling mode; both constructors set it to IgnorePageContentErrors.
        /// </summary>
        private PdfRenderingErrorHandling handlerLength;
        /// <summary>
        /// Substitution settings passed to FontFactory for every font kind except Type3.
        /// </summary>
        internal PdfFontSubstitution currentReason;
        /// <summary>
        /// The delegates from here to processText do the actual drawing; this class only chooses
        /// which one to call and with which path, state and fill rule.
        /// </summary>
        internal RenderStrokeHandler renderStroke;
        internal PaintPathHandler paintPath;
        internal FillAndStrokePathHandler fillAndStrokePath;
        internal ClipPathHandler clipPath;
        internal EndPathHandler endPath;
        internal RenderClippingHandler renderClipping;
        internal RenderFillAndStrokeHandler renderFillAndStroke;
        internal PaintShadingHandler paintShading;
        internal ApplySoftMaskHandler applySoftMask;
        internal RenderFillHandler renderFill;
        internal RenderImageHandler renderImage;
        internal RenderImageHandler renderImageMask;
        internal RenderImageHandler renderInlineImage;
        internal XObjectHandler executeXObject;
        internal SetPatternHandler setPattern;
        internal ProcessTextHandler processText;
        /// <summary>
        /// Per-parser font cache keyed by "F:" plus the resource name, so selecting the same font
        /// name again skips FontFactory.
        /// </summary>
        private readonly Dictionary<string, object> reasonInstance;
        /// <summary>
        /// Cache supplied by the caller and keyed by the font dictionary's OriginalObjectNumber;
        /// fonts whose number is 0 are never stored in it.
        /// </summary>
        private readonly Dictionary<long, object> fontCache;

        /// <summary>
        /// The base parser's initial state is popped and a fresh PdfRenderingGraphicsState pushed,
        /// so every later cast of the stack top to PdfRenderingGraphicsState succeeds; clip
        /// baseline and text counter start at 0.
        /// </summary>
        internal RenderingContentParser(Dictionary<long, object> fontCache, int pageIndex, List<PdfRenderingError> renderingErrors)
        {
            graphicsState.Pop();
            graphicsState.Push(new PdfRenderingGraphicsState());
            // NewPath must run before any operator reads childUri.End, which MoveTo and Rectangle
            // do.
            NewPath();
            reasonInstance = new Dictionary<string, object>();
            this.fontCache = fontCache;
            categoryEnabled = new double[64];
            dataInstance = 0;
            lockEnabled = 0;
            handlerLength = PdfRenderingErrorHandling.IgnorePageContentErrors;
            this.pageIndex = pageIndex;
            this.renderingErrors = renderingErrors;
        }

        /// <summary>
        /// Starts from a copy of an existing state, taking its ClipDepth as the baseline for
        /// HandleEndParsing and its TestNetwork as the begin-text count, so endPath calls and
        /// counting line up with that state.
        /// </summary>
        internal RenderingContentParser(PdfRenderingGraphicsState state, Dictionary<long, object> fontCache, int pageIndex, List<PdfRenderingError> renderingErrors)
            : base(state)
        {
            graphicsState.Pop();
            graphicsState.Push(new PdfRenderingGraphicsState(state));
            NewPath();
            reasonInstance = new Dictionary<string, object>();
            this.fontCache = fontCache;
            categoryEnabled = new double[64];
            dataInstance = state.ClipDepth;
            lockEnabled = state.TestNetwork;
            handlerLength = PdfRenderingErrorHandling.IgnorePageContentErrors;
            this.pageIndex = pageIndex;
            this.renderingErrors = renderingErrors;
        }

	    /// <summary>
	    /// Exposes the clip-depth baseline that HandleEndParsing compares the final ClipDepth
	    /// against.
	    /// </summary>
	    internal int AttachCommand
		{
			get { return dataInstance; }
			set { dataInstance = value; }
		}

		/// <summary>
		/// Exposes the begin-text counter that each begin-text operator increments.
		/// </summary>
		internal int CloseMenuItem
		{
			get { return lockEnabled; }
			set { lockEnabled = value; }
		}

		/// <summary>
		/// Exposes the decoder context used for XObject and inline images.
		/// </summary>
		internal PdfImageDecoderContext RebuildView
		{
			get { return nodeCollection; }
			set { nodeCollection = value; }
		}

	    /// <summary>
	    /// Changing this mode changes whether error branches throw, record, or record and then
	    /// throw; with the default IgnorePageContentErrors, invalid operators, extra restores and
	    /// unknown tokens are recorded and then thrown.
	    /// </summary>
	    internal PdfRenderingErrorHandling EnableNode
	    {
	        get { return handlerLength; }
	        set { handlerLength = value; }
	    }

        /// <summary>
        /// The new path holds one move item (ItemCommand 1) at (0,0). MoveTo and Rectangle
        /// overwrite a trailing move instead of appending, so a path that begins with either keeps
        /// a single leading move.
        /// </summary>
        private void NewPath()
        {
            GraphicPathItem graphicsPathItem = new GraphicPathItem { ItemCommand = 1, Points = new double[2] };
            childUri = new GraphicPath(graphicsPathItem);
        }

        /// <summary>
        /// CS: sets the stroke colour space, looked up in the resources of the content being drawn.
        /// </summary>
        private void SetStrokeColorSpace(PdfCosName colorSpaceName)
        {
            HandleSetStrokeColorSpace(graphicsState.Peek(), (context as PdfContentStreamContainer).ContentStreamContainer, colorSpaceName);
        }

        /// <summary>
        /// cs: sets the fill colour space, looked up in the resources of the content being drawn.
        /// </summary>
        private void SetFillColorSpace(PdfCosName colorSpaceName)
        {
            HandleSetFillColorSpace(graphicsState.Peek(), (context as PdfContentStreamContainer).ContentStreamContainer, colorSpaceName);
        }

        /// <summary>
        /// Handles one parsed operator. Numeric operands are read from index 1 of doubleOperands
        /// onward, and names, arrays and strings from objectOperands starting at 0. Operators that
        /// are in the enumeration but have no branch below are ignored.
        /// </summary>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			// On failed validation, the ThrowException modes throw before recording anything.
			// IgnorePageContentErrors and IgnoreAllErrors record the error and then throw. The
			// remaining modes record it and skip the operator.
			if (!IsValidOperator(op, doubleOperands, objectOperands))
			{
				string message = string.Format("Invalid page content. Incorrect operator definition. Op: {0}; Double operands: {1}; Object operands: {2}", op, doubleOperands[0], objectOperands.Count);
				if (handlerLength == PdfRenderingErrorHandling.ThrowException || handlerLength == PdfRenderingErrorHandling.ThrowExceptionForAnyErrors)
				{
					throw new PdfInvalidPageContentException(message);
				}

				PdfRenderingError renderingError = new PdfRenderingError(pageIndex, PdfRenderingErrorType.InvalidPageContentOperator, message);

				renderingErrors.Add(renderingError);

				if (handlerLength == PdfRenderingErrorHandling.IgnorePageContentErrors || handlerLength == PdfRenderingErrorHandling.IgnoreAllErrors)
				{
					throw new PdfInvalidPageContentException(renderingError.Message);
				}

				return;
			}

			// The new top is a copy of the current one, so changes after this point are undone by
			// the matching restore; renderClipping then receives that copy.
			if (op == PdfContentStreamOperatorType.SaveGraphicsState || op == PdfContentStreamOperatorType.SaveGraphicsState2)
			{
				PdfGraphicsState currState = this.graphicsState.Peek();
				this.graphicsState.Push(new PdfRenderingGraphicsState(currState as PdfRenderingGraphicsState));
                this.renderClipping(graphicsState.Peek() as PdfRenderingGraphicsState);
            }
			else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
			{
				// A clip that was requested but not yet applied is dropped by a restore.
				childGenerator = null;
				// The bottom state is never popped; a restore with only one state on the stack
				// goes to the error handling below.
				if (this.graphicsState.Count > 1)
				{
					PdfGraphicsState currState = this.graphicsState.Peek();
					// One endPath call is made per clip level opened inside the popped state. For
					// example, a popped ClipDepth of 5 over a restored ClipDepth of 3 calls
					// endPath twice.
					int clipDepth = currState.ClipDepth;
					this.graphicsState.Pop();
					currState = this.graphicsState.Peek();
					while (clipDepth > currState.ClipDepth)
					{
						this.endPath();
						clipDepth--;
					}
				    // The restored state is handed on only after its extra clip levels have been
				    // closed.
				    this.renderFillAndStroke(currState as PdfRenderingGraphicsState);
                }
				else
				{
					// Same mode handling as failed validation: throw, record then throw, or record
					// and ignore the restore.
					if (handlerLength == PdfRenderingErrorHandling.ThrowException || handlerLength == PdfRenderingErrorHandling.ThrowExceptionForAnyErrors)
					{
						throw new PdfInvalidPageContentException("Invalid page content. Too many restore graphics state operations");
					}

					PdfRenderingError renderingError = new PdfRenderingError(pageIndex, PdfRenderingErrorType.TooManyGraphicsStateRestores, "Invalid page content. Too many restore graphics state operations");
					renderingErrors.Add(renderingError);

					if (handlerLength == PdfRenderingErrorHandling.IgnorePageContentErrors || handlerLength == PdfRenderingErrorHandling.IgnoreAllErrors)
					{
						throw new PdfInvalidPageContentException(renderingError.Message);
					}

					return;
				}
			}
			else if (op == PdfContentStreamOperatorType.SetGraphicsState)
			{
				// The named resource dictionary is applied to the current top state in place.
				PdfCosName resName = objectOperands[0] as PdfCosName;
				ApplyGraphicsState(resName, this.graphicsState.Peek());
			}
			else if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
			{
				PdfCosName resName = objectOperands[0] as PdfCosName;
				SetStrokeColorSpace(resName);
			}
			else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
			{
				PdfCosName resName = objectOperands[0] as PdfCosName;
				SetFillColorSpace(resName);
			}
			else if (op == PdfContentStreamOperatorType.SetStrokeColor)
			{
				// The array length follows the stroke colour space's component count; for three
				// components, operands 1 to 3 are copied and any extra operands are ignored.
				PdfGraphicsState currState = this.graphicsState.Peek();
				double[] colorComponents = new double[currState.StrokeColorSpace.ColorComponentCount];
				Array.Copy(doubleOperands, 1, colorComponents, 0, colorComponents.Length);
				currState.StrokeColor = colorComponents;
			}
			else if(op == PdfContentStreamOperatorType.SetStrokeColorN)
			{
				PdfGraphicsState currState = this.graphicsState.Peek();

				// With no stroke colour space set, this operator changes nothing.
				if (currState.StrokeColorSpace != null)
				{
					if (currState.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
					{
						// The pattern name is stored as the colour space id before the lookup, so
						// it changes even when no pattern resource is found.
						currState.StrokeColorSpaceID = objectOperands[0].ToString();

						PdfCosDictionary patternDictionary = (context as PdfContentStreamContainer).GetPatternResource(objectOperands[0] as PdfCosName);

						if (patternDictionary != null)
						{
							// PatternType defaults to 0 and PaintType to 1 when absent, so a
							// dictionary without PatternType matches neither branch and only the
							// id changes.
							int patternType = (int)patternDictionary.GetKeyValueAsNumber(PdfNames.PatternType, 0);

							if (patternType == 1)
							{
								int paintType = (int)patternDictionary.GetKeyValueAsNumber(PdfNames.PaintType, 1);

								// For PaintType 2, exactly four operands (1 to 4) are copied as
								// the stroke colour before setPattern runs; the stroke branch
								// passes true and the fill branch false.
								if (paintType == 2)
								{
									double[] colorComponents = new double[4];
									Array.Copy(doubleOperands, 1, colorComponents, 0, colorComponents.Length);
									currState.StrokeColor = colorComponents;
								}

							    this.setPattern(patternDictionary, currState as PdfRenderingGraphicsState, true);
								
							}
							else if (patternType == 2)
							{
							    (currState as PdfRenderingGraphicsState).StrokePattern = new GraphicPattern
							    {
							        Shading = LoadShading(currState, patternDictionary)
							    };
							}
						}
					}
					else
					{
						// Outside pattern spaces, as many operands are copied as the space has
						// components.
						double[] colorComponents = new double[currState.StrokeColorSpace.ColorComponentCount];
						Array.Copy(doubleOperands, 1, colorComponents, 0, colorComponents.Length);
						currState.StrokeColor = colorComponents;
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.SetFillColor)
			{
				// The fill-side branches repeat the stroke steps, writing FillColor,
				// FillColorSpaceID and FillPattern and passing false to setPattern.
				PdfGraphicsState currState = this.graphicsState.Peek();
				double[] colorComponents = new double[currState.FillColorSpace.ColorComponentCount];
				Array.Copy(doubleOperands, 1, colorComponents, 0, colorComponents.Length);
				currState.FillColor = colorComponents;
			}
			else if (op == PdfContentStreamOperatorType.SetFillColorN)
			{
				PdfGraphicsState currState = this.graphicsState.Peek();

				if (currState.FillColorSpace != null)
				{
					if (currState.FillColorSpace.Type == PdfColorSpaceType.Pattern)
					{
						currState.FillColorSpaceID = objectOperands[0].ToString();

						PdfCosDictionary patternDictionary = (context as PdfContentStreamContainer).GetPatternResource(objectOperands[0] as PdfCosName);

						if (patternDictionary != null)
						{
							int patternType = (int)patternDictionary.GetKeyValueAsNumber(PdfNames.PatternType, 0);

							if (patternType == 1)
							{
								int paintType = (int)patternDictionary.GetKeyValueAsNumber(PdfNames.PaintType, 1);

								if (paintType == 2)
								{
									double[] colorComponents = new double[4];
									Array.Copy(doubleOperands, 1, colorComponents, 0, colorComponents.Length);
									currState.FillColor = colorComponents;
								}

							    // Called for both paint types of a PatternType 1 pattern, after
							    // any PaintType 2 colour has been stored.
							    this.setPattern(patternDictionary, currState as PdfRenderingGraphicsState, false);

                            }
							else if (patternType == 2)
							{
							    (currState as PdfRenderingGraphicsState).FillPattern = new GraphicPattern
							    {
							        Shading = LoadShading(currState, patternDictionary)
							    };
							}
						}
					}
					else
					{
						double[] colorComponents = new double[currState.FillColorSpace.ColorComponentCount];
						Array.Copy(doubleOperands, 1, colorComponents, 0, colorComponents.Length);
						currState.FillColor = colorComponents;
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.SetRgbStroke)
			{
				// The device space is set first, so the component count used for the copy is that
				// of DeviceRGB rather than the previous space.
				SetStrokeColorSpace(PdfNames.DeviceRGB);
				PdfGraphicsState currState = this.graphicsState.Peek();
				double[] colorComponents = new double[currState.StrokeColorSpace.ColorComponentCount];
				Array.Copy(doubleOperands, 1, colorComponents, 0, colorComponents.Length);
				currState.StrokeColor = colorComponents;
			}
			else if (op == PdfContentStreamOperatorType.SetRgbFill)
			{
				SetFillColorSpace(PdfNames.DeviceRGB);
				PdfGraphicsState currState = this.graphicsState.Peek();
				double[] colorComponents = new double[currState.FillColorSpace.ColorComponentCount];
				Array.Copy(doubleOperands, 1, colorComponents, 0, colorComponents.Length);
				currState.FillColor = colorComponents;
			}
			else if (op == PdfContentStreamOperatorType.SetCmykStroke)
			{
				// Same order as the RGB case: set DeviceCMYK, then size and copy the colour from
				// its component count.
				SetStrokeColorSpace(PdfNames.DeviceCMYK);
				PdfGraphicsState currState = this.graphicsState.Peek();
				double[] colorComponents = new double[currState.StrokeColorSpace.ColorComponentCount];
				Array.Copy(doubleOperands, 1, colorComponents, 0, colorComponents.Length);
				currState.StrokeColor = colorComponents;
			}
			else if (op == PdfContentStreamOperatorType.SetCmykFill)
			{
				SetFillColorSpace(PdfNames.DeviceCMYK);
				PdfGraphicsState currState = this.graphicsState.Peek();
				double[] colorComponents = new double[currState.FillColorSpace.ColorComponentCount];
				Array.Copy(doubleOperands, 1, colorComponents, 0, colorComponents.Length);
				currState.FillColor = colorComponents;
			}
			else if (op == PdfContentStreamOperatorType.SetGrayStroke)
			{
				// Same order as the RGB case with DeviceGray.
				SetStrokeColorSpace(PdfNames.DeviceGray);
				PdfGraphicsState currState = this.graphicsState.Peek();
				double[] colorComponents = new double[currState.StrokeColorSpace.ColorComponentCount];
				Array.Copy(doubleOperands, 1, colorComponents, 0, colorComponents.Length);
				currState.StrokeColor = colorComponents;
			}
			else if (op == PdfContentStreamOperatorType.SetGrayFill)
			{
				SetFillColorSpace(PdfNames.DeviceGray);
				PdfGraphicsState currState = this.graphicsState.Peek();
				double[] colorComponents = new double[currState.FillColorSpace.ColorComponentCount];
				Array.Copy(doubleOperands, 1, colorComponents, 0, colorComponents.Length);
				currState.FillColor = colorComponents;
			}			
			else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
			{
				// Operands 1 to 6 build the matrix, which is multiplied into the top state's CTM
				// object in place.
				PdfMatrix matrix = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
				this.graphicsState.Peek().CTM.Multiply(matrix, false);
			}
			else if (op == PdfContentStreamOperatorType.MoveTo)
			{
                // A move right after another move overwrites it: m 1 1 followed by m 5 5 leaves a
                // single move to (5,5).
                if (childUri.End.ItemCommand == 1)
                {
                    childUri.End.Points = new double[2] { doubleOperands[1], doubleOperands[2] };
                }
                else
                {
                    GraphicPathItem graphicsPathItem = new GraphicPathItem { ItemCommand = 1, Points = new double[2] { doubleOperands[1], doubleOperands[2] } };
                    childUri.AddItem(graphicsPathItem);
                }
			}
			else if (op == PdfContentStreamOperatorType.LineTo)
			{
                // Line items use ItemCommand 2 with one point.
                GraphicPathItem graphicsPathItem = new GraphicPathItem { ItemCommand = 2, Points = new double[2] { doubleOperands[1], doubleOperands[2] } };
                childUri.AddItem(graphicsPathItem);
			}
			else if (op == PdfContentStreamOperatorType.Rectangle)
			{
				// Example re 10 20 30 40: move to (10,20), lines to (40,20), (40,60) and (10,60),
				// a close item (6), then a new move back to (10,20).
				double x = doubleOperands[1];
				double y = doubleOperands[2];
				double width = doubleOperands[3];
				double height = doubleOperands[4];

                GraphicPathItem graphicsPathItem = null;

                if (childUri.End.ItemCommand == 1)
				{
                    childUri.End.Points = new double[2] { x, y };
				}
				else
				{
                    graphicsPathItem = new GraphicPathItem { ItemCommand = 1, Points = new double[2] { x, y } };
                    childUri.AddItem(graphicsPathItem);
				}
			    
                graphicsPathItem = new GraphicPathItem { ItemCommand = 2, Points = new double[2] { x + width, y } };
                childUri.AddItem(graphicsPathItem);

                graphicsPathItem = new GraphicPathItem { ItemCommand = 2, Points = new double[2] { x + width, y + height } };
                childUri.AddItem(graphicsPathItem);

                graphicsPathItem = new GraphicPathItem { ItemCommand = 2, Points = new double[2] { x, y + height } };
                childUri.AddItem(graphicsPathItem);

                graphicsPathItem = new GraphicPathItem { ItemCommand = 6, Points = new double[0] };
                childUri.AddItem(graphicsPathItem);

                // The trailing move to the origin means a following MoveTo overwrites it instead
                // of adding a second move.
                graphicsPathItem = new GraphicPathItem { ItemCommand = 1, Points = new double[2] { x, y } };
                childUri.AddItem(graphicsPathItem);
			}
			else if (op == PdfContentStreamOperatorType.CCurveTo)
			{
                // ItemCommand 3 holds all six operands; the two shorter curve forms below use 4
                // and 5 and hold four operands each.
                GraphicPathItem graphicsPathItem = new GraphicPathItem
                {
                    ItemCommand = 3,
                    Points = new double[6]
                    {
                        doubleOperands[1], doubleOperands[2], doubleOperands[3], 
                        doubleOperands[4], doubleOperands[5], doubleOperands[6]
                    }
                };

                childUri.AddItem(graphicsPathItem);
			}
			else if (op == PdfContentStreamOperatorType.VCurveTo)
			{
                GraphicPathItem graphicsPathItem = new GraphicPathItem { ItemCommand = 4, Points = new double[4] { doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4] } };
                childUri.AddItem(graphicsPathItem);
			}
			else if (op == PdfContentStreamOperatorType.YCurveTo)
			{
                GraphicPathItem graphicsPathItem = new GraphicPathItem { ItemCommand = 5, Points = new double[4] { doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4] } };
                childUri.AddItem(graphicsPathItem);
			}
			else if (op == PdfContentStreamOperatorType.CloseSubpath)
			{
                // Close items use ItemCommand 6 and carry no points.
                GraphicPathItem graphicsPathItem = new GraphicPathItem { ItemCommand = 6, Points = new double[0] };
                childUri.AddItem(graphicsPathItem);
			}
			else if (op == PdfContentStreamOperatorType.EndPath)
			{
				// End-path paints nothing, but still applies a pending clip before the path is
				// discarded.
				if (childGenerator != null)
				{
					this.clipPath.Invoke(childGenerator, (PdfRenderingGraphicsState)this.graphicsState.Peek(), propStoreInitialized, false);
					childGenerator = null;
				}
				NewPath();
			}
			else if (op == PdfContentStreamOperatorType.SetLineWidth)
			{
				// Scalar line and text parameters are written straight into the top state.
				this.graphicsState.Peek().LineWidth = doubleOperands[1];
			}
			else if (op == PdfContentStreamOperatorType.SetLineJoin)
			{
				// The operand is truncated to int before the enum cast, so 1.7 becomes 1.
				this.graphicsState.Peek().LineJoin = (PdfLineJoin)(int)doubleOperands[1];
			}
			else if (op == PdfContentStreamOperatorType.SetLineCap)
			{
				this.graphicsState.Peek().LineCap = (PdfLineCap)(int)doubleOperands[1];                
			}			
			else if (op == PdfContentStreamOperatorType.SetLineDashPattern)
			{
				// The phase comes from numeric operand 1 and the dash array from the first object
				// operand.
				PdfGraphicsState currState = this.graphicsState.Peek();
				currState.DashPhase = doubleOperands[1];
				currState.DashPattern = CosNumberArray.ToDoubles(objectOperands[0] as PdfCosArray);
			}
			else if (op == PdfContentStreamOperatorType.Stroke)
			{
				// Painting uses the current state before the pending clip is applied, so the clip
				// affects only later drawing; the path is then replaced.
				this.renderStroke(childUri, (PdfRenderingGraphicsState)this.graphicsState.Peek(), false);

				if (childGenerator != null)
				{
					this.clipPath.Invoke(childGenerator, (PdfRenderingGraphicsState)this.graphicsState.Peek(), propStoreInitialized, false);
					childGenerator = null;
				}

				NewPath();
			}
			else if (op == PdfContentStreamOperatorType.CloseStroke)
			{
                // The close item is appended before stroking so the outline is closed.
                GraphicPathItem graphicsPathItem = new GraphicPathItem { ItemCommand = 6, Points = new double[0] };
                childUri.AddItem(graphicsPathItem);
				this.renderStroke(childUri, (PdfRenderingGraphicsState)this.graphicsState.Peek(), false);

                if (childGenerator != null)
                {
                    this.clipPath.Invoke(childGenerator, (PdfRenderingGraphicsState)this.graphicsState.Peek(), propStoreInitialized, false);
                    childGenerator = null;
                }

                NewPath();
			}
			else if (op == PdfContentStreamOperatorType.FillNonZero || op == PdfContentStreamOperatorType.FillNonZero2)
			{
				// The two non-zero fill operators share this branch; each fill and fill-stroke
				// branch below follows the same order: paint, apply the pending clip, start a new
				// path.
				this.paintPath(childUri, (PdfRenderingGraphicsState)this.graphicsState.Peek(), PdfFillMode.NonZeroWinding, false);

                if (childGenerator != null)
                {
                    this.clipPath.Invoke(childGenerator, (PdfRenderingGraphicsState)this.graphicsState.Peek(), propStoreInitialized, false);
                    childGenerator = null;
                }

                NewPath();
			}
			else if (op == PdfContentStreamOperatorType.FillOddEven)
			{
				this.paintPath(childUri, (PdfRenderingGraphicsState)this.graphicsState.Peek(), PdfFillMode.EvenOdd, false);

                if (childGenerator != null)
                {
                    this.clipPath.Invoke(childGenerator, (PdfRenderingGraphicsState)this.graphicsState.Peek(), propStoreInitialized, false);
                    childGenerator = null;
                }

                NewPath();
			}
			else if (op == PdfContentStreamOperatorType.CloseFillNonZeroStroke)
			{
                // Closes the path first, then fills with the non-zero rule and strokes in one
                // call.
                GraphicPathItem graphicsPathItem = new GraphicPathItem { ItemCommand = 6, Points = new double[0] };
                childUri.AddItem(graphicsPathItem);
				this.fillAndStrokePath(childUri, (PdfRenderingGraphicsState)this.graphicsState.Peek(), PdfFillMode.NonZeroWinding, false);

                if (childGenerator != null)
                {
                    this.clipPath.Invoke(childGenerator, (PdfRenderingGraphicsState)this.graphicsState.Peek(), propStoreInitialized, false);
                    childGenerator = null;
                }

                NewPath();
			}
			else if (op == PdfContentStreamOperatorType.CloseFillEvenOddStroke)
			{
                // Closes the path first, then fills with the even-odd rule and strokes.
                GraphicPathItem graphicsPathItem = new GraphicPathItem { ItemCommand = 6, Points = new double[0] };
                childUri.AddItem(graphicsPathItem);
				this.fillAndStrokePath(childUri, (PdfRenderingGraphicsState)this.graphicsState.Peek(), PdfFillMode.EvenOdd, false);

                if (childGenerator != null)
                {
                    this.clipPath.Invoke(childGenerator, (PdfRenderingGraphicsState)this.graphicsState.Peek(), propStoreInitialized, false);
                    childGenerator = null;
                }

                NewPath();
			}
			else if (op == PdfContentStreamOperatorType.FillNonZeroStroke)
			{
				this.fillAndStrokePath(childUri, (PdfRenderingGraphicsState)this.graphicsState.Peek(), PdfFillMode.NonZeroWinding, false);

                if (childGenerator != null)
                {
                    this.clipPath.Invoke(childGenerator, (PdfRenderingGraphicsState)this.graphicsState.Peek(), propStoreInitialized, false);
                    childGenerator = null;
                }

                NewPath();
			}
			else if (op == PdfContentStreamOperatorType.FillEvenOddStroke)
			{
				this.fillAndStrokePath(childUri, (PdfRenderingGraphicsState)this.graphicsState.Peek(), PdfFillMode.EvenOdd, false);

                if (childGenerator != null)
                {
                    this.clipPath.Invoke(childGenerator, (PdfRenderingGraphicsState)this.graphicsState.Peek(), propStoreInitialized, false);
                    childGenerator = null;
                }

                NewPath();
			}
			else if (op == PdfContentStreamOperatorType.SetClipNonZero)
			{
			    // When PointCount is 2 and the first item is a move, the operator returns without
			    // recording a clip, so any earlier pending clip stays in place; the even-odd
			    // branch below tests the same condition.
			    if (childUri.PointCount == 2)
			    {
			        if (childUri.Start.ItemCommand == 1)
			        {
			            return;
			        }
			    }

                // The path object itself becomes the pending clip, so items added to it before the
                // next painting or end-path operator also end up in the clip.
                childGenerator = childUri;
				propStoreInitialized = PdfFillMode.NonZeroWinding;
			}
			else if (op == PdfContentStreamOperatorType.SetClipEvenOdd)
			{
			    if (childUri.PointCount == 2 && childUri.Start.ItemCommand == 1)
			    {
                    return;
                }

				childGenerator = childUri;
				propStoreInitialized = PdfFillMode.EvenOdd;
			}
			else if (op == PdfContentStreamOperatorType.SetShading)
			{
				// The shading is looked up by resource name and painted over the current clip with
				// the top state; LoadShading returns null when nothing is found.
				PdfCosName dictName = objectOperands[0] as PdfCosName;
				GraphicShading activity = LoadShading(this.graphicsState.Peek(), dictName);
                this.paintShading(activity, this.graphicsState.Peek() as PdfRenderingGraphicsState);
			}
			else if (op == PdfContentStreamOperatorType.DisplayXObject)
			{
				PdfCosName resName = objectOperands[0] as PdfCosName;
				// A null result means the name is missing from the resources and goes to the error
				// handling at the end of this branch.
				PdfCosObject objectReference = (context as PdfContentStreamContainer).GetXObjectResource(resName);

				if (objectReference != null)
				{
					PdfCosStream stream = objectReference as PdfCosStream;

					// For a non-stream object, the Continue modes and the other listed modes
					// record and return, IgnoreAllErrors records then throws, and any unlisted
					// mode returns silently.
					if (stream == null)
					{
						switch (handlerLength)
						{
							case PdfRenderingErrorHandling.ThrowExceptionForAnyErrors:
								throw new PdfInvalidDataException("XObject " + resName.Value + " is not a stream object");

							case PdfRenderingErrorHandling.ThrowException:
							case PdfRenderingErrorHandling.IgnorePageContentErrors:
							case PdfRenderingErrorHandling.IgnoreAllErrors:
							case PdfRenderingErrorHandling.IgnorePageContentErrorsAndContinue:
							case PdfRenderingErrorHandling.IgnoreAllErrorsAndContinue:
								{
									PdfRenderingError renderingError = new PdfRenderingError(pageIndex, PdfRenderingErrorType.InvalidObjectType, "XObject " + resName.Value + " is not a stream object");
									renderingErrors.Add(renderingError);
									
									if (handlerLength == PdfRenderingErrorHandling.IgnoreAllErrors)
									{
										throw new PdfInvalidDataException(renderingError.Message);
									}

									return;
								}

							default:
								return;
						}
					}

					// Empty data is recorded, but unless a mode throws, processing goes on to the
					// subtype checks below.
					if (stream.InternalStream == null || stream.InternalStream.Length == 0)
					{
						switch (handlerLength)
						{
							case PdfRenderingErrorHandling.ThrowExceptionForAnyErrors:
								throw new PdfInvalidDataException("Missing data for XObject " + resName.Value);

							case PdfRenderingErrorHandling.ThrowException:
							case PdfRenderingErrorHandling.IgnorePageContentErrors:
							case PdfRenderingErrorHandling.IgnoreAllErrors:
							case PdfRenderingErrorHandling.IgnorePageContentErrorsAndContinue:
							case PdfRenderingErrorHandling.IgnoreAllErrorsAndContinue:
								{
									PdfRenderingError renderingError = new PdfRenderingError(pageIndex, PdfRenderingErrorType.MissingImageData, "Missing data for XObject " + resName.Value);
									renderingErrors.Add(renderingError);
									
									if (handlerLength == PdfRenderingErrorHandling.IgnoreAllErrors)
									{
										throw new PdfInvalidDataException(renderingError.Message);
									}

									break;
								}
						}
					}

					// Only the /Image and /Form subtypes are drawn; other subtypes or a missing
					// Subtype end the operator without output.
					PdfCosName subtypeName = stream[PdfNames.Subtype] as PdfCosName;

					if (subtypeName != null)
					{
						if (subtypeName.Value == "/Image")
						{
							PdfVisualImage image = PdfImageDecoder.Decode(stream, true, true, false, nodeCollection);

							if (image != null && image.ImageStream != null)
							{
								// Image masks go to renderInlineImage with a surface created with
								// true; other images use false.
								if (image.IsImageMask)
								{
									this.renderInlineImage(new GraphicImage(new ImageRenderingSurface(image, true)), (PdfRenderingGraphicsState)this.graphicsState.Peek());
								}
								else
								{
									// An unmasked image, or a masked one when
									// DecodeForNextGenEngine is set, goes to renderImage;
									// otherwise renderImageMask is used, and only when the mask
									// has image data.
									if (image.Mask == null || image.Mask != null && nodeCollection.DecodeForNextGenEngine == true)
									{
										this.renderImage(new GraphicImage(new ImageRenderingSurface(image, false)), (PdfRenderingGraphicsState)this.graphicsState.Peek());
									}
									else
									{
										if (image.Mask.ImageStream != null)
										{
											this.renderImageMask(new GraphicImage(new ImageRenderingSurface(image, false)), (PdfRenderingGraphicsState)this.graphicsState.Peek());
										}
									}
								}

								return;
							}
							else
							{
								// In the record-only modes the break leaves the switch and the
								// operator ends without drawing.
								switch (handlerLength)
								{
									case PdfRenderingErrorHandling.ThrowExceptionForAnyErrors:
										throw new PdfInvalidDataException("Data for XObject " + resName.Value + " could not be decoded");

									case PdfRenderingErrorHandling.ThrowException:
									case PdfRenderingErrorHandling.IgnorePageContentErrors:
									case PdfRenderingErrorHandling.IgnoreAllErrors:
									case PdfRenderingErrorHandling.IgnorePageContentErrorsAndContinue:
									case PdfRenderingErrorHandling.IgnoreAllErrorsAndContinue:
										{
											PdfRenderingError renderingError = new PdfRenderingError(pageIndex, PdfRenderingErrorType.MissingImageData, "Data for XObject " + resName.Value + " could not be decoded");
											renderingErrors.Add(renderingError);
										
											if (handlerLength == PdfRenderingErrorHandling.IgnoreAllErrors)
											{
												throw new PdfInvalidDataException(renderingError.Message);
											}

											break;
										}

									default:
										return;
								}
							}
						}
						else
						{
							if (subtypeName.Value == "/Form")
							{
								// Parent points at the current container only while executeXObject
								// runs and is set to null right after.
								stream[PdfNames.Parent] = (context as PdfContentStreamContainer).ContentStreamContainer;
								this.executeXObject(stream, this.graphicsState.Peek() as PdfRenderingGraphicsState, false);
								stream[PdfNames.Parent] = null;
								return;
							}
						}
					}
				}
				else
				{
					// A missing XObject is recorded or thrown by the same rules as the other
					// XObject errors.
					switch (handlerLength)
					{
						case PdfRenderingErrorHandling.ThrowExceptionForAnyErrors:
							throw new PdfInvalidDataException("XObject " + resName.Value + " could not be found");

						case PdfRenderingErrorHandling.ThrowException:
						case PdfRenderingErrorHandling.IgnorePageContentErrors:
						case PdfRenderingErrorHandling.IgnoreAllErrors:
						case PdfRenderingErrorHandling.IgnorePageContentErrorsAndContinue:
						case PdfRenderingErrorHandling.IgnoreAllErrorsAndContinue:
							{
								PdfRenderingError renderingError = new PdfRenderingError(pageIndex, PdfRenderingErrorType.MissingObject, "XObject " + resName.Value + " could not be found");
								renderingErrors.Add(renderingError);
								
								if (handlerLength == PdfRenderingErrorHandling.IgnoreAllErrors)
								{
									throw new PdfInvalidDataException(renderingError.Message);
								}

								break;
							}

						default:
							return;
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.BeginImage)
			{
                // The base parser reads the inline image data. A masked inline image always goes
                // to renderImageMask, without the DecodeForNextGenEngine check used for XObject
                // images.
                PdfVisualImage image = base.HandleInlineImage(context as PdfContentStreamContainer, null, true, nodeCollection);

				if (image != null && image.ImageStream != null)
				{
					if (image.IsImageMask)
					{
						this.renderInlineImage(new GraphicImage(new ImageRenderingSurface(image, true)), (PdfRenderingGraphicsState)this.graphicsState.Peek());
					}
					else
					{
						if (image.Mask == null)
						{
							this.renderImage(new GraphicImage(new ImageRenderingSurface(image, false)), (PdfRenderingGraphicsState)this.graphicsState.Peek());
						}
						else
						{
							this.renderImageMask(new GraphicImage(new ImageRenderingSurface(image, false)), (PdfRenderingGraphicsState)this.graphicsState.Peek());
						}
					}

					return;
				}
				else
				{
					// An inline image that fails to decode follows the same mode rules as an
					// undecodable XObject.
					switch (handlerLength)
					{
						case PdfRenderingErrorHandling.ThrowExceptionForAnyErrors:
							throw new PdfInvalidDataException("Data for inline image could not be decoded");

						case PdfRenderingErrorHandling.ThrowException:
						case PdfRenderingErrorHandling.IgnorePageContentErrors:
						case PdfRenderingErrorHandling.IgnoreAllErrors:
						case PdfRenderingErrorHandling.IgnorePageContentErrorsAndContinue:
						case PdfRenderingErrorHandling.IgnoreAllErrorsAndContinue:
							{
								PdfRenderingError renderingError = new PdfRenderingError(pageIndex, PdfRenderingErrorType.MissingImageData, "Data for inline image could not be decoded");
								renderingErrors.Add(renderingError);
								
								if (handlerLength == PdfRenderingErrorHandling.IgnoreAllErrors)
								{
									throw new PdfInvalidDataException(renderingError.Message);
								}

								break;
							}

						default:
							return;
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.BeginText)
			{
				// The counter is incremented and stored in TestNetwork. Tm and Tlm then share one
				// new PdfMatrix, and CheckAssembly gets a separate one.
				PdfRenderingGraphicsState state = (PdfRenderingGraphicsState)this.graphicsState.Peek();
				lockEnabled++;
				state.TestNetwork = lockEnabled;
				state.Tm = new PdfMatrix();
				state.Tlm = state.Tm;
				state.CheckAssembly = new PdfMatrix();
			}
			else if (op == PdfContentStreamOperatorType.EndText)
			{
                var state = this.graphicsState.Peek() as PdfRenderingGraphicsState;

                // A ClippingPath held by the state is passed to clipPath with NonZeroWinding and
                // true; every other clipPath call here passes false.
                if (state.ClippingPath != null)
				{
                    this.clipPath.Invoke(state.ClippingPath, state, PdfFillMode.NonZeroWinding, true);
				}
			}
			else if (op == PdfContentStreamOperatorType.SetTextMatrix)
			{
				// Tm and Tlm share the new matrix object, while CheckAssembly gets a copy, so
				// glyph advances that move CheckAssembly leave the line start unchanged.
				PdfMatrix matrix = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);

				PdfRenderingGraphicsState renderingState = (PdfRenderingGraphicsState)this.graphicsState.Peek();
				renderingState.Tm = matrix;
				renderingState.Tlm = matrix;
				renderingState.CheckAssembly = new PdfMatrix(matrix);
			}
			else if (op == PdfContentStreamOperatorType.SetTextRendering)
			{
				this.graphicsState.Peek().TextRenderingMode = (PdfTextRenderingMode)(int)doubleOperands[1];
			}
			else if (op == PdfContentStreamOperatorType.SetTextHorizontalScaling)
			{
				// The operand is a percentage: 150 becomes 1.5.
				this.graphicsState.Peek().HorizontalScaling = doubleOperands[1] / 100;
			}
			else if (op == PdfContentStreamOperatorType.SetTextRise)
			{
				this.graphicsState.Peek().TextRise = doubleOperands[1];
			}			
			else if (op == PdfContentStreamOperatorType.SetCharacterSpacing)
			{
				this.graphicsState.Peek().CharacterSpacing = doubleOperands[1];
			}
			else if (op == PdfContentStreamOperatorType.SetWordSpacing)
			{
				this.graphicsState.Peek().WordSpacing = doubleOperands[1];
			}
			else if (op == PdfContentStreamOperatorType.SetTextLeading)
			{
				this.graphicsState.Peek().TextLeading = doubleOperands[1];
			}
			else if (op == PdfContentStreamOperatorType.MoveTextPosition)
			{
				PdfRenderingGraphicsState state = (PdfRenderingGraphicsState)this.graphicsState.Peek();
				// Tlm is translated in place and the other two are rebuilt as copies of it. After
				// a begin-text or set-matrix operator, Tlm and Tm are one object, so the translate
				// also moves Tm until it is replaced on the next line.
				state.Tlm.Translate(doubleOperands[1], doubleOperands[2]);
				(state).Tm = new PdfMatrix(state.Tlm);
				state.CheckAssembly = new PdfMatrix(state.Tlm);
			}
			else if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading)
			{
				PdfRenderingGraphicsState state = (PdfRenderingGraphicsState)this.graphicsState.Peek();
				// Leading is set to the negated y offset before moving, so TD 0 -14 sets leading
				// 14 and a later T* moves down by 14.
				state.TextLeading = -doubleOperands[2];
				state.Tlm.Translate(doubleOperands[1], doubleOperands[2]);
				(state).Tm = new PdfMatrix(state.Tlm);
				state.CheckAssembly = new PdfMatrix(state.Tlm);
			}
			else if (op == PdfContentStreamOperatorType.MoveStartNextTextLine)
			{
				PdfRenderingGraphicsState state = (PdfRenderingGraphicsState)this.graphicsState.Peek();
				// The next line starts at the current line start moved by minus TextLeading in y.
				state.Tlm.Translate(0, -state.TextLeading);
				state.Tm = new PdfMatrix(state.Tlm);
				state.CheckAssembly = new PdfMatrix(state.Tlm);
			}
			else if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
			{
				PdfCosName fontName = objectOperands[0] as PdfCosName;
				double size = doubleOperands[1];

				PdfRenderingGraphicsState state = (PdfRenderingGraphicsState)this.graphicsState.Peek();
				// LoadFont also updates the state's FontDictionary; the size is stored separately
				// and scales every glyph drawn later.
				state.Font = LoadFont(state, fontName);
				state.FontSize = size;
			}
			else if (op == PdfContentStreamOperatorType.ShowText || op == PdfContentStreamOperatorType.ShowText2)
			{
				// The two plain show-text operators share this branch.
				ShowText(objectOperands[0]);
			}
			else if (op == PdfContentStreamOperatorType.ShowText3)
			{
				// The same line advance as MoveStartNextTextLine is done before the string is
				// shown.
				PdfRenderingGraphicsState state = (PdfRenderingGraphicsState)this.graphicsState.Peek();
				state.Tlm.Translate(0, -state.TextLeading);
				state.Tm = new PdfMatrix(state.Tlm);
				state.CheckAssembly = new PdfMatrix(state.Tlm);
				ShowText(objectOperands[0]);
			}
			else if (op == PdfContentStreamOperatorType.ShowText4)
			{
				PdfRenderingGraphicsState state = (PdfRenderingGraphicsState)this.graphicsState.Peek();
				// Word and character spacing from operands 1 and 2 stay in the state for later
				// text, and are set before the move and the show.
				state.WordSpacing = doubleOperands[1];
				state.CharacterSpacing = doubleOperands[2];
				state.Tlm.Translate(0, -state.TextLeading);
				state.Tm = new PdfMatrix(state.Tlm);
				state.CheckAssembly = new PdfMatrix(state.Tlm);
				ShowText(objectOperands[0]);
			}
			else if (!Enum.IsDefined(typeof(PdfContentStreamOperatorType), op))
			{
				string errorMessage = "Invalid token in page content stream";

				switch (handlerLength)
				{
					case PdfRenderingErrorHandling.ThrowException:
					case PdfRenderingErrorHandling.ThrowExceptionForAnyErrors:
						throw new PdfInvalidPageContentException(errorMessage);

					case PdfRenderingErrorHandling.IgnorePageContentErrors:
					case PdfRenderingErrorHandling.IgnoreAllErrors:
					case PdfRenderingErrorHandling.IgnorePageContentErrorsAndContinue:
					case PdfRenderingErrorHandling.IgnoreAllErrorsAndContinue:
						{
							PdfRenderingError renderingError = new PdfRenderingError(pageIndex, PdfRenderingErrorType.InvalidPageContentToken, errorMessage);
							renderingErrors.Add(renderingError);

							if (handlerLength == PdfRenderingErrorHandling.IgnoreAllErrors || handlerLength == PdfRenderingErrorHandling.IgnorePageContentErrors)
							{
								throw new PdfInvalidPageContentException(errorMessage);
							}

							break;
						}

					default:
						return;
				}
			}
		}

		/// <summary>
		/// Makes one endPath call for each clip level left above the starting baseline. For
		/// example, a baseline of 2 and a final ClipDepth of 5 give three calls, and a final depth
		/// at or below the baseline gives none.
		/// </summary>
		public override void HandleEndParsing()
		{
			for (int i = this.graphicsState.Peek().ClipDepth; i > dataInstance; i--)
			{
				this.endPath();
			}
		}

		/// <summary>
		/// Applies a named graphics-state resource to the given state; a name with no resource
		/// changes nothing and calls no handler.
		/// </summary>
		private void ApplyGraphicsState(PdfCosName resName, PdfGraphicsState graphicsState)
		{
			PdfCosDictionary gsDictionary = (context as PdfContentStreamContainer).GetGraphicsStateResource(resName);

			if (gsDictionary != null)
			{
				// The current alpha values are passed as defaults, so absent keys leave them
				// unchanged.
				graphicsState.FillAlpha = gsDictionary.GetKeyValueAsNumber(PdfNames.ca, graphicsState.FillAlpha);
				graphicsState.StrokeAlpha = gsDictionary.GetKeyValueAsNumber(PdfNames.CA, graphicsState.StrokeAlpha);
				// An SMask dictionary sets a new soft mask, the name /None clears it, and any
				// other value leaves the existing mask.
				PdfCosDictionary smaskDictionary = gsDictionary[PdfNames.SMask] as PdfCosDictionary;

				if (smaskDictionary != null)
				{
					(graphicsState as PdfRenderingGraphicsState).SoftMask = GraphicSoftMask.FromDictionary(smaskDictionary);
				}
				else
				{
					PdfCosName smaskName = gsDictionary[PdfNames.SMask] as PdfCosName;

					if (smaskName != null)
					{
						if (smaskName.Value == "/None")
						{
							(graphicsState as PdfRenderingGraphicsState).SoftMask = null;
						}
					}
				}

				// applySoftMask runs whenever the resource was found, whether or not the SMask
				// entry changed.
				this.applySoftMask(graphicsState as PdfRenderingGraphicsState);
				
				try
				{
					// The blend name defaults to /Normal, loses its leading slash and is parsed
					// ignoring case. A name that is not a PdfBlendMode member throws into the
					// empty catch, leaving the blend mode unchanged and skipping renderFill;
					// exceptions from renderFill are swallowed too.
					string blendMode = gsDictionary.GetKeyValueAsString(PdfNames.BM, "/Normal");
					graphicsState.BlendMode = (PdfBlendMode)Enum.Parse(typeof(PdfBlendMode), blendMode.Substring(1), true);
                    this.renderFill(graphicsState as PdfRenderingGraphicsState);
				}
				catch
				{
				}
			}
		}

		private GraphicShading LoadShading(PdfGraphicsState graphicsState, PdfCosName resName)
		{
			// Resolves the name to a shading resource; a null dictionary makes the overload below
			// return null.
			PdfCosDictionary shadingDictionary = (context as PdfContentStreamContainer).GetShadingResource(resName);
			return LoadShading(graphicsState, shadingDictionary);
		}

		/// <summary>
		/// Accepts either a shading dictionary or a pattern dictionary. A PatternType key selects
		/// the pattern route, which reads the optional Matrix and then uses the nested Shading
		/// entry.
		/// </summary>
		private GraphicShading LoadShading(PdfGraphicsState graphicsState, PdfCosDictionary shadingDictionary)
		{
			GraphicShading shading = null;
			PdfMatrix matrix = null;

			if (shadingDictionary != null)
			{
				if (shadingDictionary[PdfNames.PatternType] != null)
				{
					PdfCosArray matrixArray = shadingDictionary[PdfNames.Matrix] as PdfCosArray;

					if (matrixArray != null)
					{
						double[] matrixValues = CosNumberArray.ToDoubles(matrixArray);
						// The first six values of the Matrix array form the pattern matrix.
						matrix = new PdfMatrix(matrixValues[0], matrixValues[1], matrixValues[2], matrixValues[3], matrixValues[4], matrixValues[5]);
					}

					shadingDictionary = shadingDictionary[PdfNames.Shading] as PdfCosDictionary;
				}

				if (shadingDictionary != null)
				{
					// A pattern whose Shading entry is not a dictionary leaves shading null.
					shading = Rendering.Core.GraphicShading.FromDictionary(shadingDictionary);
				}
			}

			// With a pattern matrix, Matrix and CTM are the same object. Otherwise Matrix is a new
			// default PdfMatrix and CTM is a copy of the state's CTM, so later changes to the
			// state do not move the shading.
			if (shading != null)
			{
				if (matrix != null)
				{
					shading.Matrix = matrix;
					shading.CTM = matrix;
				}
				else
				{
					shading.Matrix = new PdfMatrix();
					shading.CTM = new PdfMatrix(graphicsState.CTM);
				}
			}

			return shading;
		}

		/// <summary>
		/// Resolves a font resource name to a RenderFont and records the resolved dictionary on the
		/// state. Lookup order is the name cache, then the shared cache by object number, then
		/// FontFactory.
		/// </summary>
		private RenderFont LoadFont(PdfGraphicsState graphicsState, PdfCosName fontName)
		{
			RenderFont font = null;
			string fontKey = "F:" + fontName.Value;
			long dictionaryNumber = 0;

			PdfCosDictionary fontDictionary = (context as PdfContentStreamContainer).GetFontResource(fontName);

			// For a missing font, the mode decides between throwing, recording then throwing, or
			// recording only. Then a Type1 Helvetica dictionary with WinAnsiEncoding is built in
			// its place; its dictionaryNumber stays 0, so it is cached by name only.
			if (fontDictionary == null)
			{
				string message = "Font " + fontName.Value + " cannot be found";

				switch (handlerLength)
				{
					case PdfRenderingErrorHandling.ThrowExceptionForAnyErrors:
						throw new PdfInvalidPageContentException(message);

					case PdfRenderingErrorHandling.ThrowException:
					case PdfRenderingErrorHandling.IgnorePageContentErrors:
					case PdfRenderingErrorHandling.IgnoreAllErrors:
					case PdfRenderingErrorHandling.IgnorePageContentErrorsAndContinue:
					case PdfRenderingErrorHandling.IgnoreAllErrorsAndContinue:
						{
							PdfRenderingError renderingError = new PdfRenderingError(pageIndex, PdfRenderingErrorType.MissingObject, message);
							renderingErrors.Add(renderingError);
							
							if (handlerLength == PdfRenderingErrorHandling.IgnoreAllErrors)
							{
								throw new PdfInvalidPageContentException(message);
							}

							break;
						}
				}

				fontDictionary = new PdfCosDictionaryContainer();
				fontDictionary[PdfNames.Type] = PdfNames.Font;
				fontDictionary[PdfNames.Subtype] = PdfNames.Type1;
				fontDictionary[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
				fontDictionary[PdfNames.BaseFont] = new PdfCosName("/Helvetica");
			}
			else
			{
				PdfCosDictionaryContainer cosObjectContainer = fontDictionary as PdfCosDictionaryContainer;

				if (cosObjectContainer != null)
				{
					// OriginalObjectNumber becomes the shared-cache key; dictionaries of other
					// types keep 0 and bypass the shared cache.
					dictionaryNumber = cosObjectContainer.OriginalObjectNumber;
				}
			}

			// FontDictionary is set before the cache lookups, so a cache hit still records the
			// dictionary just resolved.
			graphicsState.FontDictionary = fontDictionary;

			// A shared-cache hit below is returned without being copied into the name cache.
			if (reasonInstance.ContainsKey(fontKey))
			{
				return (RenderFont)reasonInstance[fontKey];
			}

			if (dictionaryNumber != 0)
			{
				if (fontCache.ContainsKey(dictionaryNumber))
				{
					return (RenderFont)fontCache[dictionaryNumber];
				}
			}

			PdfCosName subtypeName = fontDictionary[PdfNames.Subtype] as PdfCosName;
			PdfCosObject descendantFontsObject = fontDictionary[PdfNames.DescendantFonts];
			PdfCosObject charProcsObject = fontDictionary[PdfNames.CharProcs];
			
			// /Type0 loads a composite font and /Type3 a Type3 font; /Type1, /MMType1, /TrueType
			// and any other subtype load a simple font.
			if (subtypeName != null)
			{
				if (subtypeName.Value == "/Type0")
				{
					font = FontFactory.LoadCompositeFont(fontDictionary, currentReason);
				}
				else
				{
					if (subtypeName.Value == "/Type1")
					{
						font = FontFactory.LoadSimpleFont(fontDictionary, currentReason);
					}
					else
					{
						if (subtypeName.Value == "/MMType1")
						{
							font = FontFactory.LoadSimpleFont(fontDictionary, currentReason);
						}
						else
						{
							if (subtypeName.Value == "/TrueType")
							{
								font = FontFactory.LoadSimpleFont(fontDictionary, currentReason);
							}
							else
							{
								if (subtypeName.Value == "/Type3")
								{
									font = FontFactory.LoadType3Font(fontDictionary);
								}
								else
								{
									font = FontFactory.LoadSimpleFont(fontDictionary, currentReason);
								}
							}
						}
					}
				}
			}
			else
			{
				// Without a Subtype, CharProcs selects a Type3 font, otherwise DescendantFonts
				// selects a composite font, and anything else a simple font.
				if (charProcsObject != null)
				{
					font = FontFactory.LoadType3Font(fontDictionary);
				}
				else
				{
					if (descendantFontsObject != null)
					{
						font = FontFactory.LoadCompositeFont(fontDictionary, currentReason);
					}
					else
					{
						font = FontFactory.LoadSimpleFont(fontDictionary, currentReason);
					}
				}
			}

			// Only a non-null font is cached, so a null result is looked up again on the next
			// selection of that name.
			if (font != null)
			{
				reasonInstance[fontKey] = font;

				if (dictionaryNumber != 0)
				{
					fontCache[dictionaryNumber] = font;
				}
			}

			return font;
		}

		/// <summary>
		/// Shows one string or array operand and hands the resulting glyph list to processText.
		/// </summary>
		private void ShowText(PdfCosObject textCommand)
		{
			PdfRenderingGraphicsState graphicsState = this.graphicsState.Peek() as PdfRenderingGraphicsState;

			// With no font selected, nothing is drawn and processText is not called.
			if (graphicsState.Font == null)
			{
				return;
			}

			// Each show operator starts a new glyph list on the state, which processText receives
			// at the end.
			graphicsState.ActiveGlyphs = new List<GlyphDisplayContext>();

			if (!graphicsState.Font.IsHorizontal)
			{
				// For non-horizontal fonts, CheckAssembly is shifted once per show operator: at
				// size 10 the shift is (-5, -8.8).
				double Ascent = 0.50*graphicsState.FontSize;
				double Descent = 0.88*graphicsState.FontSize;
				graphicsState.CheckAssembly.Translate(-Ascent, -Descent);
			}

			if (textCommand.Type == PdfCosObjectType.Array)
			{
				PdfCosArray array = textCommand as PdfCosArray;

				for (int i = 0; i < array.Length; i++)
				{
					if (array[i].Type == PdfCosObjectType.String)
					{
						ShowString(graphicsState, (PdfCosString)array[i]);
					}
					else
					{
						if (array[i].Type == PdfCosObjectType.Number)
						{
							// Numbers are thousandths of the font size, applied against the text
							// direction: 250 at size 12 gives -3, so a horizontal font moves -3
							// times HorizontalScaling along x and a vertical one +3 along y. Other
							// element types are skipped.
							ApplySpaceShift(graphicsState, -((PdfCosNumber)array[i]).Value*graphicsState.FontSize*0.001);
						}
					}
				}
			}
			else
			{
				if (textCommand.Type == PdfCosObjectType.String)
				{
					PdfCosString text = textCommand as PdfCosString;
					ShowString(graphicsState, text);
				}
			}

		    this.processText(graphicsState);
		}

		private void ShowString(PdfRenderingGraphicsState graphicsState, PdfCosString text)
		{
			// Walks the bytes with the font's encoding CMap: CodespaceMap returns the code at
			// index and its byte length, and MappingIndex turns the code into a cid.
			byte[] textBytes = text.BinaryValue;
			int index = 0;
			int code = 0;
			int codeLength = 0;
			int cid = -1;

			while (index < textBytes.Length)
			{
				code = graphicsState.Font.EncodingCMap.CodespaceMap(textBytes, index, out codeLength);
				cid = graphicsState.Font.EncodingCMap.MappingIndex(code);
				// A negative cid draws nothing and adds no advance, though the bytes are still
				// consumed.
				if (cid >= 0)
				{
					ShowGlyph(graphicsState, cid);
				}
				// Word spacing applies only to a single-byte code 32 and comes after that glyph's
				// own advance; a multi-byte code equal to 32 gets none.
				if (code == (int)' ' && codeLength == 1)
				{
					ApplySpaceShift(graphicsState, graphicsState.WordSpacing);
				}

				index += codeLength;
			}
		}

		/// <summary>
		/// Horizontal fonts move along x scaled by HorizontalScaling; vertical fonts move along y
		/// with the sign flipped and no scaling.
		/// </summary>
		private void ApplySpaceShift(PdfRenderingGraphicsState graphicsState, double spaceShift)
		{
			if (graphicsState.Font.IsHorizontal)
			{
				graphicsState.CheckAssembly.Translate(spaceShift*graphicsState.HorizontalScaling, 0);
			}
			else
			{
				graphicsState.CheckAssembly.Translate(0, -spaceShift);
			}
		}

		private void ShowGlyph(PdfRenderingGraphicsState graphicsState, int cid)
		{
			// The font matrix scales x by FontSize times HorizontalScaling and y by FontSize, and
			// lifts by TextRise; combined with a copy of CheckAssembly, its TX and TY give the
			// glyph position.
			PdfMatrix fontMatrix = new PdfMatrix(graphicsState.FontSize*graphicsState.HorizontalScaling, 0, 0, graphicsState.FontSize, 0, graphicsState.TextRise);

			int glyphIndex = graphicsState.Font.GetGlyphId(cid);
			PdfMatrix glyphMatrix = new PdfMatrix(graphicsState.CheckAssembly);
			glyphMatrix.Multiply(fontMatrix);

			// The first glyph of a run sets FormatTemplate to its matrix with the translation
			// zeroed, so it carries only that glyph's scale and skew.
			if (graphicsState.ActiveGlyphs.Count == 0)
			{
				graphicsState.FormatTemplate = new PdfMatrix(glyphMatrix);
				graphicsState.FormatTemplate.TX = 0;
				graphicsState.FormatTemplate.TY = 0;
			}

			GlyphDisplayContext glyphSpec = new GlyphDisplayContext();
			glyphSpec.GlyphIndex = glyphIndex;
			glyphSpec.X = glyphMatrix.TX;
			glyphSpec.Y = glyphMatrix.TY;

			graphicsState.ActiveGlyphs.Add(glyphSpec);

			graphicsState.Font.GetMetrics(cid, categoryEnabled);

			// Element 2 of the metrics buffer, in thousandths, becomes the advance in text-space
			// units per unit of font size.
			double glyphAdvance = categoryEnabled[2]*0.001;

			// The outline is fetched unless the program kind is generatorAvailable. It is also
			// skipped when cid 32 maps to glyph index 0 under a CMap named /WinAnsiEncoding; all
			// three conditions must hold for that skip.
			if (graphicsState.Font.SharedProgram.Program.Kind != FontProgramKind.generatorAvailable)
			{
				if (cid != 32 || glyphIndex != 0 || graphicsState.Font.EncodingCMap.Name != "/WinAnsiEncoding")
				{
					GlyphDefinition definition = graphicsState.Font.SharedProgram.Program.GetGlyph(glyphIndex, graphicsState.Font);
					glyphSpec.VectorGlyph = definition;
				}
			}

			if (graphicsState.Font.IsHorizontal)
			{
				// Example: advance 500 units, size 10, CharacterSpacing 1 and HorizontalScaling 1
				// give (0.5*10 + 1)*1 = 6 along x.
				double shiftX = (glyphAdvance*graphicsState.FontSize + graphicsState.CharacterSpacing)*graphicsState.HorizontalScaling;
				graphicsState.CheckAssembly.Translate(shiftX, 0);					
			}
			else
			{
				// Vertical advance is the scaled glyph advance minus CharacterSpacing, applied
				// downward.
				double shiftY = glyphAdvance*graphicsState.FontSize - graphicsState.CharacterSpacing;
				graphicsState.CheckAssembly.Translate(0, -shiftY);
			}
		}
	}
}
