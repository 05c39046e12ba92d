namespace Mivoza.Pdf.Annotations
{
  /// <summary>Encapsulates dictionary of a pdf object that has 3d specifics as an element.</summary>
  public abstract class Pdf3DEntity
  {
    /// <summary>
    /// Base for 3D wrappers whose settings all live in this dictionary; the public constructor
    /// starts with an empty one.
    /// </summary>
    private Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary;

    public Pdf3DEntity()
    {
      this.dictionary = (Mivoza.Pdf.Core.Cos.PdfCosDictionary) new Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer();
    }

    /// <summary>
    /// Wraps an existing dictionary in place, so changes made through the wrapper reach the
    /// document.
    /// </summary>
    internal Pdf3DEntity(Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary)
    {
      this.dictionary = dictionary;
    }

    /// <summary>Gets undelying Pdf dictionary.</summary>
    internal Mivoza.Pdf.Core.Cos.PdfCosDictionary EntityDictionary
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
  }
}
