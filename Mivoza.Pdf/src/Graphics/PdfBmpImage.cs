/*
 * Builds a PDF image from bitmap data: both constructors pass a stream to HideOptions, which has
 * BmpDecoder turn it into the image's COS stream and then derives the color space from that
 * stream's ColorSpace entry. Width and Height read and write entries of that stream, and
 * RemoveConfig checks a stream for the 'BM' signature.
 */
using System;
using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.NetStandard;


namespace Mivoza.Pdf.Graphics
{
  public class PdfBmpImage : PdfImage
  {
    public PdfBmpImage(Stream stream)
    {
      HideOptions(stream);
    }

    public PdfBmpImage(string fileName)
    {
      // Starts as null so the finally block closes the file only if File.OpenRead succeeded.
      System.IO.FileStream stream = null;
      try
      {
        stream = System.IO.File.OpenRead(fileName);
        HideOptions(stream);
      }
      finally
      {
        if (stream != null)
        {
          stream.Close();
        }
      }
    }

    internal void HideOptions(Stream stream)
    {
      BmpDecoder bmpDecoder = new BmpDecoder();
      bmpDecoder.SaveToolbar(stream);
      ImageStream = bmpDecoder.ToImageStream();

      // ImageStream must be assigned first, because the color space is read from its ColorSpace
      // entry.
      colorSpace = PdfColorSpace.CreateFromCosColorSpace(ImageStream[PdfNames.ColorSpace]);
    }

    public override int Width
    {
      get
      {
        // Returns 0 when the stream has no /Width entry.
        return ImageStream.GetKeyValueAsInt("/Width", 0);
      }
      set
      {
        // Zero or negative sizes are rejected before the entry is written, so a stored size is
        // always at least 1.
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

    internal static bool RemoveConfig(Stream stream)
    {
      byte[] header = new byte[2];
      stream.Read(header, 0, 2);
      // Steps back over the two bytes just read, so whatever reads the stream next starts where
      // this check began.
      stream.Seek(-2, SeekOrigin.Current);

      return header[0] == 'B' && header[1] == 'M';
    }
  }
}
