/*
 * States of an external download, numbered 0 for Created through 4 for Error.
 */
namespace cyravik.Contract.Common
{
	public enum dvExternalDownloadStatus
	{
		Created,
		Sent,
		Closed,
		Completed,
		Error
	}
}
