using System.Collections.Generic;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Last-in, first-out store of saved drawing states; the most recently pushed token is the one
	/// peeked or popped.
	/// </summary>
	internal class MemoryStack
	{
		private Stack<OutlineToken> items;

		internal MemoryStack()
		{
			items = new Stack<OutlineToken>();
		}

		internal int DisconnectSelection
		{
			get { return items.Count; }
		}

		internal void BatchBuildMenu(OutlineToken item)
		{
			this.items.Push(item);
		}

		/// <summary>
		/// Throws InvalidOperationException when the stack is empty.
		/// </summary>
		internal OutlineToken ConnectRegistry()
		{
			return items.Pop();
		}

		internal OutlineToken UpdateActivator()
		{
			return items.Peek();
		}
	}
}
