using System;
using System.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Base class of all COS objects.
	/// </summary>
	public abstract class PdfCosObject
	{
		// Byte runs shared by every writer of indirect objects and streams.
		internal static readonly byte[] objKeywordBytes = Encoding.ASCII.GetBytes("0 obj\n");
		internal static readonly int objKeywordLength = objKeywordBytes.Length;
		internal static readonly byte[] endobjKeywordBytes = Encoding.ASCII.GetBytes("\nendobj\n");
		internal static readonly int endobjKeywordLength = endobjKeywordBytes.Length;
		internal static readonly byte[] streamKeywordBytes = Encoding.ASCII.GetBytes("\nstream\n");
		internal static readonly int streamKeywordLength = streamKeywordBytes.Length;
		internal static readonly byte[] endstreamKeywordBytes = Encoding.ASCII.GetBytes("\nendstream");
		internal static readonly int endstreamKeywordLength = endstreamKeywordBytes.Length;

		/// <summary>
		/// Type of this object, set by each derived constructor.
		/// </summary>
		protected PdfCosObjectType currentManager;

		/// <summary>
		/// Gets the type of this COS object.
		/// </summary>
		public PdfCosObjectType Type
		{
			get { return currentManager; }
		}

		/// <summary>
		/// Writes the object in PDF syntax to the save context's output.
		/// </summary>
		internal abstract void Save(PdfSaveContext saveContext, long objectNumber);

		/// <summary>
		/// True when the given object holds the same value.
		/// </summary>
		protected internal virtual bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			return ReferenceEquals(this, objectToMatch);
		}

		/// <summary>
		/// Releases the children of a container; simple objects have none.
		/// </summary>
		internal virtual void ReleaseChildren()
		{
		}

		/// <summary>
		/// Returns a copy of this object.
		/// </summary>
		internal virtual PdfCosObject Copy()
		{
			return this;
		}
	}
}
