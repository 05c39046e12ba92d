/*
 * Session states; Disconnected is 0, so an unset value reads as Disconnected.
 */
namespace cyravik.Contract.Common
{
	public enum dvSessionState
	{
		Disconnected,
		Connected,
		Expired
	}
}
