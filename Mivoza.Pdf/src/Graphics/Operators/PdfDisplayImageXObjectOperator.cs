/*
 * Represents a Do operator that paints an image XObject. It keeps the resource name used for
 * writing. When built by the internal constructor, it also keeps the image stream, which Image
 * decodes on first use and caches. Write emits the name and the token, or nothing when there is no
 * name.
 */
using System;
using System.IO;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfDisplayImageXObjectOperator : PdfContentStreamOperator
    {
        #region Private fields

        private PdfCosStream _imageXObjectStream;
        private PdfCosName _imageXObjectID;
        private PdfVisualImage _image;

        #endregion

        public PdfDisplayImageXObjectOperator()
            :
            base(PdfContentStreamOperatorType.DisplayXObject)
        {
        }

        /// <summary>
        /// Passes no stream, so Image stays null for operators made this way.
        /// </summary>
        public PdfDisplayImageXObjectOperator(PdfCosName imageID)
            :
            this(imageID, null)
        {
        }

        internal PdfDisplayImageXObjectOperator(PdfCosName imageID, PdfCosStream imageXObjectStream)
            :
            base(PdfContentStreamOperatorType.DisplayXObject)
        {
            _imageXObjectID = imageID;
            _imageXObjectStream = imageXObjectStream;
        }

        #region Properties

        public PdfCosName ImageID
        {
            get { return _imageXObjectID; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("ImageID");

                _imageXObjectID = value;
            }
        }

        public PdfVisualImage Image
        {
            get
            {
                // Decoding happens once. With no stream, null is returned on each call without any
                // work.
                if (_image == null)
                {
                    if (_imageXObjectStream != null)
                        _image = PdfImageDecoder.Decode(_imageXObjectStream);
                }

                return _image;
            }
        }

        #endregion

        internal override void Write(Stream stream)
        {
            if (_imageXObjectID != null)
            {
                // The name is written raw, as in the form operator.
                PdfTokenWriter.Write(stream, _imageXObjectID.Value);
                stream.WriteByte(32);

                base.Write(stream);
            }
        }        
    }
}
