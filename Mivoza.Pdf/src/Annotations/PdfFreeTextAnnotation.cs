namespace Mivoza.Pdf.Annotations
{
	using System;
	using System.Globalization;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.Graphics;
	using Mivoza.Pdf.NetStandard;

	/// <summary>
	/// Represent a PDF free text annotation (PDF 1.3).
	/// </summary>
	public class PdfFreeTextAnnotation : PdfMarkupAnnotation
	{
		/// <summary>
		/// Appearance font.
		/// </summary>
		protected PdfFont appearanceFont;

		/// <summary>
		/// Font used to render the annotation text.
		/// </summary>
		private PdfFont textFont;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFreeTextAnnotation"/> class.
		/// </summary>
		public PdfFreeTextAnnotation()
		{
			// DA is seeded before Font is set, and the Font setter then rewrites it from the font
			// and TextColor.
			this.AnnotationDictionary[PdfNames.Subtype] = PdfNames.FreeText;
			this.AnnotationDictionary[PdfNames.DA] = new PdfCosString("/Courier 12 Tf 0 0 0 rg");
			this.BorderColor = new PdfRgbColor(0, 0, 0);
			this.BorderWidth = 1;
			this.Font = new PdfStandardFont(PdfStandardFontFace.Courier, 12d);
			this.annotationType = PdfAnnotationType.FreeText;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFreeTextAnnotation"/> class.
		/// </summary>
		internal PdfFreeTextAnnotation(PdfCosDictionary dictionary) : base(dictionary)
		{
			this.annotationType = PdfAnnotationType.FreeText;
			// LoadAppearance rebuilds the font from the DA and DR that were loaded. It does not
			// redraw the appearance.
			this.LoadAppearance();
		}

		/// <summary>
		/// Gets or sets a text string to be displayed for the annotation or, if this type of annotation does not display text, an alternate description of the annotation’s contents in human-readable form. In either case, this text is useful when extracting the document’s contents in support of accessibility to users with disabilities or for other purposes.
		/// </summary>
		/// <value>
		/// The contents of the annotation.
		/// Default value: null.
		/// </value>
		public override string Contents
		{
			get
			{
				return base.Contents;
			}

			set
			{
				// Assigning the current text again does not trigger a redraw.
				if (value != this.Contents)
				{
					if (value != null)
					{
						this.AnnotationDictionary[PdfNames.Contents] = new PdfCosString(value);
					}
					else
					{
						this.AnnotationDictionary[PdfNames.Contents] = null;
					}

					this.RebuildAppearance();
				}
			}
		}

		/// <summary>
		/// Gets or sets a appearance font to be used when rendering the annotation text.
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
		/// Gets or sets an interior color to be used when rendering the annotation.
		/// Default value = null(no Interior color).
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">InteriorColor must be Gray, RGB or Cmyk</exception>
		public PdfColor InteriorColor
		{
			get
			{
				PdfColor color = null;
				PdfCosArray canvasOperation = this.AnnotationDictionary[PdfNames.C] as PdfCosArray;
				if (canvasOperation != null)
				{
					double[] values = canvasOperation.ToDoubleArray();
					switch (values.Length)
					{
						case 1:							
							return new PdfGrayColor(values[0]);
						case 3:
							// Colour components are stored in the range 0 to 1 and converted to
							// bytes with rounding. An array of any other length gives null.
							return new PdfRgbColor((byte)((255 * values[0]) + 0.5), (byte)((255 * values[1]) + 0.5), (byte)((255 * values[2]) + 0.5));
						case 4:
							return new PdfCmykColor(values[0], values[1], values[2], values[3]);
					}
				}

				return color;
			}

			set
			{
				if (value != null)
				{
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray)
					{
						if (value.ColorSpace.Type != PdfColorSpaceType.Rgb)
						{
							if (value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
							{
								throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
							}
						}
					}

					double[] values = value.Components;
					this.AnnotationDictionary[PdfNames.C] = new PdfCosArray(values);
				}
				else
				{
					this.AnnotationDictionary[PdfNames.C] = null;
				}

				this.RebuildAppearance();
			}
		}

		/// <summary>
		/// Gets or sets a border color to be used when rendering the annotation.
		/// Default value = black.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">BorderColor must be Gray, RGB or Cmyk</exception>
		public PdfColor BorderColor
		{
			get
			{
				PdfColor color = null;
				PdfCosDictionary canvasObject = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
				if (canvasObject != null)
				{
					PdfCosArray values3 = canvasObject[PdfNames.BC] as PdfCosArray;
					if (values3 != null)
					{
						double[] values2 = values3.ToDoubleArray();
						switch (values2.Length)
						{
							case 1:
								color = new PdfGrayColor(values2[0]);
								break;
							case 3:
								color = new PdfRgbColor((byte)((255 * values2[0]) + 0.5), (byte)((255 * values2[1]) + 0.5), (byte)((255 * values2[2]) + 0.5));
								break;
							case 4:
								color = new PdfCmykColor(values2[0], values2[1], values2[2], values2[3]);
								break;
						}
					}
				}

				return color;
			}

			set
			{
				PdfCosDictionary dictionary = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
				if (dictionary == null)
				{
					dictionary = new PdfCosDictionary();
					this.AnnotationDictionary[PdfNames.BS] = dictionary;
					// A newly created BS dictionary gets an S entry before any width or colour is
					// set.
					dictionary[PdfNames.S] = PdfNames.S;
				}

				if (value != null)
				{
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray)
					{
						if (value.ColorSpace.Type != PdfColorSpaceType.Rgb)
						{
							if (value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
							{
								throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
							}
						}
					}

					double[] values = value.Components;
					dictionary[PdfNames.BC] = new PdfCosArray(values);
				}
				else
				{
					dictionary[PdfNames.BC] = null;
				}

				this.RebuildAppearance();
			}
		}

		/// <summary>
		/// Gets or sets a border width in points of the annotation.
		/// Must be a non-negative number.
		/// Default value = 1.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">BorderWidth must be non-negative number.</exception>
		public double BorderWidth
		{
			get
			{
				// When BS or its W entry is missing, the width reads as 1, the same as the
				// default.
				double width = 1;
				PdfCosDictionary dictionary = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
				if (dictionary != null)
				{
					width = dictionary.GetKeyValueAsNumber("/W", 1.0d);
				}

				return width;
			}

			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("BorderWidth");
				}

				// Setting the current width again does not write to BS or redraw the appearance.
				if (value != this.BorderWidth)
				{
					PdfCosDictionary dictionary = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
					if (dictionary == null)
					{
						dictionary = new PdfCosDictionary();
						this.AnnotationDictionary[PdfNames.BS] = dictionary;
						dictionary[PdfNames.S] = PdfNames.S;
					}

					dictionary[PdfNames.W] = new PdfCosNumber(value);
					this.RebuildAppearance();
				}
			}
		}

		/// <summary>
		/// Gets or sets a font to be used when rendering the annotation text.
		/// Default value: Courier 12.
		/// </summary>
		public PdfFont Font
		{
			get
			{
				return this.textFont;
			}

			set
			{
				this.textFont = value;
				this.UpdateDefaultAppearance(this.textFont, this.TextColor);
				this.RebuildAppearance();
			}
		}

		/// <summary>
		/// Gets or sets a text color to be used when rendering the annotation.
		/// Default value = black.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">TextColor must be Gray, RGB or Cmyk</exception>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Refactoring this method would introduce additional complexity.")]
		public PdfColor TextColor
		{
			get
			{
				PdfColor color = null;
				string operations = PdfFormFieldHelper.GetDefaultAppearance(this.AnnotationDictionary);
				if (operations != string.Empty)
				{
					string[] items = operations.Split(new char[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

					// The tokens are scanned from the end, so the last colour operator in DA wins.
					// The loop stops at the first one that gives a colour.
					for (int i = items.Length - 1; i >= 0; i--)
					{
						switch (items[i])
						{
							case "g":
								{
									double gray;
									// Operands are read at fixed positions before the operator. A
									// DA that begins with g, rg or k and has too few operands
									// would index below zero.
									bool success = double.TryParse(items[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out gray);
									color = new PdfGrayColor(gray);
								}

								break;
							case "rg":
								{
									double blue;
									bool success = double.TryParse(items[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out blue);
									double green;
									success = double.TryParse(items[i - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out green);
									double red;
									double.TryParse(items[i - 3], NumberStyles.Float, CultureInfo.InvariantCulture, out red);
									// A component in the range 0 to 1 is scaled to a byte with
									// rounding, so 0.5 becomes 128.
									color = new PdfRgbColor((byte)((red * 255) + 0.5), (byte)((green * 255) + 0.5), (byte)((blue * 255) + 0.5));
								}

								break;
							case "k":
								{
									double key;
									bool success = double.TryParse(items[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out key);
									double yellow;
									success = double.TryParse(items[i - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out yellow);
									double magenta;
									double.TryParse(items[i - 3], NumberStyles.Float, CultureInfo.InvariantCulture, out magenta);
									double cyan;
									double.TryParse(items[i - 4], NumberStyles.Float, CultureInfo.InvariantCulture, out cyan);
									color = new PdfCmykColor(cyan, magenta, yellow, key);
								}

								break;
							case "sc":
								{
									List<double> colorComponents = new List<double>();
									// For sc, numeric tokens are collected backwards until one
									// fails to parse. Only 1, 3 or 4 of them give a colour, and
									// any other count lets the scan go on.
									for (int j = i - 1; j >= 0; j--)
									{
										double value = 0;
										if (!double.TryParse(items[j], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
										{
											break;
										}

										colorComponents.Insert(0, value);
									}

									switch (colorComponents.Count)
									{
										case 1:
											color = new PdfGrayColor(colorComponents[0]);
											break;
										case 3:
											color = new PdfRgbColor((byte)((colorComponents[0] * 255) + 0.5), (byte)((colorComponents[1] * 255) + 0.5), (byte)((colorComponents[2] * 255) + 0.5));
											break;
										case 4:
											color = new PdfCmykColor(colorComponents[0], colorComponents[1], colorComponents[2], colorComponents[3]);
											break;
									}
								}

								break;
						}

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
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray)
					{
						if (value.ColorSpace.Type != PdfColorSpaceType.Rgb)
						{
							if (value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
							{
								throw new ArgumentOutOfRangeException("TextColor", "TextColor must be Gray, RGB or CMYK.");
							}
						}
					}
				}

				// A null value writes a DA with no colour operator. After that, the getter returns
				// null.
				this.UpdateDefaultAppearance(this.textFont, value);
				this.RebuildAppearance();
			}
		}

		/// <summary>
		/// Gets or sets a bounding box of the annotation (in default user space units).
		/// </summary>
		internal override PdfStandardRectangle Rectangle
		{
			get
			{
				return base.Rectangle;
			}

			set
			{
				base.Rectangle = value;
				this.RebuildAppearance();
			}
		}

		/// <summary>
		/// Loads the annotation font and its size from the default appearance string.
		/// </summary>
		internal override void LoadAppearance()
		{
			base.LoadAppearance();

			string fontResourceName = string.Empty;
			double fontSize = 0;
			string operations = PdfFormFieldHelper.GetDefaultAppearance(this.AnnotationDictionary);
			if (operations != string.Empty)
			{
				// The tokens are split on '/' as well, so the resource name is stored without its
				// slash, and the slash is added back on line 441.
				string[] items = operations.Split(new char[] { ' ', '/' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = items.Length - 1; i >= 0; i--)
				{
					// The scan does not stop, so the earliest Tf in DA decides the font and size.
					if (items[i] == "Tf")
					{
						if (i - 2 >= 0)
						{
							fontResourceName = "/" + items[i - 2];
						}

						bool success = double.TryParse(items[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out fontSize);
					}
				}
			}

			// If no font resource is found, textFont keeps its earlier value. When built from a
			// dictionary, that value is null.
			if (fontResourceName != string.Empty)
			{
				PdfCosDictionary dictionary = PdfFormFieldHelper.FindFontDictionary(this.AnnotationDictionary, fontResourceName);
				if (dictionary != null)
				{
					this.textFont = PdfFont.CreateFromDictionary(dictionary);
					if (this.textFont != null)
					{
						this.textFont.Size = fontSize;
					}
				}
			}
		}

		/// <summary>
		/// Updates the default appearance string and the font resources of the annotation.
		/// </summary>
		/// <param name="font">PDF font.</param>
		/// <param name="color">PDF color.</param>
		private void UpdateDefaultAppearance(PdfFont font, PdfColor color)
		{
			string resource = this.FormatDefaultAppearance(font, color);
			this.AnnotationDictionary[PdfNames.DA] = new PdfCosString(resource);

			if (font != null)
			{
				PdfCosDictionary dictionary = this.AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
				if (dictionary == null)
				{
					dictionary = new PdfCosDictionary();
					this.AnnotationDictionary[PdfNames.DR] = dictionary;
				}

				PdfCosDictionary dictionary1 = new PdfCosDictionary();
				dictionary1[font.ResourceName] = font.FontDictionary;
				// The font dictionary is replaced, not merged, so DR only ever keeps one font.
				dictionary[PdfNames.Font] = dictionary1;
			}
		}

		/// <summary>
		/// Generates a PDF resource content for using in DA.
		/// </summary>
		/// <param name="font">PDF font.</param>
		/// <param name="color">PDF color.</param>
		/// <returns>Resource content.</returns>
		private string FormatDefaultAppearance(PdfFont font, PdfColor color) 
		{
			string fontString = string.Empty;
			if (font != null)
			{
				// The size is written with up to six decimals and an invariant culture, so the
				// decimal point is always '.'. A size of 12 is written as "12" and 10.5 as "10.5".
				fontString = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1:0.######} Tf ", font.ResourceName, font.Size);
			}

			string colorString = string.Empty;
			if (color != null)
			{
				double[] components = color.Components;
				// Any component count other than 1, 3 or 4 adds no colour operator.
				switch (components.Length)
				{
					case 1:
						colorString = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.######} g ", components[0]);
						break;
					case 3:
						colorString = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} rg ", components[0], components[1], components[2]);
						break;
					case 4:
						colorString = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} k ", components[0], components[1], components[2], components[3]);
						break;
				}
			}

			return fontString + colorString;
		}

		/// <summary>
		/// Update the annotation appearance after modifying annotation.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Refactoring this method would introduce additional complexity.")]
		internal override void RebuildAppearance()
		{
			if (this.Rectangle.IsZeroArea)
			{
				return;
			}

			// RECT
			PdfStandardRectangle r = this.Rectangle;

			int actions = this.Rotation;
			double width = r.Width;
			double height = r.Height;
			// For a rotation of 90 or 270 degrees, either sign, the box is laid out with width and
			// height swapped, so a 200 x 50 rectangle is drawn as 50 x 200 before the matrix from
			// CreateRotationMatrix is applied.
			switch (actions)
			{
				case 90:
				case 270:
				case -90:
				case -270:
					double exe = width;
					width = height;
					height = exe;
					break;
			}

			this.NormalAppearance = new PdfAnnotationAppearance(width, height);
			this.NormalAppearance.Graphics.ClearContent();

			PdfCosArray execute = this.CreateRotationMatrix();
			this.appearance.ContentStreamContainer[PdfNames.Matrix] = execute;

			// RESOURCES
			PdfCosDictionary files = this.appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			if (files == null)
			{
				files = new PdfCosDictionary();
				this.appearance.ContentStreamContainer[PdfNames.Resources] = files;
			}

			PdfCosArray procedure = new PdfCosArray();
			procedure.Add(PdfNames.PDF);
			procedure.Add(PdfNames.Text);
			procedure.Add(PdfNames.ImageC);
			procedure.Add(PdfNames.ImageB);
			procedure.Add(PdfNames.ImageI);
			files[PdfNames.ProcSet] = procedure;

			// set opacity
			if (this.Opacity < 1 && this.Opacity >= 0)
			{
				PdfCosDictionaryContainer values = new PdfCosDictionaryContainer();
				values[PdfNames.Type] = PdfNames.ExtGState;
				values[PdfNames.CA] = new PdfCosNumber(this.Opacity);
				values[PdfNames.ca] = new PdfCosNumber(this.Opacity);

				PdfCosDictionary data = new PdfCosDictionary();
				data["/Opacity"] = values;

				// ExtGState
				files[PdfNames.ExtGState] = data;

				// The gs operator is written first, so the opacity also covers the border, the
				// fill and the text that follow.
				PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream, "/Opacity gs\r\n");
			}

			double[] team = this.DrawBorder(this.appearance, false);
			// The clip rectangle is inset by the border on each side. With width 100, height 50
			// and a border of 1, the clip is at (1,1) with size 98 x 48.
			ContentStreamWriter.DrawRectangle(this.appearance.Graphics.ContentStream.InternalStream, team[0], team[1], width - team[0] - team[2], height - team[1] - team[3], 0d);
			ContentStreamWriter.ClipNonZero(this.appearance.Graphics.ContentStream.InternalStream);

			// fill color bounding
			PdfColor rect = this.InteriorColor;
			// The fill is painted after the border and the clip, so it only covers the area inside
			// the border.
			if (rect != null)
			{
				this.FillInterior(this.appearance, rect);
			}
			
			// When there is no Font, the appearance keeps its border and fill but gets no text.
			// The stream is still closed on this path.
			if (this.Font == null)
			{
				this.appearance.Graphics.CompressAndClose();
				return;
			}

			// resource
			PdfCosDictionary productionCode = this.AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
			if (productionCode == null)
			{
				productionCode = new PdfCosDictionary();
				this.AnnotationDictionary[PdfNames.DR] = productionCode;
			}

			PdfCosDictionary fonts = new PdfCosDictionary();
			// The font dictionary in DR is replaced rather than merged, so DR only ever holds the
			// current Font.
			productionCode[PdfNames.Font] = fonts;

			fonts[this.Font.ResourceName] = this.Font.FontDictionary;
			
			// DA is built from Font, but the text is drawn with the possibly different eventData.
			// So DA can name a different font resource than the one drawn.
			string da = this.FormatDefaultAppearance(this.Font, this.TextColor);
			this.AnnotationDictionary[PdfNames.DA] = new PdfCosString(da);

			string contents = this.Contents ?? string.Empty;
			
			// resource
			PdfFont eventData = this.appearanceFont;
			if (eventData == null)
			{
				eventData = this.Font;
				PdfTrueTypeFont client = eventData as PdfTrueTypeFont;
				if (client != null)
				{
					bool result = false;
					for (int i = 0; i < contents.Length; i++)
					{
						// Any character above 255 cannot come from a single-byte encoding, so the
						// font is switched to the copy made by CloneDrive.
						if (contents[i] > 255)
						{
							result = true;
							break;
						}
					}

					// The TrueType font is replaced by its CloneDrive copy when the text has wide
					// characters or when FontEncoding.SortTextFile rejects the text.
					if (result || !client.FontEncoding.SortTextFile(contents))
					{
						eventData = client.CloneDrive();
					}

					// MarkUsedCharacters receives the whole text before any line is encoded. Only a
					// TrueType Font reaches this call, and a standard Font skips it.
					eventData.MarkUsedCharacters(contents);
				}
			}
			else
			{
				// An AppearanceFont set by the caller is used exactly as given. It is never
				// replaced by a CloneDrive copy.
				eventData.MarkUsedCharacters(contents);
			}

			PdfCosDictionary dictionary = files[PdfNames.Font] as PdfCosDictionary;
			if (dictionary == null)
			{
				dictionary = new PdfCosDictionary();
				files[PdfNames.Font] = dictionary;
			}

			// The font actually used to draw, which may be the copy, goes under its own resource
			// name. That name must match the Tf that follows.
			dictionary[eventData.ResourceName] = eventData.FontDictionary;
			
			PdfTokenWriter.Write(this.appearance.Graphics.ContentStream.InternalStream, "/Tx BMC\nBT\n");

			// TF
			string fontString = this.FormatDefaultAppearance(eventData, this.TextColor);
			PdfTokenWriter.Write(this.appearance.Graphics.ContentStream.InternalStream, fontString);
			PdfTokenWriter.Write(this.appearance.Graphics.ContentStream.InternalStream, "\n");

			// TL
			List<string> lines = null;
			// offsetY is a line-spacing factor, so each following line starts 1.2 font sizes below
			// the one before it.
			double offsetX = 0, offsetY = 1.2f;
			
			// TD TJ (for each line)
			PdfStringLayoutOptions options = new PdfStringLayoutOptions();
			options.Width = width;
			lines = TextLayoutHelper.BreakLines(contents, eventData, options);
			// The first baseline sits one font size below the top of the box. For height 50 and
			// size 12 that is 38. If the font is taller than the box, the baseline falls back to
			// 1.
			offsetX = height - eventData.Size;
			if (offsetX < 0)
			{
				offsetX = 1;
			}

			double offsetYFirst = offsetX;
			double xPrev = 0;

			for (int i = 0; i < lines.Count; i++)
			{
				// Td moves relative to the start of the previous line. Subtracting xPrev makes the
				// first line move by the full inset and every later line move 0 horizontally. The
				// inset is twice the border width, with a minimum of 2.
				offsetX = Math.Max(team[0] * 2, 2d);
				PdfTokenWriter.WriteNumbers((Stream)this.appearance.Graphics.ContentStream.InternalStream, new double[] { offsetX - xPrev, offsetYFirst });

				PdfTokenWriter.Write(this.appearance.Graphics.ContentStream.InternalStream, "Td\n");
				byte[] text = eventData.EncodeText(lines[i].TrimEnd(new char[] { '\r', '\n' }), false);
				this.appearance.Graphics.ContentStream.InternalStream.Write(text, 0, text.Length);
				PdfTokenWriter.Write(this.appearance.Graphics.ContentStream.InternalStream, " Tj\n");
				xPrev = offsetX;
				// After the first line, every move is only downward, by Size * 1.2. With size 12
				// that is -14.4.
				offsetYFirst = -eventData.Size * offsetY;
			}

			PdfTokenWriter.Write(this.appearance.Graphics.ContentStream.InternalStream, "ET\nEMC\n");
			this.appearance.Graphics.CompressAndClose();
		}

		/// <summary>
		/// Draws the annotation border and returns the space it takes on each side.
		/// </summary>
		/// <param name="token">Appearance to draw on.</param>
		/// <param name="value">Not used.</param>
		/// <returns>
		/// Left, top, right and bottom insets.
		/// </returns>
		private double[] DrawBorder(PdfAnnotationAppearance token, bool value)
		{
			PdfColor borderColor = this.BorderColor;
			double borderWidth = this.BorderWidth;
			double left = 0, top = 0, right = 0, bottom = 0;
			// A null border colour or a width of 0 draws nothing and leaves all insets at 0.
			if (borderColor != null && borderWidth > 0)
			{
				double width = token.Width;
				double height = token.Height;
				// The stroke path sits half a border width inside each edge, so the whole line
				// stays inside the box.
				ContentStreamWriter.MoveTo(token.Graphics.ContentStream.InternalStream, borderWidth / 2, borderWidth / 2);
				ContentStreamWriter.LineTo(token.Graphics.ContentStream.InternalStream, width - borderWidth / 2, borderWidth / 2);
				ContentStreamWriter.LineTo(token.Graphics.ContentStream.InternalStream, width - borderWidth / 2, height - borderWidth / 2);
				ContentStreamWriter.LineTo(token.Graphics.ContentStream.InternalStream, borderWidth / 2, height - borderWidth / 2);
				ContentStreamWriter.ClosePath(token.Graphics.ContentStream.InternalStream);
				ContentStreamWriter.SetStrokeColorSpace(token.Graphics.ContentStream.InternalStream, borderColor.ColorSpace.FreePlugin);
				// doubleBuffer is shared by the border and the fill, and each call reads only the
				// number of components just written.
				int colorComponents = borderColor.GetComponents(doubleBuffer, 0);
				ContentStreamWriter.SetStrokeColor(token.Graphics.ContentStream.InternalStream, borderColor.ColorSpace, doubleBuffer, 0, colorComponents);
				ContentStreamWriter.SetLineWidth(token.Graphics.ContentStream.InternalStream, borderWidth);
				ContentStreamWriter.Stroke(token.Graphics.ContentStream.InternalStream);
				left = right = top = bottom = borderWidth;
			}

			return new double[] { left, top, right, bottom };
		}

		/// <summary>
		/// Fills the appearance area with the interior color.
		/// </summary>
		/// <param name="token">Appearance to draw on.</param>
		/// <param name="color">The color.</param>
		private void FillInterior(PdfAnnotationAppearance token, PdfColor color)
		{
			double width = token.Width, height = token.Height;

			ContentStreamWriter.MoveTo(token.Graphics.ContentStream.InternalStream, 0.0d, 0.0d);
			ContentStreamWriter.LineTo(token.Graphics.ContentStream.InternalStream, width, 0.0d);
			ContentStreamWriter.LineTo(token.Graphics.ContentStream.InternalStream, width, height);
			ContentStreamWriter.LineTo(token.Graphics.ContentStream.InternalStream, 0.0d, height);
			ContentStreamWriter.ClosePath(token.Graphics.ContentStream.InternalStream);
			ContentStreamWriter.SetFillColorSpace(token.Graphics.ContentStream.InternalStream, color.ColorSpace.FreePlugin);
			int colorComponents = color.GetComponents(doubleBuffer, 0);
			ContentStreamWriter.SetFillColor(token.Graphics.ContentStream.InternalStream, color.ColorSpace, doubleBuffer, 0, colorComponents);
			ContentStreamWriter.Fill(token.Graphics.ContentStream.InternalStream);
		}
	}
}
