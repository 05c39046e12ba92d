using System;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Read-only view of the signed parts of a file: the spans of a signature /ByteRange
	/// (pairs of start and length) read one after the other.
	/// </summary>
	internal class ByteRangeStream : Stream
	{
		private Stream file;
		private long[] byteRange;
		private long length;
		private long position;

		internal ByteRangeStream(Stream file, long[] byteRange)
		{
			this.file = file;
			this.byteRange = byteRange;
			// Length is the sum of the odd entries (the span lengths). For example, {0, 100, 200,
			// 50} gives 150.
			for (int i = 1; i < byteRange.Length; i += 2)
			{
				this.length += byteRange[i];
			}
		}

		public override bool CanRead => true;

		public override bool CanSeek => false;

		public override bool CanWrite => false;

		public override long Length => length;

		public override long Position
		{
			get { return position; }
			set { throw new NotSupportedException(); }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int total = 0;
			while (count > 0 && position < length)
			{
				// Find the span holding the current position.
				long spanStart = 0;
				int span = 0;
				// This walks the spans from the first one on every pass. For example, with {0,
				// 100, 200, 50}, position 120 skips the first span (spanStart 100, span 2), so
				// inSpan is 20 and the file offset is 220.
				while (span + 1 < byteRange.Length && position >= spanStart + byteRange[span + 1])
				{
					spanStart += byteRange[span + 1];
					span += 2;
				}

				long inSpan = position - spanStart;
				// The chunk stops at the end of the span, so one file read never runs into the gap
				// between spans.
				int chunk = (int)Math.Min(count, byteRange[span + 1] - inSpan);
				// The file is seeked before every read because consecutive spans are not adjacent
				// in the file.
				file.Seek(byteRange[span] + inSpan, SeekOrigin.Begin);
				int read = file.Read(buffer, offset, chunk);
				// A short or empty file read ends the loop, so total may be less than count.
				if (read <= 0)
				{
					break;
				}

				position += read;
				offset += read;
				count -= read;
				total += read;
			}

			return total;
		}

		/// <summary>
		/// Returns all signed bytes.
		/// </summary>
		internal byte[] ReadAll()
		{
			byte[] data = new byte[length];
			// The Position setter throws, so this is the only rewind. ReadAll always starts from
			// the first signed byte, whatever Read calls came before.
			position = 0;
			int offset = 0;
			int read;
			while (offset < data.Length && (read = Read(data, offset, data.Length - offset)) > 0)
			{
				offset += read;
			}
			return data;
		}

		public override void Flush()
		{
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}
	}
}
