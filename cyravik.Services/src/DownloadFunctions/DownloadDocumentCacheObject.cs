/*
 * Carries a download document identifier and token, and only code in this assembly can set the
 * token.
 */
namespace cyravik.Services.DownloadFunctions
{
    public class DownloadDocumentCacheObject
    {
	   public string DownloadDocumentIdentifier
	   {
		  get;
		  set;
	   }

	   public string DownloadDocumentToken
	   {
		  get;
		  internal set;
	   }
    }
}
