/*
 * Holds a BDC operator's tag and its property list (a name or a dictionary), and writes them as
 * operands before the operator token. Each operand is serialized by its own COS Save method,
 * through a save context over the output stream that uses a null security handler.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfBeginMarkedContentPropertyListOperator : PdfContentStreamOperator
    {
        #region Private fields

        private PdfCosName _tag;
        private PdfCosObject _properties;

        #endregion

        public PdfBeginMarkedContentPropertyListOperator()
            :
            base(PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
        {
        }

        public PdfBeginMarkedContentPropertyListOperator(PdfCosName tag, PdfCosObject properties)
            :
            base(PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
        {
            // Arguments are stored as given, so the setters' null and name-or-dictionary checks
            // apply only to later assignments.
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

                if (value.Type != PdfCosObjectType.Name && value.Type != PdfCosObjectType.Dictionary)
                    throw new ArgumentOutOfRangeException("Properties", "Properties must be either a COS name or a COS dictionary.");

                _properties = value;
            }
        }

        #endregion

        internal override void Write(Stream stream)
        {
            PdfNullSecurityHandler session = new PdfNullSecurityHandler();
            // The DP writer escapes the tag itself and writes a space after each operand. Here
            // both operands go through Save instead, so any separation between tokens comes from
            // Save.
            PdfSaveContext serializer = new PdfSaveContext(0, stream, session, false);

            if (_tag != null)
                _tag.Save(serializer, 0);

            if (_properties != null)
                _properties.Save(serializer, 0);

            base.Write(stream);
        }
    }
}
