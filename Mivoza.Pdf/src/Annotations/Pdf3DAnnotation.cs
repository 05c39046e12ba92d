/*
 * Models a 3D annotation whose artwork stream and activation settings sit under /3DD and /3DA of
 * the annotation dictionary. Loading from an existing dictionary wraps those entries when they are
 * dictionaries. The Stream and Activation setters keep the cached wrapper and the dictionary entry
 * in step, and write null to the key when cleared.
 */
namespace Mivoza.Pdf.Annotations
{
  /// <summary>Represents 3D annotation.</summary>
  public class Pdf3DAnnotation : PdfAnnotation
  {
    private Pdf3DStream stream;
    private Pdf3DActivation activation;

    /// <summary>Creates a new insance of Pdf3DAnnotation class.</summary>
    public Pdf3DAnnotation()
    {
      // The subtype name marks the dictionary as a 3D annotation, and annotationType records the
      // same kind on the object side.
      this.AnnotationDictionary[Mivoza.Pdf.Core.PdfNames.Subtype] = (Mivoza.Pdf.Core.Cos.PdfCosObject) Mivoza.Pdf.Core.PdfNames._3D;
      this.annotationType = PdfAnnotationType._3D;
    }

    internal Pdf3DAnnotation(Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary)
      : base(dictionary)
    {
      // An entry that is missing or is not a dictionary leaves the field null, so Stream or
      // Activation then returns null.
      Mivoza.Pdf.Core.Cos.PdfCosDictionary streamDictionary = this.AnnotationDictionary[Mivoza.Pdf.Core.PdfNames._3DD] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
      if (streamDictionary != null)
        this.stream = new Pdf3DStream(streamDictionary);
      Mivoza.Pdf.Core.Cos.PdfCosDictionary activationDictionary = this.AnnotationDictionary[Mivoza.Pdf.Core.PdfNames._3DA] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
      if (activationDictionary != null)
        this.activation = new Pdf3DActivation(activationDictionary);
      this.annotationType = PdfAnnotationType._3D;
    }

    /// <summary>Gets or sets the 3D stream which specifies the 3D artwork to be shown.</summary>
    public Pdf3DStream Stream
    {
      get
      {
        return this.stream;
      }
      set
      {
        this.stream = value;
        if (this.stream != null)
        {
          // The entry receives the object exposed by the stream's DisposeSymbol property, not the
          // wrapper itself.
          this.AnnotationDictionary[Mivoza.Pdf.Core.PdfNames._3DD] = (Mivoza.Pdf.Core.Cos.PdfCosObject) this.stream.DisposeSymbol;
        }
        else
        {
          this.AnnotationDictionary[Mivoza.Pdf.Core.PdfNames._3DD] = (Mivoza.Pdf.Core.Cos.PdfCosObject) null;
        }
      }
    }

    /// <summary>Gets or sets the colection of activation characteristics associated with the 3D annotation.</summary>
    public Pdf3DActivation Activation
    {
      get
      {
        return this.activation;
      }
      set
      {
        this.activation = value;
        if (this.activation != null)
        {
          // The annotation entry takes the activation's EntityDictionary, the same dictionary its
          // getters and setters work on.
          this.AnnotationDictionary[Mivoza.Pdf.Core.PdfNames._3DA] = (Mivoza.Pdf.Core.Cos.PdfCosObject) this.activation.EntityDictionary;
        }
        else
        {
          this.AnnotationDictionary[Mivoza.Pdf.Core.PdfNames._3DA] = (Mivoza.Pdf.Core.Cos.PdfCosObject) null;
        }
      }
    }
  }
}
