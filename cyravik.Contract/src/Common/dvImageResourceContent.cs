/*
 * Image size variants for a resource, with NoContent as 0, the default value.
 */
namespace cyravik.Contract.Common
{
	public enum dvImageResourceContent
	{
		NoContent,
		Imgsmall,
		Imgsmallselected,
		Imgmedium,
		Imglarge,
		Imgxlarge
	}
}
