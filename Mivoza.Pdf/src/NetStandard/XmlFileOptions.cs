/*
 * Adds two in-memory boolean flags, Uncheck and ListDevice, to a TextExtractionContext built from
 * a PDF dictionary. Neither flag is read from or written to that dictionary.
 */
namespace Mivoza.Pdf.NetStandard
{
  internal class XmlFileOptions : TextExtractionContext
  {
    private bool uncheck;
    private bool listDevice;

    internal XmlFileOptions(Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary)
      : base(dictionary)
    {
    }

    internal bool Uncheck
    {
      get
      {
        return this.uncheck;
      }
      set
      {
        this.uncheck = value;
      }
    }

    internal bool ListDevice
    {
      get
      {
        return this.listDevice;
      }
      set
      {
        this.listDevice = value;
      }
    }
  }
}
