/*
 * Keeps a page's annotation objects and the page's /Annots array in step, index for index. Each
 * insert, replace and remove is mirrored into /Annots, sets or clears the annotation's Page, and
 * writes or clears /P. MoveAnnotation reorders both lists while bypassing those overrides.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
  public class PdfAnnotationCollection : Collection<PdfAnnotation>
  {
    PdfPage jPage;

    internal PdfAnnotationCollection(PdfPage page)
    {
      jPage = page;
    }


    protected override void InsertItem(int index, PdfAnnotation newItem)
    {
      // An annotation that is already in the collection is ignored.
      if (IndexOf(newItem) == -1)
      {
        PdfCosArray pdfAnnots = jPage.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
        if (pdfAnnots == null)
        {
          pdfAnnots = new PdfCosArray();
          jPage.ContentStreamContainer[PdfNames.Annots] = pdfAnnots;
        }
        base.InsertItem(index, newItem);
        // Page is set before /P is written; the Page setter inherits the page rotation only when
        // /P is absent, so this order matters.
        newItem.Page = jPage;
        // The dictionary goes into /Annots only if it is not already there, which keeps the array
        // free of duplicates.
        if (pdfAnnots.IndexOf(newItem.AnnotationDictionary) == -1)
        {
          pdfAnnots.Insert(index, newItem.AnnotationDictionary);
          newItem.AnnotationDictionary[PdfNames.P] = jPage.ContentStreamContainer;
        }
      }
    }

    protected override void SetItem(int index, PdfAnnotation newItem)
    {
      // The replaced annotation is detached before the swap; /Annots is then overwritten at the
      // same index, which relies on an entry already being there.
      Items[index].Page = null;
            base.SetItem(index, newItem);
      newItem.Page = jPage;
      PdfCosArray pdfAnnots = jPage.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
      if (pdfAnnots == null)
      {
        pdfAnnots = new PdfCosArray();
        jPage.ContentStreamContainer[PdfNames.Annots] = pdfAnnots;
      }
      pdfAnnots[index] = newItem.AnnotationDictionary;
      newItem.AnnotationDictionary[PdfNames.P] = jPage.ContentStreamContainer;
    }

    protected override void RemoveItem(int index)
    {
      // Removes at the same index in /Annots, which relies on the two lists staying aligned;
      // Flatten relies on Page being set to null here.
      Items[index].Page = null;
      base.RemoveItem(index);
      (jPage.ContentStreamContainer[PdfNames.Annots] as PdfCosArray).RemoveAt(index);
    }

    protected override void ClearItems()
    {
      // Clears /P on each annotation and then drops /Annots from the page as a whole.
      for (int i = Count - 1; i >= 0; i--)
      {
        this[i].AnnotationDictionary[PdfNames.P] = null;
      }
      jPage.ContentStreamContainer[PdfNames.Annots] = null;
      base.ClearItems();
    }

    public bool MoveAnnotation(PdfAnnotation annotation, int step)
    {
      int ourIndex = IndexOf(annotation);
      if (ourIndex != -1)
      {
        // A zero step, or one that would move the annotation past either end, returns false; e.g.
        // with 5 items, index 3 and step 2 gives 5, which is rejected, while step -1 moves it to
        // index 2.
        if ((step != 0) && (!((ourIndex + step < 0) && (step < 0)) && !((ourIndex + step >= Count) && (step > 0))))
        {
          // base.RemoveItem and base.InsertItem skip the overrides, so Page and /P stay as they
          // are, and /Annots is moved by hand below.
          base.RemoveItem(ourIndex);
          base.InsertItem(ourIndex + step, annotation);
          PdfCosArray annots = jPage.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
          PdfCosObject annot = annots[ourIndex];
          annots.RemoveAt(ourIndex);
          annots.Insert(ourIndex + step, annot);
          return true;
        }
      }
      return false;
    }
  }
}
