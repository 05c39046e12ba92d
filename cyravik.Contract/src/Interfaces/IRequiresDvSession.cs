/*
 * Carries a session GUID; a single public SessionGuid property also satisfies
 * IRequiresMaintenanceSession.
 */
using System;

namespace cyravik.Contract.Interfaces
{
	public interface IRequiresDvSession
	{
		Guid SessionGuid { get; set; }
	}
}
