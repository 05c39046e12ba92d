using System;
using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging.Gif;

namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Builds a PDF image from the first image block of GIF data: the LZW data is decoded and kept
  /// Flate-compressed, the colour table becomes an indexed colour space and a transparent colour
  /// a colour key mask.
  /// </summary>
  public class PdfGifImage : PdfImage
  {
    /// <summary>
    /// Initializes a new instance of the Mivoza.Pdf.Graphics.PdfGifImage class.
    /// </summary>
    /// <param name="fileName">File containing gif image.</param>
    public PdfGifImage(string fileName)
    {
      using (Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
      {
        LoadImage(stream);
      }
    }

    /// <summary>
    /// Initializes a new instance of the Mivoza.Pdf.Graphics.PdfGifImage class.
    /// </summary>
    /// <param name="stream">Stream containing gif image.</param>
    public PdfGifImage(Stream stream)
    {
      LoadImage(stream);
    }

    private void LoadImage(Stream stream)
    {
      GifDecoder gifDecoder = new GifDecoder();
      gifDecoder.Decode(stream);
      if (gifDecoder.Blocks.Count == 0)
      {
        throw new GifDecodeException("GIF data holds no image.");
      }
      ImageStream = gifDecoder.Blocks[0].GetImage(false);
      colorSpace = PdfColorSpace.CreateFromCosColorSpace(ImageStream[PdfNames.ColorSpace]);
    }

    public override int Width
    {
      get
      {
        return ImageStream.GetKeyValueAsInt("/Width", 0);
      }
      set
      {
        if (value <= 0)
        {
          throw new ArgumentOutOfRangeException("Width", "Width cannot be less than or equal to zero.");
        }

        ImageStream[PdfNames.Width] = new PdfCosNumber(value);
      }
    }

    public override int Height
    {
      get
      {
        return ImageStream.GetKeyValueAsInt("/Height", 0);
      }
      set
      {
        if (value <= 0)
        {
          throw new ArgumentOutOfRangeException("Height", "Height cannot be less than or equal to zero.");
        }

        ImageStream[PdfNames.Height] = new PdfCosNumber(value);
      }
    }
  }
}
