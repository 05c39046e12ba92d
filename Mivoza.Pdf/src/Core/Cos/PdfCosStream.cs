using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// PDF stream object: a dictionary with a block of (possibly filtered) data.
	/// </summary>
	public class PdfCosStream : PdfCosDictionaryContainer
	{
		private PdfStream internalStream;
		private long dataOffset;
		private bool dataNotLoaded;
		private bool partition;
		private bool inlineImage;

		/// <summary>
		/// Creates a new, empty stream object.
		/// </summary>
		public PdfCosStream()
		{
			currentManager = PdfCosObjectType.Stream;
		}

		internal PdfCosStream(Dictionary<PdfCosName, PdfCosObject> entries)
			: base(entries)
		{
			currentManager = PdfCosObjectType.Stream;
		}

		/// <summary>
		/// Gets or sets the stream data as stored, that is still encoded by the stream's filters
		/// (but not encrypted).
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfStream InternalStream
		{
			get { return internalStream; }
			set { internalStream = value; }
		}

		/// <summary>
		/// Gets the stream data with the filters of /Filter undone (image compressions stay).
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfStream DecodedStream
		{
			get
			{
				if (internalStream == null)
				{
					return new PdfBlockStream();
				}

				return PdfStreamFilters.DecodeStream(this, internalStream);
			}
		}

		/// <summary>
		/// Gets or sets the decoded data as a byte array. Setting stores the bytes unfiltered.
		/// </summary>
		public byte[] Stream
		{
			get { return DecodedStream.ToArray(); }
			set
			{
				PdfBlockStream data = new PdfBlockStream();
				data.Write(value, 0, value.Length);
				data.Position = 0;
				internalStream = data;
				this[PdfNames.Filter] = null;
				this[PdfNames.DecodeParms] = null;
				IsModified = true;
			}
		}

		/// <summary>
		/// File offset of the stream data in the loaded file.
		/// </summary>
		internal long DataOffset
		{
			get { return dataOffset; }
			set { dataOffset = value; }
		}

		/// <summary>
		/// True while the data of a loaded stream has not been read yet.
		/// </summary>
		internal bool DataNotLoaded
		{
			get { return dataNotLoaded; }
			set { dataNotLoaded = value; }
		}

		/// <summary>
		/// True for a content stream made by this library that holds whole operators, so it is
		/// not joined with the page's other content streams when parsed.
		/// </summary>
		internal bool Partition
		{
			get { return partition; }
			set { partition = value; }
		}

		/// <summary>
		/// True for the data of an inline image (BI ... ID ... EI) of a content stream.
		/// </summary>
		internal bool IsInlineImage
		{
			get { return inlineImage; }
			set { inlineImage = value; }
		}

		/// <summary>
		/// Writes the stream as indirect object: dictionary with /Length, then the (encrypted)
		/// data between "stream" and "endstream".
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void WriteNoCheck(object saveContextObj, long objectNumber)
		{
			PdfSaveContext saveContext = saveContextObj as PdfSaveContext;

			saveContextID = saveContext.ContextId;
			saveContext.Offsets[ObjectNumber] = saveContext.Output.Position;

			byte[] data = internalStream != null ? internalStream.ToArray() : new byte[0];
			data = saveContext.SecurityHandler.Encrypt(data, (int)ObjectNumber, 0);
			this[PdfNames.Length] = new PdfCosNumber(data.Length);

			PdfTokenWriter.WriteIntegers(saveContext.Output, new long[] { ObjectNumber });
			saveContext.Output.Write(objKeywordBytes, 0, objKeywordLength);
			WriteDictionary(saveContext, ObjectNumber);
			saveContext.Output.Write(streamKeywordBytes, 0, streamKeywordLength);
			saveContext.Output.Write(data, 0, data.Length);
			saveContext.Output.Write(endstreamKeywordBytes, 0, endstreamKeywordLength);
			saveContext.Output.Write(endobjKeywordBytes, 0, endobjKeywordLength);
		}

		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosStream other = objectToMatch as PdfCosStream;
			if ((other == null) || !base.IsLogicalMatch(objectToMatch))
			{
				return false;
			}

			byte[] mine = Stream;
			byte[] theirs = other.Stream;
			if (mine.Length != theirs.Length)
			{
				return false;
			}
			for (int i = 0; i < mine.Length; i++)
			{
				if (mine[i] != theirs[i])
				{
					return false;
				}
			}

			return true;
		}
	}
}
