/*
 * Serializes a marked-content point as the tag operand, when present, followed by the opcode that
 * the base class looks up for the stored type. Only the Tag setter rejects null; either
 * constructor can leave the tag null.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Writes the MP operator, a single marked-content point identified by a tag.
    /// </summary>
    public class PdfDefineMarkedContentOperator : PdfContentStreamOperator
    {
        #region Private fields

        private PdfCosName _tag;

        #endregion

        /// <summary>
        /// With no tag set, Write emits only the bare opcode.
        /// </summary>
        public PdfDefineMarkedContentOperator()
            :
            base(PdfContentStreamOperatorType.DefineMarkedContent)
        {
        }

        public PdfDefineMarkedContentOperator(PdfCosName tag)
            :
            base(PdfContentStreamOperatorType.DefineMarkedContent)
        {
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
            // A null tag can only come from a constructor. It drops the operand, but the opcode is
            // still written.
            if (_tag != null)
            {
                PdfTokenWriter.Write(stream, PdfSyntaxHelper.EscapeName(_tag.Value, true));
                // Space separating the tag operand from the operator.
                stream.WriteByte(32);
            }

            // The opcode goes last, after its operand, as content-stream syntax requires.
            base.Write(stream);
        }
    }
}
