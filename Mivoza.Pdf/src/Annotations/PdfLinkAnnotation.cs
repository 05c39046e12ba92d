/*
 * Models a link annotation. Its action and destination are held in fields that mirror the /A and
 * /Dest entries of the annotation dictionary. The parsing constructor fills them from an existing
 * dictionary, and the Action and Destination setters keep the two mutually exclusive by clearing
 * the other field and entry. Highlight style, border color and border width read and write the
 * dictionary directly. Changing border color, border width or the rectangle calls
 * RebuildAppearance, which regenerates a Flate-compressed form XObject and installs it as the
 * normal appearance under /AP.
 */
using System;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents the PDF link annotation.
	/// Link annotations represent either hypertext links to destinations elsewhere in the document
	/// or actions to be performed.
	/// @exclude
	/// </summary>
	public class PdfLinkAnnotation : PdfAnnotation
	{
		/// <summary>
		/// Cached copy of the action behind /A, kept in step with the dictionary by the Action
		/// setter so the getter needs no reparse.
		/// </summary>
		private PdfAction action;
		private PdfDestination destination;

		/// <summary>
		/// Creates new instance of PdfLinkAnnotation object.
		/// </summary>
		public PdfLinkAnnotation()
		{
			// A new link defaults to invert highlighting and a 1x1 rectangle at the origin; this
			// constructor does not call RebuildAppearance itself.
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Link;
			AnnotationDictionary[PdfNames.H] = PdfNames.I;
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			annotationType = PdfAnnotationType.Link;
		}

		internal PdfLinkAnnotation(PdfCosDictionary variableToken)
			: base(variableToken)
		{
			// /A is used only when it is a dictionary; any other value leaves the action null.
			PdfCosDictionary CosActionDictionary = AnnotationDictionary[PdfNames.A] as PdfCosDictionary;
			if (CosActionDictionary != null)
			{
				action = PdfAction.CreateAction(CosActionDictionary);
			}
			// A parsed dictionary may carry both /A and /Dest, and then both fields are filled,
			// since only the setters enforce exclusivity.
			PdfCosArray CosDestArray = AnnotationDictionary[PdfNames.Dest] as PdfCosArray;
			if (CosDestArray != null)
			{
				// A number as the first array element means the destination targets a page by
				// index; anything else there is treated as a direct page reference.
				if (CosDestArray[0] is PdfCosNumber)
				{
					destination = new PdfPageNumberDestination(CosDestArray);
				}
				else
				{
					destination = new PdfPageDirectDestination(CosDestArray);
				}
			}
			else
			{
				// A string or name under /Dest becomes a named destination; if /Dest is none of
				// array, string or name, the destination stays null.
				PdfCosString cosString = AnnotationDictionary[PdfNames.Dest] as PdfCosString;
				if (cosString != null)
				{
					destination = new PdfNamedDestination();
					((PdfNamedDestination)destination).NameObject = cosString;
				}
				else
				{
					PdfCosName cosName = AnnotationDictionary[PdfNames.Dest] as PdfCosName;
					if (cosName != null)
					{
						destination = new PdfNamedDestination();
						((PdfNamedDestination)destination).NameObject = cosName;
					}
				}
			}
			annotationType = PdfAnnotationType.Link;
		}

		/// <summary>
		/// Gets and sets annotation action. If annotation contains destination, Destination will be set to null.
		/// </summary>
		public PdfAction Action
		{
			get
			{
				return action;
			}
			set
			{
				// Reassigning the same instance does nothing, so an existing /Dest is not cleared
				// needlessly.
				if (action != value)
				{
					action = value;
					// A non-null action removes any destination so the link has a single target,
					// while setting null clears only /A and leaves an existing destination
					// untouched.
					if (action != null)
					{
						AnnotationDictionary[PdfNames.A] = action.CosAction;
						AnnotationDictionary[PdfNames.Dest] = null;
						destination = null;
					}
					else
					{
						AnnotationDictionary[PdfNames.A] = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets and sets annotation destination. If annotation contains action, Action will be set to null.
		/// </summary>
		public PdfDestination Destination
		{
			get
			{
				return destination;
			}
			set
			{
				if (destination != value)
				{
					destination = value;
					// Setting null clears only /Dest; a non-null destination writes its array and
					// drops any action.
					if (destination == null)
					{
						AnnotationDictionary[PdfNames.Dest] = null;
					}
					else
					{
						AnnotationDictionary[PdfNames.Dest] = destination.DestinationArray;
						AnnotationDictionary[PdfNames.A] = null;
						action = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets and sets highlight style.
		/// </summary>
		public PdfLinkAnnotationHighlightStyle HighlightStyle
		{
			get
			{
				PdfLinkAnnotationHighlightStyle result = PdfLinkAnnotationHighlightStyle.None;
				// Only /I, /O and /P are recognized, so a missing /H or any other value reads as
				// None.
				string val = AnnotationDictionary.GetKeyValueAsString("/H", "");
				switch (val)
				{
					case "/I":
						result = PdfLinkAnnotationHighlightStyle.Invert;
						break;
					case "/O":
						result = PdfLinkAnnotationHighlightStyle.Outline;
						break;
					case "/P":
						result = PdfLinkAnnotationHighlightStyle.Push;
						break;
				}
				return result;
			}
			set
			{
				// The name is the first letter of the enum name, so Outline gives /O, Push /P,
				// Invert /I and None /N.
				AnnotationDictionary[PdfNames.H] = new PdfCosName("/" + value.ToString().Substring(0, 1));
			}
		}

		/// <summary>
		/// Gets and sets the color used for the border of link annotation. 
		/// To remove the border, set this property to null.
		/// </summary>
		public PdfColor BorderColor
		{
			get
			{
				PdfColor result = null;
				PdfCosArray CosBorderColorArray = AnnotationDictionary[PdfNames.C] as PdfCosArray;
				if (CosBorderColorArray != null)
				{
					// The component count picks the color space: 1 gray, 3 RGB, 4 CMYK; any other
					// length yields null. RGB components are rounded to bytes, e.g. 0.5 gives
					// 255*0.5+0.5 = 128.
					double[] array = CosBorderColorArray.ToDoubleArray();
					switch (array.Length)
					{
						case 1:
							result = new PdfGrayColor(array[0]);
							break;
						case 3:
							result = new PdfRgbColor((byte)(255 * array[0] + 0.5), (byte)(255 * array[1] + 0.5), (byte)(255 * array[2] + 0.5));
							break;
						case 4:
							result = new PdfCmykColor(array[0], array[1], array[2], array[3]);
							break;
					}
				}
				return result;
			}
			set
			{
				if (value != null)
				{
					// Other color spaces are rejected because the getter can rebuild a color only
					// from 1, 3 or 4 components.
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
					double[] array = value.Components;
					PdfCosArray CosBorderColorArray = new PdfCosArray(array);
					AnnotationDictionary[PdfNames.C] = CosBorderColorArray;
				}
				else
				{
					AnnotationDictionary[PdfNames.C] = null;
				}
				// The appearance is rebuilt even when the color is removed, so the drawn border
				// disappears too.
				RebuildAppearance();
			}
		}

		/// <summary>
		/// Gets and sets the width in user space units of the border of link annotation.
		/// </summary>
		public double BorderWidth
		{
			get
			{
				// Without a /BS dictionary the width reads as 1, but RebuildAppearance draws no border in
				// that case unless /Border gives a width.
				double result = 1;
				PdfCosDictionary CosBorderStyleDictionary = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
				if (CosBorderStyleDictionary != null)
				{
					result = CosBorderStyleDictionary.GetKeyValueAsNumber("/W", 1);
				}
				return result;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("BorderWidth");
				}
				// Comparing against the current width means that setting 1 with no /BS present
				// writes nothing, because the getter already reports 1.
				if (value != BorderWidth)
				{
					PdfCosDictionary CosBorderStyleDictionary = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
					if (CosBorderStyleDictionary == null)
					{
						CosBorderStyleDictionary = new PdfCosDictionary();
						AnnotationDictionary[PdfNames.BS] = CosBorderStyleDictionary;
						// A newly created border style dictionary gets solid style (/S).
						CosBorderStyleDictionary[PdfNames.S] = PdfNames.S;
					}
					CosBorderStyleDictionary[PdfNames.W] = new PdfCosNumber(value);
					RebuildAppearance();
				}
			}
		}

		/// <exclude />
		internal override PdfStandardRectangle Rectangle
		{
			get
			{
				return base.Rectangle;
			}
			set
			{
				base.Rectangle = value;
				// The appearance bounding box depends on the rectangle size, so it is regenerated
				// on every change.
				RebuildAppearance();
			}
		}

		/// <exclude />
		internal override void RebuildAppearance()
		{
			PdfCosStream CosAppearanceStream = new PdfCosStream();
			CosAppearanceStream[PdfNames.Type] = PdfNames.XObject;
			CosAppearanceStream[PdfNames.Subtype] = PdfNames.Form;
			CosAppearanceStream[PdfNames.FormType] = new PdfCosNumber(1);
			PdfCosArray ProcSetArray = new PdfCosArray();
			ProcSetArray.Add(PdfNames.PDF);
			PdfCosDictionary ResourcesDictionary = new PdfCosDictionary();
			ResourcesDictionary[PdfNames.ProcSet] = ProcSetArray;
			CosAppearanceStream[PdfNames.Resources] = ResourcesDictionary;
			PdfStandardRectangle rect = Rectangle;
			double width = rect.Width;
			double height = rect.Height;
			int rotation = Rotation;
			// For quarter turns the box swaps width and height, e.g. a 100x20 rectangle at
			// rotation 90 gets a 20x100 BBox, and the matrix from PageRotationMatrix maps it back
			// onto the rectangle.
			if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
			{
				width = rect.Height;
				height = rect.Width;
			}
			double[] BBox = new double[] { 0, 0, width, height };
			CosAppearanceStream[PdfNames.BBox] = new PdfCosArray(BBox);
			double[] matrixArray = ContentStreamWriter.PageRotationMatrix(BBox, rotation);
			CosAppearanceStream[PdfNames.Matrix] = new PdfCosArray(matrixArray);
			CosAppearanceStream.InternalStream = new PdfBlockStream();
			// The width comes from /BS when present, otherwise from the third element of a /Border
			// array; with neither, the width stays 0 and nothing is stroked.
			double border = 0;
			if (AnnotationDictionary[PdfNames.BS] != null)
			{
				border = BorderWidth;
			}
			else
			{
				PdfCosArray CosBorderArray = AnnotationDictionary[PdfNames.Border] as PdfCosArray;
				if (CosBorderArray != null)
				{
					if (CosBorderArray.Length >= 3)
					{
						border = CosBorderArray.GetElementAsNumber(2);
					}
				}
			}
			if (BorderColor != null && border > 0)
			{
				// The color components go into the inherited doubleBuffer, and the returned color
				// space index selects how WriteColor emits them.
				int colorSpaceIndex = BorderColor.GetComponents(doubleBuffer, 0);
				PdfTokenWriter.WriteColor(CosAppearanceStream.InternalStream, doubleBuffer, 0, colorSpaceIndex,
							    true);
				PdfTokenWriter.WriteNumbers(CosAppearanceStream.InternalStream, new double[] { border });
				PdfTokenWriter.Write(CosAppearanceStream.InternalStream, "w\n");
				// The rectangle is inset by half the line width so the stroke stays inside the
				// BBox, e.g. width 2 on 100x20 writes 1 1 98 18 re.
				PdfTokenWriter.WriteNumbers(CosAppearanceStream.InternalStream,
							  new double[] { border / 2, border / 2, width - border, height - border });
				PdfTokenWriter.Write(CosAppearanceStream.InternalStream, "re S\n");
			}
			// Compression runs only after all content is written, and /Filter records it so
			// readers inflate the stream.
			CosAppearanceStream.InternalStream = PdfStreamFilters.Compress(CosAppearanceStream.InternalStream);
			CosAppearanceStream[PdfNames.Filter] = PdfNames.FlateDecode;
			PdfCosDictionary CosAppearanceDictionary = new PdfCosDictionary();
			CosAppearanceDictionary[PdfNames.N] = CosAppearanceStream;
			AnnotationDictionary[PdfNames.AP] = CosAppearanceDictionary;
			// The new stream replaces both the /AP entry and the cached appearance object.
			appearance = new PdfAnnotationAppearance(CosAppearanceStream);
		}
	}
}
