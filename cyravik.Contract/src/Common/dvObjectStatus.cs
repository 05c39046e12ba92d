/*
 * Object status flags, each a separate bit; Default = 0 has no bit set, and CheckedOut | Locked =
 * 3.
 */
using System;

namespace cyravik.Contract.Common
{
	[Flags]
	public enum dvObjectStatus
	{
		Default = 0,
		CheckedOut = 1,
		Locked = 2,
		System = 4,
		WorkflowBlocksVersioning = 8,
		WorkflowAllowsVersioning = 0x10,
		WorkflowRequiresVersioning = 0x20,
		WorkflowBlocksProfileEdit = 0x40,
		WorkflowAllowsProfileEdit = 0x80,
		WorkflowRequiresProfileEdit = 0x100,
		LockedForBatchDelete = 0x200
	}
}
