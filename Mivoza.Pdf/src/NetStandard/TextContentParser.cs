/*
 * Turns the operators of a PDF content stream into text fragments that carry decoded glyphs, a
 * four-corner box per glyph and text with inferred spaces. HandleOperator updates the graphics
 * state on top of the inherited stack. When the current font has a decoder, each text-showing
 * operator decodes its string with the decoder cached per font dictionary in the shared
 * TextExtractionContext. It then creates a fragment, lets ApplyTextStyle add styling and, when
 * metrics exist for the font, runs ComputeGlyphLayout, which places the glyphs, advances the text
 * line matrix, can filter glyphs to an area and inserts space glyphs at wide gaps. Form XObjects
 * are parsed by a nested StyledTextContentParser that shares the same context, whose resources are
 * swapped for the form's while it runs; its fragments are then appended here.
 * StyledTextContentParser also tracks colours and line settings and turns them into a brush or pen
 * according to the text rendering mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.Text;

namespace Mivoza.Pdf.NetStandard
{
    internal class TextContentParser : PdfContentParser
    {
        /// <summary>
        /// Fragments in the order their text is shown; fragments from a nested Form XObject are
        /// appended once its parsing finishes.
        /// </summary>
        protected List<PdfTextFragment> fragments;

        private PdfContentStreamOperatorType lastOperator;

        public TextContentParser() : base() 
        {
            fragments = new List<PdfTextFragment>();
            lastOperator = PdfContentStreamOperatorType.Stroke;
        }

        /// <summary>
        /// Starts from the given graphics state; the Do handling uses this so a form's content
        /// inherits the enclosing state combined with the form's matrix.
        /// </summary>
        internal TextContentParser(PdfGraphicsState state) : base(state) 
        {
            fragments = new List<PdfTextFragment>();
            lastOperator = PdfContentStreamOperatorType.Stroke;
        }

        internal List<PdfTextFragment> Fragments => fragments;

        /// <summary>
        /// Dispatches one operator and ignores any operator whose operands fail validation.
        /// Operators that match no branch leave the state unchanged.
        /// </summary>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            if (!IsValidOperator(op, doubleOperands, objectOperands))
                return;

            // The context must be a TextExtractionContext, because the branches that use
            // contextLocal dereference it without a null check.
            TextExtractionContext contextLocal = context as TextExtractionContext;
			
            // Branches change this top state in place, so their effect lasts until a restore pops
            // it.
            PdfGraphicsState graphicsState = this.graphicsState.Peek();

            if (op == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                // Pushes a copy of the current state, so changes made before the matching restore
                // affect only the copy.
                this.graphicsState.Push(new PdfGraphicsState(graphicsState));
            }
            else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                PdfGraphicsState state = this.graphicsState.Pop();
            }
            else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
            {
                HandleConcatenateMatrix(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.BeginText)
            {
                HandleBeginText(graphicsState);
            }
            else if (op == PdfContentStreamOperatorType.SetTextMatrix)
            {
                HandleSetTextMatrix(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveTextPosition)
            {
                HandleMoveTextPosition(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading)
            {
                HandleMoveTextPositionSetLeading(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveStartNextTextLine)
            {
                HandleMoveStartNextTextLine(graphicsState);
            }
            else if (op == PdfContentStreamOperatorType.SetCharacterSpacing)
            {
                HandleSetCharacterSpacing(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetWordSpacing)
            {
                HandleSetWordSpacing(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextHorizontalScaling)
            {
                HandleSetTextHorizontalScaling(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextLeading)
            {
                HandleSetTextLeading(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextRendering)
            {
                HandleSetTextRendering(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextRise)
            {
                HandleSetTextRise(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                PdfVisualImage image = HandleInlineImage(new PdfContentStreamContainer(contextLocal.Resources as PdfCosDictionaryContainer), null, false, null);
            }
            else if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                contextLocal = context as TextExtractionContext;

                PdfCosDictionary resources = contextLocal.Resources;
                
                // The first object operand names the XObject in the current resources; if no entry
                // is found, or the entry is not a Form, nothing happens.
                PdfCosName XObjectName = objectOperands[0] as PdfCosName;

                PdfCosStream XObject = FindXObjectInResources(resources, XObjectName);

                if (XObject != null)
                {
                    // ActiveForms.Add returns false while this form is already being parsed
                    // further up the nesting, so a form that draws itself, directly or through
                    // other forms, is not entered again.
                    if (XObject.GetKeyValueAsString(@"/Subtype", "") == @"/Form" && contextLocal.ActiveForms.Add(XObject))
                    {
                        //Contains a 3x3 matrix to apply to all points in the Form XObject
                        PdfCosArray objMatrix = XObject[Mivoza.Pdf.Core.PdfNames.Matrix] as PdfCosArray;

                        if (objMatrix != null)
                        {
                            PdfMatrix matrix = new PdfMatrix(objMatrix.ToDoubleArray());

                            // The form's matrix is multiplied into a new state built from the
                            // current one, and that state is handed to the nested parser.
                            graphicsState = new PdfGraphicsState(graphicsState);

                            graphicsState.CTM.Multiply(matrix);
                        }

                        //recursively process nested content
                        StyledTextContentParser processor = new StyledTextContentParser(graphicsState);

                        // While the form is parsed, its Parent entry points at the enclosing
                        // resources and the context's resources are the form itself. Both are
                        // undone afterwards, and the form leaves ActiveForms, so a later Do of the
                        // same form is parsed again.
                        XObject[Mivoza.Pdf.Core.PdfNames.Parent] = resources;

                        contextLocal.Resources = XObject;

                        processor.Context = contextLocal;

                        processor.ParseContent(XObject.DecodedStream, true, true);

                        XObject[Mivoza.Pdf.Core.PdfNames.Parent] = null;

                        contextLocal.Resources = resources;

                        contextLocal.ActiveForms.Remove(XObject);

                        // Nested fragments go after everything shown so far, which keeps document
                        // order.
                        for (int i = 0; i < processor.Fragments.Count; i++)
                            fragments.Add(processor.Fragments[i]);
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
            {
                contextLocal = context as TextExtractionContext;

                // The second numeric operand is the size and the first object operand is the
                // font's resource name; if that operand is not a name, an empty ID is stored.
                graphicsState.FontSize = doubleOperands[1];

                PdfCosName fontName = objectOperands[0] as PdfCosName;

                graphicsState.FontDictionaryID = fontName != null ? fontName.Value : "";

                // When the lookup yields null, later show operators produce no fragments until
                // another font is selected.
                graphicsState.FontDictionary = FindFontInResources(contextLocal.Resources, fontName);

                if (graphicsState.FontDictionary != null)
                {
                    // Decoders and metrics are cached per font dictionary in the shared context,
                    // so each font is prepared once for the page and its nested forms. Metrics are
                    // stored only when loading succeeds; without them, fragments get glyphs but no
                    // layout and no Text.
                    if (!contextLocal.FontDecoders.ContainsKey(graphicsState.FontDictionary))
                        contextLocal.FontDecoders[graphicsState.FontDictionary] = new FontTextDecoder(graphicsState.FontDictionary, contextLocal.Encodings);

                    if (!contextLocal.FontMetrics.ContainsKey(graphicsState.FontDictionary))
                    {
                        PdfFontMetrics fm = PdfFontMetrics.Load(graphicsState.FontDictionary, contextLocal.FontDecoders[graphicsState.FontDictionary].Encoding);
                        
                        if (fm != null)
                            contextLocal.FontMetrics[graphicsState.FontDictionary] = fm;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.ShowText)
            {
                PdfCosString textString = objectOperands[0] as PdfCosString;

                ShowTextString(graphicsState, context as TextExtractionContext, textString, op);
            }
            else if (op == PdfContentStreamOperatorType.ShowText3)
            {
                // Moves to the start of the next line, then shows the string as ShowText does.
                HandleMoveStartNextTextLine(graphicsState);

                PdfCosString textString = objectOperands[0] as PdfCosString;

                ShowTextString(graphicsState, context as TextExtractionContext, textString, op);
            }
            else if (op == PdfContentStreamOperatorType.ShowText4)
            {
                // Takes word spacing from the second numeric operand and character spacing from
                // the third; both remain in the state after this operator, then it behaves like
                // ShowText3.
                graphicsState.WordSpacing = doubleOperands[1];

                graphicsState.CharacterSpacing = doubleOperands[2];

                HandleMoveStartNextTextLine(graphicsState);

                PdfCosString textString = objectOperands[0] as PdfCosString;

                ShowTextString(graphicsState, context as TextExtractionContext, textString, op);
            }
            else if (op == PdfContentStreamOperatorType.ShowText2)
            {
                // The array mixes strings and numbers, and the whole array becomes a single
                // fragment.
                PdfCosArray array = objectOperands[0] as PdfCosArray;

                contextLocal = context as TextExtractionContext;

                if (graphicsState.FontDictionary != null)
                {
                    if (contextLocal.FontDecoders.ContainsKey(graphicsState.FontDictionary))
                    {
                        List<PdfTextGlyph> glyphs = new List<PdfTextGlyph>();

                        FontTextDecoder rs = contextLocal.FontDecoders[graphicsState.FontDictionary];

                        // widthFixup is the running sum of every number seen so far, in
                        // thousandths of a text space unit. Each decoded glyph stores it in its
                        // first corner's X, and ComputeGlyphLayout subtracts that value from the
                        // glyph's start. widthFixupTemp holds only the numbers after the most
                        // recent string.
                        double widthFixup = 0;

                        double widthFixupTemp = 0;

                        for (int i = 0; i < array.Length; i++)
                        {
                            PdfCosString textString = array[i] as PdfCosString;

                            if (textString != null)
                            {
                                // Each string is decoded separately with the same decoder, and its
                                // glyphs are appended in array order.
                                List<PdfTextGlyph> currGlyphs = rs.DecodeGlyphs(textString.BinaryValue);

                                for (int j = 0; j < currGlyphs.Count; j++)
                                    currGlyphs[j].GlyphCorners[0].X = widthFixup;
                                
                                // Reset after each string, so at the end of the loop it holds only
                                // the numbers that follow the last string.
                                widthFixupTemp = 0;
                                
                                glyphs.AddRange(currGlyphs);
                            }
                            else
                            {
                                PdfCosNumber number = array[i] as PdfCosNumber;

                                if (number != null)
                                {
                                    widthFixup += number.Value;

                                    widthFixupTemp += number.Value;
                                }
                            }
                        }

                        PdfMatrix textMatrix = new PdfMatrix(graphicsState.CTM);
                        
                        textMatrix.Multiply(graphicsState.Tm);
                        
                        PdfPoint currentPointScale = textMatrix.GetScale();

                        PdfTextFragment fragment = new PdfTextFragment();

                        fragment.FontSize = graphicsState.FontSize;

                        // Uses only the Y component of the scale of CTM times Tm; for example,
                        // size 12 with a Y scale of 2 gives 24.
                        fragment.TransformedFontSize = graphicsState.FontSize * currentPointScale.Y;

                        fragment.PostScriptFontName = graphicsState.GetFontBaseName();

                        fragment.FontDictionary = graphicsState.FontDictionary;

                        fragment.Glyphs = new PdfTextGlyphCollection(glyphs);

                        fragments.Add(fragment);

                        // Styling runs after the fragment is in the list and before layout, so an
                        // override sees the glyphs but not yet the Text.
                        ApplyTextStyle(fragment, graphicsState);

                        // Without metrics, no layout runs and Tlm is not advanced for the glyphs.
                        // Numbers after the last string are still applied afterwards: a trailing
                        // -300 at size 10 moves Tlm right by 300 * 10 / 1000 = 3.
                        if (contextLocal.FontMetrics.ContainsKey(graphicsState.FontDictionary))
                        {
                            PdfFontMetrics metrics = contextLocal.FontMetrics[graphicsState.FontDictionary];

                            ComputeGlyphLayout(fragment, graphicsState, metrics, contextLocal.Options);
                        }

                        //Tm translation not needed for another text positioning, but needed for get text width.
                        if (widthFixupTemp != 0)
                            graphicsState.Tlm.Translate((-widthFixupTemp * graphicsState.FontSize) / 1000, 0);
                    }
                }
            }
            this.lastOperator = op;
        }

        /// <summary>
        /// Builds one fragment from a single string in the current font. Nothing is produced when
        /// no font is set or the font has no cached decoder.
        /// </summary>
        protected internal virtual void ShowTextString(PdfGraphicsState state, TextExtractionContext extractionContext, PdfCosString text, PdfContentStreamOperatorType textOperator)
        {
            byte[] textString = text.BinaryValue;

            if (state.FontDictionary != null)
            {
                if (extractionContext.FontDecoders.ContainsKey(state.FontDictionary))
                {
                    List<PdfTextGlyph> glyphs = extractionContext.FontDecoders[state.FontDictionary].DecodeGlyphs(textString);

                    // Builds the fragment the same way ShowText2 does, taking the decoder's glyphs
                    // as returned.
                    PdfMatrix textMatrix = new PdfMatrix(state.CTM);

                    textMatrix.Multiply(state.Tm);

                    PdfPoint currentPointScale = textMatrix.GetScale();

                    PdfTextFragment fragment = new PdfTextFragment();

                    fragment.FontSize = state.FontSize;

                    fragment.TransformedFontSize = state.FontSize * currentPointScale.Y;

                    fragment.PostScriptFontName = state.GetFontBaseName();

                    fragment.FontDictionary = state.FontDictionary;

                    fragment.Glyphs = new PdfTextGlyphCollection(glyphs);

                    fragments.Add(fragment);

                    ApplyTextStyle(fragment, state);

                    if (extractionContext.FontMetrics.ContainsKey(state.FontDictionary))
                    {
                        PdfFontMetrics metrics = extractionContext.FontMetrics[state.FontDictionary];

                        ComputeGlyphLayout(fragment, state, metrics, extractionContext.Options);
                    }
                }
            }
        }

        /// <summary>
        /// Called for each fragment this class creates, with the state at show time and before
        /// layout; the base version changes nothing.
        /// </summary>
        protected virtual void ApplyTextStyle(PdfTextFragment fragment, PdfGraphicsState state)
        {
            //implement in derived class if needed.
        }

        /// <summary>
        /// Lays glyphs out in glyph units, thousandths of the font size. Each glyph starts at the
        /// running pen position minus the adjustment already stored in its first corner's X. Its
        /// advance is the metric width, plus word spacing for a real space, and character spacing
        /// is added after each glyph. The corner boxes are mapped through CTM times Tlm, shifted by
        /// the text rise. The method then advances Tlm, can filter the glyphs by area, and rebuilds
        /// Text with inferred spaces.
        /// </summary>
        protected void ComputeGlyphLayout(PdfTextFragment fragment, PdfGraphicsState state, PdfFontMetrics metrics, PdfTextExtractionOptions options)
        {
            PdfTextGlyphCollection glyphs = fragment.Glyphs;

            double glyphX = 0f;

            double glyphAdvance = 0;

            // Box height is the font ascent, or 750 glyph units when the ascent is not above 1.
            double fontHeight = metrics.Ascent > 1f ? metrics.Ascent : 750f;

            // Converts glyph units to text space; at size 12, a 500-unit width becomes 500 * 12 /
            // 1000 = 6.
            double textSpaceTransform = state.FontSize / 1000;

            // Two entries per glyph, its start and its advance in glyph units, kept untransformed
            // for gap detection and area filtering.
            double[] glyphNaturalCoordinates = new double[glyphs.Count * 2];

            PdfMatrix matrix = new PdfMatrix(state.CTM);
            
            matrix.Multiply(state.Tlm);
            
            matrix.Translate(0, state.TextRise);

            PdfPoint[] glyphCorners = null;

            for (int i = 0; i < glyphs.Count; i++)
            {
                glyphCorners = glyphs[i].GlyphCorners;

                glyphAdvance = metrics.GetCharWidth(glyphs[i].CharCode);

                // Word spacing is added only for char code 32 that decodes to a single space,
                // converted from text space to glyph units; for example, word spacing 2 at size 10
                // adds 200.
                if (glyphs[i].CharCode == 32)//space
                {
                    if (glyphs[i].Text == " ")
                        glyphAdvance += state.WordSpacing * 1000 / state.FontSize;
                }
                
                // At this point corner 0's X still holds the incoming adjustment, which is read
                // before the assignment below overwrites it.
                glyphNaturalCoordinates[2 * i] = glyphX - glyphCorners[0].X;
                
                glyphNaturalCoordinates[2 * i + 1] = glyphAdvance;

                // Corners run bottom-left, bottom-right, top-right, top-left, with the baseline at
                // Y 0, in text space scaled by HorizontalScaling. For example, size 10, width 500
                // and scaling 1 give X from 0 to 5, and an ascent of 750 gives a top Y of 7.5.
                glyphCorners[0].X = (glyphX - glyphCorners[0].X) * textSpaceTransform * (double)state.HorizontalScaling;
                
                glyphCorners[0].Y = 0;

                glyphCorners[1].X = glyphCorners[0].X + glyphAdvance * textSpaceTransform * (double)state.HorizontalScaling;
                
                glyphCorners[1].Y = 0;

                glyphCorners[2].X = glyphCorners[1].X;
                
                glyphCorners[2].Y = fontHeight * textSpaceTransform;

                glyphCorners[3].X = glyphCorners[0].X;
                
                glyphCorners[3].Y = fontHeight * textSpaceTransform;

                // The pen position excludes the stored adjustment, because each glyph already
                // carries the cumulative value from ShowText2.
                glyphX = glyphX + glyphAdvance + state.CharacterSpacing * 1000 / state.FontSize;

                // Corners are transformed in place, so each glyph keeps its mapped points.
                matrix.TransformPoints(glyphCorners);
            }

            double offset = 0;

            // Tlm moves to the end of the last glyph, its start plus its advance; for example,
            // start 1000 and advance 500 at size 10 move it by 15. An empty string gives no move.
            if (glyphs.Count > 0)
                offset = glyphNaturalCoordinates[glyphNaturalCoordinates.Length - 2] + glyphNaturalCoordinates[glyphNaturalCoordinates.Length - 1];

            state.Tlm.Translate(offset * textSpaceTransform, 0);

            // Filtering runs after Tlm has advanced, so later text is positioned as if the whole
            // string were kept.
            if (options != null && options.StandardExtractionBounds != null)
                glyphNaturalCoordinates = FilterGlyphsByArea(glyphs, options.StandardExtractionBounds, options.IncludePartialMatches, glyphNaturalCoordinates);
            
            StringBuilder sb = new StringBuilder();
            
            List<int> spaceIndices = new List<int>();
            
            for (int i = 0; i < glyphNaturalCoordinates.Length; i += 2)
            {
                if (i != 0)//if gap > 170
                {
                    // A gap of more than 170 glyph units between the end of the previous glyph and
                    // the start of this one becomes a space, unless either glyph already is one.
                    // For example, previous start 0 with advance 500 and this start 800 give a gap
                    // of 300, so a space is added.
                    if (glyphNaturalCoordinates[i] - (glyphNaturalCoordinates[i - 2] + glyphNaturalCoordinates[i - 1]) > 170)
                    {
                        if (glyphs[i / 2].Text != " ")//if not space
                        {
                            if (glyphs[(i - 2) / 2].Text != " ")
                            {
                                sb.Append(" ");
                                
                                // Records the index, in the list before insertion, of the glyph
                                // that follows the new space.
                                spaceIndices.Add(i / 2);
                            }
                        }
                    }
                }

                sb.Append(glyphs[i / 2].Text);
            }

            // Each earlier insertion shifts later glyphs by one, hence the + i; recorded indices 3
            // and 5 become insert positions 3 and 6.
            for (int i = 0; i < spaceIndices.Count; i++)
                InsertSpaceGlyph(glyphs, spaceIndices[i] + i);

            fragment.Text = sb.ToString();
        }

        /// <summary>
        /// Creates a space glyph whose box fills the gap between its neighbours, built from their
        /// already transformed corners, and inserts it at index.
        /// </summary>
        private void InsertSpaceGlyph(PdfTextGlyphCollection glyphs, int index)
        {
            PdfTextGlyph space = new PdfTextGlyph();

            space.Text = " ";

            space.CharCode = 0;

            space.CharCodeSize = 1;

            space.GlyphCorners = new PdfPoint[] {
                new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint()
            };
            
            if (index == 0)
            {
                space.GlyphCorners[0].X = 0;
                
                space.GlyphCorners[0].Y = glyphs[0].GlyphCorners[0].Y;

                space.GlyphCorners[1].X = glyphs[0].GlyphCorners[0].X;
                
                space.GlyphCorners[1].Y = glyphs[0].GlyphCorners[0].Y;

                space.GlyphCorners[2].X = glyphs[0].GlyphCorners[3].X;
                
                space.GlyphCorners[2].Y = glyphs[0].GlyphCorners[3].Y;

                space.GlyphCorners[3].X = 0;
                
                space.GlyphCorners[3].Y = glyphs[0].GlyphCorners[3].Y;
            }
            else
            {
                // The box runs from the previous glyph's right edge (corners 1 and 2) to the next
                // glyph's left edge (corners 0 and 3), so it follows any rotation of its
                // neighbours.
                space.GlyphCorners[0].X = glyphs[index - 1].GlyphCorners[1].X;
                
                space.GlyphCorners[0].Y = glyphs[index - 1].GlyphCorners[1].Y;

                space.GlyphCorners[1].X = glyphs[index].GlyphCorners[0].X;
                
                space.GlyphCorners[1].Y = glyphs[index].GlyphCorners[0].Y;

                space.GlyphCorners[2].X = glyphs[index].GlyphCorners[3].X;
                
                space.GlyphCorners[2].Y = glyphs[index].GlyphCorners[3].Y;

                space.GlyphCorners[3].X = glyphs[index - 1].GlyphCorners[2].X;
                
                space.GlyphCorners[3].Y = glyphs[index - 1].GlyphCorners[2].Y;
            }

            glyphs.InsertItem(index, space);
        }

        /// <summary>
        /// Removes glyphs outside the area from the collection and returns the coordinate pairs of
        /// the glyphs that remain. A glyph is kept when all four corners lie in the rectangle or,
        /// with partial matches, when any one corner does.
        /// </summary>
        private double[] FilterGlyphsByArea(PdfTextGlyphCollection glyphs, PdfStandardRectangle area, bool includePartialMatches, double[] coordinates)
        {
            int touchCount = 0;

            List<double> result = new List<double>(coordinates.Length);

            // Walks backwards so that RemoveItem does not shift glyphs still to be checked;
            // inserting each pair at the front keeps the pairs in their original order.
            for (int i = (glyphs.Count - 1); i >= 0; i--)
            {
                touchCount = 0;

                for (int j = 0; j < glyphs[i].GlyphCorners.Length; j++)
                {
                    if (area.IsPointInRectangle(glyphs[i].GlyphCorners[j]))
                    { 
                        touchCount++;

                        if (includePartialMatches) 
                            break;
                    }
                }

                if (touchCount == 4 || (touchCount > 0) & includePartialMatches)
                {
                    result.Insert(0, coordinates[2 * i]);
                    
                    result.Insert(1, coordinates[2 * i + 1]);
                }
                else
                {
                    glyphs.RemoveItem(i);
                }
            }

            coordinates = result.ToArray();

            if (coordinates.Length != 0)
            {
                // Starts are rebased so the first kept glyph starts at 0, while advances stay the
                // same; for example, starts 800 and 1300 become 0 and 500. Gaps left by removed
                // glyphs can then produce spaces.
                double initialValue = coordinates[0];
                
                for (int i = 0; i < coordinates.Length; i += 2)
                {
                    coordinates[i] -= initialValue;
                }
            }

            return coordinates;
        }

    }

    /// <summary>
    /// Adds fill and stroke colour and line settings to text extraction, so fragments can carry a
    /// brush or pen; the base class also uses this parser for nested Form XObjects.
    /// </summary>
    internal class StyledTextContentParser : TextContentParser
    {
        public StyledTextContentParser() : base() { }

        internal StyledTextContentParser(PdfGraphicsState state) : base(state) { }

        /// <summary>
        /// Colour, colour space and line operators update the top state and return here; every
        /// other operator goes to the base handler.
        /// </summary>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            if (!IsValidOperator(op, doubleOperands, objectOperands))
                return;

            TextExtractionContext contextLocal = context as TextExtractionContext;

            PdfGraphicsState graphicsState = this.graphicsState.Peek();
   
            if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
            {
                HandleSetStrokeColorSpace(graphicsState, contextLocal.Resources, objectOperands[0] as PdfCosName);

                return;
            }

            if (op == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                HandleSetFillColorSpace(graphicsState, contextLocal.Resources, objectOperands[0] as PdfCosName);

                return;

            }

            if (op == PdfContentStreamOperatorType.SetStrokeColor || op == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                HandleSetStrokeColor(graphicsState, doubleOperands);

                return;
            }

            if (op == PdfContentStreamOperatorType.SetFillColor || op == PdfContentStreamOperatorType.SetFillColorN)
            {
                HandleSetFillColor(graphicsState, doubleOperands);

                return;
            }

            if (op == PdfContentStreamOperatorType.SetRgbStroke)
            {
                HandleSetRgbStroke(graphicsState, doubleOperands);

                return;
            }

            if (op == PdfContentStreamOperatorType.SetRgbFill)
            {
                HandleSetRgbFill(graphicsState, doubleOperands);

                return;
            }

            if (op == PdfContentStreamOperatorType.SetCmykStroke)
            {
                HandleSetCmykStroke(graphicsState, doubleOperands);

                return;
            }

            if (op == PdfContentStreamOperatorType.SetCmykFill)
            {
                HandleSetCmykFill(graphicsState, doubleOperands);

                return;
            }

            if (op == PdfContentStreamOperatorType.SetGrayStroke)
            {
                HandleSetGrayStroke(graphicsState, doubleOperands);

                return;
            }
                    
            if (op == PdfContentStreamOperatorType.SetGrayFill)
            {
                HandleSetGrayFill(graphicsState, doubleOperands);

                return;
            }
            
            if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
            {
                HandleConcatenateMatrix(graphicsState, doubleOperands);

                return;
            }
            
            if (op == PdfContentStreamOperatorType.SetLineWidth)
            {
                HandleSetLineWidth(graphicsState, doubleOperands);

                return;
            }
            
            if (op == PdfContentStreamOperatorType.SetLineCap)
            {
                HandleSetLineCap(graphicsState, doubleOperands);

                return;
            }
            
            if (op == PdfContentStreamOperatorType.SetLineJoin)
            {
                HandleSetLineJoin(graphicsState, doubleOperands);

                return;
            }

            base.HandleOperator(op, doubleOperands, objectOperands);
        }

        protected override void ApplyTextStyle(PdfTextFragment fragment, PdfGraphicsState state)
        {
            // Fill modes get a brush built from the fill colour space and colour, or a pattern
            // brush for a pattern space; no brush is set when either the space or the colour is
            // missing.
            if (state.TextRenderingMode == PdfTextRenderingMode.FillText || state.TextRenderingMode == PdfTextRenderingMode.FillAndClipText || state.TextRenderingMode == PdfTextRenderingMode.FillStrokeText || state.TextRenderingMode == PdfTextRenderingMode.FillStrokeAndClipText)
            {
                if (state.FillColorSpace != null)
                {
                    if (state.FillColor != null)
                    {
                        if (state.FillColorSpace.Type == PdfColorSpaceType.Pattern)
                            fragment.Brush = new PdfPatternBrush(state.FillColorSpace.CreateColor(state.FillColor) as PdfPatternColor);
                        else                
                            fragment.Brush = new PdfBrush(state.FillColorSpace.CreateColor(state.FillColor));
                    }
                }
            }

            // Stroke modes get a pen with the current line width, cap and join; fill-and-stroke
            // modes get both a brush and a pen, and other modes get neither.
            if (state.TextRenderingMode == PdfTextRenderingMode.StrokeText || state.TextRenderingMode == PdfTextRenderingMode.StrokeAndClipText || state.TextRenderingMode == PdfTextRenderingMode.FillStrokeText || state.TextRenderingMode == PdfTextRenderingMode.FillStrokeAndClipText)
            {
                if (state.StrokeColorSpace != null)
                {
                    if (state.StrokeColor != null)
                    {
                        if (state.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
                            fragment.Pen = new PdfPatternPen(state.StrokeColorSpace.CreateColor(state.StrokeColor) as PdfPatternColor, state.LineWidth);
                        else                        
                            fragment.Pen = new PdfPen(state.StrokeColorSpace.CreateColor(state.StrokeColor), state.LineWidth);

                        fragment.Pen.LineCap = state.LineCap;

                        fragment.Pen.LineJoin = state.LineJoin;
                    }
                }
            }
        }
    }
}
