/*
 * Maintenance commands: None, ObjectAbspathMaintenance and SecurityMaintenance are 0 to 2, Paused
 * is 4, and 3 has no name.
 */
namespace cyravik.Contract.Common
{
	public enum dvUpdateAbspathCommand
	{
		None,
		ObjectAbspathMaintenance,
		SecurityMaintenance,
		Paused = 4
	}
}
