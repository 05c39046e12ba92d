/*
 * Turns a linked chain of GraphicPathItem commands into a list of DeviceInvoker entries, each a
 * point mapped through a PdfMatrix plus an integer flag of the kind PathCommands tests. HideServer
 * drives the work. Item commands 1 and 2 store the point directly with flag 1 or 2. Commands 3 to
 * 5 build a StubInvoker, and ListDevice appends the points it returns. AttachStub appends a
 * closing entry with flag 79. Entries are read back as a flag plus two coordinates: in order
 * through the overriding DetachDatabase after AllocateCommand sets the cursor, or from the end
 * through SortTextFile and ResolveMemory.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class ConfigLoader : AddinInfo
	{
		/// <summary>
		/// Entries in append order; SortTextFile reads the last entry and ResolveMemory the
		/// second-to-last.
		/// </summary>
		internal List<DeviceInvoker> activeHandler;

		private double propStoreInstance;

		/// <summary>
		/// Read cursor for the overriding DetachDatabase; AllocateCommand sets it and each
		/// successful read advances it by one.
		/// </summary>
		private int parentQuery;

		internal ConfigLoader(double variableToken)
		{
			activeHandler = new List<DeviceInvoker>();
			propStoreInstance = variableToken;
		}

		/// <summary>
		/// Writes the entry's two coordinates into the ref arguments and returns its flag; an index
		/// outside the list makes the List indexer throw, so callers check Count first.
		/// </summary>
		private int DetachDatabase(int variableToken, ref double rootSession, ref double userDataLength)
		{
			rootSession = activeHandler[variableToken].rootSession;
			userDataLength = activeHandler[variableToken].userDataLength;
			return activeHandler[variableToken].variableToken;
		}

		private int HideOptions(int variableToken)
		{
			return activeHandler[variableToken].variableToken;
		}

		private int RemoveConfig(int variableToken)
		{
			return activeHandler[variableToken].variableToken & 0x80;
		}

		internal override int DetachDatabase(ref double variableToken, ref double rootSession)
		{
			// Once the cursor passes the last entry this returns 0 and leaves the ref arguments
			// unchanged.
			if (parentQuery >= activeHandler.Count)
			{
				return 0;
			}
			return DetachDatabase(parentQuery++, ref variableToken, ref rootSession);
		}

		internal int ResolveMemory(ref double variableToken, ref double rootSession)
		{
			if (activeHandler.Count > 1)
			{
				return DetachDatabase(activeHandler.Count - 2, ref variableToken, ref rootSession);
			}
			return 0;
		}

		internal int SortTextFile(ref double variableToken, ref double rootSession)
		{
			if (activeHandler.Count > 0)
			{
				return DetachDatabase(activeHandler.Count - 1, ref variableToken, ref rootSession);
			}
			return 0;
		}

		internal void FreePlugin(double variableToken, double rootSession, int userDataLength)
		{
			activeHandler.Add(new DeviceInvoker(variableToken, rootSession, userDataLength));
		}

		internal void PublishDevice(double variableToken, double rootSession)
		{
			FreePlugin(variableToken, rootSession, 1);
		}

		internal void Uncheck(double variableToken, double rootSession)
		{
			FreePlugin(variableToken, rootSession, 2);
		}

		internal override void AllocateCommand(int variableToken)
		{
			parentQuery = variableToken;
		}

		private void ListDevice(StubInvoker variableToken, int rootSession = 0, bool userDataLength = true)
		{
			double variableToken2 = 0.0;
			double rootSession2 = 0.0;
			int userDataLength2 = 0;
			variableToken.JoinProcess();
			int num;
			// InsertGroup writes a point and an extra flag into the locals and returns a command;
			// the loop stops when that command is 0 once bit 0x80 is ignored.
			while (!PathCommands.SortTextFile((num = variableToken.InsertGroup(ref variableToken2, ref rootSession2, ref userDataLength2))))
			{
				// A returned command 1 is stored as 2 | extra flag when userDataLength is true and
				// the list is not empty; e.g. with two entries stored, command 1 and extra flag 0
				// are stored as 2.
				if (PathCommands.FreePlugin(num) && userDataLength && activeHandler.Count > 0)
				{
					num = 2 | userDataLength2;
				}
				FreePlugin(variableToken2, rootSession2, num | userDataLength2);
			}
		}

		internal void AttachStub()
		{
			if (activeHandler.Count <= 0)
			{
				return;
			}
			// PathCommands.RemoveConfig accepts codes 1 to 14 only, so nothing is appended after
			// flag 0 or after 79 (low four bits 15); a second call in a row therefore adds
			// nothing.
			int target = HideOptions(activeHandler.Count - 1);
			if (PathCommands.RemoveConfig(target))
			{
				FreePlugin(0.0, 0.0, 79);
			}
		}

		internal void HideServer(GraphicPathItem variableToken, PdfMatrix rootSession, bool userDataLength)
		{
			double variableToken2 = 0.0;
			double rootSession2 = 0.0;
			// variableToken2 and rootSession2 hold the current point, already transformed; it
			// starts at (0, 0) and is the first point given to each StubInvoker.
			for (GraphicPathItem nextItem; variableToken != null; variableToken = nextItem)
			{
				double variableToken3;
				double rootSession3;
				double userDataLength2;
				double propStoreInstance;
				double captionHandle;
				double categoryHandle;
				switch (variableToken.ItemCommand)
				{
				case 1:
					variableToken2 = (double)variableToken.Points[0];
					rootSession2 = (double)variableToken.Points[1];
					rootSession.TransformPoint(ref variableToken2, ref rootSession2);
					PublishDevice(variableToken2, rootSession2);
					break;
				case 2:
					variableToken2 = (double)variableToken.Points[0];
					rootSession2 = (double)variableToken.Points[1];
					rootSession.TransformPoint(ref variableToken2, ref rootSession2);
					Uncheck(variableToken2, rootSession2);
					break;
				case 3:
				{
					variableToken3 = (double)variableToken.Points[0];
					rootSession3 = (double)variableToken.Points[1];
					userDataLength2 = (double)variableToken.Points[2];
					propStoreInstance = (double)variableToken.Points[3];
					captionHandle = (double)variableToken.Points[4];
					categoryHandle = (double)variableToken.Points[5];
					rootSession.TransformPoint(ref variableToken3, ref rootSession3);
					rootSession.TransformPoint(ref userDataLength2, ref propStoreInstance);
					rootSession.TransformPoint(ref captionHandle, ref categoryHandle);
					// The last transformed point becomes the current point for the next item.
					StubInvoker variableToken5 = new StubInvoker(variableToken2, rootSession2, variableToken3, rootSession3, userDataLength2, propStoreInstance, captionHandle, categoryHandle, this.propStoreInstance);
					ListDevice(variableToken5);
					variableToken2 = captionHandle;
					rootSession2 = categoryHandle;
					break;
				}
				case 4:
					userDataLength2 = (double)variableToken.Points[0];
					propStoreInstance = (double)variableToken.Points[1];
					captionHandle = (double)variableToken.Points[2];
					categoryHandle = (double)variableToken.Points[3];
					rootSession.TransformPoint(ref userDataLength2, ref propStoreInstance);
					rootSession.TransformPoint(ref captionHandle, ref categoryHandle);
					// Only two points are read, so the current point is passed again as the second
					// point.
					StubInvoker variableToken4 = new StubInvoker(variableToken2, rootSession2, variableToken2, rootSession2, userDataLength2, propStoreInstance, captionHandle, categoryHandle, this.propStoreInstance);
					ListDevice(variableToken4);
					variableToken2 = captionHandle;
					rootSession2 = categoryHandle;
					break;
				case 5:
					variableToken3 = (double)variableToken.Points[0];
					rootSession3 = (double)variableToken.Points[1];
					captionHandle = (double)variableToken.Points[2];
					categoryHandle = (double)variableToken.Points[3];
					rootSession.TransformPoint(ref variableToken3, ref rootSession3);
					rootSession.TransformPoint(ref captionHandle, ref categoryHandle);
					// The end point is passed twice, as the third and the fourth point.
					StubInvoker variableToken6 = new StubInvoker(variableToken2, rootSession2, variableToken3, rootSession3, captionHandle, categoryHandle, captionHandle, categoryHandle, this.propStoreInstance);
					ListDevice(variableToken6);
					variableToken2 = captionHandle;
					rootSession2 = categoryHandle;
					break;
				// Does not move the current point; item commands outside 1 to 6 are skipped.
				case 6:
					AttachStub();
					break;
				}
				nextItem = variableToken.Next;
			}
			// Has no effect if the last item was command 6, since the last entry is then already
			// 79.
			if (userDataLength)
			{
				AttachStub();
			}
		}
	}
}
