/*
 * Wraps a 3D lighting scheme dictionary whose only handled entry is /Subtype. Style maps the
 * subtype name to a Pdf3DLightingStyle and writes the enum name back with a leading slash. The
 * parameterless constructor creates a plain PdfCosDictionary and sets the Artwork style. The
 * internal constructor adopts an existing dictionary, which DisconnectSelection also exposes.
 */
namespace Mivoza.Pdf.Annotations
{
  /// <summary>Encapsulates lighting structure of the 3D annotation.</summary>
  public class Pdf3DLightingScheme
  {
    private Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary;

    public Pdf3DLightingScheme()
    {
      this.dictionary = new Mivoza.Pdf.Core.Cos.PdfCosDictionary();
      this.Style = Pdf3DLightingStyle.Artwork;
    }

    internal Pdf3DLightingScheme(Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary)
    {
      this.dictionary = dictionary;
    }

    /// <summary>Gets the Pdf Dictionar.</summary>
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

    /// <summary>Gets or sets the lighting scheme style.</summary>
    public Pdf3DLightingStyle Style
    {
      get
      {
        Pdf3DLightingStyle style = Pdf3DLightingStyle.Artwork;
        // A missing /Subtype reads as /Artwork. Any name outside the twelve listed also ends as
        // Artwork, because style keeps its initial value.
        string name = this.dictionary.GetKeyValueAsString("/Subtype", "/Artwork");
        if (name == "/Artwork")
        {
          style = Pdf3DLightingStyle.Artwork;
        }
        else
        {
          if (name == "/None")
          {
            style = Pdf3DLightingStyle.None;
          }
          else
          {
            if (name == "/White")
              return Pdf3DLightingStyle.White;
            if (name == "/Day")
              return Pdf3DLightingStyle.Day;
            if (name == "/Night")
              return Pdf3DLightingStyle.Night;
            if (name == "/Hard")
              return Pdf3DLightingStyle.Hard;
            if (name == "/Primary")
              return Pdf3DLightingStyle.Primary;
            if (name == "/Blue")
              return Pdf3DLightingStyle.Blue;
            if (name == "/Red")
              return Pdf3DLightingStyle.Red;
            if (name == "/Cube")
              return Pdf3DLightingStyle.Cube;
            if (name == "/CAD")
              return Pdf3DLightingStyle.CAD;
            if (name == "/Headlamp")
              return Pdf3DLightingStyle.Headlamp;
          }
        }
        return style;
      }
      set
      {
        // Headlamp is written as /Headlamp and CAD as /CAD, matching the names the getter compares
        // against.
        this.dictionary[Mivoza.Pdf.Core.PdfNames.Subtype] = (Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosName("/" + value.ToString());
      }
    }
  }
}
