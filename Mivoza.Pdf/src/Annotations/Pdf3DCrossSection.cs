/*
 * Wraps one cross-section dictionary of 3D artwork: a centre point, an orientation, a plane
 * opacity, two colours and a visible-intersection flag. Each property reads or writes one key of
 * the dictionary field. The internal constructor adopts that dictionary from a parent, and
 * DisconnectSelection exposes it for Pdf3DCrossSectionCollection to place in its /SA array. The
 * parameterless constructor starts a new container with /PO at 0.5 and /IV false. Colours are
 * stored as four-element arrays whose first entry names DeviceRGB and whose last three hold
 * components from 0 to 1.
 */
namespace Mivoza.Pdf.Annotations
{
  /// <summary>Represents a cross section used for intersecting the 3D artwork.</summary>
  public class Pdf3DCrossSection
  {
    private Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary;

    public Pdf3DCrossSection()
    {
      this.dictionary = (Mivoza.Pdf.Core.Cos.PdfCosDictionary) new Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer();
      // Opacity reads /PO, so this 0.5 is the initial plane opacity. It matches the getter's
      // default when /PO is absent.
      this.dictionary[Mivoza.Pdf.Core.PdfNames.PO] = (Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosNumber(0.5);
      this.dictionary[Mivoza.Pdf.Core.PdfNames.IV] = (Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosBoolean(false);
    }

    internal Pdf3DCrossSection(Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary)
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

    /// <summary>Gets or sets the center of rotation.</summary>
    public double[] CenterOfRotation
    {
      get
      {
        double[] center = (double[]) null;
        // The stored array is returned without a length check, so a loaded /C may hold other than
        // three numbers.
        Mivoza.Pdf.Core.Cos.PdfCosArray array = this.dictionary[Mivoza.Pdf.Core.PdfNames.C] as Mivoza.Pdf.Core.Cos.PdfCosArray;
        if (array != null)
          center = array.ToDoubleArray();
        return center;
      }
      set
      {
        if (value != null)
        {
          // The three-element rule applies only to writes. A null value instead assigns null to
          // /C.
          if (value.Length != 3)
            throw new System.ArgumentOutOfRangeException("Center", "Center array must have 3 elements.");
          Mivoza.Pdf.Core.Cos.PdfCosArray array = new Mivoza.Pdf.Core.Cos.PdfCosArray(value);
          this.dictionary[Mivoza.Pdf.Core.PdfNames.C] = (Mivoza.Pdf.Core.Cos.PdfCosObject) array;
        }
        else
          this.dictionary[Mivoza.Pdf.Core.PdfNames.C] = (Mivoza.Pdf.Core.Cos.PdfCosObject) null;
      }
    }

    /// <summary>Gets or sets the orientation with 3D space.</summary>
    public object[] Orientation
    {
      get
      {
        object[] orientation = (object[]) null;
        Mivoza.Pdf.Core.Cos.PdfCosArray array = this.dictionary[Mivoza.Pdf.Core.PdfNames.O] as Mivoza.Pdf.Core.Cos.PdfCosArray;
        if (array != null)
        {
          // A PdfCosNull entry becomes a null element, and every other entry is read as a number.
          // Each non-null result element is therefore a boxed double.
          orientation = new object[array.Length];
          for (int index = 0; index < orientation.Length; ++index)
          {
            if (array.GetElement(index) is Mivoza.Pdf.Core.Cos.PdfCosNull)
              orientation[index] = (object) null;
            else
              orientation[index] = (object) array.GetElementAsNumber(index);
          }
        }
        return orientation;
      }
      set
      {
        if (value != null)
        {
          // Exactly three elements are required. A null element is written as a PDF null.
          if (value.Length != 3)
            throw new System.ArgumentOutOfRangeException("Orientation", "Orientation array must have 3 elements.");
          Mivoza.Pdf.Core.Cos.PdfCosArray array = new Mivoza.Pdf.Core.Cos.PdfCosArray();
          // The unboxing cast requires each non-null element to be a boxed double. A boxed int or
          // float throws InvalidCastException.
          for (int index = 0; index < value.Length; ++index)
          {
            if (value[index] == null)
              array.Add((Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosNull());
            else
              array.Add((Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosNumber((double) value[index]));
          }
          this.dictionary[Mivoza.Pdf.Core.PdfNames.O] = (Mivoza.Pdf.Core.Cos.PdfCosObject) array;
        }
        else
          this.dictionary[Mivoza.Pdf.Core.PdfNames.O] = (Mivoza.Pdf.Core.Cos.PdfCosObject) null;
      }
    }

    /// <summary>Gets or sets opacity of the where the intersection shown.</summary>
    public double Opacity
    {
      get
      {
        return this.dictionary.GetKeyValueAsNumber("/PO", 0.5);
      }
      set
      {
        // Values are clamped to the range 0 to 1, so -0.2 stores 0 and 1.5 stores 1.
        if (value < 0.0)
          value = 0.0;
        if (value > 1.0)
          value = 1.0;
        this.dictionary[Mivoza.Pdf.Core.PdfNames.PO] = (Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosNumber(value);
      }
    }

    /// <summary>Gets or sets the intersection plane color.</summary>
    public Mivoza.Pdf.Graphics.PdfRgbColor Color
    {
      get
      {
        Mivoza.Pdf.Graphics.PdfRgbColor color = (Mivoza.Pdf.Graphics.PdfRgbColor) null;
        Mivoza.Pdf.Core.Cos.PdfCosArray array = this.dictionary[Mivoza.Pdf.Core.PdfNames.PC] as Mivoza.Pdf.Core.Cos.PdfCosArray;
        // Element 0 is the colour space name, so the components are read from indexes 1 to 3. Any
        // length other than four returns null.
        if (array != null && array.Length == 4)
        {
          // Adding 0.5 before truncating to a byte rounds to nearest: a component of 0.2 gives
          // 51.0 + 0.5 = 51.5, which is stored as 51.
          byte red = (byte) (array.GetElementAsNumber(1) * (double) byte.MaxValue + 0.5);
          byte green = (byte) (array.GetElementAsNumber(2) * (double) byte.MaxValue + 0.5);
          byte blue = (byte) (array.GetElementAsNumber(3) * (double) byte.MaxValue + 0.5);
          color = new Mivoza.Pdf.Graphics.PdfRgbColor(red, green, blue);
        }
        return color;
      }
      set
      {
        if (value != null)
        {
          Mivoza.Pdf.Core.Cos.PdfCosArray array = new Mivoza.Pdf.Core.Cos.PdfCosArray();
          // The DeviceRGB name takes index 0, which is why the getter reads red from index 1.
          array.Add((Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosName("/DeviceRGB"));
          array.Add((Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosNumber((double) value.R / (double) byte.MaxValue));
          array.Add((Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosNumber((double) value.G / (double) byte.MaxValue));
          array.Add((Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosNumber((double) value.B / (double) byte.MaxValue));
          this.dictionary[Mivoza.Pdf.Core.PdfNames.PC] = (Mivoza.Pdf.Core.Cos.PdfCosObject) array;
        }
        else
          this.dictionary[Mivoza.Pdf.Core.PdfNames.PC] = (Mivoza.Pdf.Core.Cos.PdfCosObject) null;
      }
    }

    /// <summary>Gets or sets whether to intersect visible mesh triangles only or any mesh triangles that intersect it.</summary>
    public bool VisibleIntersection
    {
      get
      {
        // A missing /IV reads as false, the same value the constructor writes.
        return this.dictionary.GetKeyValueAsBool("/IV", false);
      }
      set
      {
        this.dictionary[Mivoza.Pdf.Core.PdfNames.IV] = (Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosBoolean(value);
      }
    }

    /// <summary>Gets or sets the color of intersection plane.</summary>
    public Mivoza.Pdf.Graphics.PdfRgbColor IntersectionColor
    {
      get
      {
        Mivoza.Pdf.Graphics.PdfRgbColor color = (Mivoza.Pdf.Graphics.PdfRgbColor) null;
        Mivoza.Pdf.Core.Cos.PdfCosArray array = this.dictionary[Mivoza.Pdf.Core.PdfNames.IC] as Mivoza.Pdf.Core.Cos.PdfCosArray;
        // Uses the same layout as Color but under /IC: a four-element array with the colour space
        // at index 0, otherwise null.
        if (array != null && array.Length == 4)
        {
          byte red = (byte) (array.GetElementAsNumber(1) * (double) byte.MaxValue + 0.5);
          byte green = (byte) (array.GetElementAsNumber(2) * (double) byte.MaxValue + 0.5);
          byte blue = (byte) (array.GetElementAsNumber(3) * (double) byte.MaxValue + 0.5);
          color = new Mivoza.Pdf.Graphics.PdfRgbColor(red, green, blue);
        }
        return color;
      }
      set
      {
        if (value != null)
        {
          Mivoza.Pdf.Core.Cos.PdfCosArray array = new Mivoza.Pdf.Core.Cos.PdfCosArray();
          // Writes the same four-element DeviceRGB layout as Color, so a colour set here reads
          // back through the matching getter. For example, 255 is stored as 1.0.
          array.Add((Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosName("/DeviceRGB"));
          array.Add((Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosNumber((double) value.R / (double) byte.MaxValue));
          array.Add((Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosNumber((double) value.G / (double) byte.MaxValue));
          array.Add((Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosNumber((double) value.B / (double) byte.MaxValue));
          this.dictionary[Mivoza.Pdf.Core.PdfNames.IC] = (Mivoza.Pdf.Core.Cos.PdfCosObject) array;
        }
        else
          this.dictionary[Mivoza.Pdf.Core.PdfNames.IC] = (Mivoza.Pdf.Core.Cos.PdfCosObject) null;
      }
    }
  }
}
