/*
 * Holds one user's available rights value for one object, as plain integer ids.
 */
#pragma warning disable 1591

namespace cyravik.Services.Security
{
	internal class CachedUserObjectRight
	{
		internal int UserId { get; set; }

		internal int ObjectId { get; set; }

		internal int AvailableRights { get; set; }
	}
}
