/*
 * Same shape as IRequiresDvSession, so one public SessionGuid can implement both interfaces.
 */
using System;

namespace cyravik.Contract.Interfaces
{
	public interface IRequiresMaintenanceSession
	{
		Guid SessionGuid { get; set; }
	}
}
