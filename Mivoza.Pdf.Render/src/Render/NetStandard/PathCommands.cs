/*
 * Static tests on an integer entry flag. Each test first clears bit 0x80. It then compares the low
 * four bits as a code, or checks bits 0x10, 0x20 and 0x40 on their own. ConfigLoader uses these
 * tests to end a read loop, to rewrite a flag and to decide on a closing entry.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	internal class PathCommands
	{
		internal const int variableToken = 0;

		internal const int rootSession = 1;

		internal const int userDataLength = 2;

		internal const int propStoreMap = 3;

		internal const int generatorAvailable = 4;

		internal const int captionHandle = 15;

		internal const int urlHandle = 15;

		internal const int propStoreInstance = 0;

		internal const int activeHandler = 16;

		internal const int parentQuery = 32;

		internal const int dataAvailable = 64;

		internal const int nextContainer = 128;

		internal const int categoryHandle = 240;

		public PathCommands()
		{
		}

		internal static bool RemoveConfig(int command)
		{
			// -129 is ~0x80, so bit 0x80 never changes a result; codes 1 to 14 pass, e.g. 0x81
			// becomes 1 and returns true.
			command &= -129;
			if (command >= 1)
			{
				return command < 15;
			}
			return false;
		}

		internal static bool ResolveMemory(int command)
		{
			command &= -129;
			if (command >= 2)
			{
				return command < 15;
			}
			return false;
		}

		internal static bool SortTextFile(int command)
		{
			command &= -129;
			return command == 0;
		}

		internal static bool FreePlugin(int command)
		{
			command &= -129;
			return command == 1;
		}

		internal static bool PublishDevice(int command)
		{
			command &= -129;
			return command == 2;
		}

		internal static bool Uncheck(int command)
		{
			command &= -129;
			if (command != 3)
			{
				return command == 4;
			}
			return true;
		}

		internal static bool ListDevice(int command)
		{
			command &= -129;
			return command == 3;
		}

		internal static bool AttachStub(int command)
		{
			command &= -129;
			return command == 4;
		}

		internal static bool HideServer(int command)
		{
			command &= -129;
			// True whenever all four low bits are set, whatever the higher bits; e.g. 79 and 31
			// both pass.
			return (command & 15) == 15;
		}

		internal static bool ViewAssistant(int command)
		{
			command &= -129;
			// -49 is ~0x30, so bits 0x10 and 0x20 are ignored: 79, 95 and 111 all pass.
			return (command & -49) == 79;
		}

		internal static bool BuildControl(int command)
		{
			command &= -129;
			// True for code 0, for code 1, or when all four low bits are set.
			if (!SortTextFile(command) && !FreePlugin(command))
			{
				return HideServer(command);
			}
			return true;
		}

		internal static bool RebuildTreeNode(int command)
		{
			command &= -129;
			return (command & 0x20) != 0;
		}

		internal static bool SearchView(int command)
		{
			command &= -129;
			return (command & 0x10) != 0;
		}

		internal static bool ClearGroup(int command)
		{
			command &= -129;
			return (command & 0x30) != 0;
		}

		internal static bool SearchSymbol(int command)
		{
			command &= -129;
			return (command & 0x40) != 0;
		}

		internal static int FormatBookmark(int command)
		{
			command &= -129;
			return command & 0x40;
		}

		internal static int FormatEditor(int command)
		{
			command &= -129;
			// Clears bits 0x10 and 0x20 and keeps every other bit below 0x80.
			return command & -49;
		}

		internal static int OpenDialog(int command)
		{
			command &= -129;
			return command & 0x30;
		}

		internal static int DisconnectNetwork(int command, int flags)
		{
			command &= -129;
			int num = FormatEditor(command);
			// Clears bits 0x10, 0x20 and 0x80, then ORs in flags; e.g. command 0x9F with flags
			// 0x10 gives 0x1F.
			return num | flags;
		}
	}
}
