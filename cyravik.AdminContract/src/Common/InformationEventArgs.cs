/*
 * Event data for a progress report, holding a progress number, message type, message, operation
 * and timestamp that only the constructors can set.
 */
using cyravik.Contract;
using ServiceStack;
using System;

namespace cyravik.AdminContract.Common
{
	public class InformationEventArgs : EventArgs
	{  

		/// <summary>
		/// Leaves every property at its default: Progress is 0, the strings are null, and Datetime
		/// is DateTime.MinValue.
		/// </summary>
		public InformationEventArgs()
		{
		}

		public InformationEventArgs(int progress, string messageType, string message, string operation, DateTime datetime)
		{
			this.Progress = progress;
		
			this.Operation = operation;
			this.MessageType = messageType;
			this.Message = message;
			this.Datetime = datetime;
		}

        public int Progress { get; private set; }

		public string MessageType { get; private set; }

		public string Message { get; private set; }

		public string Operation { get; private set; }

		public DateTime Datetime { get; private set; }

		
	}
}
