using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.DigitalSignatures;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Signature dictionary (/Type /Sig). When written it records where the /Contents hex
	/// string and the /ByteRange placeholder landed in the output, so that the document can
	/// patch both after the whole file is written.
	/// </summary>
	internal class CommandFactory : PdfCosDictionaryContainer
	{
		private PdfBaseDigitalSignature owner;
		private long contentsStart;
		private long contentsEnd;
		private long byteRangeOffset;

		/// <summary>
		/// Creates the dictionary of a new signature.
		/// </summary>
		internal CommandFactory(PdfBaseDigitalSignature owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Wraps the entries of a signature dictionary read from a file.
		/// </summary>
		internal CommandFactory(PdfCosDictionary dictionary)
			: base(dictionary)
		{
		}

		/// <summary>
		/// Output position of the '&lt;' that starts the /Contents value.
		/// </summary>
		internal long MemoryStreamPosition
		{
			get { return contentsStart; }
		}

		/// <summary>
		/// Output position just after the '&gt;' that ends the /Contents value.
		/// </summary>
		internal long MemoryStreamByteRange
		{
			get { return contentsEnd; }
		}

		/// <summary>
		/// Output position of the /ByteRange placeholder.
		/// </summary>
		internal long ContentStreamByteRange
		{
			get { return byteRangeOffset; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void WriteNoCheck(object saveContextObj, long objectNumber)
		{
			QueueSerializer saveContext = saveContextObj as QueueSerializer;

			saveContextID = saveContext.NavigateMemory;
			saveContext.DetachDatabase[ObjectNumber] = saveContext.InsertGroup.Position;
			PathQueue.UpdateActivator(saveContext.InsertGroup, new long[] { ObjectNumber });
			saveContext.InsertGroup.Write(objKeywordBytes, 0, objKeywordLength);

			PathQueue.DisconnectSelection(saveContext.InsertGroup, "<<");
			foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in Items)
			{
				PathQueue.DisconnectSelection(saveContext.InsertGroup, DirectorySet.DisposeSymbol(pair.Key.Value, true));
				saveContext.InsertGroup.WriteByte((byte)' ');

				AddinEditor reference = pair.Value as AddinEditor;
				if (reference != null)
				{
					PathQueue.UpdateActivator(saveContext.InsertGroup, new long[] { reference.Number });
					PathQueue.DisconnectSelection(saveContext.InsertGroup, "0 R");
					continue;
				}

				// The reserved values are written as they are: they are replaced in place later and
				// must therefore not be encrypted.
				if (pair.Key.Equals(PdfNames.Contents))
				{
					contentsStart = saveContext.InsertGroup.Position;
					pair.Value.Save(saveContext, ObjectNumber);
					contentsEnd = saveContext.InsertGroup.Position;
				}
				else if (pair.Key.Equals(PdfNames.ByteRange))
				{
					byteRangeOffset = saveContext.InsertGroup.Position;
					pair.Value.Save(saveContext, ObjectNumber);
				}
				else
				{
					pair.Value.Save(saveContext, ObjectNumber);
				}
			}
			PathQueue.DisconnectSelection(saveContext.InsertGroup, ">>");

			saveContext.InsertGroup.Write(endobjKeywordBytes, 0, endobjKeywordLength);
		}
	}
}
