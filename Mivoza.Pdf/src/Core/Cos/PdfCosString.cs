/*
 * Holds a PDF string object that carries either text or raw bytes, and writes it out as a literal
 * string in parentheses. Text set through Value clears any stored bytes. Bytes set through the
 * internal constructor or BinaryValue take precedence over the text when saving. Save encodes the
 * content and encrypts it through the save context's security handler, using the object number and
 * generation 0. It then passes the bytes to WriteLiteralString, which escapes and writes them.
 */
using System;

namespace Mivoza.Pdf.Core.Cos
{
	public class PdfCosString : PdfCosObject
	{
        /// <summary>
        /// Text form, returned by Value and ToString and used for matching and copying.
        /// </summary>
        private string stringValue;
        /// <summary>
        /// Raw byte form; when it is not null, Save writes it instead of the encoded text.
        /// </summary>
        private byte[] binaryValue;

		/// <summary>
		/// Creates a new instance of PdfCosString class.
		/// </summary>
		public PdfCosString()
		{
			// Tags the object with the String type in currentManager; the other constructors get
			// this through this().
			currentManager = PdfCosObjectType.String;
		}		

		/// <summary>
		/// Creates a new instance of PdfCosString class.
		/// </summary>
		/// <param name="value">Initial string value.</param>
		public PdfCosString(string value)
			: this()
        {
            stringValue = value;
		}

		/// <summary>
		/// Creates a new instance of PdfCosString class.
		/// </summary>
		/// <param name="value">Initial binary value.</param>
		internal PdfCosString(byte[] value)
			: this()
		{
			binaryValue = value;
		}

		/// <summary>
		/// Gets and sets value of the PdfCosString object.
		/// </summary>
		public string Value
		{
			get
			{
                return stringValue;
			}
			set
			{
                stringValue = value;
                // Clearing the bytes makes Save encode the new text instead of writing earlier
                // binary content.
                binaryValue = null;
			}
		}		

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public byte[] BinaryValue
        {
            get
            {
                return binaryValue;
            }
            internal set
            {
                binaryValue = value;
            }
        }

        public override string ToString()
        {
            return stringValue;
        }

        internal override void Save(Mivoza.Pdf.NetStandard.PdfSaveContext saveContext, long objectNumber)
        {
            // The text is encoded first, and non-null bytes then replace it.
            byte[] veryLongVariableNameBecauseCleanCodeKnowsNoBoundaries = Mivoza.Pdf.NetStandard.PdfTokenConverter.EncodeTextString(stringValue);
            if (binaryValue != null)
                veryLongVariableNameBecauseCleanCodeKnowsNoBoundaries = binaryValue;
            if (veryLongVariableNameBecauseCleanCodeKnowsNoBoundaries != null)
                veryLongVariableNameBecauseCleanCodeKnowsNoBoundaries = saveContext.SecurityHandler.Encrypt(veryLongVariableNameBecauseCleanCodeKnowsNoBoundaries, (int)objectNumber, 0);
            WriteLiteralString(saveContext.Output, veryLongVariableNameBecauseCleanCodeKnowsNoBoundaries);
        }

		/// <summary>
		/// Escapes LF, CR, TAB, BS and FF as \n, \r, \t, \b and \f, and puts a backslash before a
		/// backslash or either parenthesis. Other bytes pass unchanged. For the bytes a ( b the
		/// output is (a\(b), and null data writes ().
		/// </summary>
		internal void WriteLiteralString(System.IO.Stream stream, byte[] data)
        {
            stream.WriteByte((byte)'(');
            if (data != null)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i] == 10)
                    {
                        stream.WriteByte((byte)'\\');
                        stream.WriteByte((byte)'n');
                    }
                    else if (data[i] == 13)
                    {
                        stream.WriteByte((byte)'\\');
                        stream.WriteByte((byte)'r');
                    }
                    else if (data[i] == 9)
                    {
                        stream.WriteByte((byte)'\\');
                        stream.WriteByte((byte)'t');
                    }
                    else if (data[i] == 8)
                    {
                        stream.WriteByte((byte)'\\');
                        stream.WriteByte((byte)'b');
                    }
                    else if (data[i] == 12)
                    {
                        stream.WriteByte((byte)'\\');
                        stream.WriteByte((byte)'f');
                    }
                    else if (data[i] == (byte)'\\')
                    {
                        stream.WriteByte((byte)'\\');
                        stream.WriteByte((byte)'\\');
                    }
                    else if (data[i] == (byte)'(')
                    {
                        stream.WriteByte((byte)'\\');
                        stream.WriteByte((byte)'(');
                    }
                    else if (data[i] == (byte)')')
                    {
                        stream.WriteByte((byte)'\\');
                        stream.WriteByte((byte)')');
                    }
                    else
                    {
                        stream.WriteByte(data[i]);
                    }
                }
            }
            stream.WriteByte((byte)')');
        }

        /// <summary>
        /// Matches only another PdfCosString with an equal Value, compared ordinally; BinaryValue
        /// plays no part.
        /// </summary>
        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosString objStr = objectToMatch as PdfCosString;
            if (objStr == null)
                return false;

            return objStr.Value == this.Value;
        }

        /// <summary>
        /// The copy carries only the text value.
        /// </summary>
        internal override PdfCosObject Copy()
        {
            return new PdfCosString(stringValue);
        }
	}
}
