using System;

namespace cyravik.AdminContract.Interfaces
{
	/// <summary>
	/// Request that runs only for a logged-in admin session (UserLogin of the admin service).
	/// </summary>
	public interface IRequiresAdminSession
	{
		Guid SessionGuid { get; set; }
	}
}
