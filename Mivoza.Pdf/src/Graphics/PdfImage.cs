using System;
using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Base class of the image XObjects that can be drawn on a page (JPEG, PNG, GIF, BMP, TIFF).
  /// </summary>
  public abstract class PdfImage
  {
    /// <summary>
    /// The image stream with its dictionary (/Subtype /Image, /Width, /Height, ...).
    /// </summary>
    private PdfCosStream imageStream;

    /// <summary>
    /// Colour space of the image, kept with the /ColorSpace entry of the stream.
    /// </summary>
    protected PdfColorSpace colorSpace;

    private PdfImageOrientation orientation = PdfImageOrientation.TopLeft;
    private PdfStructureElement structureElement;
    private PdfSoftMask mask;

    /// <summary>
    /// Initializes a new instance of the Mivoza.Pdf.Graphics.PdfImage class.
    /// </summary>
    protected PdfImage()
    {
    }

    internal PdfCosStream ImageStream
    {
      get { return imageStream; }
      set { imageStream = value; }
    }

    /// <summary>
    /// Gets the image dictionary.
    /// </summary>
    public PdfCosDictionary CosDictionary
    {
      get { return imageStream; }
    }

    /// <summary>
    /// Gets or sets the image width in pixels.
    /// </summary>
    public abstract int Width { get; set; }

    /// <summary>
    /// Gets or sets the image height in pixels.
    /// </summary>
    public abstract int Height { get; set; }

    /// <summary>
    /// Width as the image is seen: images turned by 90 degrees (orientations LeftTop to
    /// LeftBottom) swap width and height.
    /// </summary>
    internal int LogicalWidth
    {
      get { return orientation >= PdfImageOrientation.LeftTop ? Height : Width; }
    }

    internal int LogicalHeight
    {
      get { return orientation >= PdfImageOrientation.LeftTop ? Width : Height; }
    }

    /// <summary>
    /// Gets the number of bits per colour component.
    /// </summary>
    public int BitsPerComponent
    {
      get { return imageStream.GetKeyValueAsInt("/BitsPerComponent", 8); }
    }

    /// <summary>
    /// Gets or sets the colour space of the image.
    /// </summary>
    public PdfColorSpace ColorSpace
    {
      get { return colorSpace; }
      set
      {
        colorSpace = value;
        imageStream[PdfNames.ColorSpace] = value != null ? value.CosObject : null;
      }
    }

    /// <summary>
    /// Gets or sets the orientation the image is stored in (EXIF/TIFF orientation).
    /// </summary>
    public PdfImageOrientation Orientation
    {
      get { return orientation; }
      set { orientation = value; }
    }

    /// <summary>
    /// Gets or sets the structure element the image belongs to (tagged PDF).
    /// </summary>
    public PdfStructureElement StructureElement
    {
      get { return structureElement; }
      set { structureElement = value; }
    }

    /// <summary>
    /// Gets or sets the soft mask (transparency) of the image.
    /// </summary>
    public PdfSoftMask Mask
    {
      get { return mask; }
      set
      {
        mask = value;
        imageStream[PdfNames.SMask] = value != null ? value.MaskStream : null;
      }
    }

    /// <summary>
    /// Loads an image from a stream; the format (JPEG, PNG, GIF, TIFF or BMP) is found from the
    /// data.
    /// </summary>
    /// <param name="stream">Stream holding the image.</param>
    /// <returns>The image.</returns>
    public static PdfImage Load(Stream stream)
    {
      if (stream == null)
      {
        throw new ArgumentNullException("stream");
      }

      long position = stream.Position;
      byte[] header = new byte[8];
      int count = stream.Read(header, 0, header.Length);
      stream.Position = position;

      if (count >= 8 && header[0] == 0x89 && header[1] == 'P' && header[2] == 'N' && header[3] == 'G')
      {
        return new PdfPngImage(stream);
      }
      if (count >= 3 && header[0] == 'G' && header[1] == 'I' && header[2] == 'F')
      {
        return new PdfGifImage(stream);
      }
      if (count >= 2 && ((header[0] == 'I' && header[1] == 'I') || (header[0] == 'M' && header[1] == 'M')))
      {
        return new PdfTiffImage(stream);
      }
      if (count >= 2 && header[0] == 'B' && header[1] == 'M')
      {
        return new PdfBmpImage(stream);
      }
      if (PdfJpegImage.IsJpeg(stream))
      {
        return new PdfJpegImage(stream);
      }

      throw new PdfImageDecodeException("Unknown image format.");
    }
  }
}
