using System;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Cos Null Object.
    /// </summary>
    internal class PdfCosNullHolder : Core.Cos.PdfCosObject
    {
        /// <summary>
        /// An extra value carried with the null object; it is never written, since Save always
        /// writes "null".
        /// </summary>
        private object tag;

        #region Constructor

        /// <summary>
        /// Creates a new null object.
        /// </summary>
        internal PdfCosNullHolder()
        {

        }

        /// <summary>
        /// Creates a new null object carrying the given value.
        /// </summary>
        internal PdfCosNullHolder(object value)
        {
            tag = value;
        }

        #endregion

        #region Internal code

        internal object Value
        {
            get { return tag; }
            set { tag = value; }
        }

        public virtual string SortFunction()
        {
            return "null";
        }

        internal override void Save(PdfSaveContext saveContext, long objectNumber)
        {
            PdfTokenWriter.Write(saveContext.Output, "null");
        }

        #endregion
    }
}
