/*
 * Exposes import account credentials and a system reference number as settable properties.
 */
namespace cyravik.Contract.Interfaces
{
	public interface IRequiresDvImportAccount
	{
		string UserName { get; set; }

		string Password { get; set; }

		int SystemReference { get; set; }
	}
}
