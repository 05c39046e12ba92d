using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// One DER element split by DerParser: its tag, its contents and, for a constructed
	/// element, the elements inside.
	/// </summary>
	internal class DerElement
	{
		private int tag;
		private byte[] rawData;
		private byte[] content;
		private List<DerElement> items = new List<DerElement>();

		/// <summary>
		/// Creates an element from its complete encoding; the contents are the length bytes
		/// after the headerSize bytes of identifier and length.
		/// </summary>
		internal DerElement(int tag, int length, int headerSize, byte[] rawData)
		{
			this.tag = tag;
			this.rawData = rawData;
			this.content = new byte[length];
			Array.Copy(rawData, headerSize, this.content, 0, length);
		}

		/// <summary>
		/// The identifier octet(s) as a number.
		/// </summary>
		internal int Tag
		{
			get { return tag; }
		}

		/// <summary>
		/// The contents octets.
		/// </summary>
		internal byte[] Content
		{
			get { return content; }
		}

		/// <summary>
		/// The complete encoding.
		/// </summary>
		internal byte[] RawData
		{
			get { return rawData; }
		}

		/// <summary>
		/// The elements inside a constructed element.
		/// </summary>
		internal List<DerElement> Items
		{
			get { return items; }
		}
	}
}
