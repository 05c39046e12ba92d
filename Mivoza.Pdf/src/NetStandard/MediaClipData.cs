/*
 * Builds a media clip data dictionary and keeps it in step with its properties. The constructor
 * sets the subtype entry to MCD and adds a permissions dictionary under P holding a TF string.
 * Name and content type are string entries of the same dictionary. The file specification is kept
 * in a field and also written into the D entry.
 */
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
  internal class MediaClipData
  {
    private PdfCosDictionaryContainer dictionary;
    private PdfFileSpecification fileSpecification;

    internal MediaClipData()
    {
      dictionary = new PdfCosDictionaryContainer();
      dictionary[Core.PdfNames.S] = Core.PdfNames.MCD;
      var permissions = new PdfCosDictionary();
      permissions[Core.PdfNames.TF] = new PdfCosString("TEMPACCESS");
      dictionary[Core.PdfNames.P] = permissions;
    }

    internal PdfCosDictionaryContainer Dictionary
    {
      get
      {
        return dictionary;
      }
      set
      {
        dictionary = value;
      }
    }

    internal string Name
    {
      get
      {
        // A missing N entry reads as an empty string rather than null.
        return dictionary.GetKeyValueAsString("/N", "");
      }
      set
      {
        dictionary[Core.PdfNames.N] = new PdfCosString(value);
      }
    }

    public string ContentType
    {
      get
      {
        return dictionary.GetKeyValueAsString("/CT", "");
      }
      set
      {
        dictionary[Core.PdfNames.CT] = new PdfCosString(value);
      }
    }

    internal PdfFileSpecification FileSpecification
    {
      get
      {
        return fileSpecification;
      }
      set
      {
        fileSpecification = value;
        // Assigning null writes null into D, and the field is cleared with it.
        if (fileSpecification != null)
          dictionary[Core.PdfNames.D] = fileSpecification.Dictionary;
        else
          dictionary[Core.PdfNames.D] = null;
      }
    }
  }
}
