/*
 * Wraps a COS object so it is written as a numbered "N obj ... endobj" entry. During a save,
 * ProcessDrive or AssignObjectNumber gives it a number once per save context. Save then records
 * its offset and writes it, also once per context, under that number. ProcessObject separately
 * reports the first time a context is seen.
 */
namespace Mivoza.Pdf.NetStandard
{
	using System.ComponentModel;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.Core.Encodings;
	internal class PdfIndirectObject : PdfCosObject, AddinEditor
	{
		private PdfCosObject variableToken;
		private long rootSession;
		private long userDataLength;
		private int propStoreMap;
		private int generatorAvailable;
		private int captionHandle;
		internal PdfIndirectObject(PdfCosObject variableToken)
		{
			this.currentManager = PdfCosObjectType.CosContainer;
			this.variableToken = variableToken;
		}
		internal PdfCosObject CloneDrive
		{
			get
			{
				return this.variableToken;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public long Number
		{
			get
			{
				return this.RegisterPane;
			}
			set
			{
			}
		}
		internal long RegisterPane
		{
			get
			{
				return this.rootSession;
			}
			set
			{
				this.rootSession = value;
			}
		}
		internal long ToggleNode
		{
			get
			{
				return this.userDataLength;
			}
			set
			{
				this.userDataLength = value;
			}
		}
		/// <summary>
		/// Uses the given number and returns the next free one only the first time a context is
		/// seen. For context 5 and number 12 the object becomes 12 and 13 is returned, while a
		/// second call in context 5 returns its argument unchanged.
		/// </summary>
		internal long ProcessDrive(PdfSaveContext variableToken, long rootSession)
		{
			if (variableToken.ContextId != this.propStoreMap)
			{
				this.propStoreMap = variableToken.ContextId;
				this.rootSession = rootSession;
				rootSession += 1L;
			}
			return rootSession;
		}
		public bool ProcessObject(object saveContext)
		{
			PdfSaveContext queueSerializer = saveContext as PdfSaveContext;
			bool result = this.captionHandle != queueSerializer.ContextId;
			this.captionHandle = queueSerializer.ContextId;
			return result;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public long AssignObjectNumber(object saveContext, long objectNumber)
		{
			return this.ProcessDrive(saveContext as PdfSaveContext, objectNumber);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public long AssignObjectNumberNoCheck(object saveContext, long objectNumber)
		{
			this.propStoreMap = (saveContext as PdfSaveContext).ContextId;
			this.rootSession = objectNumber;
			return objectNumber += 1L;
		}
		/// <summary>
		/// The objectNumber argument is ignored in favour of the number assigned earlier, which is
		/// also the key of the offset entry.
		/// </summary>
		internal override void Save(PdfSaveContext saveContext, long objectNumber)
		{
			if (saveContext.ContextId != this.generatorAvailable)
			{
				this.generatorAvailable = saveContext.ContextId;
				saveContext.Offsets[this.rootSession] = saveContext.Output.Position;
				PdfTokenWriter.WriteIntegers(saveContext.Output, new long[]
				{
					this.rootSession
				});
				saveContext.Output.Write(Mivoza.Pdf.Core.Cos.PdfCosObject.objKeywordBytes, 0, Mivoza.Pdf.Core.Cos.PdfCosObject.objKeywordLength);
				this.CloneDrive.Save(saveContext, this.rootSession);
				saveContext.Output.Write(Mivoza.Pdf.Core.Cos.PdfCosObject.endobjKeywordBytes, 0, Mivoza.Pdf.Core.Cos.PdfCosObject.endobjKeywordLength);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Write(object saveContext, long objectNumber)
		{
			this.Save(saveContext as PdfSaveContext, objectNumber);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void WriteNoCheck(object saveContext, long objectNumber)
		{
			this.Save(saveContext as PdfSaveContext, objectNumber);
		}
	}
}
