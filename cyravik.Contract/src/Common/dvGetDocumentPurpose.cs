/*
 * Purposes for fetching a document; Default is 0 and the default value.
 */
namespace cyravik.Contract.Common
{
	public enum dvGetDocumentPurpose
	{
		Default,
		Export,
		Mail,
		Attachment,
		Conversion
	}
}
