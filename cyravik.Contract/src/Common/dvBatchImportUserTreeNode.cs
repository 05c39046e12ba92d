using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
	/// <summary>
	/// Entry of the batch import user tree (ImportAdmin_GetImportUsersTree); no member of it is
	/// read or written by any part yet.
	/// </summary>
	[DataContract]
	public class dvBatchImportUserTreeNode
	{
	}
}
