using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Actions;

namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents the lab color space utility class.
  /// </summary>
  public class PdfLabColorSpace : PdfColorSpace
  {
    /// <summary>
    /// Wraps an existing array as is. Nothing is added, so the array is expected to already hold
    /// the name and a dictionary at index 1.
    /// </summary>
    internal PdfLabColorSpace(PdfCosArray cosArray)
      : base(cosArray)
    {
      type = PdfColorSpaceType.Lab;
    }

    /// <summary>
    /// Initializes new instance of the PdfLabColorSpace class.
    /// </summary>
    public PdfLabColorSpace()
      : base(new PdfCosArray())
    {
      SearchSymbol.Add(PdfNames.Lab);
      // The parameter dictionary must sit at index 1. Every property getter and setter reads
      // SearchSymbol[1], and the WhitePoint assignment below needs it to exist.
      SearchSymbol.Add(new PdfCosDictionary());
      WhitePoint = new double[]{ 0.9505, 1.0, 1.089 };
      type = PdfColorSpaceType.Lab;
    }

    internal PdfCosArray SearchSymbol
    {
      get
      {
        return ViewAssistant as PdfCosArray;
      }
    }

    /// <summary>
    /// Array of three numbers [XW YW ZW] specifying the tristimulus value,
    /// in the CIE 1931 XYZ space, of the diffuse white point.
    /// Default value: [0.9505 1.0 1.089], the white point of CIE standard illuminant D65.
    /// </summary>
    public double[] WhitePoint
    {
      get
      {
        double[] result = null;
        PdfCosArray value = (SearchSymbol[1] as PdfCosDictionary)[PdfNames.WhitePoint] as PdfCosArray;

        if (value != null)
        {
          // Returns a new double array built from the stored entry, or null when the key is
          // absent.
          result = value.ToDoubleArray();
        }

        return result;
      }
      set
      {
        // WhitePoint is required, so null is rejected here. BlackPoint and Range instead accept
        // null and remove their entry.
        if (value == null || value.Length != 3)
        {
          throw new ArgumentOutOfRangeException("WhitePoint", "WhitePoint array must have 3 elements.");
        }

        (SearchSymbol[1] as PdfCosDictionary)[PdfNames.WhitePoint] = new PdfCosArray(value);
      }
    }

    /// <summary>
    /// Array of three numbers [XB YB ZB] specifying the tristimulus value,
    /// in the CIE 1931 XYZ space, of the diffuse black point.
    /// Default value: [0.0 0.0 0.0].
    /// </summary>
    public double[] BlackPoint
    {
      get
      {
        double[] result = null;
        PdfCosArray value = (SearchSymbol[1] as PdfCosDictionary)[PdfNames.BlackPoint] as PdfCosArray;

        if (value != null)
        {
          result = value.ToDoubleArray();
        }

        return result;
      }
      set
      {
        if (value != null)
        {
          if (value.Length != 3)
          {
            throw new ArgumentOutOfRangeException("BlackPoint", "BlackPoint array must have 3 elements.");
          }
        }

        PdfCosDictionary dictionary = SearchSymbol[1] as PdfCosDictionary;
        if (value != null)
        {
          dictionary[PdfNames.BlackPoint] = new PdfCosArray(value);
        }
        else
        {
          // Assigning null clears the key, so the default black point applies.
          dictionary[PdfNames.BlackPoint] = null;
        }
      }
    }

    /// <summary>
    /// Range array of the form [min_a max_a min_b max_b] that shall specify the range of valid values for the a* component
    /// of the colour (in the range MIN to MAX) and the range for the b* component.
    /// Default value: [−100 100 −100 100].
    /// </summary>
    public double[] Range
    {
      get
      {
        double[] result = null;
        PdfCosArray value = (SearchSymbol[1] as PdfCosDictionary)[PdfNames.Range] as PdfCosArray;

        if (value != null)
        {
          result = value.ToDoubleArray();
        }

        return result;
      }
      set
      {
        if (value != null)
        {
          if (value.Length != 4)
          {
            throw new ArgumentOutOfRangeException("Range", "Range array must have 4 elements.");
          }
        }

        PdfCosDictionary dictionary = SearchSymbol[1] as PdfCosDictionary;
        if (value != null)
        {
          dictionary[PdfNames.Range] = new PdfCosArray(value);
        }
        else
        {
          // Assigning null clears the key, so the default range applies.
          dictionary[PdfNames.Range] = null;
        }
      }
    }

    /// <summary>
    /// Gets the number of colors components.
    /// </summary>
    public override int ColorComponentCount
    {
      get
      {
        return 3;
      }
    }

    internal override PdfColorSpaceType RemoveConfig
    {
      get
      {
        // Reports Rgb, matching the output of both conversion methods below.
        return PdfColorSpaceType.Rgb;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
    {
      double l = color[colorOffset];
      double a = color[colorOffset + 1];
      double b = color[colorOffset + 2];

      // L* alone sets Y. For L=100, a=0, b=0, fx=fy=fz=1, so x=y=z=1. Red comes to about
      // (3.240449−1.537136−0.498531)·0.830026 ≈ 1.0, which gives white at 255.
      double fy = (l + 16.0) / 116.0;
      double fx = fy + a / 500.0;
      double fz = fy - b / 200.0;

      // The inverse CIE f curve: cube above 6/29, linear below with slope 108/841 = 3·(6/29)².
      // Both branches give (6/29)³ ≈ 0.00889 at the threshold, so the curve stays continuous
      // there.
      double x = fx >= 6.0 / 29.0 ? fx * fx * fx : (108.0 / 841.0) * (fx - 4.0 / 29.0);
      double y = fy >= 6.0 / 29.0 ? fy * fy * fy : (108.0 / 841.0) * (fy - 4.0 / 29.0);
      double z = fz >= 6.0 / 29.0 ? fz * fz * fz : (108.0 / 841.0) * (fz - 4.0 / 29.0);

      // Each row of the XYZ-to-linear-RGB matrix is multiplied by a per-channel factor. This makes
      // the reference white land close to 1 in every channel.
      double red = (3.240449 * x - 1.537136 * y - 0.498531 * z) * 0.830026;
      double green = (-0.969265 * x + 1.876011 * y + 0.04155600070953369 * z) * 1.05452;
      double blue = (0.055643 * x - 0.204026 * y + 1.057229 * z) * 1.1003;

      // Values are clamped to [0,1] before the square root, so out-of-gamut colours saturate
      // instead of wrapping when cast to byte. The square root brightens midtones: 0.25 gives 0.5,
      // and 0.5·255+0.5 truncates to 128. The +0.5 rounds to the nearest byte.
      rgb[rgbOffset] = (byte)(Math.Sqrt(red < 0 ? 0 : red > 1 ? 1 : red) * 255 + 0.5);
      rgb[rgbOffset + 1] = (byte)(Math.Sqrt(green < 0 ? 0 : green > 1 ? 1 : green) * 255 + 0.5);
      rgb[rgbOffset + 2] = (byte)(Math.Sqrt(blue < 0 ? 0 : blue > 1 ? 1 : blue) * 255 + 0.5);
    }

    internal override void ResolveMemory(double[] color, int colorOffset, double[] rgb, int rgbOffset)
    {
      double l = color[colorOffset];
      double a = color[colorOffset + 1];
      double b = color[colorOffset + 2];

      double fy = (l + 16.0) / 116.0;
      double fx = fy + a / 500.0;
      double fz = fy - b / 200.0;

      double x = fx >= 6.0 / 29.0 ? fx * fx * fx : (108.0 / 841.0) * (fx - 4.0 / 29.0);
      double y = fy >= 6.0 / 29.0 ? fy * fy * fy : (108.0 / 841.0) * (fy - 4.0 / 29.0);
      double z = fz >= 6.0 / 29.0 ? fz * fz * fz : (108.0 / 841.0) * (fz - 4.0 / 29.0);

      double red = (3.240449 * x - 1.537136 * y - 0.498531 * z) * 0.830026;
      double green = (-0.969265 * x + 1.876011 * y + 0.04155600070953369 * z) * 1.05452;
      double blue = (0.055643 * x - 0.204026 * y + 1.057229 * z) * 1.1003;

      // Same maths as ConvertToRgb, but it keeps fractions from 0 to 1 with no byte scaling or
      // rounding.
      rgb[rgbOffset] = Math.Sqrt(red < 0 ? 0 : red > 1 ? 1 : red);
      rgb[rgbOffset + 1] = Math.Sqrt(green < 0 ? 0 : green > 1 ? 1 : green);
      rgb[rgbOffset + 2] = Math.Sqrt(blue < 0 ? 0 : blue > 1 ? 1 : blue);
    }

    internal override PdfColor CreateColor(double[] color)
    {
      // Takes the first three values as L*, a* and b*. Shorter arrays throw.
      return new PdfLabColor(this)
      {
        L = color[0],
        A = color[1],
        B = color[2]
      };
    }
  }
}
