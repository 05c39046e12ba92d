using System;
using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Builds a PDF image from PNG data; the pixel data is kept Flate-compressed with the PNG
  /// predictors, palette and transparency become the colour space and a soft mask.
  /// </summary>
  public class PdfPngImage : PdfImage
  {
    /// <summary>
    /// Initializes a new instance of the Mivoza.Pdf.Graphics.PdfPngImage class.
    /// </summary>
    /// <param name="fileName">File containing png image.</param>
    public PdfPngImage(string fileName)
    {
      using (Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
      {
        LoadImage(stream);
      }
    }

    /// <summary>
    /// Initializes a new instance of the Mivoza.Pdf.Graphics.PdfPngImage class.
    /// </summary>
    /// <param name="stream">Stream containing png image.</param>
    public PdfPngImage(Stream stream)
    {
      LoadImage(stream);
    }

    private void LoadImage(Stream stream)
    {
      PngDecoder pngDecoder = new PngDecoder();
      pngDecoder.Decode(stream);
      ImageStream = pngDecoder.GetImage();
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
