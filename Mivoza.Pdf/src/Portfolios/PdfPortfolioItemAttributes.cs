/*
 * Wraps a collection item dictionary, typed CollectionItem when created here, and exposes its
 * entries under plain attribute keys. The indexer escapes a key and prefixes "/" before every
 * lookup or write. Keys reverses that for every entry except /Type. Assigning null removes the
 * entry instead of storing a null.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Portfolios
{
  public class PdfPortfolioItemAttributes
  {
    private PdfCosDictionary dictionary;

    public PdfPortfolioItemAttributes()
    {
      dictionary = new PdfCosDictionary();
      dictionary[Mivoza.Pdf.Core.PdfNames.Type] = Mivoza.Pdf.Core.PdfNames.CollectionItem;
    }

    internal PdfPortfolioItemAttributes(PdfCosDictionary dictionary)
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

    public PdfCosObject this[string attributeKey]
    {
      get
      {
        // Null and empty keys are rejected before escaping.
        if (string.IsNullOrEmpty(attributeKey))
          throw new ArgumentNullException("attributeKey", "Attribute key cannot be null or empty.");
        attributeKey = "/" + PdfSyntaxHelper.EscapeName(attributeKey);
        return dictionary[attributeKey];
      }
      set
      {
        if (string.IsNullOrEmpty(attributeKey))
          throw new ArgumentNullException("attributeKey", "Attribute key cannot be null or empty.");
        // Only the exact unescaped string "Type" is refused, which keeps the dictionary's own type
        // entry from being overwritten through the indexer.
        if (attributeKey == "Type")
          throw new ArgumentException("attributeKey", "'Type' is a reserved key, it cannot be used as an attribute key.");
        attributeKey = "/" + PdfSyntaxHelper.EscapeName(attributeKey);
        if (value != null)
          dictionary[attributeKey] = value;
        else
          dictionary.RemoveKey(attributeKey);
      }
    }

    public string[] Keys
    {
      get
      {
        var list = new List<string>();
        foreach (var key in dictionary.Keys)
        {
          if (key != "/Type")
          {
            // Substring(1) drops the leading slash, so "/Size" becomes "Size" before unescaping,
            // matching the form the indexer accepts.
            string attributeKey = PdfSyntaxHelper.UnescapeName(key.Substring(1));
            list.Add(attributeKey);
          }
        }
        return list.ToArray();
      }
    }
  }
}
