using System;
using System.IO;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Save context: the output stream, the security handler, the offsets of the written
	/// indirect objects and the id that marks objects already handled in this save.
	/// </summary>
	internal partial class PdfSaveContext
	{
		private int contextId;
		private Stream output;
		private PdfSecurityHandler securityHandler;
		private bool incremental;
		private long[] offsets;
		private long firstObjectNumber;

		/// <summary>
		/// Creates a save context. An incremental context keeps the numbers objects had in the
		/// loaded file.
		/// </summary>
		internal PdfSaveContext(int contextId, Stream output, PdfSecurityHandler securityHandler, bool incremental)
		{
			this.contextId = contextId;
			this.output = output;
			this.securityHandler = securityHandler;
			this.incremental = incremental;
			this.offsets = new long[0];
		}

		/// <summary>
		/// The id of this save; objects compare it with the id they stored to be written once.
		/// </summary>
		internal int ContextId
		{
			get { return contextId; }
		}

		/// <summary>
		/// The output stream.
		/// </summary>
		internal Stream Output
		{
			get { return output; }
		}

		/// <summary>
		/// The security handler that encrypts strings and streams while writing.
		/// </summary>
		internal PdfSecurityHandler SecurityHandler
		{
			get { return securityHandler; }
			set { securityHandler = value; }
		}

		/// <summary>
		/// File offset of each indirect object, indexed by object number.
		/// </summary>
		internal long[] Offsets
		{
			get { return offsets; }
			set { offsets = value; }
		}

		/// <summary>
		/// The next object number to assign.
		/// </summary>
		internal long NextObjectNumber
		{
			get { return firstObjectNumber; }
			set { firstObjectNumber = value; }
		}

		/// <summary>
		/// True for an incremental save.
		/// </summary>
		internal bool Incremental
		{
			get { return incremental; }
		}

		/// <summary>
		/// Sizes the offset table so that lastObjectNumber has a slot, keeping the offsets
		/// already recorded.
		/// </summary>
		internal void ResizeOffsets(long lastObjectNumber)
		{
			long[] resized = new long[lastObjectNumber + 1];
			Array.Copy(offsets, resized, Math.Min(offsets.Length, resized.Length));
			offsets = resized;
		}
	}
}
