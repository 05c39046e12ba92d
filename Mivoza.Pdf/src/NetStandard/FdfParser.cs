using System.IO;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Reads an FDF file. FDF has the PDF file structure (objects, cross-reference table,
    /// trailer), so the PDF file reader does the work; the catalog holds the /FDF dictionary.
    /// </summary>
    internal class FdfParser
    {
        private PdfFileParser fileParser;

        internal FdfParser(Stream inputStream)
        {
            fileParser = new PdfFileParser(inputStream);
        }

        /// <summary>
        /// Finds the header and the cross-reference data; a damaged file is rebuilt by scanning
        /// from the start position.
        /// </summary>
        internal void ReadHeader(long startPosition)
        {
            if (!fileParser.CheckAssembly())
            {
                fileParser.SelectPane(startPosition);
            }
        }

        internal void ReadCrossReferenceTable()
        {
            fileParser.PublishDevice(null);
            fileParser.ListDevice();
        }

        internal void ReadTrailer()
        {
            fileParser.ViewAssistant();
            fileParser.HideServer();
            fileParser.AttachStub();
        }

        internal void ReadObjects()
        {
            fileParser.RebuildTreeNode();
            fileParser.SearchSymbol();
        }

        /// <summary>
        /// Gets the catalog (/Root) of the file.
        /// </summary>
        internal PdfCosDictionary Catalog
        {
            get { return fileParser.Catalog; }
        }
    }
}
