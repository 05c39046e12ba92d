/*
 * Session kinds: Desktop, Web and Mobile are 0 to 2, the named kinds carry explicit codes, and
 * System follows 102, so it is 103.
 */
namespace cyravik.Contract.Common
{
	public enum dvSessionType
	{
		Desktop,
		Web,
		Mobile,
		IxveNor_WAWI = 670,
		IxveNor_FIBU = 671,
		IxveNor_Kassenbuch = 672,
		MDSI_smadoX = 102,
		System
	}
}
