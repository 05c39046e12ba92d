using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if a workflow task can't be found.
	/// </summary>
	[Serializable]
	public class TaskNotFoundException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of the session owner.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public TaskNotFoundException(string userName, LocalizedServerMessage message)
			: base(userName, message)
        { 
        }
    }
}
