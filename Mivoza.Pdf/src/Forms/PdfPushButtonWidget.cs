/*
 * Reads and writes a push-button widget's look in two places at once: fields that cache the
 * rollover appearance, down appearance, icon and icon size, and entries in the annotation's COS
 * dictionary (/AP with /R and /D, /MK with /CA, /I and /TP, plus /H and /Q). Setters update both.
 * The caption, icon, icon size, layout and align setters then call RebuildAppearance.
 * RebuildAppearance sizes a new normal appearance to the widget rectangle and has
 * GenerateApperanceStream draw the background, border, clip, icon and caption into it.
 * LoadAppearance fills the cached fields from a dictionary that already exists.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents PushButton field widget annotation.
	/// </summary>
	public class PdfPushButtonWidget : PdfFieldWidget
	{
		/// <summary>
		/// Wrappers for the /AP /R and /D streams. They are filled by the setters below or by
		/// LoadAppearance, and changing them does not trigger a rebuild.
		/// </summary>
		private PdfAnnotationAppearance mRolloverAppearance;
		private PdfAnnotationAppearance mDownAppearance;
		/// <summary>
		/// Wrapper for the /MK /I stream; drawing uses it only when mIconSize is positive in both
		/// dimensions.
		/// </summary>
		private PdfFormXObject mIcon;
		/// <summary>
		/// Taken from the icon's own dimensions when still unset or 0 x 0, or given through
		/// IconSize.
		/// </summary>
		private PdfSize mIconSize;

		/// <summary>
		/// Initializes a new instance of the PdfPushButtonWidget class.
		/// </summary>
		public PdfPushButtonWidget() : base()
		{
		}

		/// <summary>
		/// Wraps an existing widget dictionary; the cached appearance and icon fields stay null
		/// until LoadAppearance runs.
		/// </summary>
		internal PdfPushButtonWidget(PdfCosDictionary dictionary) : base(dictionary)
		{
		}

		/// <summary>
		/// Null when the owning field is not a PdfPushButtonField, because of the as cast.
		/// </summary>
		internal PdfPushButtonField FieldInternal
		{
			get
			{
				return Field as PdfPushButtonField;
			}
		}

		/// <summary>
		/// Gets or sets rollover appearance.
		/// </summary>
		public PdfAnnotationAppearance RolloverAppearance
		{
			get
			{
				return mRolloverAppearance;
			}

			set
			{
				// Reference comparison, so assigning the same object again writes nothing.
				if (mRolloverAppearance != value)
				{
					mRolloverAppearance = value;

					if (mRolloverAppearance != null)
					{
						// /AP is created on demand so a widget without appearances can take a
						// rollover stream.
						PdfCosDictionary apDict = CosDictionary[PdfNames.AP] as PdfCosDictionary;
						if (apDict == null)
						{
							apDict = new PdfCosDictionary();
							CosDictionary[PdfNames.AP] = apDict;
						}

						apDict[PdfNames.R] = mRolloverAppearance.ContentStreamContainer;
					}
					else
					{
						PdfCosDictionary apDict = CosDictionary[PdfNames.AP] as PdfCosDictionary;
						if (apDict != null)
						{
							// Null is assigned to /R; when /AP then has no entries left, /AP is
							// nulled as well so no empty dictionary remains.
							apDict[PdfNames.R] = null;

							if (apDict.Count == 0)
							{
								CosDictionary[PdfNames.AP] = null;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets down appearance.
		/// </summary>
		public PdfAnnotationAppearance DownAppearance
		{
			get
			{
				return mDownAppearance;
			}

			set
			{
				if (mDownAppearance != value)
				{
					mDownAppearance = value;

					if (mDownAppearance != null)
					{
						PdfCosDictionary apDict = CosDictionary[PdfNames.AP] as PdfCosDictionary;
						if (apDict == null)
						{
							apDict = new PdfCosDictionary();
							CosDictionary[PdfNames.AP] = apDict;
						}

						apDict[PdfNames.D] = mDownAppearance.ContentStreamContainer;
					}
					else
					{
						PdfCosDictionary apDict = CosDictionary[PdfNames.AP] as PdfCosDictionary;

						if (apDict != null)
						{
							apDict[PdfNames.D] = null;

							if (apDict.Count == 0)
							{
								CosDictionary[PdfNames.AP] = null;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets push button highlight mode.
		/// </summary>
		public PdfPushButtonHighlightMode HighlightMode
		{
			get
			{
				PdfPushButtonHighlightMode result = PdfPushButtonHighlightMode.None;

				string mode = null;
				// A missing /H reads as an empty string, and anything besides /I, /O and /P maps
				// to None.
				mode = CosDictionary.GetKeyValueAsString("/H", "");

				switch (mode)
				{
					case "/I":
						result = PdfPushButtonHighlightMode.Invert;
						break;

					case "/O":
						result = PdfPushButtonHighlightMode.Outline;
						break;

					case "/P":
						result = PdfPushButtonHighlightMode.Push;
						break;

					default:
						break;
				}

				return result;
			}

			set
			{
				// Writes a slash plus the first letter of the enum name, e.g. Invert gives /I,
				// Push gives /P and None gives /N. It always writes, with no change check.
				CosDictionary[PdfNames.H] = new PdfCosName("/" + value.ToString().Substring(0, 1));
			}
		}

		/// <summary>
		/// Gets or sets push button caption.
		/// </summary>
		public string Caption
		{
			get
			{
				string result = "";
				PdfCosDictionary mkDict = CosDictionary[PdfNames.MK] as PdfCosDictionary;
				if (mkDict != null)
				{
					// Empty string when /MK or its /CA entry is missing.
					result = mkDict.GetKeyValueAsString("/CA", "");
				}

				return result;
			}

			set
			{
				// A null or empty caption nulls /CA (and /MK if it ends up empty); either way the
				// appearance is rebuilt, even when nothing changed.
				if (!string.IsNullOrEmpty(value))
				{
					PdfCosDictionary mkDict = CosDictionary[PdfNames.MK] as PdfCosDictionary;
					if (mkDict == null)
					{
						mkDict = new PdfCosDictionary();
						CosDictionary[PdfNames.MK] = mkDict;
					}

					mkDict[PdfNames.CA] = new PdfCosString(value);
				}
				else
				{
					PdfCosDictionary mkDict = CosDictionary[PdfNames.MK] as PdfCosDictionary;
					if (mkDict != null)
					{
						mkDict[PdfNames.CA] = null;

						if (mkDict.Count == 0)
						{
							CosDictionary[PdfNames.MK] = null;
						}
					}
				}

				RebuildAppearance();
			}
		}

		/// <summary>
		/// Gets or sets button icon.
		/// </summary>
		public PdfFormXObject Icon
		{
			get
			{
				return mIcon;
			}

			set
			{
				if (mIcon != value)
				{
					mIcon = value;

					if (mIcon != null)
					{
						// Only a missing or 0 x 0 size is replaced, so a size set through IconSize
						// survives later icon changes.
						if (mIconSize == null || (mIconSize.Height == 0 && mIconSize.Width == 0))
						{
							mIconSize = new PdfSize(mIcon.Width, mIcon.Height);
						}

						PdfCosDictionary mkDictionary = CosDictionary[PdfNames.MK] as PdfCosDictionary;
						if (mkDictionary == null)
						{
							mkDictionary = new PdfCosDictionary();
							CosDictionary[PdfNames.MK] = mkDictionary;
						}

						mkDictionary[PdfNames.I] = value.ContentStreamContainer;
					}
					else
					{
						PdfCosDictionary mkDictionary = CosDictionary[PdfNames.MK] as PdfCosDictionary;
						if (mkDictionary != null)
						{
							mkDictionary[PdfNames.I] = null;

							if (mkDictionary.Count == 0)
							{
								CosDictionary[PdfNames.MK] = null;
							}
						}
					}

					RebuildAppearance();
				}
			}
		}

		/// <summary>
		/// Gets or sets button icon size.
		/// </summary>
		public PdfSize IconSize
		{
			get
			{
				return mIconSize;
			}

			set
			{
				if (mIconSize != value)
				{
					mIconSize = value;
					RebuildAppearance();
				}
			}
		}

		/// <summary>
		/// Gets or sets button icon layout.
		/// </summary>
		public PdfPushButtonIconLayout IconLayout
		{
			get
			{
				PdfPushButtonIconLayout result = PdfPushButtonIconLayout.NoIcon;
				PdfCosDictionary mkDictionary = CosDictionary[PdfNames.MK] as PdfCosDictionary;
				if (mkDictionary != null)
				{
					// The /TP integer is cast straight to the enum, with 0 used when /TP is
					// absent.
					result = (PdfPushButtonIconLayout)mkDictionary.GetKeyValueAsInt("/TP", 0);
				}

				return result;
			}

			set
			{
				// Compared with the stored value, so re-setting the same layout neither writes /TP
				// nor rebuilds.
				if (IconLayout != value)
				{
					PdfCosDictionary mkDictionary = CosDictionary[PdfNames.MK] as PdfCosDictionary;
					if (mkDictionary == null)
					{
						mkDictionary = new PdfCosDictionary();
						CosDictionary[PdfNames.MK] = mkDictionary;
					}

					mkDictionary[PdfNames.TP] = new PdfCosNumber((int)value);

					RebuildAppearance();
				}
			}
		}

		/// <summary>
		/// Gets or sets button text align.
		/// </summary>
		public PdfStringHorizontalAlign Align
		{
			get
			{
				// /Q defaults to 1 when absent.
				return (PdfStringHorizontalAlign)CosDictionary.GetKeyValueAsInt("/Q", 1);
			}

			set
			{
				if (value != Align)
				{
					CosDictionary[PdfNames.Q] = new PdfCosNumber((int)value);

					RebuildAppearance();
				}
			}
		}

		/// <summary>
		/// After the base load, rewraps /AP /N, /R and /D and the /MK /I icon. Entries that are not
		/// streams are skipped, leaving the earlier field values. Loading an icon resets mIconSize
		/// to the icon's own size.
		/// </summary>
		internal override void LoadAppearance()
		{
			base.LoadAppearance();

			PdfCosDictionary apDict = CosDictionary[PdfNames.AP] as PdfCosDictionary;
			if (apDict != null)
			{
				PdfCosStream apNStream = apDict[PdfNames.N] as PdfCosStream;
				if (apNStream != null)
				{
					appearance = new PdfAnnotationAppearance(apNStream);
				}

				PdfCosStream apRStream = apDict[PdfNames.R] as PdfCosStream;
				if (apRStream != null)
				{
					mRolloverAppearance = new PdfAnnotationAppearance(apRStream);
				}

				PdfCosStream apDStream = apDict[PdfNames.D] as PdfCosStream;
				if (apDStream != null)
				{
					mDownAppearance = new PdfAnnotationAppearance(apDStream);
				}
			}

			PdfCosDictionary mkDictionary = CosDictionary[PdfNames.MK] as PdfCosDictionary;
			if (mkDictionary != null)
			{
				PdfCosStream iconStream = mkDictionary[PdfNames.I] as PdfCosStream;
				if (iconStream != null)
				{
					mIcon = new PdfFormXObject(iconStream);
					mIconSize = new PdfSize(mIcon.Width, mIcon.Height);
				}
			}
		}

		internal override void RebuildAppearance()
		{	
			// A zero-area rectangle leaves the current appearance untouched.
			if (Rectangle.IsZeroArea)
			{
				return;
			}

			int rot = Rotation;

			double width = Rectangle.Width;
			double height = Rectangle.Height;

			// Quarter turns swap the box, e.g. a rectangle 20 wide and 100 tall at rotation 90
			// gives a 100 x 20 appearance laid out unrotated.
			if ((rot == 90) || (rot == 270) || (rot == -90) || (rot == -270))
			{
				double tmpWidth = width;
				width = height;
				height = tmpWidth;
			}

			NormalAppearance = new PdfAnnotationAppearance(width, height);
			NormalAppearance.Graphics.ClearContent();

			// The rotation matrix on the form stream turns the unrotated drawing to fit the
			// rectangle.
			var matrix = CreateRotationMatrix();
			appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;

			// Only the normal appearance is regenerated; passing /N keeps the border in its
			// unpressed form.
			GenerateApperanceStream(appearance, "/N");
		}

		/// <summary>
		/// as1 equal to /D asks DrawBorder for the pressed border. The returned insets come in the
		/// order left, bottom, right, top.
		/// </summary>
		private void GenerateApperanceStream(PdfAnnotationAppearance appearance, string as1)
		{
			double width = appearance.Width;
			double height = appearance.Height;

			DrawBackground(appearance);
			double[] borders = DrawBorder(appearance, as1 == "/D");

			double left = borders[0];
			double bottom = borders[1];
			double right = borders[2];
			double top = borders[3];

			// Clips to the area inside the border, e.g. a 100 x 20 box with 1-point insets clips
			// to 98 x 18 at (1, 1).
			ContentStreamWriter.DrawRectangle(appearance.Graphics.ContentStream.InternalStream, left, bottom, width - left - right, height - bottom - top, 0);
			ContentStreamWriter.ClipNonZero(appearance.Graphics.ContentStream.InternalStream);

			string caption = Caption;
			// With no font or no caption, no text object is written, and an icon that the layout
			// shows is centred in the box.
			if (Font == null || string.IsNullOrEmpty(caption))
			{
				// Without a caption, an icon is drawn only when it has a positive size and the
				// layout is not NoIcon.
				if ((mIcon != null) && (mIconSize.Width > 0) && (mIconSize.Height > 0) && (IconLayout != PdfPushButtonIconLayout.NoIcon))
				{
					appearance.Graphics.DrawFormXObject(mIcon, (appearance.Width - mIconSize.Width) / 2, (appearance.Height - mIconSize.Height) / 2, mIconSize.Width, mIconSize.Height);
				}

				appearance.Graphics.CompressAndClose();
				return;
			}

			// The caption is encoded with captionFont, while the positions below are measured with
			// Font's Ascent and GetTextWidth.
			PdfFont captionFont = appearanceFont != null ? appearanceFont : Font;
			captionFont.MarkUsedCharacters(caption);

			// register resources
			PdfCosDictionary resources = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			// /Resources and its /Font dictionary are created only when missing, so earlier
			// entries stay.
			if (resources == null)
			{
				resources = new PdfCosDictionary();
				appearance.ContentStreamContainer[PdfNames.Resources] = resources;
			}

			PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;
			if (fonts == null)
			{
				fonts = new PdfCosDictionary();
				resources[PdfNames.Font] = fonts;
			}

			// Keyed by the font's resource name, the name the text operators use to refer to it.
			fonts[captionFont.ResourceName] = captionFont.FontDictionary;

			// /ProcSet is replaced with this full list on each build.
			PdfCosArray procSet = new PdfCosArray();
			procSet.Add(PdfNames.PDF);
			procSet.Add(PdfNames.Text);
			procSet.Add(PdfNames.ImageC);
			procSet.Add(PdfNames.ImageB);
			procSet.Add(PdfNames.ImageI);
			resources[PdfNames.ProcSet] = procSet;

			// The string from GetDefaultAppearance is written inside this text object.
			PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream, "BT\n");

			string tc = GetDefaultAppearance(captionFont, TextColor);

			// A size of 0 becomes 10 and the string is rebuilt to carry it; the font object keeps
			// size 10 afterwards.
			if (captionFont.Size == 0)
			{
				captionFont.Size = 10;
				tc = GetDefaultAppearance(captionFont, TextColor);
			}

			PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream, tc + "\n");

			// Calculate start point
			double y = 0;

			// The caption is centred vertically on Font.Ascent; when the text is taller than the
			// box, y is clamped to 1.
			y = (height - Font.Ascent) / 2;
			// For example, a box 20 high with Ascent 8 gives y = 6.
			if (y < 0)
			{
				y = 1;
			}

			// This value stays only when Align matches none of the cases below; e.g. width 100,
			// left and bottom 1, text width 40 gives (100 - 3 - 3 - 40) / 2 = 27.
			double x = (width - (left + 2) - (bottom + 2) - Font.GetTextWidth(caption)) / 2;

			switch (Align)
			{
				case PdfStringHorizontalAlign.Left:
				case PdfStringHorizontalAlign.Justified:
					// A left inset of 1 gives x = 2; an inset of 3 gives 6.
					x = Math.Max(left * 2, 2);
					break;

				case PdfStringHorizontalAlign.Center:
					// Ignores the border, e.g. width 100 and text width 40 give x = 30.
					x = (width - Font.GetTextWidth(caption)) / 2;
					break;

				case PdfStringHorizontalAlign.Right:
					// Width 100, right inset 1 and text width 40 give x = 57.
					x = (width - (right + 2) - Font.GetTextWidth(caption));
					break;

				default:
					break;
			}

			// The icon is drawn before the text, so in IconOverlay the caption paints over it.
			// Some layouts move x or y set above.
			if ((mIcon != null) && (mIconSize.Width > 0) && (mIconSize.Height > 0))
			{
				switch (IconLayout)
				{
					case PdfPushButtonIconLayout.NoIcon:
						break;

					case PdfPushButtonIconLayout.IconTop:
						{
							// With height 60, Ascent 8 and a 20-high icon, iY = 16, so the icon
							// spans 16 to 36 and the baseline moves to 45.
							double iY = (height - Font.Ascent - mIconSize.Height) / 2;

							appearance.Graphics.DrawFormXObject(mIcon, (appearance.Width - mIconSize.Width) / 2, iY, mIconSize.Width, mIconSize.Height);
							y = iY + mIconSize.Height + Font.Ascent + 1;
						}

						break;

					case PdfPushButtonIconLayout.IconBottom:
						{
							// With the same numbers, iY = 16 + 8 + 1 = 25, so the icon spans 25 to
							// 45 and the baseline moves to 17.
							double iY = (height - Font.Ascent - mIconSize.Height) / 2 + Font.Ascent + 1;

							appearance.Graphics.DrawFormXObject(mIcon, (appearance.Width - mIconSize.Width) / 2, iY, mIconSize.Width, mIconSize.Height);
							y = iY - Font.Ascent;
						}

						break;

					case PdfPushButtonIconLayout.IconLeft:
						{
							double iY = (height - mIconSize.Height) / 2;

							// The icon sits on the text's side of x: Left puts it at x and pushes
							// the text past it plus 1 (x = 2 and icon width 20 give text at 23).
							// Center splits the shift, and Right places it before the text without
							// moving the text.
							switch (Align)
							{
								case PdfStringHorizontalAlign.Left:
								case PdfStringHorizontalAlign.Justified:
									appearance.Graphics.DrawFormXObject(mIcon, x, iY, mIconSize.Width, mIconSize.Height);
									x += mIconSize.Width + 1;
									break;

								case PdfStringHorizontalAlign.Center:
									appearance.Graphics.DrawFormXObject(mIcon, x - (mIconSize.Width / 2), iY, mIconSize.Width, mIconSize.Height);
									x += (mIconSize.Width / 2) + 1;
									break;

								case PdfStringHorizontalAlign.Right:
									appearance.Graphics.DrawFormXObject(mIcon, x - mIconSize.Width - 1, iY, mIconSize.Width, mIconSize.Height);
									break;

								default:
									break;
							}
						}

						break;

					case PdfPushButtonIconLayout.IconRight:
						{
							double iY = (height - mIconSize.Height) / 2;

							// The icon goes 1 point after the text's end. Center first moves the
							// text left by half the icon width, and Right by the full width, e.g.
							// x = 57 with a 20-wide icon becomes 37 and the icon lands at 37 + 40
							// + 1 = 78.
							switch (Align)
							{
								case PdfStringHorizontalAlign.Left:
								case PdfStringHorizontalAlign.Justified:
									appearance.Graphics.DrawFormXObject(mIcon, x + Font.GetTextWidth(caption) + 1, iY, mIconSize.Width, mIconSize.Height);
									break;

								case PdfStringHorizontalAlign.Center:
									x -= (mIconSize.Width / 2);
									appearance.Graphics.DrawFormXObject(mIcon, x + Font.GetTextWidth(caption) + 1, iY, mIconSize.Width, mIconSize.Height);
									break;

								case PdfStringHorizontalAlign.Right:
									x -= mIconSize.Width;
									appearance.Graphics.DrawFormXObject(mIcon, x + Font.GetTextWidth(caption) + 1, iY, mIconSize.Width, mIconSize.Height);
									break;

								default:
									break;
							}
						}

						break;

					// Both layouts centre the icon in the whole appearance; only IconOverlay adds
					// the caption afterwards.
					case PdfPushButtonIconLayout.IconOnly:
					case PdfPushButtonIconLayout.IconOverlay:
						appearance.Graphics.DrawFormXObject(mIcon, (appearance.Width - mIconSize.Width) / 2, (appearance.Height - mIconSize.Height) / 2, mIconSize.Width, mIconSize.Height);
						break;

					default:
						break;
				}
			}

			// IconOnly writes no caption.
			if (IconLayout != PdfPushButtonIconLayout.IconOnly)
			{
				PdfTokenWriter.WriteNumbers(appearance.Graphics.ContentStream.InternalStream, new double[] { x, y });
				PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream, "Td\n");

				// The encoded bytes are written as they are, as the operand of Tj.
				byte[] shBmp = captionFont.EncodeText(caption, false);
				appearance.Graphics.ContentStream.InternalStream.Write(shBmp, 0, shBmp.Length);

				PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream, " Tj\n");
				PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream, "ET\n");
			}

			// Finishes the stream; the early return above does the same for the caption-less case.
			appearance.Graphics.CompressAndClose();
		}
	}
}
