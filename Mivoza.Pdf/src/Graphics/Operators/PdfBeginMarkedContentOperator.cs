/*
 * Writes a BMC marked-content operator. The tag name is escaped and written with a trailing space,
 * then the base class appends the operator token. A null tag leaves only the token.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfBeginMarkedContentOperator : PdfContentStreamOperator
    {
        #region Private fields

        private PdfCosName _tag;

        #endregion

        public PdfBeginMarkedContentOperator()
            :
            base(PdfContentStreamOperatorType.BeginMarkedContent)
        {
        }

        public PdfBeginMarkedContentOperator(PdfCosName tag)
            :
            base(PdfContentStreamOperatorType.BeginMarkedContent)
        {
            // Stored without the setter's null check, so a null tag is accepted here; Write then
            // omits the operand.
            _tag = tag;
        }

        #region Properties

        public PdfCosName Tag
        {
            get { return _tag; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Tag");

                _tag = value;
            }
        }

        #endregion

        internal override void Write(Stream stream)
        {
            if (_tag != null)
            {
                // The value holds the leading slash; the rest is escaped as the name syntax needs.
                PdfTokenWriter.Write(stream, PdfSyntaxHelper.EscapeName(_tag.Value, true));
                // Byte 32 is an ASCII space, which separates the name from the operator token.
                stream.WriteByte(32);
            }

            base.Write(stream);
        }
    }
}
