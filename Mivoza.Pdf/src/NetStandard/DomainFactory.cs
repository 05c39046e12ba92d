namespace Mivoza.Pdf.NetStandard
{
	using System.ComponentModel;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.Core.Encodings;
	internal class DomainFactory : PdfCosObject, AddinEditor
	{
		private PdfCosObject variableToken;
		private long rootSession;
		private long userDataLength;
		private int propStoreMap;
		private int generatorAvailable;
		private int captionHandle;
		internal DomainFactory(PdfCosObject variableToken)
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
		internal long ProcessDrive(QueueSerializer variableToken, long rootSession)
		{
			if (variableToken.NavigateMemory != this.propStoreMap)
			{
				this.propStoreMap = variableToken.NavigateMemory;
				this.rootSession = rootSession;
				rootSession += 1L;
			}
			return rootSession;
		}
		public bool ProcessObject(object saveContext)
		{
			QueueSerializer queueSerializer = saveContext as QueueSerializer;
			bool result = this.captionHandle != queueSerializer.NavigateMemory;
			this.captionHandle = queueSerializer.NavigateMemory;
			return result;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public long AssignObjectNumber(object saveContext, long objectNumber)
		{
			return this.ProcessDrive(saveContext as QueueSerializer, objectNumber);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public long AssignObjectNumberNoCheck(object saveContext, long objectNumber)
		{
			this.propStoreMap = (saveContext as QueueSerializer).NavigateMemory;
			this.rootSession = objectNumber;
			return objectNumber += 1L;
		}
		internal override void Save(QueueSerializer saveContext, long objectNumber)
		{
			if (saveContext.NavigateMemory != this.generatorAvailable)
			{
				this.generatorAvailable = saveContext.NavigateMemory;
				saveContext.DetachDatabase[this.rootSession] = saveContext.InsertGroup.Position;
				PathQueue.UpdateActivator(saveContext.InsertGroup, new long[]
				{
					this.rootSession
				});
				saveContext.InsertGroup.Write(Mivoza.Pdf.Core.Cos.PdfCosObject.objKeywordBytes, 0, Mivoza.Pdf.Core.Cos.PdfCosObject.objKeywordLength);
				this.CloneDrive.Save(saveContext, this.rootSession);
				saveContext.InsertGroup.Write(Mivoza.Pdf.Core.Cos.PdfCosObject.endobjKeywordBytes, 0, Mivoza.Pdf.Core.Cos.PdfCosObject.endobjKeywordLength);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Write(object saveContext, long objectNumber)
		{
			this.Save(saveContext as QueueSerializer, objectNumber);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void WriteNoCheck(object saveContext, long objectNumber)
		{
			this.Save(saveContext as QueueSerializer, objectNumber);
		}
	}
}
