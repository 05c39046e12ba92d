/*
 * Wraps a 3D animation style dictionary and reads and writes its /Subtype, /PC and /TM entries
 * through the dictionary held in one field. The parameterless constructor fills a new container
 * with a type, a /None subtype and a time multiplier of 1.0. The internal constructor adopts an
 * existing dictionary, which DisconnectSelection also exposes and replaces.
 */
namespace Mivoza.Pdf.Annotations
{
  /// <summary>Represents 3DAnim entry of 3D annotaion.</summary>
  public class Pdf3DAnimation
  {
    private Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary;

    /// <summary>Creates a new instance of Pdf3DAnimation.</summary>
    public Pdf3DAnimation()
    {
      this.dictionary = (Mivoza.Pdf.Core.Cos.PdfCosDictionary) new Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer();
      this.dictionary[Mivoza.Pdf.Core.PdfNames.Type] = (Mivoza.Pdf.Core.Cos.PdfCosObject) Mivoza.Pdf.Core.PdfNames._3DAnimationStyle;
      this.dictionary[Mivoza.Pdf.Core.PdfNames.Subtype] = (Mivoza.Pdf.Core.Cos.PdfCosObject) Mivoza.Pdf.Core.PdfNames.None;
      this.dictionary[Mivoza.Pdf.Core.PdfNames.TM] = (Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosNumber(1.0);
    }

    internal Pdf3DAnimation(Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary)
    {
      this.dictionary = dictionary;
    }

    /// <summary>Gets underlaying Pdf dictionary.</summary>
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

    /// <summary>Gets or sets the animation style.</summary>
    public Pdf3DAnimationStyle Style
    {
      get
      {
        Pdf3DAnimationStyle style = Pdf3DAnimationStyle.None;
        // A missing /Subtype reads as /None. An unrecognised name also ends as None, because style
        // keeps its initial value.
        string name = this.dictionary.GetKeyValueAsString("/Subtype", "/None");
        if (name == "/None")
        {
          style = Pdf3DAnimationStyle.None;
        }
        else
        {
          if (name == "/Linear")
            return Pdf3DAnimationStyle.Linear;
          if (name == "/Oscillating")
            return Pdf3DAnimationStyle.Oscillating;
        }
        return style;
      }
      set
      {
        // The enum name gets a leading slash, so Linear is stored as /Linear, which the getter
        // maps back.
        this.dictionary[Mivoza.Pdf.Core.PdfNames.Subtype] = (Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosName("/" + value.ToString());
      }
    }

    /// <summary>Gets or sets the play count.</summary>
    public int PlayCount
    {
      get
      {
        return this.dictionary.GetKeyValueAsInt("/PC", 0);
      }
      set
      {
        // The count is stored as a PDF number, and a missing /PC reads as 0.
        this.dictionary[Mivoza.Pdf.Core.PdfNames.PC] = (Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosNumber((double) value);
      }
    }

    /// <summary>Gets or sets the time multiplier.</summary>
    public double TimeMultiplier
    {
      get
      {
        return this.dictionary.GetKeyValueAsNumber("/TM", 1.0);
      }
      set
      {
        // Zero and negative multipliers are replaced by 1.0, so setting -2 stores 1.0 while 0.5 is
        // kept.
        if (value <= 0.0)
          value = 1.0;
        this.dictionary[Mivoza.Pdf.Core.PdfNames.TM] = (Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosNumber(value);
      }
    }
  }
}
