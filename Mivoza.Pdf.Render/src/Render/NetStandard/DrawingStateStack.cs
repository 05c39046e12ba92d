/*
 * Thin last-in-first-out wrapper over Stack<DrawingState> exposing only Count, Push, Pop and Peek;
 * Pop and Peek on an empty stack throw InvalidOperationException from the underlying Stack, so
 * Count is the guard before either.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class DrawingStateStack
	{
		private Stack<DrawingState> items;

		internal DrawingStateStack()
		{
			items = new Stack<DrawingState>();
		}

		internal int Count
		{
			get { return items.Count; }
		}

		internal void Push(DrawingState item)
		{
			this.items.Push(item);
		}

		internal DrawingState Pop()
		{
			return items.Pop();
		}

		internal DrawingState Peek()
		{
			return items.Peek();
		}
	}
}
