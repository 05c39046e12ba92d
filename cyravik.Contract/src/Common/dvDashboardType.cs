/*
 * Flag values for dashboard sections; each member is a distinct bit, so sections combine, e.g.
 * TaskList | BackendTasks = 0x81.
 */
using System;

namespace cyravik.Contract.Common
{
	[Flags]
	public enum dvDashboardType
	{
		None = 0,
		TaskList = 1,
		MyRecentlyEditedObjects = 2,
		MyRecentlyEditedDocuments = 4,
		RecentlyEditedObjects = 8,
		RecentlyEditedDocuments = 0x10,
		MyRecentlySeenObjects = 0x20,
		MyRecentlySeenDocuments = 0x40,
		BackendTasks = 0x80
	}
}
