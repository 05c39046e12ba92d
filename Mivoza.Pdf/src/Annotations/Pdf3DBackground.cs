/*
 * Wraps a 3D background dictionary that holds a fill colour and an extend flag. The parameterless
 * constructor builds a white DeviceRGB background with extension off. The internal constructor
 * adopts an existing dictionary, which DisconnectSelection also exposes. Colours are stored as
 * three numbers from 0 to 1 and converted to and from byte components from 0 to 255.
 */
namespace Mivoza.Pdf.Annotations
{
  /// <summary>Represents the background of a 3D annotation.</summary>
  public class Pdf3DBackground
  {
    private Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary;

    public Pdf3DBackground()
    {
      this.dictionary = (Mivoza.Pdf.Core.Cos.PdfCosDictionary) new Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer();
      this.dictionary[Mivoza.Pdf.Core.PdfNames.Subtype] = (Mivoza.Pdf.Core.Cos.PdfCosObject) Mivoza.Pdf.Core.PdfNames.SC;
      this.dictionary[Mivoza.Pdf.Core.PdfNames.Type] = (Mivoza.Pdf.Core.Cos.PdfCosObject) Mivoza.Pdf.Core.PdfNames._3DBG;
      this.dictionary[Mivoza.Pdf.Core.PdfNames.CS] = (Mivoza.Pdf.Core.Cos.PdfCosObject) Mivoza.Pdf.Core.PdfNames.DeviceRGB;
      this.dictionary[Mivoza.Pdf.Core.PdfNames.EA] = (Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosBoolean(false);
      // Three components of 1.0 read back through Color as 255, 255, 255, which is white.
      Mivoza.Pdf.Core.Cos.PdfCosArray color = new Mivoza.Pdf.Core.Cos.PdfCosArray(new double[3]
      {
        1.0,
        1.0,
        1.0
      });
      this.dictionary[Mivoza.Pdf.Core.PdfNames.C] = (Mivoza.Pdf.Core.Cos.PdfCosObject) color;
    }

    internal Pdf3DBackground(Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary)
    {
      this.dictionary = dictionary;
    }

    internal Mivoza.Pdf.Core.Cos.PdfCosDictionary DisconnectSelection
    {
      get
      {
        return this.dictionary;
      }
      set
      {
        this.dictionary = value;
      }
    }

    /// <summary>Gets or sets the renering background color of the 3D annotation.</summary>
    public Mivoza.Pdf.Graphics.PdfRgbColor Color
    {
      get
      {
        Mivoza.Pdf.Graphics.PdfRgbColor color = (Mivoza.Pdf.Graphics.PdfRgbColor) null;
        Mivoza.Pdf.Core.Cos.PdfCosArray array = this.dictionary[Mivoza.Pdf.Core.PdfNames.C] as Mivoza.Pdf.Core.Cos.PdfCosArray;
        // Only an array of exactly three elements converts. A missing /C, another type or another
        // length returns null.
        if (array != null && array.Length == 3)
        {
          // Adding 0.5 before the byte cast rounds to the nearest integer: 0.5 gives 127.5 + 0.5 =
          // 128.
          byte red = (byte) (array.GetElementAsNumber(0) * (double) byte.MaxValue + 0.5);
          byte green = (byte) (array.GetElementAsNumber(1) * (double) byte.MaxValue + 0.5);
          byte blue = (byte) (array.GetElementAsNumber(2) * (double) byte.MaxValue + 0.5);
          color = new Mivoza.Pdf.Graphics.PdfRgbColor(red, green, blue);
        }
        return color;
      }
      set
      {
        if (value != null)
        {
          Mivoza.Pdf.Core.Cos.PdfCosArray array = new Mivoza.Pdf.Core.Cos.PdfCosArray();
          // Each component is divided by 255, so 128 is stored as about 0.502, which the getter
          // rounds back to 128.
          array.Add((Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosNumber((double) value.R / (double) byte.MaxValue));
          array.Add((Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosNumber((double) value.G / (double) byte.MaxValue));
          array.Add((Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosNumber((double) value.B / (double) byte.MaxValue));
          this.dictionary[Mivoza.Pdf.Core.PdfNames.C] = (Mivoza.Pdf.Core.Cos.PdfCosObject) array;
        }
        else
          this.dictionary[Mivoza.Pdf.Core.PdfNames.C] = (Mivoza.Pdf.Core.Cos.PdfCosObject) null;
      }
    }

    /// <summary>Gets or sets whether to extend the color to the entire context in which the 3D annotation is placed.</summary>
    public bool Extend
    {
      get
      {
        // A missing /EA reads as false, the same value the constructor writes.
        return this.dictionary.GetKeyValueAsBool("/EA", false);
      }
      set
      {
        this.dictionary[Mivoza.Pdf.Core.PdfNames.EA] = (Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosBoolean(value);
      }
    }
  }
}
