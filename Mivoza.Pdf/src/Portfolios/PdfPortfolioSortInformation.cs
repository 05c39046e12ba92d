/*
 * Wraps a collection sort dictionary, typed CollectionSort when created here. Sort field names are
 * kept in S and ascending flags in A. Both getters accept either an array or a lone value,
 * wrapping a lone value into a one-element result, and return null when the entry is absent. Field
 * names are stored as escaped names with a leading slash and returned unescaped without it.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Portfolios
{
  public class PdfPortfolioSortInformation
  {
    private PdfCosDictionary dictionary;

    public PdfPortfolioSortInformation()
    {
      dictionary = new PdfCosDictionary();
      dictionary[Mivoza.Pdf.Core.PdfNames.Type] = Mivoza.Pdf.Core.PdfNames.CollectionSort;
    }

    internal PdfPortfolioSortInformation(PdfCosDictionary dictionary)
    {
      this.dictionary = dictionary;
    }

    internal PdfCosDictionary Dictionary
    {
      get
      {
        return dictionary;
      }
    }

    public bool[] Ascending
    {
      get
      {
        bool[] flagArray = null;
        PdfCosArray pdfCosArray = dictionary[Mivoza.Pdf.Core.PdfNames.A] as PdfCosArray;
        if (pdfCosArray == null)
        {
          // A single boolean in A reads as a one-element array.
          if (dictionary[Mivoza.Pdf.Core.PdfNames.A] is PdfCosBoolean element)
          {
            pdfCosArray = new PdfCosArray();
            pdfCosArray.Add(element);
          }
        }
        if (pdfCosArray != null)
        {
          flagArray = new bool[pdfCosArray.Length];
          for (int index = 0; index < flagArray.Length; ++index)
          {
            // Elements that are not booleans read as true, so [false, 3] gives [false, true].
            if (pdfCosArray[index] is PdfCosBoolean pdfCosBoolean)
              flagArray[index] = pdfCosBoolean.Value;
            else
              flagArray[index] = true;
          }
        }
        return flagArray;
      }
      set
      {
        // Null or empty clears A, while SortFields refuses the same input.
        if (value == null || value.Length == 0)
        {
          dictionary[Mivoza.Pdf.Core.PdfNames.A] = null;
        }
        else
        {
          var pdfCosArray = new PdfCosArray();
          for (int index = 0; index < value.Length; ++index)
            pdfCosArray.Add(new PdfCosBoolean(value[index]));
          dictionary[Mivoza.Pdf.Core.PdfNames.A] = pdfCosArray;
        }
      }
    }

    public string[] SortFields
    {
      get
      {
        string[] strArray = null;
        PdfCosArray pdfCosArray = dictionary[Mivoza.Pdf.Core.PdfNames.S] as PdfCosArray;
        if (pdfCosArray == null)
        {
          if (dictionary[Mivoza.Pdf.Core.PdfNames.S] is PdfCosName element)
          {
            pdfCosArray = new PdfCosArray();
            pdfCosArray.Add(element);
          }
        }
        if (pdfCosArray != null)
        {
          strArray = new string[pdfCosArray.Length];
          for (int index = 0; index < strArray.Length; ++index)
          {
            string elementAsString = pdfCosArray.GetElementAsString(index);
            // The slash is stripped only when present, and the rest is unescaped to give the plain
            // field name.
            if (elementAsString.StartsWith("/"))
              elementAsString = elementAsString.Substring(1);
            string str = PdfSyntaxHelper.UnescapeName(elementAsString);
            strArray[index] = str;
          }
        }
        return strArray;
      }
      set
      {
        // Null or empty is rejected, so S cannot be cleared through this setter.
        if (value == null || value.Length == 0)
          throw new ArgumentNullException("SortFields", "SortFields property cannot be null or empty.");
        var pdfCosArray = new PdfCosArray();
        for (int index = 0; index < value.Length; ++index)
        {
          // Each field is escaped and prefixed with "/", the reverse of the getter, so a round
          // trip returns the same names.
          string str = "/" + PdfSyntaxHelper.EscapeName(value[index]);
          pdfCosArray.Add(new PdfCosName(str));
        }
        dictionary[Mivoza.Pdf.Core.PdfNames.S] = pdfCosArray;
      }
    }
  }
}
