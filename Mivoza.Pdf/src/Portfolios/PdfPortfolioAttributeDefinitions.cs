using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Portfolios
{
  /// <summary>
  /// The attribute definitions (collection schema) of a portfolio.
  /// </summary>
  public class PdfPortfolioAttributeDefinitions
  {
    private PdfCosDictionary dictionary;

    public PdfPortfolioAttributeDefinitions()
    {
      dictionary = new PdfCosDictionary();
      // Names carry their leading slash.
      dictionary[PdfNames.Type] = new PdfCosName("/CollectionSchema");
    }

    internal PdfPortfolioAttributeDefinitions(PdfCosDictionary dictionary)
    {
      // Wraps the given dictionary itself, so changes go to it.
      this.dictionary = dictionary;
    }

    internal PdfCosDictionary Dictionary
    {
      get
      {
        return dictionary;
      }
    }
  }
}
