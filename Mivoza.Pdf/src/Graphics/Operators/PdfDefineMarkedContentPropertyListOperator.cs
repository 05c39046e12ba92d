/*
 * Holds a DP operator's tag and property list and writes them before the operator token. The tag
 * is written as an escaped name followed by a space. The properties, a name or a dictionary, are
 * saved through a COS save context with a null security handler and are also followed by a space.
 * A null operand is skipped.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfDefineMarkedContentPropertyListOperator : PdfContentStreamOperator
    {
        #region Private fields

        private PdfCosName _tag;
        private PdfCosObject _properties;

        #endregion

        public PdfDefineMarkedContentPropertyListOperator()
            :
            base(PdfContentStreamOperatorType.DefineMarkedContentPropertyList)
        {
        }

        public PdfDefineMarkedContentPropertyListOperator(PdfCosName tag, PdfCosObject properties)
            :
            base(PdfContentStreamOperatorType.DefineMarkedContentPropertyList)
        {
            // Stored as given, without the setters' null and type checks.
            _tag = tag;
            _properties = properties;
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

        public PdfCosObject Properties
        {
            get { return _properties; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Properties");

                // Only a name or an inline dictionary is accepted; anything else throws
                // ArgumentOutOfRangeException.
                if (value.Type != PdfCosObjectType.Name && value.Type != PdfCosObjectType.Dictionary)
                    throw new ArgumentOutOfRangeException("Properties", "Properties must be either a COS name or a COS dictionary.");

                _properties = value;
            }
        }

        #endregion

        internal override void Write(Stream stream)
        {
            if (_tag != null)
            {
                PdfTokenWriter.Write(stream, PdfSyntaxHelper.EscapeName(_tag.Value, true));
                stream.WriteByte(32);
            }

            if (_properties != null)
            {
                // A fresh handler and context are made on each write, and only when properties are
                // present, so nothing is shared between calls.
                PdfNullSecurityHandler session = new PdfNullSecurityHandler();
                PdfSaveContext serializer = new PdfSaveContext(0, stream, session, false);
                _properties.Save(serializer, 0);
                stream.WriteByte(32);
            }

            base.Write(stream);
        }       
    }
}
