using System;

namespace Org.Mentalis.Multimedia
{
	/// <summary>
	/// The exception that is thrown when a media file cannot be accessed.
	/// </summary>
	public class MediaException : Exception
	{
		public MediaException(string Message):base(Message)
		{
		}
		/// <summary>
		/// Default message for callers that have no detail to report.
		/// </summary>
		public MediaException():base("An error occured while accessing the media file.")
		{
		}
		/// <summary>
		/// Returns a string representation for this exception.
		/// </summary>
		/// <returns>A string representation for this exception.</returns>
		public override string ToString()
		{
			// Message and stack trace are joined on one line.
			return "MediaException: " + Message + " " + StackTrace;
		}
	}
}
