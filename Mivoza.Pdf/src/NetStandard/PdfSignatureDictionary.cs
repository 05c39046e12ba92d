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
	internal class PdfSignatureDictionary : PdfCosDictionaryContainer
	{
		private PdfBaseDigitalSignature owner;
		private long contentsStart;
		private long contentsEnd;
		private long byteRangeOffset;

		/// <summary>
		/// Creates the dictionary of a new signature.
		/// </summary>
		internal PdfSignatureDictionary(PdfBaseDigitalSignature owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Wraps the entries of a signature dictionary read from a file.
		/// </summary>
		internal PdfSignatureDictionary(PdfCosDictionary dictionary)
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
			PdfSaveContext saveContext = saveContextObj as PdfSaveContext;

			saveContextID = saveContext.ContextId;
			saveContext.Offsets[ObjectNumber] = saveContext.Output.Position;
			PdfTokenWriter.WriteIntegers(saveContext.Output, new long[] { ObjectNumber });
			saveContext.Output.Write(objKeywordBytes, 0, objKeywordLength);

			PdfTokenWriter.Write(saveContext.Output, "<<");
			foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in Items)
			{
				PdfTokenWriter.Write(saveContext.Output, PdfSyntaxHelper.EscapeName(pair.Key.Value, true));
				saveContext.Output.WriteByte((byte)' ');

				AddinEditor reference = pair.Value as AddinEditor;
				if (reference != null)
				{
					PdfTokenWriter.WriteIntegers(saveContext.Output, new long[] { reference.Number });
					PdfTokenWriter.Write(saveContext.Output, "0 R");
					continue;
				}

				// The reserved values are written as they are: they are replaced in place later and
				// must therefore not be encrypted.
				if (pair.Key.Equals(PdfNames.Contents))
				{
					contentsStart = saveContext.Output.Position;
					pair.Value.Save(saveContext, ObjectNumber);
					contentsEnd = saveContext.Output.Position;
				}
				else if (pair.Key.Equals(PdfNames.ByteRange))
				{
					byteRangeOffset = saveContext.Output.Position;
					pair.Value.Save(saveContext, ObjectNumber);
				}
				else
				{
					pair.Value.Save(saveContext, ObjectNumber);
				}
			}
			PdfTokenWriter.Write(saveContext.Output, ">>");

			saveContext.Output.Write(endobjKeywordBytes, 0, endobjKeywordLength);
		}
	}
}
