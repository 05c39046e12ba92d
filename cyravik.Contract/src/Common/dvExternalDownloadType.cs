/*
 * Kinds of external download; Undefined is 3, not 0, so the default value is Private.
 */
namespace cyravik.Contract.Common
{
	public enum dvExternalDownloadType
	{
		Private,
		Page,
		Public,
		Undefined,
		UrlForDownloadOnCyravikServer
	}
}
