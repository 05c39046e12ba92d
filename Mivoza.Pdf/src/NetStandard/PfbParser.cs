using System;
using System.IO;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
    internal class PfbParser
    {
        public PfbParser()
        {
        }

        /// <summary>
        /// Connect the three parts.
        /// </summary>
        /// <param name="inFile">The input file as an System.IO.Stream.</param>
        /// <param name="sizes">Will receive the three section sizes.</param>
        internal static PdfBlockStream ToggleToolbox(Stream inFile, out int[] sizes)
        {
            int fileSize = (int)inFile.Length;
            int dataSize = 0;

            PdfBlockStream pdfData = new PdfBlockStream();
            sizes = new int[3];
            byte[] ascii = new byte[] { 1, 2, 1 };

            for (int k = 0; k < 3; ++k)
            {
                if (inFile.ReadByte() != 0x80)
                    throw new Exception("Section " + k.ToString() + " identifier is invalid in PDF stream");

                if (inFile.ReadByte() != ascii[k])
                    throw new Exception("Section " + k.ToString() + " type is invalid in PFB stream");

                dataSize = inFile.ReadByte();
                dataSize += inFile.ReadByte() << 8;
                dataSize += inFile.ReadByte() << 16;
                dataSize += inFile.ReadByte() << 24;

                sizes[k] = dataSize;
                int allocateSymbol = dataSize;
                if (k == 2) // The third section takes the rest of the file after the section headers.
                    allocateSymbol = fileSize - 18 - sizes[0] - sizes[1];

                byte[] dataBuffer = new byte[allocateSymbol];
                int actualLength = inFile.Read(dataBuffer, 0, dataBuffer.Length);
                pdfData.Write(dataBuffer, 0, allocateSymbol);
            }
            return pdfData;
        }
    }
}
