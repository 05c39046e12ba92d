using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Portfolios
{
  /// <summary>
  /// The sub folders of a portfolio folder, read from its /Child and /Next chain.
  /// </summary>
  public class PdfPortfolioFolderCollection : Collection<PdfPortfolioFolder>
  {
    internal PdfPortfolioFolderCollection(PdfCosDictionary parent)
    {
      PdfCosDictionary child = parent["/Child"] as PdfCosDictionary;
      while (child != null)
      {
        Add(new PdfPortfolioFolder(child));
        child = child[PdfNames.Next] as PdfCosDictionary;
      }
    }
  }
}
