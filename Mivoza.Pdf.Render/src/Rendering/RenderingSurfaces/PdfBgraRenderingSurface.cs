/*
 * Wraps a concrete BGRA surface picked by the element type T, byte or int, and hands allocation,
 * raw streaming and fit checks to it. Construction creates baseSurface first and then takes its
 * type, channel count and array. Allocate resizes that surface and then refreshes the cached
 * array, so Bitmap stays current.
 */
using System;
using System.ComponentModel;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	public class PdfBgraRenderingSurface<T> : PdfRenderingSurface where T : struct
	{
		/// <summary>
		/// Declared as object because it holds a byte[] or an int[], depending on which branch
		/// built baseSurface.
		/// </summary>
		private object bitmapData;

		public T[] Bitmap => bitmapData as T[];

		public PdfBgraRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
		}

		public PdfBgraRenderingSurface()
			: this(0, 0, 0, 0)
		{
		}

		internal PdfBgraRenderingSurface(int x, int y, int width, int height)
			: this((T[])null, x, y, width, height)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal PdfBgraRenderingSurface(T[] pixels, int x, int y, int width, int height)
		{
			hasAlphaChannel = true;
			// Any T other than byte or int throws. A caller-supplied pixels array reaches the base
			// surface only when T is int.
			if (typeof(T) == typeof(byte))
			{
				baseSurface = new PdfBgraByteRenderingSurface(x, y, width, height);
				bitmapData = (baseSurface as PdfBgraByteRenderingSurface).Bitmap;
			}
			else if (typeof(T) == typeof(int))
			{
				int[] intPixels = (object)pixels as int[];
				baseSurface = new PdfBgraIntRenderingSurface(intPixels, x, y, width, height);
				bitmapData = (baseSurface as PdfBgraIntRenderingSurface).Bitmap;
			}
			else
			{
				throw new ArgumentOutOfRangeException("Surface type can be only byte or int");
			}
			// These values are read from baseSurface, so they must follow its creation above; the
			// channel count is taken from baseSurface.BuildControl.
			type = baseSurface.Type;
			base.channelCount = baseSurface.BuildControl;
			base.width = width;
			base.height = height;
		}

		internal override void Allocate(int x, int y, int width, int height)
		{
			base.width = width;
			base.height = height;
			baseSurface.Allocate(x, y, width, height);
			// The cached array is re-read after baseSurface.Allocate so that Bitmap matches the
			// base surface's storage at the new size.
			if (typeof(T) == typeof(byte))
			{
				bitmapData = (baseSurface as PdfBgraByteRenderingSurface).Bitmap;
			}
			else if (typeof(T) == typeof(int))
			{
				bitmapData = (baseSurface as PdfBgraIntRenderingSurface).Bitmap;
			}
		}

		internal override SurfaceStream GetRawStream()
		{
			return baseSurface.GetRawStream();
		}

		internal override bool BitmapFits(int width, int height)
		{
			return baseSurface.BitmapFits(width, height);
		}
	}
}
