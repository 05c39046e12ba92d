using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Imaging
{
	/// <summary>
	/// Represents context data for image decoding.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PdfImageDecoderContext
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfImageDecoderContext()
		{
			// An empty array rather than null, so a reader of Buffer never gets null unless one is
			// assigned.
			buffer = new byte[] { };
			decodeForRendering = false;
			decodeForNextGenEngine = false;
			decodeForNextGenNativeEngine = false;
			decodeToBgra = false;
			isNativeJpegSupportAvailable = false;
		}

		/// <summary>
		/// Gets or set buffer to be used instead of allocating new one.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public byte[] Buffer { get { return buffer; } set { buffer = value; } }
		/// <summary>
		/// Gets or set value indicating whether buffer is to be used.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool UseBuffer { get { return useBuffer; } set { useBuffer = value; } }

		/// <summary>
		/// Gets or sets value indicating whether image is to be decoded for rendering (to screen or paper). 
		/// Decoding for rendering may reduce final image quality and size.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool DecodeForRendering { get { return decodeForRendering; } set { decodeForRendering = value; } }

		/// <summary>
		/// Gets or set value indicating native jpeg support availability.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsNativeJpegSupportAvailable { get { return isNativeJpegSupportAvailable; } set { isNativeJpegSupportAvailable = value; } }

		/// <summary>
		/// Gets or set value indicating whether image is to be decoded for next-gen rendering engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool DecodeForNextGenEngine { get { return decodeForNextGenEngine; } set { decodeForNextGenEngine = value; } }

		/// <summary>
		/// Gets or set value indicating whether image is to be decoded for next-gen native rendering engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool DecodeForNextGenNativeEngine { get { return decodeForNextGenNativeEngine; } set { decodeForNextGenNativeEngine = value; } }
		
		/// <summary>
		/// Gets or sets need for image decode to Bgra format. This property is idependent of <see cref="DecodeForRendering"/> property.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool DecodeToBgra { get { return decodeToBgra; } set { decodeToBgra = value; } }

		/// <summary>
		/// Gets or sets whether stride be aligned to 4-byte boundary.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool AlignStrideTo4Bytes { get { return alignStrideTo4Bytes; } set { alignStrideTo4Bytes = value; } }

		private byte[] buffer;
		private bool useBuffer;
		private bool decodeForRendering;
		private bool isNativeJpegSupportAvailable;
		private bool decodeForNextGenEngine;
		private bool decodeForNextGenNativeEngine;
		private bool decodeToBgra;
		private bool alignStrideTo4Bytes;
	}
}
