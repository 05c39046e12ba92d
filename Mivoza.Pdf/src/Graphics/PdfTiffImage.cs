using System;
using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging.Tiff;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// TIFF image built from one frame of a possibly multi-frame file; unlike PdfXLTiffImage the
  /// frame's strips are read when the image is made, so the source stream may be closed before
  /// the document is saved.
  /// </summary>
  public class PdfTiffImage : PdfImage
  {
    private int frameCount;

    public PdfTiffImage(Stream stream)
      : this(stream, 0)
    {}

    public PdfTiffImage(Stream stream, int frameIndex)
    {
      TiffFile tiffFile = new TiffFile();
      tiffFile.Read(stream, 0, false, false);
      frameCount = tiffFile.Frames.Count;

      // An out-of-range index is clamped to the first or last frame, as in PdfXLTiffImage.
      if (frameIndex > frameCount - 1)
      {
        frameIndex = frameCount - 1;
      }
      if (frameIndex < 0)
      {
        frameIndex = 0;
      }

      TiffFrame frame = tiffFile.Frames[frameIndex];
      if (frame.ImageWidth * frame.ImageLength == 0)
      {
        throw new TiffDecodeException("Invalid TIFF image, width or height is zero.");
      }

      frame.ReadBitsPerSample();
      frame.ReadMinSampleVals();
      frame.ReadColorMap();
      frame.ReadSampleInformation();
      ImageStream = frame.ReadImageObject(false);
      colorSpace = PdfColorSpace.CreateFromCosColorSpace(ImageStream[PdfNames.ColorSpace]);
    }

    /// <summary>
    /// Gets the number of frames in the TIFF file.
    /// </summary>
    public int FrameCount
    {
      get { return frameCount; }
    }

    public override int Width
    {
      get { return ImageStream.GetKeyValueAsInt("/Width", 0); }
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
      get { return ImageStream.GetKeyValueAsInt("/Height", 0); }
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
