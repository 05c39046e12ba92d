/*
 * Extension methods that turn resource objects into streams, round a decimal to another amount's
 * precision, test file paths and convert NHibernate DetachedCriteria to and from bytes. The
 * methods share no state and each stands alone.
 */
using System;
using System.Drawing;
using System.IO;
using System.Resources;
using NHibernate.Criterion;
using NHibernate.Util;

namespace cyravik.Services.Helper
{
	public static class ExtensionHelper
	{
		/// <summary>
		/// Rounds the amount to as many decimal places as the reference amount carries, e.g. a tax
		/// amount 19.0035 against a basis amount 100.00 gives 19.00.
		/// </summary>
		public static decimal FlattenTo(this decimal value, decimal reference)
		{
			// Bits 16 to 23 of the fourth element hold the decimal's scale, the count of digits
			// after the point; 100.00 has scale 2, while a reference of 100 has scale 0 and rounds
			// to a whole number.
			int decimals = (decimal.GetBits(reference)[3] >> 16) & 0xFF;
			return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
		}

		public static MemoryStream GetMemoryStream(this ResourceManager resourceManager, string name)
		{
			var obj = resourceManager.GetObject(name);
			// A missing resource yields null, which matches none of the type tests and ends in the
			// InvalidCastException below.
			if (obj is byte[])
			{
				return new MemoryStream((byte[]) obj);
			}
			else if (obj is System.Drawing.Bitmap)
			{
				var memoryStream = new MemoryStream();
				((System.Drawing.Bitmap) obj).Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
				// Rewound so the caller reads the image from its first byte.
				memoryStream.Position = 0;
				return memoryStream;
			}
			else if (obj is Icon)
			{
				var memoryStream = new MemoryStream();
				((Icon) obj).Save(memoryStream);
				memoryStream.Position = 0;
				return memoryStream;
			}

			throw new InvalidCastException("The specified resource is not a binary resource.");
		}

		public static void WriteToStream(this ResourceManager resourceManager, Stream outputStream, string name)
		{
			var obj = resourceManager.GetObject(name);

			// Only bitmaps are accepted here; they are written as PNG at the output stream's
			// current position, and byte arrays or icons throw.
			if (obj is System.Drawing.Bitmap)
			{
				((System.Drawing.Bitmap) obj).Save(outputStream, System.Drawing.Imaging.ImageFormat.Png);
			}
			else
			{
				throw new InvalidCastException("The specified resource is not a binary resource.");
			}
		}

		public static bool IsAccessibleFilePath(this string filePath)
		{
			return File.Exists(filePath);
		}

		public static byte[] SerializeDetachedCriteria(this DetachedCriteria dc)
		{
			var binaryData = SerializationHelper.Serialize(dc);
			return binaryData;
		}

		public static DetachedCriteria DeserializeDetachedCriteria(this byte[] serializedDc)
		{
			// Gives null when the bytes deserialize to something other than a DetachedCriteria.
			var dc = SerializationHelper.Deserialize(serializedDc) as DetachedCriteria;
			return dc;
		}
	}
}
