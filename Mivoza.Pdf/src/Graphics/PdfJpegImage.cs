/*
 * Wraps JPEG data as a PDF image whose stream keeps the compressed bytes and marks them with the
 * DCTDecode filter. LoadImage either adopts a PdfBlockStream as it is or copies any other stream
 * into a new one. It then runs JpegDecoder over those bytes to fill in Decode, Orientation, Width,
 * Height, BitsPerComponent and the color space. IsJpeg runs the same SelectPane test and then
 * restores the stream position, so a stream can be probed before it is loaded.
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
  public class PdfJpegImage : PdfImage
  {
    /// <summary>
    /// Initializes a new instance of the Mivoza.Pdf.Graphics.PdfJpegImage class.
    /// </summary>
    /// <param name="fileName">File containing jpeg image.</param>
    public PdfJpegImage(string fileName)
    {
      // A FileStream is always copied into a PdfBlockStream by LoadImage, so the file can be
      // closed as soon as loading returns.
      using (Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
      {
        LoadImage(stream);
      }
    }

    /// <summary>
    /// Initializes a new instance of the Mivoza.Pdf.Graphics.PdfJpegImage class.
    /// </summary>
    /// <param name="stream">Stream containing jpeg image.</param>
    public PdfJpegImage(Stream stream)
    {
      LoadImage(stream);
    }

    private void LoadImage(Stream stream)
    {
      ImageStream = new PdfCosStream();
      ImageStream[PdfNames.Subtype] = PdfNames.Image;

      PdfBlockStream blockStream = stream as PdfBlockStream;

      // A PdfBlockStream is used directly without copying, so the image and the caller share the
      // same object.
      if (blockStream != null)
      {
        ImageStream.InternalStream = blockStream;
      }
      else
      {
        // Copies from the stream's current position in 64 KB chunks until Read returns 0.
        byte[] buffer = new byte[65536];
        ImageStream.InternalStream = new PdfBlockStream();
        int bytesRead = stream.Read(buffer, 0, buffer.Length);
        while (bytesRead > 0)
        {
          ImageStream.InternalStream.Write(buffer, 0, bytesRead);
          bytesRead = stream.Read(buffer, 0, buffer.Length);
        }
        // Rewinds so JpegDecoder starts at the first copied byte.
        ImageStream.InternalStream.Position = 0;
      }

      ImageStream[PdfNames.Filter] = PdfNames.DCTDecode;

      JpegDecoder jpegInfo = new JpegDecoder(ImageStream.InternalStream);
      if (!jpegInfo.SelectPane())
      {
        throw new JpegDecodeException("Invalid JPEG image");
      }

      int min = 0;
      int max = 1;
      // Each component normally maps as [0 1]; with an Adobe segment and four components the pair
      // becomes [1 0], inverting every channel.
      if (jpegInfo.HasAdobeSegment)
      {
        if (jpegInfo.ComponentCount == 4)
        {
          min = 1;
          max = 0;
        }
      }

      PdfCosArray decode = new PdfCosArray();
      // Adds one min/max pair per component, so three components give six numbers, e.g. [0 1 0 1 0
      // 1].
      for (int i = 0; i < jpegInfo.ComponentCount; i++)
      {
        decode.Add(new PdfCosNumber(min));
        decode.Add(new PdfCosNumber(max));
      }
      ImageStream[PdfNames.Decode] = decode;

      Orientation = (PdfImageOrientation) jpegInfo.FormatTemplate;

      // These setters throw ArgumentOutOfRangeException if the decoder reports a zero size.
      Width = jpegInfo.Width;
      Height = jpegInfo.Height;
      ImageStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);

      // Component counts other than 1, 3 or 4 leave ColorSpace unset.
      switch (jpegInfo.ComponentCount)
      {
        case 1:
          ColorSpace = new PdfGrayColorSpace();
          break;
        case 3:
          ColorSpace = new PdfRgbColorSpace();
          break;
        case 4:
          ColorSpace = new PdfCmykColorSpace();
          break;
      }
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

    internal static bool IsJpeg(Stream stream)
    {
      long position = stream.Position;
      JpegDecoder jpegInfo = new JpegDecoder(stream);
      bool isJpeg = jpegInfo.SelectPane();
      // Restoring Position requires a seekable stream and leaves it ready for a later load.
      stream.Position = position;
      return isJpeg;
    }
  }
}
