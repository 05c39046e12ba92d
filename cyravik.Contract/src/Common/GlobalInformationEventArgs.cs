using System;

namespace cyravik.Contract.Common
{
	/// <summary>
	/// Progress and state message of a server maintenance operation (database, index, backup),
	/// raised inside the server and sent to the admin service on the "maintenance" event channel.
	/// Stamped with local time when it is created.
	/// </summary>
	public class GlobalInformationEventArgs : EventArgs
	{
		public GlobalInformationEventArgs()
		{
			Datetime = DateTime.Now;
		}

		public int Progress { get; set; }

		public GlobalInformationEventMessageType MessageType { get; set; }

		public string Message { get; set; }

		public GlobalInformationEventOperationType OperationType { get; set; }

		public DateTime Datetime { get; set; }
	}
}
