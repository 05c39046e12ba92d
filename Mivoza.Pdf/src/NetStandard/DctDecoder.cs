/*
 * Reads an image stream dictionary's color space and height, then passes them with the input
 * stream to a JpegDecoder, which then receives the target PdfStream. The constructor does all
 * dictionary work, so later calls only read the cached isCmyk and height. The three-argument
 * SaveToolbar creates a PdfBlockStream and fills it through the four-argument overload.
 */
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class DctDecoder
    {
        private PdfCosDictionary dictionary;
        private bool isCmyk;
        private int height;
        private bool propStoreMap;

        internal DctDecoder(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
            if (this.dictionary != null)
            {

                string colorSpace = this.dictionary.GetKeyValueAsString("/ColorSpace", "");

                isCmyk = IsCmykColorSpace(this.dictionary);

                // A dictionary without a Height entry yields -1.
                height = this.dictionary.GetKeyValueAsInt(PdfNames.Height, -1);
            }
        }

        internal bool UpdateActivator
        {
            get { return propStoreMap; }
            set { propStoreMap = value; }
        }

        /// <summary>
        /// Returns true for a plain /DeviceCMYK or /CMYK name, or for an array whose first entry is
        /// /ICCBased and whose second is a profile stream with N equal to 4.
        /// </summary>
        private bool IsCmykColorSpace(PdfCosDictionary dictionary)
        {
            bool iccCmyk = false;

            PdfCosName nameToken = dictionary[PdfNames.ColorSpace] as PdfCosName;
            if (nameToken != null)
            {
                iccCmyk = (nameToken.Value == "/DeviceCMYK" || nameToken.Value == "/CMYK");
            }
            else
            {
                // Reached only when ColorSpace is not a name; any other shape, or no entry at all,
                // leaves the result false.
                PdfCosArray colorSpaceArray = dictionary[PdfNames.ColorSpace] as PdfCosArray;
                if (colorSpaceArray != null)
                {
                    if (colorSpaceArray.Length > 0)
                    {
                        nameToken = colorSpaceArray[0] as PdfCosName;
                        if (nameToken != null)
                        {
                            if (nameToken.Value == "/ICCBased")
                            {
                                PdfCosStream profile = colorSpaceArray[1] as PdfCosStream;
                                if (profile != null)
                                {
                                    // A profile without N reads as 0, so [/ICCBased <<N 3>>] and
                                    // [/ICCBased <<>>] both give false, while N 4 gives true.
                                    iccCmyk = (profile.GetKeyValueAsInt(PdfNames.N, 0) == 4);
                                }
                            }
                        }
                    }
                }
            }

            return iccCmyk;
        }

        internal PdfStream SaveToolbar(Stream stream, bool rootSession, bool userDataLength)
        {
            PdfBlockStream newStream = new PdfBlockStream();
            // The two flags shift position: rootSession lands in the callee's userDataLength
            // parameter, and userDataLength lands in its propStoreMap parameter.
            SaveToolbar(stream, newStream, rootSession, userDataLength);
            return newStream;
        }

        internal void SaveToolbar(Stream stream, PdfStream rootSession,
            bool userDataLength, bool propStoreMap)
        {
            JpegDecoder converter = new JpegDecoder(stream);

            // The CMYK flag and height go to the converter before AllocateGroup receives the
            // target stream.
            bool colorSpaceSpecified = converter.UnregisterFunction(this.isCmyk, this.height);

            converter.AllocateGroup(rootSession, userDataLength);
        }
    }
}
