/*
 * Writes a PDF stream object whose body is produced only at save time, by the activeHandler
 * callback reading from the source stream. WriteNoCheck records the object's file offset and
 * writes the header, dictionary and stream keyword. It then lets the callback write the body,
 * closes the object and sets Length to the number of body bytes written. ToggleDisk decides
 * whether the source stream is disposed afterwards.
 */
namespace Mivoza.Pdf.NetStandard
{
	using System.ComponentModel;
	using System.Globalization;
	using System.IO;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.Core.Encodings;
	internal class PdfDeferredStream : PdfCosStream
	{
		protected Stream urlHandle;
		private bool propStoreInstance;
		internal ConfigStack activeHandler;
		/// <summary>
		/// Length is held in an indirect number object rather than a direct value, so it can be
		/// filled in after the body has been written.
		/// </summary>
		internal PdfDeferredStream(Stream stream, bool rootSession)
		{
			this.urlHandle = stream;
			this.propStoreInstance = rootSession;
			PdfIndirectObject domainFactory = new PdfIndirectObject(new PdfCosNumber());
			this[PdfNames.Length] = domainFactory;
		}
		internal bool ToggleDisk
		{
			get
			{
				return this.propStoreInstance;
			}
			set
			{
				this.propStoreInstance = value;
			}
		}
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} {1} obj\r\n{2}\r\nstream\r\n...\r\nendstream\r\nendobj", new object[]
			{
				this.ObjectNumber,
				this.SecondaryNumber,
				base.ToString()
			});
		}
		/// <summary>
		/// Writes only when the stream is modified or the save is not incremental, and at most once
		/// per save context, because WriteNoCheck stores the context id.
		/// </summary>
		internal override void Save(PdfSaveContext saveContext, long objectNumber)
		{
			if (IsModified || !saveContext.Incremental)
			{
				if (saveContext.ContextId != this.saveContextID)
				{
					this.WriteNoCheck(saveContext, objectNumber);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void WriteNoCheck(object saveContextObj, long objectNumber)
		{
			PdfSaveContext queueSerializer = saveContextObj as PdfSaveContext;
			this.saveContextID = queueSerializer.ContextId;
			queueSerializer.Offsets[this.ObjectNumber] = queueSerializer.Output.Position;
			PdfTokenWriter.WriteIntegers(queueSerializer.Output, new long[]
			{
				this.ObjectNumber
			});
			queueSerializer.Output.Write(Mivoza.Pdf.Core.Cos.PdfCosObject.objKeywordBytes, 0, Mivoza.Pdf.Core.Cos.PdfCosObject.objKeywordLength);
			this.WriteDictionary(queueSerializer, this.ObjectNumber);
			queueSerializer.Output.Write(Mivoza.Pdf.Core.Cos.PdfCosObject.streamKeywordBytes, 0, Mivoza.Pdf.Core.Cos.PdfCosObject.streamKeywordLength);
			long position = queueSerializer.Output.Position;
			if (this.activeHandler != null)
			{
				this.activeHandler(this.urlHandle, queueSerializer, this.ObjectNumber);
			}
			// A body running from output position 1000 to 1350 gives Length 350; the endstream and
			// endobj keywords are not counted.
			long endPosition = queueSerializer.Output.Position;
			queueSerializer.Output.Write(Mivoza.Pdf.Core.Cos.PdfCosObject.endstreamKeywordBytes, 0, Mivoza.Pdf.Core.Cos.PdfCosObject.endstreamKeywordLength);
			queueSerializer.Output.Write(Mivoza.Pdf.Core.Cos.PdfCosObject.endobjKeywordBytes, 0, Mivoza.Pdf.Core.Cos.PdfCosObject.endobjKeywordLength);
			((this[PdfNames.Length] as PdfIndirectObject).CloneDrive as PdfCosNumber).Value = (double)(endPosition - position);
			if (this.propStoreInstance)
			{
				this.urlHandle.Dispose();
			}
		}
	}
}
