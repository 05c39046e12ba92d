/*
 * Keeps a list of cross-section wrappers in step with the /SA array of a parent dictionary. The
 * constructor fills the list from existing /SA entries through Items, which bypasses the
 * overrides, so nothing is written back while loading. Inserting, replacing, removing and clearing
 * then update the list and the /SA array together. The array is created on the first insert or set
 * and replaced by null once it becomes empty.
 */
namespace Mivoza.Pdf.Annotations
{
  /// <summary>Encapsulates collection of Pdf3DCrossSection structured used for intersecting the 3D artwork.</summary>
  public class Pdf3DCrossSectionCollection : System.Collections.ObjectModel.Collection<Pdf3DCrossSection>
  {
    private Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary;

    internal Pdf3DCrossSectionCollection(Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary)
    {
      this.dictionary = dictionary;
      Mivoza.Pdf.Core.Cos.PdfCosArray array = dictionary.GetKeyValueAsArray("/SA", (Mivoza.Pdf.Core.Cos.PdfCosArray) null);
      if (array == null)
        return;
      int index = 0;
      while (index < array.Length)
      {
        // Entries that are not dictionaries are skipped, so list positions line up with /SA
        // positions only when every entry is a dictionary.
        Mivoza.Pdf.Core.Cos.PdfCosDictionary sectionDictionary = array[index] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
        if (sectionDictionary != null)
        {
          Pdf3DCrossSection section = new Pdf3DCrossSection(sectionDictionary);
          this.Items.Add(section);
        }
        ++index;
      }
    }

    protected override void InsertItem(int index, Pdf3DCrossSection newItem)
    {
      Mivoza.Pdf.Core.Cos.PdfCosArray array = this.dictionary.GetKeyValueAsArray("/SA", (Mivoza.Pdf.Core.Cos.PdfCosArray) null);
      if (array == null)
      {
        array = new Mivoza.Pdf.Core.Cos.PdfCosArray();
        this.dictionary[Mivoza.Pdf.Core.PdfNames.SA] = (Mivoza.Pdf.Core.Cos.PdfCosObject) array;
      }
      // An item whose dictionary is already in /SA is ignored entirely: neither the list nor the
      // array grows, and no exception is raised.
      if (array.IndexOf((Mivoza.Pdf.Core.Cos.PdfCosObject) newItem.DisconnectSelection) != -1)
        return;
      base.InsertItem(index, newItem);
      array.Insert(index, (Mivoza.Pdf.Core.Cos.PdfCosObject) newItem.DisconnectSelection);
    }

    protected override void SetItem(int index, Pdf3DCrossSection newItem)
    {
      Mivoza.Pdf.Core.Cos.PdfCosArray array = this.dictionary.GetKeyValueAsArray("/SA", (Mivoza.Pdf.Core.Cos.PdfCosArray) null);
      if (array == null)
      {
        array = new Mivoza.Pdf.Core.Cos.PdfCosArray();
        this.dictionary[Mivoza.Pdf.Core.PdfNames.SA] = (Mivoza.Pdf.Core.Cos.PdfCosObject) array;
      }
      base.SetItem(index, newItem);
      array[index] = (Mivoza.Pdf.Core.Cos.PdfCosObject) newItem.DisconnectSelection;
    }

    protected override void RemoveItem(int index)
    {
      // The item is read before the base removal, because afterwards this[index] refers to the
      // next element or is out of range.
      Pdf3DCrossSection removedItem = this[index];
      base.RemoveItem(index);
      Mivoza.Pdf.Core.Cos.PdfCosArray array = this.dictionary[Mivoza.Pdf.Core.PdfNames.SA] as Mivoza.Pdf.Core.Cos.PdfCosArray;
      if (array == null)
        return;
      // The dictionary is removed from the array by value, not by index.
      array.Remove((Mivoza.Pdf.Core.Cos.PdfCosObject) removedItem.DisconnectSelection);
      // An emptied array is replaced by null, so no empty /SA stays in the parent.
      if (array.Length != 0)
        return;
      this.dictionary[Mivoza.Pdf.Core.PdfNames.SA] = (Mivoza.Pdf.Core.Cos.PdfCosObject) null;
    }

    protected override void ClearItems()
    {
      base.ClearItems();
      // Clearing the list also assigns null to /SA, whatever it held.
      this.dictionary[Mivoza.Pdf.Core.PdfNames.SA] = (Mivoza.Pdf.Core.Cos.PdfCosObject) null;
    }
  }
}
