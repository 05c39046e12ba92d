using System;
using System.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// A representation of a byte array.
	/// </summary>
	public class PdfCosBinaryString : PdfCosObject
	{

		/// <summary>
		/// May be null; Save and ToString then write "&lt;&gt;".
		/// </summary>
		private byte[] data = null;
		/// <summary>
		/// Creates a new PdfCosBinaryString.
		/// </summary>
		public PdfCosBinaryString()
		{
			currentManager = PdfCosObjectType.String;
		}
		/// <summary>
		/// Creates a new PdfCosBinaryString.
		/// </summary>
		/// <param name="value"></param>
		public PdfCosBinaryString(byte[] value)
			: this()
		{
			data = value;
		}

		/// <summary>
		/// Gets the value of this string.
		/// </summary>
		public byte[] Value
		{
			get { return data; }
			set { data = value; }
		}


		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			if (data != null)
			{
				for (int i = 0; i < data.Length; i++)
				{
					// Two uppercase hex digits per byte, so { 0x0A, 0xFF } gives "<0AFF>".
					sb.AppendFormat("{0:X02}", data[i]);
				}
			}
			return "<" + sb.ToString() + ">";
		}

		#region Internal code

		internal override void Save(PdfSaveContext saveContext, long objectNumber)
		{
			string charMap = "0123456789ABCDEF";

			int index = 0;

            // Encrypt given string.
            byte[] encodedData = saveContext.SecurityHandler.Encrypt(data, (int)objectNumber, 0);

			// Write open hexadecimal brachet
			saveContext.Output.WriteByte((byte)'<');

			if (encodedData != null)
			{
				for (int i = 0; i < encodedData.Length; i++)
				{
					// Get higher nibble.
					index = ((encodedData[i] >> 4) & 0x0F);
					// Convert nibble to a visible character.
					saveContext.Output.WriteByte((byte)charMap[index]);

					// Get lower nibble.
					index = ((encodedData[i]) & 0x0F);
					// Convert nibble to a visible character.
					saveContext.Output.WriteByte((byte)charMap[index]);

				}
			}

			// Write closing hexadecimal brachet
			saveContext.Output.WriteByte((byte)'>');
		}

        /// <summary>
        /// Binary strings never count as a logical match, even with equal bytes.
        /// </summary>
        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            return false;
        }

        internal override PdfCosObject Copy()
        {
            // The copy shares the same byte array, so changing its contents shows in both objects.
            return new PdfCosBinaryString(data);
        }
        #endregion
	}
}
