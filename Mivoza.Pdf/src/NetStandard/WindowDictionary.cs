using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// One DER element split by TextFileTree: its tag, its contents and, for a constructed
	/// element, the elements inside.
	/// </summary>
	internal class WindowDictionary
	{
		private int tag;
		private byte[] rawData;
		private byte[] content;
		private List<WindowDictionary> items = new List<WindowDictionary>();

		/// <summary>
		/// Creates an element from its complete encoding; the contents are the length bytes
		/// after the headerSize bytes of identifier and length.
		/// </summary>
		internal WindowDictionary(int tag, int length, int headerSize, byte[] rawData)
		{
			this.tag = tag;
			this.rawData = rawData;
			this.content = new byte[length];
			Array.Copy(rawData, headerSize, this.content, 0, length);
		}

		/// <summary>
		/// The identifier octet(s) as a number.
		/// </summary>
		internal int DisposeSymbol
		{
			get { return tag; }
		}

		/// <summary>
		/// The contents octets.
		/// </summary>
		internal byte[] JoinProcess
		{
			get { return content; }
		}

		/// <summary>
		/// The complete encoding.
		/// </summary>
		internal byte[] SaveToolbar
		{
			get { return rawData; }
		}

		/// <summary>
		/// The elements inside a constructed element.
		/// </summary>
		internal List<WindowDictionary> NavigateMemory
		{
			get { return items; }
		}
	}
}
