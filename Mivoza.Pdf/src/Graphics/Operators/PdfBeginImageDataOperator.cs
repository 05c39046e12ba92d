using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// An inline image: the image dictionary and the image bytes between ID and EI. It is
    /// written back whole, as BI, the dictionary entries, ID, the data and EI.
    /// </summary>
    public class PdfBeginImageDataOperator : PdfContentStreamOperator
    {
        #region Private fields

        private PdfCosDictionary _imageDictionary;
        private byte[] _imageData;

        #endregion

        public PdfBeginImageDataOperator(PdfCosDictionary imageDictionary, byte[] imageData)
            :
            base(PdfContentStreamOperatorType.BeginImageData)
        {
            _imageDictionary = imageDictionary;
            _imageData = imageData;
        }

        #region Properties

        /// <summary>
        /// The image dictionary, with the full key names (/ColorSpace, /Width, /Filter, ...).
        /// </summary>
        public PdfCosDictionary ImageDictionary
        {
            get { return _imageDictionary; }
            set { _imageDictionary = value; }
        }

        /// <summary>
        /// The image bytes as stored, still filtered when the dictionary names a filter.
        /// </summary>
        public byte[] ImageData
        {
            get { return _imageData; }
            set { _imageData = value; }
        }

        #endregion

        internal override void Write(Stream stream)
        {
            PdfTokenWriter.Write(stream, "BI\n");
            if (_imageDictionary != null)
            {
                PdfNullSecurityHandler session = new PdfNullSecurityHandler();
                PdfSaveContext serializer = new PdfSaveContext(0, stream, session, false);
                _imageDictionary.WriteEntries(serializer, 0);
            }
            PdfTokenWriter.Write(stream, "\n");
            base.Write(stream);
            stream.WriteByte(10);
            if (_imageData != null)
            {
                stream.Write(_imageData, 0, _imageData.Length);
            }
            PdfTokenWriter.Write(stream, "\nEI");
        }
    }
}
