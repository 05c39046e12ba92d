/*
 * Wraps a 3D node dictionary that holds a name, an opacity, a visibility flag and a 12-number
 * transformation matrix. Each property reads or writes one key of the dictionary field. The
 * parameterless constructor starts a new container and sets an opacity. The internal constructor
 * adopts an existing dictionary, which NodeDictionary exposes and replaces.
 */
namespace Mivoza.Pdf.Annotations
{
  /// <summary>Represents a 3D node in Pdf Document.</summary>
  public class Pdf3DNode
  {
    private Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary;

    public Pdf3DNode()
    {
      this.dictionary = (Mivoza.Pdf.Core.Cos.PdfCosDictionary) new Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer();
      // The Opacity setter clamps to the range 0 to 1, so this 100.0 is stored as 1.0.
      this.Opacity = 100.0;
    }

    internal Pdf3DNode(Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary)
    {
      this.dictionary = dictionary;
    }

    /// <summary>Gets underlaying Pdf Dictionary.</summary>
    internal Mivoza.Pdf.Core.Cos.PdfCosDictionary NodeDictionary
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

    /// <summary>Gets or sets name of the node.</summary>
    public string Name
    {
      get
      {
        // Returns null when /N is missing.
        return this.dictionary.GetKeyValueAsString("/N", (string) null);
      }
      set
      {
        // Empty strings are rejected as well as null, with ArgumentNullException in both cases.
        if (string.IsNullOrEmpty(value))
          throw new System.ArgumentNullException("Name", "Name cannot be null or empty.");
        this.dictionary[Mivoza.Pdf.Core.PdfNames.N] = (Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosString(value);
      }
    }

    /// <summary>Gets or sets the opacity of the node.</summary>
    public double Opacity
    {
      get
      {
        return this.dictionary.GetKeyValueAsNumber("/O", 1.0);
      }
      set
      {
        // Clamping keeps /O between 0 and 1: -0.5 stores 0 and 2.0 stores 1. A missing /O reads as
        // 1.0.
        if (value < 0.0)
          value = 0.0;
        if (value > 1.0)
          value = 1.0;
        this.dictionary[Mivoza.Pdf.Core.PdfNames.O] = (Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosNumber(value);
      }
    }

    /// <summary>Gets or sets whether node is visible.</summary>
    public bool Visible
    {
      get
      {
        // A missing /V reads as true.
        return this.dictionary.GetKeyValueAsBool("/V", true);
      }
      set
      {
        this.dictionary[Mivoza.Pdf.Core.PdfNames.V] = (Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosBoolean(value);
      }
    }

    /// <summary>Gets or sets the transformation matrix that maps the current coordinate system to the node coordinate system.</summary>
    public double[] Matrix
    {
      get
      {
        double[] matrix = (double[]) null;
        Mivoza.Pdf.Core.Cos.PdfCosArray array = this.dictionary[Mivoza.Pdf.Core.PdfNames.M] as Mivoza.Pdf.Core.Cos.PdfCosArray;
        // The array is returned without a length check, so a loaded /M may hold other than twelve
        // numbers.
        if (array != null)
          matrix = array.ToDoubleArray();
        return matrix;
      }
      set
      {
        if (value != null)
        {
          // Exactly twelve numbers are required on write. A null value instead assigns null to /M.
          if (value.Length != 12)
            throw new System.ArgumentOutOfRangeException("Matrix", "Matrix array must have 12 elements.");
          Mivoza.Pdf.Core.Cos.PdfCosArray array = new Mivoza.Pdf.Core.Cos.PdfCosArray(value);
          this.dictionary[Mivoza.Pdf.Core.PdfNames.M] = (Mivoza.Pdf.Core.Cos.PdfCosObject) array;
        }
        else
        {
          this.dictionary[Mivoza.Pdf.Core.PdfNames.M] = (Mivoza.Pdf.Core.Cos.PdfCosObject) null;
        }
      }
    }
  }
}
