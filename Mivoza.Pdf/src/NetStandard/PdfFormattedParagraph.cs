using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.NetStandard {
    /// <summary>
    /// Represents a line of formatted blocks in a paragraph.
    /// </summary>
    internal class PdfFormattedLine {
        #region Private Fields

        Graphics.FormattedContent.PdfFormattedBlockCollection blocks;
        bool isLastLine;
        bool isFirstLine;
        bool isLastInLine;
        Graphics.FormattedContent.PdfFormattedParagraph paragraph;
        double left;
        double top;
        double availableWidth;

        #endregion Private Fields

        #region Public Constructors

        internal PdfFormattedLine() {
            blocks = new Graphics.FormattedContent.PdfFormattedBlockCollection();
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets formatted blocks in the holder
        /// </summary>
        internal Graphics.FormattedContent.PdfFormattedBlockCollection Blocks => blocks;

        /// <summary>
        /// Gets max height of the blocks in the holder
        /// </summary>
        internal double NavigateMemory {
            get {
                var result = 0.0;

                // Returns 0 for a line with no blocks.
                for (var i = 0; i < blocks.Count; i++) { result = Math.Max(result, blocks[i].AllocateCommand); }

                return result;
            }
        }

        internal double InsertGroup {
            get {
                var result = 0.0;

                for (var i = 0; i < blocks.Count; i++) { result = Math.Max(result, blocks[i].DetachDatabase); }

                return result;
            }
        }

        /// <summary>
        /// Gets total width of all blocks in the holder
        /// </summary>
        internal double Width {
            get {
                double result = 0;

                for (var i = 0; i < blocks.Count; i++) { result += blocks[i].HideOptions; }

                return result;
            }
        }

        internal bool IsLastLine { get => isLastLine; set => isLastLine = value; }

        /// <summary>
        /// True for the paragraph's first line. PublishDevice then applies a positive
        /// FirstLineIndent and leaves out the bullet shift.
        /// </summary>
        internal bool IsFirstLine { get => isFirstLine; set => isFirstLine = value; }

        /// <summary>
        /// Gets or sets whether this partition should be the last in the line
        /// </summary>
        internal bool IsLastInLine { get => isLastInLine; set => isLastInLine = value; }

        internal Graphics.FormattedContent.PdfFormattedParagraph Paragraph { get => paragraph; set => paragraph = value; }

        internal double Left { get => left; set => left = value; }

        /// <summary>
        /// Gets or sets top position in the paragraph
        /// </summary>
        internal double Top { get => top; set => top = value; }

        /// <summary>
        /// Gets or sets the width the line's blocks may take up
        /// </summary>
        internal double AvailableWidth { get => availableWidth; set => availableWidth = value; }

        #endregion Public Properties

        #region Internal Methods

        /// <summary>
        /// Returns the x offset of the line's first block from the paragraph's left edge. Center
        /// and Right place the line within the width left after both indents and the bullet.
        /// Example: width 200, indents 10 and 10, bullet 8, not the first line, FirstLineIndent -5,
        /// line width 100. Center gives 10+8+5+(172-100)/2 = 59, Right gives 23+172-100 = 95, and
        /// other alignments keep 23.
        /// </summary>
        internal static double PublishDevice(PdfFormattedLine line, double availableWidth) {
            double leftIndent;

            // Reads as (no bullet or first line) ? 0 : bullet width. Only lines after the first
            // are shifted by the bullet.
            leftIndent = line.Paragraph.Bullet == null || line.IsFirstLine ? 0 : line.Paragraph.Bullet.HideOptions;

            var activeWidth = availableWidth - line.Paragraph.LeftIndentation - line.Paragraph.RightIndentation - leftIndent;
            var result = line.Paragraph.LeftIndentation + leftIndent;

            // A positive FirstLineIndent moves only the first line, and a negative one moves every
            // later line by its magnitude, giving a hanging indent.
            if (line.IsFirstLine && line.Paragraph.FirstLineIndent >= 0) {
                result += line.Paragraph.FirstLineIndent;
            }

            if (!line.IsFirstLine && line.Paragraph.FirstLineIndent < 0) {
                result -= line.Paragraph.FirstLineIndent;
            }

            if (line.Paragraph.HorizontalAlign == Graphics.PdfStringHorizontalAlign.Center)
                result += (activeWidth - line.Width) / 2;
            else if (line.Paragraph.HorizontalAlign == Graphics.PdfStringHorizontalAlign.Right)
                result = result + activeWidth - line.Width;

            return result;
        }

        /// <summary>
        /// Combines formatted blocks of the same style.
        /// </summary>
        internal void MergeBlocks() {
            // After a merge j is not advanced, because RemoveAt moved the next block into position
            // j. A run of alike blocks therefore collapses into blocks[i] before i moves on.
            // Example: A, A, B, A gives A, B, A.
            var i = 0;
            var j = 1;

            while (j < blocks.Count) {
                if (blocks[i].SortTextFile(blocks[j])) {
                    blocks[i].FreePlugin(blocks[j]);
                    blocks.RemoveAt(j);

                    continue;
                }

                i++;
                j = i + 1;
            }
        }

        /// <summary>
        /// Removes empty formating blocks from end of the paragraph.
        /// </summary>
        internal void TrimEmptyBlocks() {
            // Scans from the end. Whitespace-only text blocks are removed, and the last text block
            // with content is trimmed and stops the scan. Non-text blocks are passed over and
            // kept. The first block is never removed, so the line keeps at least one block. If
            // that block is whitespace-only, its text stays untrimmed.
            for (var i = blocks.Count - 1; i >= 0; i--) {
                if ((blocks[i] as Graphics.FormattedContent.PdfFormattedTextBlock) is Graphics.FormattedContent.PdfFormattedTextBlock textBlock) {
                    var trimmed = textBlock.Text.TrimEnd(' ', '\r', '\n', '\t');

                    if (trimmed == "") {
                        if (i > 0) {
                            blocks.RemoveAt(i);
                        }
                    } else {
                        textBlock.Text = trimmed;

                        break;
                    }
                }
            }
        }

        #endregion Internal Methods
    }

    /// <summary>
    /// Represent list of paragraph's line token
    /// </summary>
    internal class PdfFormattedLineCollection : Collection<PdfFormattedLine> {
        #region Internal Constructors

        internal PdfFormattedLineCollection() { }

        #endregion Internal Constructors

        #region Internal Properties

        internal double ToggleToolbox {
            get {
                var result = 0.0;

                // Adds each line's tallest block. Line spacing and paragraph spacing are not
                // included in the sum.
                for (var i = 0; i < Count; i++) { result += base[i].NavigateMemory; }

                return result;
            }
        }

        #endregion Internal Properties
    }
}

namespace Mivoza.Pdf.Graphics.FormattedContent {

    /// <summary>
    /// Represents a single formatted paragraph.
    /// </summary>
    public class PdfFormattedParagraph {
        #region Private Fields

        PdfFormattedBlockCollection blocks;
        PdfStringHorizontalAlign horizontalAlign;
        PdfFormattedParagraphLineSpacing lineSpacingMode;
        double lineSpacing;
        double spacingBefore;
        double spacingAfter;
        double firstLineIndent;
        double leftIndentation;
        double rightIndentation;
        PdfFormattedBlock bullet;
        LogicalStructure.PdfStructureElement structureElement;
        PdfBrush backgroundColor;
        double backgroundBaselineOffset;

        #endregion Private Fields

        #region Public Constructors

        public PdfFormattedParagraph() {
            blocks = new PdfFormattedBlockCollection();
            horizontalAlign = PdfStringHorizontalAlign.Left;
            lineSpacingMode = PdfFormattedParagraphLineSpacing.Single;
        }

        /// <summary>
        /// Initializes new instance of PdfFormattedParagraph class with PdfFormattedTextBlock with the specified text and default font: standard Helvetica font, size 10.
        /// </summary>
        /// <param name="text">Text to format.</param>
        public PdfFormattedParagraph(string text) : this() { blocks.Add(new PdfFormattedTextBlock(text)); }

        /// <summary>
        /// Initializes new instance of the PdfFormattedParagraph class with a text block with the specified text and font.
        /// </summary>
        /// <param name="text">String content.</param>
        /// <param name="font">Text font.</param>
        public PdfFormattedParagraph(string text, PdfFont font) : this() { blocks.Add(new PdfFormattedTextBlock(text, font)); }

        /// <summary>
        /// Initializes new instance of the PdfFormattedParagraph class with the specified blocks.
        /// </summary>
        /// <param name="blocks">Formatted blocks to add.</param>
        public PdfFormattedParagraph(params PdfFormattedBlock[] blocks) : this() {
            if (blocks == null)
                throw new ArgumentNullException("blocks");

            // Null entries are skipped.
            for (var i = 0; i < blocks.Length; i++)
                if (blocks[i] != null)
                    this.blocks.Add(blocks[i]);
        }

        /// <summary>
        /// Initializes new instance of the PdfFormattedParagraph class with copy of the attributes of the source.
        /// </summary>
        /// <param name="source">The source formatted paragraph to copy.</param>
        public PdfFormattedParagraph(PdfFormattedParagraph source) : this() {
            if (source == null)
                throw new ArgumentNullException("source");

            // Blocks and bullet are the same objects as in source, so a change to a block shows in
            // both paragraphs.
            horizontalAlign = source.horizontalAlign;
            lineSpacingMode = source.lineSpacingMode;
            lineSpacing = source.lineSpacing;
            spacingBefore = source.spacingBefore;
            spacingAfter = source.spacingAfter;
            firstLineIndent = source.firstLineIndent;
            leftIndentation = source.leftIndentation;
            rightIndentation = source.rightIndentation;
            bullet = source.bullet;

            for (var i = 0; i < source.Blocks.Count; i++)
                if (source.Blocks[i] != null)
                    blocks.Add(source.Blocks[i]);
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets a collection of the paragraph formatted blocks.
        /// </summary>
        public PdfFormattedBlockCollection Blocks => blocks;

        /// <summary>
        /// Gets or sets horizontal alignment of the paragraph.
        /// </summary>
        public PdfStringHorizontalAlign HorizontalAlign {
            get => horizontalAlign;
            set {
                horizontalAlign = value;
            }
        }

        public PdfFormattedParagraphLineSpacing LineSpacingMode { get => lineSpacingMode; set => lineSpacingMode = value; }

        /// <summary>
        /// Gets or sets line spacing.
        /// </summary>
        public double LineSpacing { get => lineSpacing; set => lineSpacing = value; }

        public double SpacingBefore { get => spacingBefore; set => spacingBefore = value; }

        public double SpacingAfter { get => spacingAfter; set => spacingAfter = value; }

        public double FirstLineIndent { get => firstLineIndent; set => firstLineIndent = value; }

        public double LeftIndentation { get => leftIndentation; set => leftIndentation = value; }

        public double RightIndentation { get => rightIndentation; set => rightIndentation = value; }

        /// <summary>
        /// Gets or sets a bullet for the paragraph.
        /// </summary>
        public PdfFormattedBlock Bullet {
            get => bullet;
            set {
                // Any bullet assigned ends with ListDevice set to true. Assigning null clears the
                // bullet.
                if (value != null)
                    value.ListDevice = false;
                bullet = value;
                if (bullet != null)
                    bullet.ListDevice = true;
            }
        }

        public LogicalStructure.PdfStructureElement StructureElement { get => structureElement; set => structureElement = value; }

        public PdfBrush BackgroundColor { get => backgroundColor; set => backgroundColor = value; }

        public double BackgroundBaselineOffset { get => backgroundBaselineOffset; set => backgroundBaselineOffset = value; }

        #endregion Public Properties

        #region Internal Properties

        /// <summary>
        /// Groups the paragraph's pieces into words that may span blocks. A block's first piece
        /// joins the previous word when there is no separator on either side of the boundary. So
        /// "bo" in one style followed by "ld" in another forms one word. Every other piece starts a
        /// new word.
        /// </summary>
        internal List<Pdf.NetStandard.PdfFormattedWord> RemoveConfig {
            get {
                var result = new List<Pdf.NetStandard.PdfFormattedWord>();

                if (blocks.Count > 0) {
                    for (var i = 0; i < blocks.Count; i++) {
                        var textBlocks = (blocks[i] as PdfFormattedTextBlock)?.SearchView() ?? new List<PdfFormattedTextBlock>();

                        if (textBlocks.Count > 0) {
                            var index = 0;

                            if (result.Count > 0) {
                                var lastText = result[result.Count - 1].ClearGroup[result[result.Count - 1].ClearGroup.Count - 1].Text;
                                var endsWithSeparator = lastText.EndsWith(" ") || lastText.EndsWith("\n");
                                var firstText = textBlocks[0].Text;
                                var startsWithSeparator = firstText.StartsWith(" ") || firstText.StartsWith("\n") || firstText.StartsWith("\r");

                                if (!endsWithSeparator && !startsWithSeparator) {
                                    result[result.Count - 1].ClearGroup.Add(textBlocks[0]);
                                    index++;
                                }
                            }

                            while (index < textBlocks.Count) {
                                var word = new Pdf.NetStandard.PdfFormattedWord();
                                result.Add(word);

                                word.ClearGroup.Add(textBlocks[index]);
                                index++;
                            }
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Gets flag indicating whether any block of this paragraph has an action
        /// </summary>
        internal bool ResolveMemory {
            get {
                for (var i = 0; i < blocks.Count; i++)
                    if (blocks[i].Action != null)
                        return true;

                return false;
            }
        }

        #endregion Internal Properties

        #region Public Methods

        public override string ToString() {
            var builder = new System.Text.StringBuilder();

            for (var i = 0; i < blocks.Count; i++) builder.Append(blocks[i].ToString());

            return builder.ToString();
        }

        #endregion Public Methods
    }

    /// <summary>
    /// Represents a collection of the formatted paragraphs.
    /// </summary>
    public class PdfFormattedParagraphCollection : Collection<PdfFormattedParagraph> {
        #region Internal Constructors

        internal PdfFormattedParagraphCollection() { }

        #endregion Internal Constructors

        #region Public Methods

        /// <summary>
        /// Adds a new formatted paragraph with the specified text.
        /// </summary>
        /// <param name="content">Text for paragraph content.</param>
        /// <returns>Added formatted paragraph.</returns>
        public PdfFormattedParagraph Add(string content) {
            // Null must be caught here, because the text block constructor would turn null into
            // empty text.
            if (content == null)
                throw new ArgumentNullException("content");

            var paragraph = new PdfFormattedParagraph(content);
            Add(paragraph);
            return paragraph;
        }

        /// <summary>
        /// Adds a new formatted paragraph with the specified blocks.
        /// </summary>
        /// <param name="blocks">A blocks to add to new formatted paragraph.</param>
        /// <returns>Added formatted paragraph.</returns>
        public PdfFormattedParagraph Add(params PdfFormattedBlock[] blocks) {
            if (blocks == null)
                throw new ArgumentNullException("blocks");

            var paragraph = new PdfFormattedParagraph(blocks);
            Add(paragraph);
            return paragraph;
        }

        #endregion Public Methods
    }

    /// <summary>
    /// Represents formatted text block.
    /// </summary>
    public class PdfFormattedTextBlock : PdfFormattedBlock {
        #region Protected Fields

        /// <summary>
        /// Text of the formatted block.
        /// </summary>
        protected string text;

        #endregion Protected Fields

        #region Private Fields

        double partitionValue;
        PdfFont font;
        PdfBrush textColor;
        PdfBrush backgroundColor;
        double backgroundBaselineOffset;
        List<PdfFormattedTextBlock> superscript;
        List<PdfFormattedTextBlock> subscript;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFormattedTextBlock"/> class with empty text.
        /// </summary>
        public PdfFormattedTextBlock() : this("") { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFormattedTextBlock"/> class with the specified text.
        /// </summary>
        /// <param name="text">Text of the new instance.</param>
        public PdfFormattedTextBlock(string text) {
            // Null text becomes empty, here and in the Text setter, so Text is never null.
            this.text = text ?? "";
            font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            textColor = new PdfBrush(PdfRgbColor.Black);
            superscript = new List<PdfFormattedTextBlock>();
            subscript = new List<PdfFormattedTextBlock>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFormattedTextBlock"/> class with the specified text and font.
        /// </summary>
        /// <param name="text">Text of the new instance.</param>
        /// <param name="font">Font of the new instance.</param>
        public PdfFormattedTextBlock(string text, PdfFont font) {
            this.text = text ?? "";
            this.font = font;
            textColor = new PdfBrush(PdfRgbColor.Black);
            superscript = new List<PdfFormattedTextBlock>();
            subscript = new List<PdfFormattedTextBlock>();
        }

        /// <summary>
        /// Creates copy of formatted block
        /// </summary>
        internal PdfFormattedTextBlock(PdfFormattedTextBlock source) {
            // Text, font, brushes, action and structure element are the source's own objects. The
            // script lists are new lists holding the source's entries, so clearing them leaves the
            // source's lists intact.
            text = source.Text;
            font = source.Font;
            textColor = source.TextColor;
            backgroundColor = source.BackgroundColor;
            backgroundBaselineOffset = source.backgroundBaselineOffset;
            m_action = source.Action;
            StructureElement = source.StructureElement;
            superscript = new List<PdfFormattedTextBlock>();
            superscript.AddRange(source.Superscript);
            subscript = new List<PdfFormattedTextBlock>();
            subscript.AddRange(source.Subscript);
        }

        #endregion Public Constructors

        #region Internal Properties

        /// <summary>
        /// Gets height of the block
        /// </summary>
        internal override double AllocateCommand => font == null ? 0 : font.LineSpacing;

        /// <summary>
        /// The constructor that takes a font accepts null. With no font, both this and
        /// AllocateCommand read 0.
        /// </summary>
        internal override double DetachDatabase => font == null ? 0 : font.Ascent;

        /// <summary>
        /// Gets width of the block
        /// </summary>
        internal override double HideOptions {
            get {
                double result = 0;
                // With no font, the width is only the script width.
                if (font != null && text != null)
                {
                    result = font.GetTextWidth(text);
                }

                // Superscripts and subscripts share one position after the text, so only the wider
                // group adds to the width. Example: text 30, superscripts 6 and subscripts 4 give
                // 36.
                result += Math.Max(HideServer, BuildControl);
                return result;
            }
        }

        /// <summary>
        /// Gets width of the superscript text
        /// </summary>
        internal double HideServer {
            get {
                double result = 0;

                for (var i = 0; i < superscript.Count; i++) { result += superscript[i].HideOptions; }

                return result;
            }
        }

        /// <summary>
        /// Gets upper caret line
        /// </summary>
        internal double ViewAssistant {
            get {
                var result = 0.0;

                for (var i = 0; i < superscript.Count; i++) { result = Math.Max(superscript[i].DetachDatabase, result); }

                // Example: DetachDatabase 8 and a largest superscript value of 6 give 8 - 0.65 * 6
                // = 4.1. With no superscripts the result equals DetachDatabase.
                return DetachDatabase - 0.65 * result;
            }
        }

        /// <summary>
        /// Gets width of the subscript text
        /// </summary>
        internal double BuildControl {
            get {
                double result = 0;

                for (var i = 0; i < subscript.Count; i++) { result += subscript[i].HideOptions; }

                return result;
            }
        }

        /// <summary>
        /// Gets lower caret line
        /// </summary>
        internal double RebuildTreeNode {
            get {
                var result = 0.0;

                for (var i = 0; i < subscript.Count; i++) { result = Math.Max(subscript[i].DetachDatabase, result); }

                // Example: a largest subscript value of 5 gives -1.5. With no subscripts the
                // result is 0.
                return -0.3 * result;
            }
        }

        internal override double RemoveConfig { get => partitionValue; set => partitionValue = value; }

        /// <summary>
        /// Only the space character counts. Tabs and line breaks do not.
        /// </summary>
        internal override bool ResolveMemory {
            get {
                for (var i = 0; i < text.Length; i++)
                    if (text[i] == ' ')
                        return true;

                return false;
            }
        }

        #endregion Internal Properties

        #region Public Properties

        /// <summary>
        /// Gets or sets text of the formatted block.
        /// </summary>
        public string Text { get => text; set => text = value ?? ""; }

        /// <summary>
        /// Gets or sets font of the text.
        /// </summary>
        public PdfFont Font {
            get => font;
            set {
                // Null is rejected here, although the constructor with a font argument lets it
                // through.
                if (value == null)
                    throw new ArgumentNullException("Font");

                font = value;
            }
        }

        /// <summary>
        /// Gets or sets text color.
        /// </summary>
        public PdfBrush TextColor { get => textColor; set => textColor = value; }

        /// <summary>
        /// Gets or sets text background color.
        /// </summary>
        public PdfBrush BackgroundColor { get => backgroundColor; set => backgroundColor = value; }

        public double BackgroundBaselineOffset { get => backgroundBaselineOffset; set => backgroundBaselineOffset = value; }

        public List<PdfFormattedTextBlock> Superscript => superscript;

        public List<PdfFormattedTextBlock> Subscript => subscript;

        #endregion Public Properties

        #region Public Methods

        public override string ToString() {
            return text;
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// Split formatted text block
        /// </summary>
        internal virtual PdfFormattedTextBlock PublishDevice(int start, int length) {
            // Substring throws when start or length fall outside Text.
            var part = new PdfFormattedTextBlock(this) {
                Text = Text.Substring(start, length)
            };

            // The copy constructor brings over the source's script entries. Clearing them keeps
            // every split part from repeating the scripts, which SearchView reattaches to the last
            // part only.
            part.Superscript.Clear();
            part.Subscript.Clear();

            return part;
        }

        /// <summary>
        /// Splits the text into word parts. Each part keeps its trailing spaces or its closing line
        /// break, so joining the parts gives back the normalized text. Carriage returns are dropped
        /// and tabs become single spaces first. Example: "ab  cd\nef" gives "ab  ", "cd\n" and
        /// "ef".
        /// </summary>
        internal List<PdfFormattedTextBlock> SearchView() {
            var result = new List<PdfFormattedTextBlock>();

            PdfFormattedTextBlock part = null;
            var start = 0;   // Last next work position
            var end = -1;   // End work position
            var normalized = text.Replace("\r", "");
            normalized = normalized.Replace("\t", " ");   // Replace tabs with spaces
            // Copies the style with empty script lists. Its text is then swapped for the
            // normalized string, so the indices found below cut the same string they were searched
            // in.
            var normalizedBlock = PublishDevice(0, Text.Length);
            normalizedBlock.Text = normalized;

            char[] separators = { ' ', '\n' };

            // The loop ends when the final piece sets end equal to start. IndexOfAny returns -1
            // when start equals the length, so text that ends in a separator ends with one empty
            // piece.
            while (start != end) {
                // Search for the next space or line break position after last next position
                end = normalized.IndexOfAny(separators, start);

                if (end == -1) {
                    // No more of them: select until the end of the text
                    part = normalizedBlock.PublishDevice(start, normalized.Length - start);
                    end = start;   // Set end characters to last next processing character
                } else {
                    // Scroll through sequence of spaces
                    while ((end < normalized.Length) && (normalized[end] == ' ')) {
                        end++;
                    }

                    if ((end < normalized.Length) && (normalized[end] == '\n')) {
                        // Word terminated with line break: 
                        // Leave parameter at line end symbol in order to take it for text length

                    } else {
                        // Word terminated with space: 
                        // Set parameter at last space position for so that not to take it for text length
                        end--;
                    }

                    //  Select formatted text
                    part = normalizedBlock.PublishDevice(start, end - start + 1);
                    start = end + 1;   // Set next work position to new processed character
                }

                // Empty pieces come from empty text or from text that ends in a separator, and
                // they are never added.
                if (part.Text.Length > 0)
                    result.Add(part);
            }

            // Scripts go onto the last part only, so they are counted once, after the whole text.
            // Empty text gives no parts, and its scripts are then not carried over.
            if (result.Count > 0) {
                result[result.Count - 1].Superscript.AddRange(superscript);
                result[result.Count - 1].Subscript.AddRange(subscript);
            }

            return result;
        }

        /// <summary>
        /// Blocks merge only when font, text color, background color and action compare equal with
        /// ==. This block must have no sub- or superscripts, and the other block must have no
        /// superscripts. The other block's subscripts are carried over by FreePlugin.
        /// </summary>
        internal override bool SortTextFile(PdfFormattedBlock block) {
            var result = false;

            if (block is PdfFormattedTextBlock textBlock) {
                result = font == textBlock.Font && textColor == textBlock.TextColor && backgroundColor == textBlock.BackgroundColor && m_action == textBlock.Action;

                if (result && superscript.Count == 0 && subscript.Count == 0 && textBlock.superscript.Count == 0)
                    result = textBlock.superscript.Count == 0;
                else
                    result = false;
            }

            // A PdfFormattedFieldBlock argument always yields false, whatever its style.
            if (block is Pdf.NetStandard.PdfFormattedFieldBlock)
                result = false;

            return result;
        }

        /// <summary>
        /// Appends the other block's text and scripts to this one. Any other block type leaves this
        /// block unchanged. Uncheck calls this only after SortTextFile has returned true.
        /// </summary>
        internal override void FreePlugin(PdfFormattedBlock block) {
            if (block is PdfFormattedTextBlock textBlock) {
                text += textBlock.Text;
                superscript.AddRange(textBlock.superscript);
                subscript.AddRange(textBlock.subscript);
            }
        }
        #endregion Internal Methods
    }
}

namespace Mivoza.Pdf.NetStandard {
    /// <summary>
    /// A word made of text parts that may come from several differently styled blocks.
    /// </summary>
    internal class PdfFormattedWord : Graphics.FormattedContent.PdfFormattedBlock {
        private List<Graphics.FormattedContent.PdfFormattedTextBlock> textBlocks;

        internal PdfFormattedWord() {
            textBlocks = new List<Graphics.FormattedContent.PdfFormattedTextBlock>();
        }

        internal List<Graphics.FormattedContent.PdfFormattedTextBlock> ClearGroup => textBlocks;

        internal string SearchSymbol {
            get {
                var result = "";

                // Concatenates the parts. An empty word gives "".
                if (textBlocks.Count == 1) {
                    result = textBlocks[0].Text;
                } else {
                    for (var i = 0; i < textBlocks.Count; i++) { result += textBlocks[i].Text; }
                }

                return result;
            }
        }

        internal override double HideOptions {
            get {
                double result = 0;

                // Each part's width already includes its own scripts.
                for (var i = 0; i < textBlocks.Count; i++) { result += textBlocks[i].HideOptions; }

                return result;
            }
        }

        public virtual string Uncheck() {
            return SearchSymbol;
        }
    }
}

namespace Mivoza.Pdf.NetStandard {
    internal class OtfAvarTable : Graphics.Fonts.Otf.OtfTable {
        private ushort majorVersion;
        private ushort minorVersion;
        private ushort reserved;
        private ushort axisCount;

        private OtfAvarSegmentMap[] segmentMaps;

        internal OtfAvarTable() {
            tag = Graphics.Fonts.Otf.OtfTableTag.Avar;
        }

        internal ushort CheckStore { get => majorVersion; set => majorVersion = value; }

        internal ushort FreeMemory { get => minorVersion; set => minorVersion = value; }

        internal ushort LoadConfig { get => reserved; set => reserved = value; }

        internal ushort ClearPartition { get => axisCount; set => axisCount = value; }

        internal OtfAvarSegmentMap[] BuildRegistry { get => segmentMaps; set => segmentMaps = value; }


        /// <summary>
        /// Per the OpenType 'avar' layout, four 16-bit header fields are followed by one segment
        /// map per axis. A nonzero length only sets IsValid from whether the table fits in the
        /// stream, and reading goes ahead either way.
        /// </summary>
        internal static OtfAvarTable Read(System.IO.Stream stream, uint length) {
            var table = new OtfAvarTable ();

            // Position is a long, so adding a uint length cannot overflow.
            if (length > 0)
                table.IsValid = stream.Position + length <= stream.Length;

            table.majorVersion = Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            table.minorVersion = Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);

            table.reserved = Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            table.axisCount = Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid); // (Number of axes)

            // An axis count of 0 gives an empty array, and no segment maps are read.
            table.segmentMaps = new OtfAvarSegmentMap[table.axisCount];

            for (var i = 0; i < table.axisCount; i++) {
                // Nested maps are read with length 0, which skips their up-front size check.
                table.segmentMaps[i] = OtfAvarSegmentMap.Read(stream, 0);
            }

            return table;
        }
    }
}

namespace Mivoza.Pdf.NetStandard {
    internal class OtfAvarSegmentMap : Graphics.Fonts.Otf.OtfTable
    {
        private ushort positionMapCount;

        private OtfAvarAxisValueMap[] axisValueMaps;

        internal OtfAvarSegmentMap() {
        }

        internal ushort InsertControl { get => positionMapCount; set => positionMapCount = value; }

        internal OtfAvarAxisValueMap[] EnableDomain { get => axisValueMaps; set => axisValueMaps = value; }

        /// <summary>
        /// Reads a 16-bit count followed by that many coordinate pairs.
        /// </summary>
        internal static OtfAvarSegmentMap Read(System.IO.Stream stream, int length) {
            var table = new OtfAvarSegmentMap();

            if (length > 0)
                table.IsValid = stream.Position + length <= stream.Length;

            table.positionMapCount = Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);

            table.axisValueMaps = new OtfAvarAxisValueMap[table.positionMapCount];

            for (var i = 0; i < table.positionMapCount; i++) {
                table.axisValueMaps[i] = OtfAvarAxisValueMap.Read(stream, 0);
            }

            return table;
        }
    }
}

namespace Mivoza.Pdf.NetStandard {
    internal class OtfAvarAxisValueMap : Graphics.Fonts.Otf.OtfTable {
        private double fromCoordinate;

        private double toCoordinate;

        internal OtfAvarAxisValueMap() {
        }

        internal double ExitPartition { get => fromCoordinate; set => fromCoordinate = value; }

        internal double SplitDevice { get => toCoordinate; set => toCoordinate = value; }

        internal static OtfAvarAxisValueMap Read(System.IO.Stream stream, int length) {
            var table = new OtfAvarAxisValueMap();

            if (length > 0)
                table.IsValid = stream.Position + length <= stream.Length;

            // Per the 'avar' layout, each pair maps a normalized input coordinate to the output
            // coordinate used in its place.
            table.fromCoordinate = Graphics.Fonts.Otf.OtfTable.ReadF2Dot14(stream, ref table.isValid);
            table.toCoordinate = Graphics.Fonts.Otf.OtfTable.ReadF2Dot14(stream, ref table.isValid);

            return table;
        }
    }
}
