/*
 * Flag bits for user management item kinds; Group | User = 3 holds both bits.
 */
using System;

namespace cyravik.Contract.Common
{
	[Flags]
	public enum dvUsermanagementItemType
	{
		None = 0,
		Group = 1,
		User = 2,
		Path = 4
	}
}
