/*
 * Builds and edits a PDF circle annotation whose ellipse fills the annotation rectangle. The
 * public constructor writes a circle subtype, a unit rectangle and a red RGB border into the
 * annotation dictionary, while the internal one wraps an existing dictionary. The colour and
 * border-width properties read and write the IC, C and BS entries directly, so the dictionary is
 * the only shared state. Each setter that stores a value, and the rectangle override, calls
 * RebuildAppearance. That method regenerates a compressed form XObject drawing the ellipse with
 * four Bézier arcs and stores it as the normal appearance.
 */
namespace Mivoza.Pdf.Annotations
{
  using System;

  using Mivoza.Pdf;
  using Mivoza.Pdf.Core;
  using Mivoza.Pdf.Core.Cos;
  using Mivoza.Pdf.Graphics;

  /// <summary>
  /// Represents annotation of type Circular.
  /// </summary>
  public class PdfCircleAnnotation : PdfMarkupAnnotation
  {
    /// <summary>
    /// Creates the instance of PdfCircleAnnotation object. 
    /// By default created rectangle with Border width of 1 point, edge color - red and interior color - transparent. 
    /// </summary>
    public PdfCircleAnnotation()
    {
      this.AnnotationDictionary[PdfNames.Subtype] = PdfNames.Circle;
      // Start with a 1x1 rectangle and an RGB red border; no IC entry is written, so the interior
      // stays unfilled until InteriorColor is set.
      this.AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[4] { 0, 0, 1, 1 });
      this.AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[3] { 1, 0, 0 });
      this.annotationType = PdfAnnotationType.Circle;
      // Build the appearance now so a new annotation has a normal appearance before any property
      // is set.
      this.RebuildAppearance();
    }

    /// <summary>
    /// Wraps a dictionary read from an existing document; the appearance is not rebuilt here, so
    /// any stored AP entry is kept as it is.
    /// </summary>
    internal PdfCircleAnnotation(PdfCosDictionary dictionary)
      : base(dictionary)
    {
      this.annotationType = PdfAnnotationType.Circle;
    }

    /// <summary>
    /// Gets or sets the color to display inside the circle or null if circle not filled.
    /// </summary>
    public PdfColor InteriorColor
    {
      get
      {
        PdfColor color = null;
        // The array length chooses the colour model: 1 is gray, 3 is RGB and 4 is CMYK; any other
        // length, or a missing or non-array IC entry, yields null.
        PdfCosArray colorArray = this.AnnotationDictionary[PdfNames.IC] as PdfCosArray;
        if (colorArray != null)
        {
          double[] components = colorArray.ToDoubleArray();
          switch (components.Length)
          {
            case 1:
              color = new PdfGrayColor(components[0]);
              break;

            case 3:
              // RGB components are scaled from 0..1 to bytes with rounding, for example 0.5 gives
              // 128.0, which casts to 128, and 1.0 gives 255.5, which truncates to 255.
              color = new PdfRgbColor(
                  (byte)(255d * components[0] + 0.5),
                  (byte)(255d * components[1] + 0.5),
                  (byte)(255d * components[2] + 0.5));
              break;

            case 4:
              color = new PdfCmykColor(components[0], components[1], components[2], components[3]);
              break;
          }
        }

        return color;
      }

      set
      {
        // The getter always builds a new colour object, so this check only skips the work when
        // both the stored colour and the value are null.
        if (!ReferenceEquals(this.InteriorColor, value))
        {
          if (value != null)
          {
            // Only gray, RGB and CMYK are written as a plain component array, so any other colour
            // space is rejected before the dictionary changes.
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

            double[] components = value.Components;
            this.AnnotationDictionary[PdfNames.IC] = new PdfCosArray(components);
          }
          else
          {
            // Clearing IC removes the fill; the rebuilt appearance then paints no interior.
            this.AnnotationDictionary[PdfNames.IC] = null;
          }

          this.RebuildAppearance();
        }
      }
    }

    /// <summary>
    /// Gets or sets the color of circle border.
    /// </summary>
    public PdfColor BorderColor
    {
      get
      {
        PdfColor color = null;
        // Decoded the same way as InteriorColor, but from the C entry.
        PdfCosArray colorArray = this.AnnotationDictionary[PdfNames.C] as PdfCosArray;
        if (colorArray != null)
        {
          double[] components = colorArray.ToDoubleArray();
          switch (components.Length)
          {
            case 1:
              color = new PdfGrayColor(components[0]);
              break;

            case 3:
              color = new PdfRgbColor(
                  (byte)(255d * components[0] + 0.5),
                  (byte)(255d * components[1] + 0.5),
                  (byte)(255d * components[2] + 0.5));
              break;

            case 4:
              color = new PdfCmykColor(components[0], components[1], components[2], components[3]);
              break;
          }
        }

        return color;
      }

      set
      {
        // Unlike InteriorColor, this setter has no equality check and rebuilds the appearance on
        // every assignment.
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

          double[] components = value.Components;
          this.AnnotationDictionary[PdfNames.C] = new PdfCosArray(components);
        }
        else
        {
          this.AnnotationDictionary[PdfNames.C] = null;
        }

        this.RebuildAppearance();
      }
    }

    /// <summary>
    /// Gets or sets the width of circle border in points.
    /// </summary>
    public double BorderWidth
    {
      get
      {
        // Width defaults to 1 point when there is no BS dictionary or it lacks a W number.
        double width = 1;
        PdfCosDictionary borderStyle = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
        if (borderStyle != null)
        {
          width = borderStyle.GetKeyValueAsNumber("/W", 1);
        }

        return width;
      }

      set
      {
        // Zero is allowed: the rebuilt appearance then writes no line width and no stroke.
        if (value < 0)
        {
          throw new ArgumentOutOfRangeException("BorderWidth");
        }

        // Skipping equal values avoids a needless appearance rebuild.
        if (value != this.BorderWidth)
        {
          PdfCosDictionary borderStyle = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
          if (borderStyle == null)
          {
            // A BS dictionary is created on first use, with its S style entry set, and then
            // receives the new W.
            borderStyle = new PdfCosDictionary();
            this.AnnotationDictionary[PdfNames.BS] = borderStyle;
            borderStyle[PdfNames.S] = PdfNames.S;
          }

          borderStyle[PdfNames.W] = new PdfCosNumber(value);
          this.RebuildAppearance();
        }
      }
    }

    internal override PdfStandardRectangle Rectangle
    {
      get
      {
        return base.Rectangle;
      }

      set
      {
        // The ellipse is sized from the rectangle, so the appearance is regenerated after each
        // change of position or size.
        base.Rectangle = value;
        this.RebuildAppearance();
      }
    }

    /// <summary>
    /// Rebuilds the normal appearance from the current rectangle, rotation, opacity, colours and
    /// border width, replacing the AP entry and the cached appearance object.
    /// </summary>
    internal override void RebuildAppearance()
    {
      PdfCosStream stream = new PdfCosStream();
      stream[PdfNames.Type] = PdfNames.XObject;
      stream[PdfNames.Subtype] = PdfNames.Form;
      stream[PdfNames.FormType] = new PdfCosNumber(1);
      PdfCosArray procSet = new PdfCosArray();
      procSet.Add(PdfNames.PDF);
      PdfCosDictionary resources = new PdfCosDictionary();
      resources[PdfNames.ProcSet] = procSet;
      string opacityOperator = string.Empty;
      // An ExtGState resource named Opacity is added only when opacity is at least 0 and below 1;
      // CA and ca set stroke and fill alpha, and the gs operator written first applies both to the
      // whole drawing.
      if (this.Opacity < 1)
      {
        if (this.Opacity >= 0)
        {
          PdfCosDictionaryContainer graphicsState = new PdfCosDictionaryContainer();
          graphicsState[PdfNames.Type] = PdfNames.ExtGState;
          graphicsState[PdfNames.CA] = new PdfCosNumber(this.Opacity);
          graphicsState[PdfNames.ca] = new PdfCosNumber(this.Opacity);
          PdfCosDictionary graphicsStates = new PdfCosDictionary();
          graphicsStates["/Opacity"] = graphicsState;
          resources[PdfNames.ExtGState] = graphicsStates;
          opacityOperator = "/Opacity gs\r\n";
        }
      }

      stream[PdfNames.Resources] = resources;
      PdfStandardRectangle rectangle = this.Rectangle;
      double width = rectangle.Width;
      double height = rectangle.Height;
      int rotation = this.Rotation;
      // For quarter-turn rotations the form box uses swapped sides, so the ellipse is drawn in
      // unrotated form space; the Matrix built from that box and the rotation is stored with the
      // form.
      if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
      {
        width = rectangle.Height;
        height = rectangle.Width;
      }

      double[] boundingBox = new double[4] { 0, 0, width, height };
      stream[PdfNames.BBox] = new PdfCosArray(boundingBox);
      double[] matrix = Mivoza.Pdf.NetStandard.ContentStreamWriter.PageRotationMatrix(boundingBox, rotation);
      stream[PdfNames.Matrix] = new PdfCosArray(matrix);
      stream.InternalStream = new PdfBlockStream();
      Mivoza.Pdf.NetStandard.PdfTokenWriter.Write(stream.InternalStream, opacityOperator);
      double borderWidth = this.BorderWidth;
      // The paint operator is picked by index: a drawn border adds 2 and an interior fill adds 1.
      // Both together give 3, which is B (fill and stroke); fill only gives f and stroke only
      // gives S. Neither writes no operator and leaves the path unpainted.
      string[] paintOperators = new string[4] { string.Empty, "f", "S", "B" };
      int paintOperatorIndex = 0;
      int strokeLength;
      if (this.BorderColor != null)
      {
        if (borderWidth > 0)
        {
          // GetComponents fills the shared doubleBuffer and returns how many components it wrote;
          // the buffer is written out at once, so the fill colour below can reuse it.
          strokeLength = this.BorderColor.GetComponents(this.doubleBuffer, 0);
          Mivoza.Pdf.NetStandard.PdfTokenWriter.WriteColor(stream.InternalStream, this.doubleBuffer, 0, strokeLength, true); // stroke
          paintOperatorIndex = 2;
        }
      }

      int fillLength;
      if (this.InteriorColor != null)
      {
        fillLength = this.InteriorColor.GetComponents(this.doubleBuffer, 0);
        Mivoza.Pdf.NetStandard.PdfTokenWriter.WriteColor(stream.InternalStream, this.doubleBuffer, 0, fillLength, false); // fill
        paintOperatorIndex++;
      }

      // The line width is emitted whenever it is positive, even if there is no border colour.
      if (borderWidth > 0)
      {
        Mivoza.Pdf.NetStandard.PdfTokenWriter.WriteNumbers(stream.InternalStream, new double[1] { borderWidth });
        Mivoza.Pdf.NetStandard.PdfTokenWriter.Write(stream.InternalStream, "w\n");
      }

      // Scales each radius to place the control points of the four Bézier arcs, each of which
      // approximates one quarter of the ellipse.
      double coefficientC = 0.55229997634887695;
      double centerX = width / 2;
      double centerY = height / 2;
      // Radii shrink by half the stroke width plus 1 point so the stroke stays inside the box. For
      // a 100x60 box with width 2, the centre is (50,30) and the radii are 48 and 28, so the
      // stroke's outer edge sits 1 point from each side.
      double radiusX = ((width - borderWidth) / 2) - 1;
      double radiusY = ((height - borderWidth) / 2) - 1;

      // The path starts at the rightmost point and runs counter-clockwise through top, left and
      // bottom, each c operator ending one quarter on an axis point.
      Mivoza.Pdf.NetStandard.PdfTokenWriter.WriteNumbers(stream.InternalStream, new double[2] { centerX + radiusX, centerY });
      Mivoza.Pdf.NetStandard.PdfTokenWriter.Write(stream.InternalStream, "m\n");

      Mivoza.Pdf.NetStandard.PdfTokenWriter.WriteNumbers(stream.InternalStream, new double[6] { centerX + radiusX, centerY + (radiusY * coefficientC), centerX + (radiusX * coefficientC), centerY + radiusY, centerX, centerY + radiusY });
      Mivoza.Pdf.NetStandard.PdfTokenWriter.Write(stream.InternalStream, "c\n");

      Mivoza.Pdf.NetStandard.PdfTokenWriter.WriteNumbers(stream.InternalStream, new double[6] { centerX - (radiusX * coefficientC), centerY + radiusY, centerX - radiusX, centerY + (radiusY * coefficientC), centerX - radiusX, centerY });
      Mivoza.Pdf.NetStandard.PdfTokenWriter.Write(stream.InternalStream, "c\n");

      Mivoza.Pdf.NetStandard.PdfTokenWriter.WriteNumbers(stream.InternalStream, new double[6] { centerX - radiusX, centerY - (radiusY * coefficientC), centerX - (radiusX * coefficientC), centerY - radiusY, centerX, centerY - radiusY });
      Mivoza.Pdf.NetStandard.PdfTokenWriter.Write(stream.InternalStream, "c\n");

      Mivoza.Pdf.NetStandard.PdfTokenWriter.WriteNumbers(stream.InternalStream, new double[6] { centerX + (radiusX * coefficientC), centerY - radiusY, centerX + radiusX, centerY - (radiusY * coefficientC), centerX + radiusX, centerY });
      Mivoza.Pdf.NetStandard.PdfTokenWriter.Write(stream.InternalStream, "c\n");
      Mivoza.Pdf.NetStandard.PdfTokenWriter.Write(stream.InternalStream, paintOperators[paintOperatorIndex] + "\n");
      // The content is compressed before the Filter entry is set, so the stream matches its
      // declared filter; the new dictionary holds only an N entry and replaces any earlier
      // appearance states.
      stream.InternalStream = Mivoza.Pdf.NetStandard.PdfStreamFilters.Compress(stream.InternalStream);
      stream[PdfNames.Filter] = PdfNames.FlateDecode;
      PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
      appearanceDictionary[PdfNames.N] = stream;
      this.AnnotationDictionary[PdfNames.AP] = appearanceDictionary;
      this.appearance = new PdfAnnotationAppearance(stream);
    }
  }
}
