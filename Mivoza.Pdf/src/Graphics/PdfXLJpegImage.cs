using System;
using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.NetStandard;


namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// JPEG image whose bytes are not buffered in memory; they are copied from the source stream when
  /// the document is written.
  /// </summary>
  public class PdfXLJpegImage : PdfImage
  {
    /// <summary>
    /// Initializes a new instance of the Mivoza.Pdf.Graphics.PdfXLJpegImage class.
    /// </summary>
    /// <param name="stream">Stream containing jpeg image.</param>
    public PdfXLJpegImage(Stream stream)
      : this(stream, false)
    {
    }

    /// <summary>
    /// Initializes a new instance of the Mivoza.Pdf.Graphics.PdfXLJpegImage class.
    /// </summary>
    /// <param name="stream">Stream containing jpeg image.</param>
    /// <param name="disposeStream">Indicates whether stream must be disposed (i.e. closed) when PdfXLJpegImage object is disposed.</param>
    public PdfXLJpegImage(Stream stream, bool disposeStream)
    {
      if (stream == null)
      {
        throw new ArgumentNullException("stream");
      }

      // The stream must stay open and seekable until the document is written, unless ownership is
      // passed with disposeStream.
      LoadImage(stream, disposeStream);
    }

    private void LoadImage(Stream stream, bool disposeStream)
    {
      // The header is parsed from the current position and the stream is moved back afterwards, so
      // the later write starts at the same place.
      long position = stream.Position;

      PdfDeferredStream imageStream = new PdfDeferredStream(stream, disposeStream);

      // WriteImageData is called at save time to copy the image bytes into the output.
      imageStream.activeHandler += new ConfigStack(WriteImageData);

      ImageStream = imageStream;

      ImageStream[PdfNames.Subtype] = PdfNames.Image;
      ImageStream[PdfNames.Filter] = PdfNames.DCTDecode;

      JpegDecoder jpegInfo = new JpegDecoder(stream);
      // The parse result is ignored, so invalid data is not rejected here; the Width and Height
      // setters throw if no size was read.
      jpegInfo.SelectPane();

      stream.Position = position;

      int min = 0;
      int max = 1;
      // For a four-component JPEG with the CheckAssembly flag set the decode range becomes 1..0
      // for every component, inverting CMYK.
      if (jpegInfo.HasAdobeSegment)
      {
        if (jpegInfo.ComponentCount == 4)
        {
          min = 1;
          max = 0;
        }
      }

      PdfCosArray decode = new PdfCosArray();
      for (int i = 0; i < jpegInfo.ComponentCount; i++)
      {
        decode.Add(new PdfCosNumber(min));
        decode.Add(new PdfCosNumber(max));
      }
      ImageStream[PdfNames.Decode] = decode;

      Orientation = (PdfImageOrientation) jpegInfo.FormatTemplate;

      Width = jpegInfo.Width;
      Height = jpegInfo.Height;
      ImageStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);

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

    private void WriteImageData(Stream stream, PdfSaveContext context, long length)
    {
      // The last argument is the number of the image object; the JPEG bytes are copied from the
      // source stream through the security handler, which encrypts them for that object.
      context.SecurityHandler.BeginStreamData((int) length, 0);
      byte[] buffer = new byte[16384];
      int count;
      while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
      {
        context.SecurityHandler.AddStreamData(buffer, 0, count, context.Output);
      }
      context.SecurityHandler.EndStreamData(context.Output);
    }
  }
}
