/*
 * Wraps a form field widget annotation and keeps its typed properties in sync with the underlying
 * annotation dictionary. Colors, border width and rotation live in the /MK and /BS
 * subdictionaries, text font and color are encoded together in the /DA string, and focus and blur
 * actions sit in the /AA dictionary. Setters that change how the widget looks write the dictionary
 * first and then call RebuildAppearance, and the Draw methods paint background and border into an
 * appearance stream for the widget kinds that derive from this class. Tab order is not stored in
 * the dictionary; it is the widget's rank among the widget annotations in its page's annotation
 * list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
	/// Represents a PDF form field widget.
	/// </summary>
    public class PdfFieldWidget : PdfAnnotation
    {
        /// <summary>
        /// Owning field; set by PdfFieldWidgetCollection when the widget is inserted and cleared to
        /// null when it is removed.
        /// </summary>
        private PdfField field;
        private PdfAction focusAction;
        private PdfAction blurAction;
        /// <summary>
        /// Text font, either parsed from the /DA string in LoadAppearance or assigned through Font;
        /// GenerateBitmap writes it back into /DA and /DR.
        /// </summary>
        private PdfFont font;
        /// <summary>
        /// Held only in memory; assigning it writes nothing into the annotation dictionary.
        /// </summary>
        protected PdfFont appearanceFont;

		/// <summary>
		/// Creates an instance of PdfFieldWidget.
		/// </summary>
        internal PdfFieldWidget() : base()
        {
            // A new widget starts with Subtype /Widget and a /BS border style dictionary whose
            // width is 1, so BorderWidth reads 1 before anything is set.
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Widget;

            PdfCosDictionary bsDictionary = new PdfCosDictionary();
            bsDictionary[PdfNames.S] = PdfNames.S;
            bsDictionary[PdfNames.W] = new PdfCosNumber(1);
            AnnotationDictionary[PdfNames.BS] = bsDictionary;

            annotationType = PdfAnnotationType.Widget;
        }

        /// <summary>
        /// Wraps an existing annotation dictionary, so no defaults are written; focus and blur
        /// actions are read from its /AA entry instead.
        /// </summary>
        internal PdfFieldWidget(PdfCosDictionary cosDictionary) : base(cosDictionary)
        {
            annotationType = PdfAnnotationType.Widget;
            LoadActions();
        }

        /// <summary>
        /// Field that the widget belongs to.
        /// </summary>
        public PdfField Field
        {
            get
            {
                return this.field;
            }

            internal set
            {
                this.field = value;
            }
        }

		/// <summary>
		/// Gets or set an action that will be performed when widget recives focus.
		/// </summary>
        public PdfAction Focus
        {
            get
            {
                return this.focusAction;
            }

            set
            {
                this.focusAction = value;
                // Keeps the cached action and the /AA entry under /Fo in step.
                SetAdditionalAction("/Fo", this.focusAction);
            }
        }

		/// <summary>
		/// Gets or sets an action that will be performed when widget loses focus.
		/// </summary>
        public PdfAction Blur
        {
            get
            {
                return this.blurAction;
            }

            set
            {
                this.blurAction = value;
                // Same as Focus, but writes the /Bl entry.
                SetAdditionalAction("/Bl", this.blurAction);
            }
        }

		/// <summary>
		/// Gets or sets a border color for the widget. Null value means border is transparent.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Value assigned to this property is not null and its color space is not Gray, RGB or CMYK.</exception>
        public PdfColor BorderColor
        {
            get
            {
                PdfColor color = null;

                PdfCosDictionary characteristicsDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                if (characteristicsDictionary != null)
                {
                    // /BC is the border color inside the /MK appearance characteristics
                    // dictionary; without it the getter returns null (transparent border).
                    PdfCosArray bcArray = characteristicsDictionary.GetKeyValueAsArray("/BC", null);
                    if (bcArray != null)
                    {
                        double[] colorComponents = bcArray.ToDoubleArray();
                        // The component count picks the color type: 1 is gray, 3 is RGB and 4 is
                        // CMYK; any other count, such as 0 or 2, leaves the result null.
                        switch (colorComponents.Length)
                        {
                            case 1:
                                color = new PdfGrayColor(colorComponents[0]);
                                break;
                            case 3:
                                // RGB components are stored as 0..1 doubles but PdfRgbColor takes
                                // bytes, so each is scaled and rounded: 0.5 gives 127.5 + 0.5 =
                                // 128, and 1.0 gives 255.5, truncated to 255.
                                color = new PdfRgbColor((byte)(255 * colorComponents[0] + 0.5), (byte)(255 * colorComponents[1] + 0.5), (byte)(255 * colorComponents[2] + 0.5));
                                break;
                            case 4:
                                color = new PdfCmykColor(colorComponents[0], colorComponents[1], colorComponents[2], colorComponents[3]);
                                break;
                        }
                    }
                }

                return color;
            }

            set
            {
                if (value != null)
                {
                    // Only these three color spaces can be written as a plain component array in
                    // /BC.
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
                    }

                    // /MK is created on demand so other characteristics such as /BG and /R already
                    // stored there are kept.
                    PdfCosDictionary characteristicsDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                    if (characteristicsDictionary == null)
                    {
                        characteristicsDictionary = new PdfCosDictionary();
                        this.AnnotationDictionary[PdfNames.MK] = characteristicsDictionary;
                    }
                    PdfCosArray bcArray = new PdfCosArray(value.Components);
                    characteristicsDictionary[PdfNames.BC] = bcArray;
                }
                else
                {
                    // Clearing the color removes only /BC; /MK itself is dropped once it has no
                    // entries left, so no empty dictionary remains.
                    PdfCosDictionary characteristicsDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                    if (characteristicsDictionary != null)
                    {
                        characteristicsDictionary[PdfNames.BC] = null;
                        if (characteristicsDictionary.Count == 0)
                        {
                            this.AnnotationDictionary[PdfNames.MK] = null;
                        }
                    }
                }

                // Runs for both set and clear, so the appearance stream always reflects the new
                // border color.
                RebuildAppearance();
            }
        }

		/// <summary>
		/// Gets or sets a width of a widget border.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Value assigned to this property is less than 0.</exception>
        public double BorderWidth
        {
            get
            {
                // Falls back to 1 when /BS or its /W entry is absent, matching the default the
                // new-widget constructor writes.
                double width = 1;

                PdfCosDictionary borderStyleDictionary = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (borderStyleDictionary != null)
                {
                    width = borderStyleDictionary.GetKeyValueAsNumber("/W", 1);
                }

                return width;
            }

            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("BorderWidth");
                }

                // Equal values return early, so neither the dictionary is touched nor the
                // appearance rebuilt.
                if (value != this.BorderWidth)
                {
                    PdfCosDictionary borderStyleDictionary = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                    if (borderStyleDictionary == null)
                    {
                        // A recreated /BS gets the same style entry the constructor writes before
                        // the width is stored.
                        borderStyleDictionary = new PdfCosDictionary();
                        this.AnnotationDictionary[PdfNames.BS] = borderStyleDictionary;
                        borderStyleDictionary[PdfNames.S] = PdfNames.S;
                    }
                    borderStyleDictionary[PdfNames.W] = new PdfCosNumber(value);
                    RebuildAppearance();
                }
            }
        }

		/// <summary>
		/// Gets or sets a widget background color.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Value assigned to this property is not null and its color space is not Gray, RGB or CMYK.</exception>
        public PdfColor BackgroundColor
        {
            get
            {
                PdfColor color = null;

                PdfCosDictionary characteristicsDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                if (characteristicsDictionary != null)
                {
                    // Reads /BG with the same component-count rules as BorderColor; a missing /MK
                    // or /BG yields null, meaning no background is painted.
                    PdfCosArray bgArray = characteristicsDictionary.GetKeyValueAsArray("/BG", null);
                    if (bgArray != null)
                    {
                        double[] colorComponents = bgArray.ToDoubleArray();
                        switch (colorComponents.Length)
                        {
                            case 1:
                                color = new PdfGrayColor(colorComponents[0]);
                                break;
                            case 3:
                                color = new PdfRgbColor((byte)(255 * colorComponents[0] + 0.5), (byte)(255 * colorComponents[1] + 0.5), (byte)(255 * colorComponents[2] + 0.5));
                                break;
                            case 4:
                                color = new PdfCmykColor(colorComponents[0], colorComponents[1], colorComponents[2], colorComponents[3]);
                                break;
                        }
                    }
                }

                return color;
            }

            set
            {
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("BackgroundColor", "BackgroundColor must be Gray, RGB or CMYK.");
                    }

                    // Like BorderColor, /MK is created only when needed and the other entries in
                    // it are preserved.
                    PdfCosDictionary characteristicsDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                    if (characteristicsDictionary == null)
                    {
                        characteristicsDictionary = new PdfCosDictionary();
                        this.AnnotationDictionary[PdfNames.MK] = characteristicsDictionary;
                    }
                    PdfCosArray bgArray = new PdfCosArray(value.Components);
                    characteristicsDictionary[PdfNames.BG] = bgArray;
                }
                else
                {
                    PdfCosDictionary characteristicsDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                    if (characteristicsDictionary != null)
                    {
                        // Removing the background deletes /BG and then /MK once it is empty.
                        characteristicsDictionary[PdfNames.BG] = null;
                        if (characteristicsDictionary.Count == 0)
                        {
                            this.AnnotationDictionary[PdfNames.MK] = null;
                        }
                    }
                }

                RebuildAppearance();
            }
        }

		/// <summary>
		/// Gets or sets a color of a widget text.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Value assigned to this property is not null and its color space is not Gray, RGB or CMYK.</exception>
        public PdfColor TextColor
        {
            get
            {
                PdfColor color = null;

                // The text color is not stored on its own; it is recovered from the color operator
                // in the /DA default appearance string, e.g. "/Helv 12 Tf 0 0 1 rg".
                string regionList = PdfFormFieldHelper.GetDefaultAppearance(AnnotationDictionary);
                if (regionList != "")
                {
                    string[] tokens = regionList.Split(new char[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    // Tokens are scanned from the end and the loop stops at the first color found,
                    // so the last color operator in /DA wins.
                    for (int i = tokens.Length - 1; i >= 0; i--)
                    {
                        switch (tokens[i])
                        {
                            case "g":
                                color = new PdfGrayColor(double.Parse(tokens[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture));
                                break;
                            // Operands precede the operator, so tokens[i - 1] is the last
                            // component; for "0 0.5 1 rg", c1 = 1, c2 = 0.5 and c3 = 0, and the
                            // color is built as RGB(0, 128, 255) in written order.
                            case "rg":
                                {
                                    double c1 = double.Parse(tokens[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture);
                                    double c2 = double.Parse(tokens[i - 2], NumberStyles.Float, CultureInfo.InvariantCulture);
                                    double c3 = double.Parse(tokens[i - 3], NumberStyles.Float, CultureInfo.InvariantCulture);

                                    color = new PdfRgbColor((byte)(c3 * 255 + 0.5), (byte)(c2 * 255 + 0.5), (byte)(c1 * 255 + 0.5));
                                }
                                break;
                            case "k":
                                {
                                    double c1 = double.Parse(tokens[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture);
                                    double c2 = double.Parse(tokens[i - 2], NumberStyles.Float, CultureInfo.InvariantCulture);
                                    double c3 = double.Parse(tokens[i - 3], NumberStyles.Float, CultureInfo.InvariantCulture);
                                    double c4 = double.Parse(tokens[i - 4], NumberStyles.Float, CultureInfo.InvariantCulture);

                                    // c4 is the first operand written, so the CMYK components are
                                    // passed back in their written order.
                                    color = new PdfCmykColor(c4, c3, c2, c1);
                                }
                                break;
                            case "sc":
                                {
                                    List<double> c = new List<double>();
                                    // An sc operator has a variable number of operands, so numeric
                                    // tokens are collected backwards until a non-number; Insert(0,
                                    // ...) restores their written order, and the count then picks
                                    // gray, RGB or CMYK as for /BC.
                                    for (int j = i - 1; j >= 0; j--)
                                    {
                                        double d = 0;
                                        if (double.TryParse(tokens[j], out d) == false)
                                        {
                                            break;
                                        }
                                        c.Insert(0, d);
                                    }

                                    switch (c.Count)
                                    {
                                        case 1:
                                            color = new PdfGrayColor(c[0]);
                                            break;
                                        case 3:
                                            color = new PdfRgbColor((byte)(c[0] * 255 + 0.5), (byte)(c[1] * 255 + 0.5), (byte)(c[2] * 255 + 0.5));
                                            break;
                                        case 4:
                                            color = new PdfCmykColor(c[0], c[1], c[2], c[3]);
                                            break;
                                    }
                                }
                                break;
                        }
                        // Stops the backward scan once any operator has produced a color; tokens
                        // that are not color operators leave color null and the scan continues.
                        if (color != null)
                        {
                            break;
                        }
                    }
                }

                return color;
            }

            set
            {
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("TextColor", "TextColor must be Gray, RGB or CMYK.");
                    }
                }
                // Rewrites /DA with the current font and the new color (null drops the color
                // operator) before the appearance is rebuilt.
                GenerateBitmap(this.font, value);
                RebuildAppearance();
            }
        }

		/// <summary>
		/// Gets or sets a rotation of a widget. Rotation must be a multiple of 90.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Value assigned to this property is not multiple of 90.</exception>
        public override int Rotation
        {
            get
            {
                int rotation = 0;

                PdfCosDictionary characteristicsDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                if (characteristicsDictionary != null)
                {
                    rotation = characteristicsDictionary.GetKeyValueAsInt("/R", 0);
                }

                return rotation;
            }

            set
            {
                // Only these four exact values pass; 360 or -90 throw even though they are
                // multiples of 90.
                if (value == 90 || value == 180 || value == 270 || value == 0) { }
                else
                {
                    throw new ArgumentOutOfRangeException("Rotation");
                }

                // Rotation is stored as /R in /MK; an unchanged value skips both the write and the
                // rebuild.
                if (value != this.Rotation)
                {
                    PdfCosDictionary characteristicsDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                    if (characteristicsDictionary == null)
                    {
                        characteristicsDictionary = new PdfCosDictionary();
                        this.AnnotationDictionary[PdfNames.MK] = characteristicsDictionary;
                    }
                    characteristicsDictionary[PdfNames.R] = new PdfCosNumber(value);
                    RebuildAppearance();
                }
            }
        }

		/// <summary>
		/// Gets or sets a widget font.
		/// </summary>
        public PdfFont Font
        {
            get
            {
                return this.font;
            }
            set
            {
                this.font = value;

                // A TrueType font has JoinPackage cleared before it is encoded into /DA and /DR.
                PdfTrueTypeFont trueTypeFont = this.font as PdfTrueTypeFont;
                if (trueTypeFont != null)
                {
                    trueTypeFont.JoinPackage = false;
                }

                // TextColor is read from the old /DA before GenerateBitmap overwrites it, so the
                // existing text color carries over into the new font's /DA string.
                GenerateBitmap(this.font, this.TextColor);
                RebuildAppearance();
            }
        }

		/// <summary>
		/// Gets or sets a font used to generate appearances.
		/// </summary>
        public PdfFont AppearanceFont
        {
            get
            {
                return this.appearanceFont;
            }

            set
            {
                this.appearanceFont = value;
            }
        }

		/// <summary>
		/// Gets or sets a visibility of a widget.
		/// </summary>
        public PdfFieldWidgetVisibility Visibility
        {
            get
            {
                PdfFieldWidgetVisibility visibility = PdfFieldWidgetVisibility.Visible;

                int symbol = 3;

                // Flags are checked in priority order: Hidden maps to Hidden, else NoView to
                // HiddenPrintable, else Print to Visible, and no flags at all to
                // VisibleNonPrintable.
                if (this.Hidden)
                {
                    symbol = 0;
                }
                else if (this.NoView)
                {
                    symbol = 1;
                }
                else if (this.Print)
                {
                    symbol = 3;
                }
                else
                {
                    symbol = 2;
                }

                switch (symbol)
                {
                    case 3:
                        visibility = PdfFieldWidgetVisibility.Visible;
                        break;
                    case 2:
                        visibility = PdfFieldWidgetVisibility.VisibleNonPrintable;
                        break;
                    case 1:
                        visibility = PdfFieldWidgetVisibility.HiddenPrintable;
                        break;
                    case 0:
                        visibility = PdfFieldWidgetVisibility.Hidden;
                        break;
                }

                return visibility;
            }

            set
            {
                // Writes the enum's numeric value as the whole /F flag word, so any other
                // annotation flag bits present before are replaced.
                this.AnnotationDictionary[PdfNames.F] = new PdfCosNumber((int)value);
            }
        }

		/// <summary>
		/// Gets or sets a value indicating the position of this widget in the tab order (focus order) of its host page.
		/// </summary>
		/// <remarks>
		/// Value 0 is the first in the tab order.
		/// </remarks>
        public int TabOrder
        {
            get
            {
                // Starts at -1 so the first widget reached counts as 0; a widget with no page
                // reports -1.
                int tabOrder = -1;

                if (this.page != null)
                {
                    // Counts widget annotations up to and including this one, skipping other
                    // annotation types: for [Link, WidgetA, Text, this], the count reaches 0 at
                    // WidgetA and 1 at this, giving 1.
                    for (int i = 0; i < this.page.Annotations.Count; i++)
                    {
                        if (this.page.Annotations[i].Type == PdfAnnotationType.Widget)
                        {
                            tabOrder++;
                        }

                        if (this.page.Annotations[i] == this)
                        {
                            break;
                        }
                    }
                }

                return tabOrder;
            }

            set
            {
                // Negative targets are clamped to 0, the first tab position.
                if (value < 0)
                {
                    value = 0;
                }

                int currentTabOrder = this.TabOrder;
                if (currentTabOrder != value)
                {
                    if (this.page != null)
                    {
                        // delta is how many other widgets must be passed; count is the matching
                        // offset in the full annotation list, because non-widget annotations
                        // between them also have to be stepped over.
                        int delta = value - currentTabOrder;
                        int count = 0;
                        int indexInAnnotations = this.page.Annotations.IndexOf(this);
                        if (delta < 0)
                        {
                            // Moving earlier: with [Link, WidgetA, Text, this] and target 0, delta
                            // is -1; stepping over Text gives count -1, then WidgetA gives count
                            // -2 and delta 0, so the widget moves two slots back, ahead of
                            // WidgetA.
                            for (int i = indexInAnnotations - 1; i >= 0; i--)
                            {
                                count--;
                                if (this.page.Annotations[i].Type == PdfAnnotationType.Widget)
                                {
                                    delta++;
                                }

                                if (delta == 0)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Moving later mirrors the loop above; if the target exceeds the
                            // number of widgets, the loop runs to the end of the list and the
                            // widget is moved to the last position.
                            for (int i = indexInAnnotations + 1; i < this.page.Annotations.Count; i++)
                            {
                                count++;
                                if (this.page.Annotations[i].Type == PdfAnnotationType.Widget)
                                {
                                    delta--;
                                }

                                if (delta == 0)
                                {
                                    break;
                                }
                            }
                        }

                        // MoveAnnotation receives the relative offset, negative for earlier and
                        // positive for later.
                        bool moved = this.page.Annotations.MoveAnnotation(this, count);
                    }
                }
            }
        }

		/// <summary>
		/// Flattens a widget.
		/// </summary>
		/// <param name="structureElement">Structure element to flatten to, null to flatten to PdfPage.Contents.</param>
        public override void Flatten(PdfStructureElement structureElement)
        {
            // The page is captured before the base call and reassigned afterwards so the field
            // removal below can reach the page; it is cleared again at the end.
            PdfPage tempPage = this.Page;
            base.Flatten(structureElement);

            this.page = tempPage;
            // A field whose only widget is this one is removed from the page entirely; otherwise
            // just this widget leaves the field's widget collection, which unlinks it from the
            // field's /Kids array.
            if (this.Field.Widgets.Count == 1)
            {
                bool removed = tempPage.Fields.Remove(this.Field);
            }
            else
            {
                bool removed = this.Field.Widgets.Remove(this);
            }
            this.page = null;
        }

        internal override void LoadAppearance()
        {
            string fontResourceName = "";
            double fontSize = 0;

            base.LoadAppearance();

            // Parses the /DA string for a font operator of the form "name size Tf", e.g. "/Helv 12
            // Tf 0 g" gives "/Helv" and 12.
            string regionList = PdfFormFieldHelper.GetDefaultAppearance(AnnotationDictionary);
            if (regionList != "")
            {
                string[] tokens = regionList.Split(new char[] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // The loop does not stop at a match and runs backwards, so if /DA holds several Tf
                // operators the values from the first one in the string are the ones kept.
                for (int i = tokens.Length - 1; i >= 0; i--)
                {
                    if (tokens[i] == "Tf")
                    {
                        if (i - 2 >= 0)
                        {
                            fontResourceName = tokens[i - 2];
                        }
                        // TryParse sets fontSize to 0 when the size token is not a number.
                        bool success = double.TryParse(tokens[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out fontSize);
                    }
                }
            }

            if (fontResourceName != "")
            {
                // The resource name is resolved to a font dictionary through the helper; if no
                // dictionary is found, the font field keeps its previous value.
                PdfCosDictionary fontDictionary = PdfFormFieldHelper.FindFontDictionary(AnnotationDictionary, fontResourceName);
                if (fontDictionary != null)
                {
                    this.font = PdfFont.CreateFromDictionary(fontDictionary);
                    if (this.font != null)
                    {
                        this.font.Size = fontSize;
                    }
                }
            }
        }

        internal override void LoadActions()
        {
            base.LoadActions();

            // Actions are read only when an /AA dictionary exists; /Fo fills Focus and /Bl fills
            // Blur.
            PdfCosDictionary aaDictionary = this.AnnotationDictionary[PdfNames.AA] as PdfCosDictionary;
            if (aaDictionary != null)
            {
                InitAdditionalAction(aaDictionary, "/Fo", ref this.focusAction);
                InitAdditionalAction(aaDictionary, "/Bl", ref this.blurAction);
            }
        }

        internal virtual string GetDefaultAppearance(PdfFont textFont, PdfColor textColor)
        {
            string determinedPattern = "";
            if (textFont != null)
            {
                // Produces "name size Tf " with at most six decimals in the invariant culture,
                // e.g. "/F1 10.5 Tf "; a null font contributes nothing.
                determinedPattern = string.Format(CultureInfo.InvariantCulture, "{0} {1:0.######} Tf ", textFont.ResourceName, textFont.Size);
            }

            string retStr = "";
            if (textColor != null)
            {
                // GetComponents fills the shared doubleBuffer and returns the component count,
                // which picks the operator: 1 writes g, 3 writes rg and 4 writes k, each followed
                // by a space; a null color or any other count writes no color.
                switch (textColor.GetComponents(doubleBuffer, 0))
                {
                    case 1:
                        retStr = string.Format(CultureInfo.InvariantCulture, "{0:0.######} g ", doubleBuffer[0]);
                        break;
                    case 3:
                        retStr = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} rg ", doubleBuffer[0], doubleBuffer[1], doubleBuffer[2]);
                        break;
                    case 4:
                        retStr = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} k ", doubleBuffer[0], doubleBuffer[1], doubleBuffer[2], doubleBuffer[3]);
                        break;
                }
            }

            // The font part always comes before the color part, which is the layout LoadAppearance
            // and TextColor parse back.
            return determinedPattern + retStr;
        }

        internal void GenerateBitmap(PdfFont textFont, PdfColor textColor)
        {
            string input = GetDefaultAppearance(textFont, textColor);

            // /DA is always overwritten, even when both arguments are null, in which case it
            // becomes an empty string.
            AnnotationDictionary[PdfNames.DA] = new PdfCosString(input);

            if (textFont != null)
            {
                PdfCosDictionary drDictionary = this.AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
                if (drDictionary == null)
                {
                    drDictionary = new PdfCosDictionary();
                    this.AnnotationDictionary[PdfNames.DR] = drDictionary;
                }

                // The /Font entry of /DR is replaced by a dictionary holding only this font under
                // its resource name, so the name written into /DA resolves; any other fonts
                // previously listed there are dropped.
                PdfCosDictionary tempList = new PdfCosDictionary();
                tempList[textFont.ResourceName] = textFont.FontDictionary;
                drDictionary[PdfNames.Font] = tempList;
            }
        }

        internal virtual void DrawBackground(PdfAnnotationAppearance appearance)
        {
            // With no background color nothing is written to the stream.
            PdfColor color = this.BackgroundColor;
            if (color != null)
            {
                double width = appearance.Width;
                double height = appearance.Height;

                // The filled rectangle covers the whole appearance box from the origin to its
                // width and height.
                ContentStreamWriter.MoveTo(appearance.Graphics.ContentStream.InternalStream, 0, 0);
                ContentStreamWriter.LineTo(appearance.Graphics.ContentStream.InternalStream, width, 0);
                ContentStreamWriter.LineTo(appearance.Graphics.ContentStream.InternalStream, width, height);
                ContentStreamWriter.LineTo(appearance.Graphics.ContentStream.InternalStream, 0, height);
                ContentStreamWriter.ClosePath(appearance.Graphics.ContentStream.InternalStream);
                ContentStreamWriter.SetFillColorSpace(appearance.Graphics.ContentStream.InternalStream, color.ColorSpace.FreePlugin);

                int componentCount = color.GetComponents(doubleBuffer, 0);
                ContentStreamWriter.SetFillColor(appearance.Graphics.ContentStream.InternalStream, color.ColorSpace, doubleBuffer, 0, componentCount);
                ContentStreamWriter.Fill(appearance.Graphics.ContentStream.InternalStream);
            }
        }

        internal virtual double[] DrawBorder(PdfAnnotationAppearance appearance, bool flag)
        {
            PdfColor color = this.BorderColor;
            double width = this.BorderWidth;
            double startX = 0;
            double startY = 0;
            double endX = 0;
            double endY = 0;

            if (color != null && width > 0)
            {
                double areaWidth = appearance.Width;
                double areaHeight = appearance.Height;

                // The path is inset by half the line width because a stroke is centred on its
                // path; for width 2 on a 100 x 20 box the corners are (1, 1) and (99, 19), so the
                // stroke spans exactly 0..100 by 0..20.
                ContentStreamWriter.MoveTo(appearance.Graphics.ContentStream.InternalStream, width / 2, width / 2);
                ContentStreamWriter.LineTo(appearance.Graphics.ContentStream.InternalStream, areaWidth - width / 2, width / 2);
                ContentStreamWriter.LineTo(appearance.Graphics.ContentStream.InternalStream, areaWidth - width / 2, areaHeight - width / 2);
                ContentStreamWriter.LineTo(appearance.Graphics.ContentStream.InternalStream, width / 2, areaHeight - width / 2);
                ContentStreamWriter.ClosePath(appearance.Graphics.ContentStream.InternalStream);
                ContentStreamWriter.SetStrokeColorSpace(appearance.Graphics.ContentStream.InternalStream, color.ColorSpace.FreePlugin);

                int componentCount = color.GetComponents(doubleBuffer, 0);
                ContentStreamWriter.SetStrokeColor(appearance.Graphics.ContentStream.InternalStream, color.ColorSpace, doubleBuffer, 0, componentCount);
                ContentStreamWriter.SetLineWidth(appearance.Graphics.ContentStream.InternalStream, width);
                ContentStreamWriter.Stroke(appearance.Graphics.ContentStream.InternalStream);

                // When a border is drawn all four returned values equal the border width, so
                // callers can shrink their content area by that amount on each side.
                endY = startX = startY = endX = width;
            }

            // With no border color or zero width the array is all zeros, meaning no inset.
            return new double[] { startX, startY, endX, endY };
        }
    }
}
