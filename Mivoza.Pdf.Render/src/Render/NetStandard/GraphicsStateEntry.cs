/*
 * One graphics-stack entry: an optional name, an ActivityDictionary and a blend mode that starts
 * as Normal; the copy constructor clones the dictionary, keeps the mode and leaves the name null.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class GraphicsStateEntry
	{
		internal GraphicsStateEntry()
		{
			this.userDataLength = PdfBlendMode.Normal;
		}

		internal GraphicsStateEntry(GraphicsStateEntry source)
		{
			this.rootSession = new ActivityDictionary(source.rootSession);
			this.userDataLength = source.userDataLength;
		}

		internal string variableToken;

		internal ActivityDictionary rootSession;

		internal PdfBlendMode userDataLength;
	}
}
