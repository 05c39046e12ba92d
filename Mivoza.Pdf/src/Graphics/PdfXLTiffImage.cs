/*
 * Loads a TIFF file and exposes one of its frames as a PDF image. LoadImage reads every frame into
 * tiffFile and records the frame count. SelectFrame then clamps the requested index, checks the
 * frame's compression tag and size, and takes that frame's image object and color space. tiffFile
 * and currentFrameIndex are kept, so the resolution properties report values for the frame
 * actually chosen.
 */
using System;
using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Imaging.Tiff;


namespace Mivoza.Pdf.Graphics
{
  public class PdfXLTiffImage : PdfImage
  {
    private TiffFile tiffFile;
    /// <summary>
    /// Holds the index after clamping, which can differ from the one the caller asked for.
    /// </summary>
    private int currentFrameIndex;
    private int frameCount;

    #region Constructors

    /// <summary>
    /// Omitted arguments default to frame 0 and to not disposing the stream.
    /// </summary>
    public PdfXLTiffImage(Stream stream)
      : this(stream, 0)
    {}

    public PdfXLTiffImage(Stream stream, bool disposeStream)
      : this(stream, 0, disposeStream)
    {}

    public PdfXLTiffImage(Stream stream, int frameIndex)
      : this(stream, frameIndex, false)
    {}

    public PdfXLTiffImage(Stream stream, int frameIndex, bool disposeStream)
    {
      LoadImage(stream, frameIndex, disposeStream);
    }

    #endregion

    private void LoadImage(Stream stream, int frameIndex, bool disposeStream)
    {
      tiffFile = new TiffFile();
      tiffFile.Read(stream, 0, false, true);

      // The count is cached once here, and FrameCount returns this value.
      frameCount = tiffFile.Frames.Count;

      SelectFrame(frameIndex, disposeStream);
    }

    public int FrameCount
    {
      get
      {
        return frameCount;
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

    /// <summary>
    /// Gets the source horizontal resolution of the image.
    /// </summary>
    public double SourceXResolution
    {
      get
      {
        // Uses the clamped frame index, so an out-of-range request reports the resolution of the
        // frame that was actually loaded.
        return tiffFile.Frames[currentFrameIndex].XResolution;
      }
    }

    /// <summary>
    /// Gets the source vertical resolution of the image.
    /// </summary>
    public double SourceYResolution
    {
      get
      {
        return tiffFile.Frames[currentFrameIndex].YResolution;
      }
    }

    private void SelectFrame(int frameIndex, bool disposeStream)
    {
      // The upper clamp runs first and the lower clamp second; with three frames, index 5 becomes
      // 2 and index -1 becomes 0.
      if (frameIndex > tiffFile.Frames.Count - 1)
      {
        frameIndex = tiffFile.Frames.Count - 1;
      }

      if (frameIndex < 0)
      {
        frameIndex = 0;
      }

      currentFrameIndex = frameIndex;

      TiffFrame frame = tiffFile.Frames[frameIndex];

      // Frames without this tag skip the compression check.
      if (frame.Tags.ContainsKey(ActivityAttribute.captionHandle))
      {
        TiffCompression compression = (TiffCompression) (int) frame.Tags[ActivityAttribute.captionHandle].JoinProcess;
        // These three TiffCompression values are refused for the frame.
        if (compression == TiffCompression.captionHandle ||
            compression == TiffCompression.urlHandle ||
            compression == TiffCompression.parentQuery)
        {
          throw new TiffDecodeException("Unsupported compression mode in TIFF image.");
        }
      }

      int imageWidth = frame.ImageWidth;
      int imageLength = frame.ImageLength;

      // The product is zero if either dimension is zero, so one test covers both.
      if (imageWidth*imageLength == 0)
      {
        throw new TiffDecodeException("Invalid TIFF image, width or height is zero.");
      }

      // disposeStream is passed on to the frame's image object, which replaces any stream set
      // earlier.
      ImageStream = frame.ReadImageObject(disposeStream);

      colorSpace = PdfColorSpace.CreateFromCosColorSpace(ImageStream[PdfNames.ColorSpace]);
    }
  }
}
