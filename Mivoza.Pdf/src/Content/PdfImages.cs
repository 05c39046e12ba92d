/*
 * Holds the metadata and pixel data of an image found on a PDF page. It can write that image out
 * natively, as raw samples, as TIFF or as PNG, or blank rectangular pixel regions in place. The
 * content parser fills most properties through internal setters, and the ImageCorners setter
 * derives the displayed size from the transformed corner points. Save picks an output path from
 * the save format, decodes JPEG and JPEG 2000 data through PdfImageDecoder first, and rewinds the
 * shared image stream afterwards. The row-clearing methods pick a routine from the total bits per
 * pixel and write zeros straight into the first strip of a PdfImageStream.
 * PdfVisualImageCollection wraps a list of these images as read-only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Imaging.Png;
using Mivoza.Pdf.Imaging.Tiff;

namespace Mivoza.Pdf.Content
{
  /// <summary>
  /// Represents an image used on a pdf visual.
  /// </summary>
  public class PdfVisualImage
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    internal PdfVisualImage() { }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="source"></param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public PdfVisualImage(PdfVisualImage source)
    {
      // The source must have an image stream, which goes through Clone. The other listed fields
      // are assigned directly, and a non-null mask is rebuilt with this same constructor,
      // recursively.
      _baseObject = source._baseObject;
      _isImageMask = source._isImageMask;
      _imageFormat = source._imageFormat;
      _width = source._width;
      _height = source._height;
      _displayWidth = source._displayWidth;
      _displayHeight = source._displayHeight;
      _dpiX = source._dpiX;
      _dpiY = source._dpiY;
      _imageID = source._imageID;
      _imageCorners = source._imageCorners;
      _imageStream = source._imageStream.Clone();
      _bitsPerComponent = source._bitsPerComponent;
      _colorSpace = source._colorSpace;
      _chromaKeyMask = source._chromaKeyMask;

      if (source._mask != null)
      {
        _mask = new PdfVisualImage(source._mask);
      }
    }

    /// <summary>
    /// Base pdf stream.
    /// </summary>
    internal PdfCosStream BaseObject
    {
      get { return _baseObject; }
      set { _baseObject = value; }
    }

    /// <summary>
    /// Indicates if this image is an image mask.
    /// </summary>
    public bool IsImageMask
    {
      get { return _isImageMask; }
      internal set { _isImageMask = value; }
    }

    /// <summary>
    /// Interpolation.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool Interpolate
    {
      get 
      {
        bool interpolate = false;
        // Reads /Interpolate from the underlying stream dictionary on every call, so BaseObject
        // must be set. A missing entry, or one that is not a boolean, gives false.
        PdfCosBoolean localInterpolate = _baseObject[PdfNames.Interpolate] as PdfCosBoolean;
        if (localInterpolate != null)
        {
          interpolate = localInterpolate.Value;
        }
        return interpolate;
      }
    }

    /// <summary>
    /// Tells if the image is natively encoded in JPEG or in JPEG 2000 format.
    /// </summary>
    public PdfVisualImageFormat ImageFormat
    {
      get { return _imageFormat; }
      internal set { _imageFormat = value; }
    }

    /// <summary>
    /// Gets the width of the image in pixels.
    /// </summary>
    public int Width
    {
      get { return _width; }
      internal set { _width = value; }
    }

    /// <summary>
    /// Gets the height of the image in pixels.
    /// </summary>
    public int Height
    {
      get { return _height; }
      internal set { _height = value; }
    }

    /// <summary>
    /// Gets the width of the image after all transformations are applied.
    /// </summary>
    public double DisplayWidth
    {
      get { return _displayWidth; }
      internal set { _displayWidth = value; }
    }

    /// <summary>
    /// Gets the height of the image after all transformations are applied.
    /// </summary>
    public double DisplayHeight
    {
      get { return _displayHeight; }
      internal set { _displayHeight = value; }
    }

    /// <summary>
    /// Gets the horizontal resolution, in dpi, of the image.
    /// </summary>
    public double DpiX
    {
      get { return _dpiX; }
      internal set { _dpiX = value; }
    }

    /// <summary>
    /// Gets the vertical resolution, in dpi, of the image.
    /// </summary>
    public double DpiY
    {
      get { return _dpiY; }
      internal set { _dpiY = value; }
    }

    /// <summary>
    /// Gets or sets the image ID for this image.
    /// </summary>
    public string ImageID
    {
      get { return _imageID; }
      internal set { _imageID = value; }
    }

    /// <summary>
    /// Returns the corner coordinates of the image.
    /// </summary>
    public PdfPoint[] ImageCorners
    {
      get { return _imageCorners; }
      internal set
      {
        _imageCorners = value;
        // Corners come from transforming the unit square in the order (0,0),(1,0),(1,1),(0,1). The
        // distance from corner 0 to corner 1 is the displayed width, and from corner 0 to corner 3
        // the displayed height. For example, corners (0,0),(200,0),(200,100),(0,100) give 200 by
        // 100. The array needs at least four points.
        _displayWidth = Math.Sqrt(((_imageCorners[0].X - _imageCorners[1].X) * (_imageCorners[0].X - _imageCorners[1].X)) +
          ((_imageCorners[0].Y - _imageCorners[1].Y) * (_imageCorners[0].Y - _imageCorners[1].Y)));
        _displayHeight = Math.Sqrt(((_imageCorners[0].X - _imageCorners[3].X) * (_imageCorners[0].X - _imageCorners[3].X)) +
          ((_imageCorners[0].Y - _imageCorners[3].Y) * (_imageCorners[0].Y - _imageCorners[3].Y)));
      }
    }

    /// <summary>
    /// Element of the image.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public PdfStream ImageStream
    {
      get { return _imageStream; }
      set { _imageStream = value; }
    }

    /// <summary>
    /// Returns the image mask.
    /// </summary>
    public PdfVisualImage Mask
    {
      get { return _mask; }
      internal set { _mask = value; }
    }

    /// <summary>
    /// Returns chroma key masks.
    /// </summary>
    public int[] ChromaKeyMask
    {
      get { return _chromaKeyMask; }
      internal set { _chromaKeyMask = value; }
    }

    /// <summary>
    /// Bits per component.
    /// </summary>
    public int BitsPerComponent
    {
      get { return _bitsPerComponent; }
      internal set { _bitsPerComponent = value; }
    }

    /// <summary>
    /// Color space.
    /// </summary>
    public PdfColorSpace ColorSpace
    {
      get { return _colorSpace; }
      internal set { _colorSpace = value; }
    }

    /// <summary>
    /// Color palette for indexed color space.
    /// </summary>
    public byte[] Palette
    {
      get { return _palette; }
      internal set { _palette = value; }
    }

    /// <summary>
    /// Saves the image to a stream in the specified format.
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="imageSaveFormat"></param>
    public void Save(Stream stream, PdfVisualImageSaveFormat imageSaveFormat)
    {
      // Images recorded without decoding have no stream, so any Save on them throws here.
      if (_imageStream == null)
      {
        throw new InvalidOperationException("Image data has not been extracted for this image.");
      }

      if (imageSaveFormat == PdfVisualImageSaveFormat.Native)
      {
        // Native writes the stored bytes exactly as held, so JPEG and JPEG 2000 images come out
        // still compressed.
        _imageStream.WriteTo(stream);
      }
      else
      {
        PdfStream imageStream = _imageStream;

        // Compressed JPEG data is decoded to samples for this call only. _imageStream keeps the
        // compressed bytes.
        if (_imageFormat == PdfVisualImageFormat.Jpeg || _imageFormat == PdfVisualImageFormat.Jpeg2000)
        {
          imageStream = PdfImageDecoder.Decode(_baseObject).ImageStream;
        }

        // Any save format not listed below writes nothing and does not throw.
        switch (imageSaveFormat)
        {
          case PdfVisualImageSaveFormat.Raw:
          {
            imageStream.WriteTo(stream);
            break;
          }

          case PdfVisualImageSaveFormat.Tiff:
          case PdfVisualImageSaveFormat.TiffZipCompressed:
          case PdfVisualImageSaveFormat.TiffLzwCompressed:
          {
            // The numeric value of the enum member is passed as TiffEncoder's compression
            // argument, so the three Tiff members' values carry meaning to the encoder.
            SaveAsTiff(imageStream, stream, (int)imageSaveFormat);
            break;
          }

          case PdfVisualImageSaveFormat.Png:
          {
            SaveAsPng(imageStream, stream);
            break;
          }

          default:
          {
            break;
          }
        }
      }
      // Only _imageStream is rewound here. A temporary decoded JPEG stream is not reused after
      // this call.
      _imageStream.Position = 0;
    }

    /// <summary>
    /// Writes the image data as a TIFF image.
    /// </summary>
    /// <param name="source"></param>
    /// <param name="target"></param>
    /// <param name="compression"></param>
    void SaveAsTiff(PdfStream source, Stream target, int compression)
    {
      // With no color space the data is treated as gray. An ICC-based space is reduced to its
      // alternate space's type for the 1-bit test below.
      PdfColorSpaceType colorSpaceType = PdfColorSpaceType.Gray;

      if (_colorSpace != null)
      {
        colorSpaceType = _colorSpace.Type;
      }

      if (colorSpaceType == PdfColorSpaceType.IccBased)
      {
        colorSpaceType = (_colorSpace as PdfIccColorSpace).AlternateColorSpace.Type;
      }

      // One-bit gray images are re-encoded with CcittEncoder before TIFF framing. Every other case
      // hands the samples to TiffEncoder unchanged, or converted to RGB.
      if (_bitsPerComponent == 1 && colorSpaceType == PdfColorSpaceType.Gray)
      {
        CcittEncoder encoder = new CcittEncoder(_width, _height, source, true);
        PdfStream decoded = encoder.Encode();

        // TIFF photometric interpretation 1 is BlackIsZero and 0 is WhiteIsZero. A present
        // /ImageMask decides by its own value; only without it is /BlackIs1 in /DecodeParms
        // consulted. Both default to false, which gives 1.
        short photometricInterpretation = 1;

        if (_baseObject[PdfNames.ImageMask] != null)
        {
          photometricInterpretation = (short)(_baseObject.GetKeyValueAsBool("/ImageMask", false) ? 0 : 1);
        }
        else
        {
          PdfCosDictionary decodeParms = _baseObject[PdfNames.DecodeParms] as PdfCosDictionary;
          if (decodeParms != null)
          {
            photometricInterpretation = (short)(decodeParms.GetKeyValueAsBool("/BlackIs1", false) ? 0 : 1);
          }
        }

        TiffEncoder tiff = new TiffEncoder(_width, _height, decoded)
        {
          BitsPerComponent = _bitsPerComponent,
          PhotometricInterpretation = photometricInterpretation
        };

        tiff.EncodeFrame(target, 3, compression);
      }
      else
      {
        TiffEncoder tiff = new TiffEncoder(_width, _height, source);
        tiff.BitsPerComponent = _bitsPerComponent;      
      
        // Switches on the color space's own type rather than the ICC-resolved one. ICC-based and
        // other spaces therefore reach the default branch and are converted to RGB pixel by pixel.
        switch (_colorSpace.Type)
        {
          case PdfColorSpaceType.Rgb:
          case PdfColorSpaceType.CalRgb:
          {
            // TIFF photometric values used here: 2 for RGB, 0 for gray, 3 for a palette and 5 for
            // separated CMYK.
            tiff.PhotometricInterpretation = 2;
            break;
          }

          case PdfColorSpaceType.Gray:
          case PdfColorSpaceType.CalGray:
          {
            tiff.PhotometricInterpretation = 0;
            break;
          }

          case PdfColorSpaceType.Indexed:
          {
            tiff.PhotometricInterpretation = 3;
            (_colorSpace as PdfIndexedColorSpace).Init();
            tiff.Palette = (_colorSpace as PdfIndexedColorSpace).RgbColorTable;
            break;
          }

          case PdfColorSpaceType.Cmyk:
          {
            tiff.PhotometricInterpretation = 5;
            break;
          }

          default:
          {
            // Each pixel is read as one byte per component, scaled to 0..1, and converted to three
            // RGB bytes. For example, a 4-component pixel 255,0,0,0 becomes input 1.0,0,0,0 before
            // ConvertToRgb.
            PdfBlockStream decoded = new PdfBlockStream();

            byte[] rgb = new byte[3];
            byte[] rawPixel = new byte[_colorSpace.ColorComponentCount];
            double[] cInput = new double[_colorSpace.ColorComponentCount];
            
            for (int y = 0; y < _height; y++)
            {
              for (int x = 0; x < _width; x++)
              {
                int count = source.Read(rawPixel, 0, rawPixel.Length);

                for (int i = 0; i < cInput.Length; i++)
                {
                  cInput[i] = (double)(rawPixel[i]) / 255.0;
                }

                _colorSpace.ConvertToRgb(cInput, 0, rgb, 0);

                decoded.Write(rgb, 0, 3);
              }
            }

            decoded.Position = 0;
            tiff.Input = decoded;
            tiff.PhotometricInterpretation = 2;
            break;
          }
        }
        
        tiff.EncodeFrame(target, 3, compression);
      }
    }

    /// <summary>
    /// Writes the image data as a PNG image.
    /// </summary>
    /// <param name="source"></param>
    /// <param name="target"></param>
    void SaveAsPng(PdfStream source, Stream target)
    {
      // A mask is used as alpha only when it matches the image's width and height and has 8 bits
      // per component. Any other mask is ignored for PNG output.
      bool hasSeparateImageMask = false;
      PdfStream imageMaskStream = null;

      if (_mask != null)
      {
        if (_mask.Width == Width)
        {
          if (_mask.Height == Height)
          {
            if (_mask.BitsPerComponent == 8)
            {
              imageMaskStream = _mask._imageStream;
              imageMaskStream.Position = 0;
              hasSeparateImageMask = true;
            }
          }
        }
      }

      // A chroma key with at least six entries holds min/max pairs for three components. It also
      // turns on the alpha path, and since imageMaskStream stays null, the key decides opacity.
      if (_chromaKeyMask != null && _chromaKeyMask.Length >= 6)
      {
        hasSeparateImageMask = true;
      }

      PdfColorSpaceType colorSpaceType = PdfColorSpaceType.Gray;

      if (_colorSpace != null)
      {
        colorSpaceType = _colorSpace.Type;
      }

      if (colorSpaceType == PdfColorSpaceType.IccBased)
      {
        colorSpaceType = (_colorSpace as PdfIccColorSpace).AlternateColorSpace.Type;
      }

      if (_colorSpace != null)
      {
        // These types go to PngEncoder directly. Every other type is converted to RGB pixel by
        // pixel in the else branch.
        if (colorSpaceType == PdfColorSpaceType.Rgb ||
            colorSpaceType == PdfColorSpaceType.CalRgb ||
            colorSpaceType == PdfColorSpaceType.Gray ||
            colorSpaceType == PdfColorSpaceType.CalGray ||
            colorSpaceType == PdfColorSpaceType.Indexed)
        {
          if (hasSeparateImageMask == true)
          {
            // Alpha is added only for RGB data: three bytes are read per pixel and a fourth comes
            // from the mask stream or the chroma key. Gray and indexed images with a mask are
            // encoded without alpha.
            if (colorSpaceType == PdfColorSpaceType.Rgb || colorSpaceType == PdfColorSpaceType.CalRgb)
            {
              byte[] pixel = new byte[4];
              source.Position = 0;
              PdfBlockStream decoded = new PdfBlockStream();

              for (int i = 0; i < _height * _width; i++)
              {
                int count = source.Read(pixel, 0, 3);

                if (imageMaskStream != null)
                {
                  pixel[3] = (byte)imageMaskStream.ReadByte();
                }
                else
                {
                  byte opacity = 0xff;                  
                  // A pixel that falls inside all three inclusive ranges becomes fully
                  // transparent. For example, key 250,255,250,255,250,255 makes pixel 252,251,255
                  // transparent and pixel 249,255,255 opaque.
                  if (pixel[0] >= _chromaKeyMask[0] && pixel[0] <= _chromaKeyMask[1] &&
                    pixel[1] >= _chromaKeyMask[2] && pixel[1] <= _chromaKeyMask[3] &&
                    pixel[2] >= _chromaKeyMask[4] && pixel[2] <= _chromaKeyMask[5])
                  {
                    opacity = 0x00;
                  }
                  pixel[3] = opacity;
                }

                decoded.Write(pixel, 0, pixel.Length);
              }
              decoded.Position = 0;
              source = decoded;
            }
          }

          PngEncoder encoder = new PngEncoder(_width, _height, source);
          encoder.BitsPerComponent = _bitsPerComponent;
          
          if (_colorSpace == null)
          {
            encoder.ColorSpaceType = PdfColorSpaceType.Gray;
          }
          else
          {
            encoder.ColorSpaceType = colorSpaceType;

            // The palette is taken from the indexed space's RgbColorTable after Init fills it.
            if (_colorSpace.Type == PdfColorSpaceType.Indexed)
            {
              (_colorSpace as PdfIndexedColorSpace).Init();
              encoder.Palette = (_colorSpace as PdfIndexedColorSpace).RgbColorTable;
            }
          }

          encoder.Encode(target);
        }
        else
        {
          // Spaces such as CMYK are converted per pixel to three RGB bytes, plus a fourth alpha
          // byte when a matching mask was accepted. Chroma keys are not applied on this path.
          PdfBlockStream decoded = new PdfBlockStream();

          int stride = 3;
          if (imageMaskStream != null)
          {
            stride++;
          }
          byte[] pixel = new byte[stride];
          byte[] rawPixel = new byte[_colorSpace.ColorComponentCount];
          double[] cInput = new double[_colorSpace.ColorComponentCount];

          for (int y = 0; y < _height; y++)
          {
            for (int x = 0; x < _width; x++)
            {
              int count = source.Read(rawPixel, 0, rawPixel.Length);

              for (int i = 0; i < cInput.Length; i++)
              {
                cInput[i] = (double)(rawPixel[i]) / 255.0;
              }

              _colorSpace.ConvertToRgb(cInput, 0, pixel, 0);

              if (imageMaskStream != null)
              {
                pixel[3] = (byte)imageMaskStream.ReadByte();
              }

              decoded.Write(pixel, 0, pixel.Length);
            }
          }

          decoded.Position = 0;

          PngEncoder encoder = new PngEncoder(_width, _height, decoded);
          encoder.BitsPerComponent = _bitsPerComponent;
          encoder.Encode(target);
        }
      }
      else
      {
        // Without a color space the samples are encoded as gray, at the stored bits per component.
        PngEncoder encoder = new PngEncoder(_width, _height, source);
        encoder.BitsPerComponent = _bitsPerComponent;
        encoder.ColorSpaceType = PdfColorSpaceType.Gray;
        encoder.Encode(target);
      }

      // Rewinds the mask's stream so that later saves of this image, or of the mask itself, read
      // it from the start.
      if (imageMaskStream != null)
      {
        imageMaskStream.Position = 0;
      }
    }

    /// <summary>
    /// Clears all the image data.
    /// </summary>
    internal void AttachStub()
    {
      // Zeros every byte of the first strip in place. _imageStream must be a PdfImageStream.
      PdfImageStream stream = _imageStream as PdfImageStream;
      Array.Clear(stream.Strips[0], 0, stream.Strips[0].Length);
    }

    /// <summary>
    /// Clears the pixels between left and right on the rows from top to bottom.
    /// </summary>
    /// <param name="left"></param>
    /// <param name="top"></param>
    /// <param name="right"></param>
    /// <param name="bottom"></param>
    internal void HideServer(int left, int top, int right, int bottom)
    {
      // Top and bottom are both inclusive, and each row in between is handed to ViewAssistant.
      for (int y = top; y <= bottom; y++)
      {
        ViewAssistant(left, right, y);
      }
    }

    /// <summary>
    /// Clears the pixels between left and right on the given row.
    /// </summary>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <param name="y"></param>
    internal void ViewAssistant(int left, int right, int y)
    {
      // A right bound of -1 leaves the row untouched.
      if (right == -1)
      {
        return;
      }

      // Bounds may arrive in either order; they are swapped so that left is not greater than
      // right.
      if (right < left)
      {
        int temp = right;
        right = left;
        left = temp;
      }

      // Image masks and images with no color space count as 1 bit per pixel. Otherwise bits per
      // component times component count is used: 8-bit RGB gives 24 and 8-bit CMYK gives 32. Any
      // other total, such as 16-bit gray, throws.
      int bits = 1;

      if (_isImageMask == false && _colorSpace != null)
      {
        bits = _bitsPerComponent * _colorSpace.ColorComponentCount;
      }

      switch (bits)
      {
        case 1:
        {
          ClearBitonalRow(left, right, y);
          break;
        }

        case 8:
        {
          Clear8BitRow(left, right, y);
          break;
        }

        case 24:
        {
          Clear24BitRow(left, right, y);
          break;
        }

        case 32:
        {
          Clear32BitRow(left, right, y);
          break;
        }
        default:
        {
          throw new PdfUnsupportedDataException("Image format not supported for redaction.");
        }
      }
    }

    /// <summary>
    /// Clears the pixels of a row in a 1 bit per pixel image.
    /// </summary>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <param name="y"></param>
    void ClearBitonalRow(int left, int right, int y)
    {
      // Rows are padded to whole bytes, so row y starts at byte ((width+7)/8)*y. The most
      // significant bit is the leftmost pixel, and clearing sets bits to 0.
      PdfImageStream stream = _imageStream as PdfImageStream;
      int span = right - left + 1;
      int index = ((_width + 7) / 8) * y + left / 8;
      int bitPosition = left % 8;
      byte mask = stream.Strips[0][index];

      // Example: left=5, right=20 gives span 16, bitPosition 5 and count 3. The mask 0xFF>>5 &
      // 0xFF<<0 is 0x07; inverted, it clears pixels 5 to 7 of the first byte. One full byte is
      // then zeroed, and the top 5 bits of the next byte are cleared.
      int count = Math.Min(span, 8 - bitPosition);

      int bitMask = 0xff >> bitPosition;
      bitMask = bitMask & (0xff << (8 - (bitPosition + count)));
      bitMask = ~bitMask;

      stream.Strips[0][index] = (byte)(mask & bitMask);

      index++;
      span = span - count;

      // Whole bytes in the middle of the span are zeroed in one step.
      while (span >= 8)
      {
        stream.Strips[0][index] = 0;
        index++;
        span = span - 8;
      }

      // The remaining 1 to 7 pixels are the high-order bits of the next byte.
      if (span > 0)
      {
        mask = stream.Strips[0][index];
        bitMask = 0xff << (8 - span);
        bitMask = ~bitMask;
        mask = (byte)(mask & bitMask);
        stream.Strips[0][index] = mask;
      }
    }

    /// <summary>
    /// Clears the pixels of a row in an 8 bits per pixel image.
    /// </summary>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <param name="y"></param>
    void Clear8BitRow(int left, int right, int y)
    {
      PdfImageStream stream = _imageStream as PdfImageStream;
      // One byte per pixel with no row padding, so row y starts at width*y.
      int index = _width * y + left;

      for (int i = left; i <= right; i++)
      {
        stream.Strips[0][index++] = 0;
      }
    }

    /// <summary>
    /// Clears the pixels of a row in a 24 bits per pixel image.
    /// </summary>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <param name="y"></param>
    void Clear24BitRow(int left, int right, int y)
    {
      PdfImageStream stream = _imageStream as PdfImageStream;
      // Three bytes per pixel: for example, width 100, y=2 and left=10 start at byte 600+30=630.
      int index = _width * 3 * y + 3 * left;

      for (int i = left; i <= right; i++)
      {
        stream.Strips[0][index++] = 0;
        stream.Strips[0][index++] = 0;
        stream.Strips[0][index++] = 0;
      }
    }

    /// <summary>
    /// Clears the pixels of a row in a 32 bits per pixel image.
    /// </summary>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <param name="y"></param>
    void Clear32BitRow(int left, int right, int y)
    {
      PdfImageStream stream = _imageStream as PdfImageStream;
      // Four bytes per pixel, so row y starts at width*4*y and every byte of each pixel is zeroed.
      int index = _width * 4 * y + 4 * left;

      for (int i = left; i <= right; i++)
      {
        stream.Strips[0][index++] = 0;
        stream.Strips[0][index++] = 0;
        stream.Strips[0][index++] = 0;
        stream.Strips[0][index++] = 0;
      }
    }

    private PdfCosStream _baseObject;
    private bool _isImageMask;
    private PdfVisualImageFormat _imageFormat;
    private int _width;
    private int _height;
    private double _displayWidth;
    private double _displayHeight;
    private double _dpiX;
    private double _dpiY;
    private string _imageID;
    private PdfPoint[] _imageCorners;
    /// <summary>
    /// Sample data read by Save and written in place by the clearing methods. Save resets its
    /// position when it finishes.
    /// </summary>
    private PdfStream _imageStream;
    private PdfVisualImage _mask;
    /// <summary>
    /// Min/max pairs per component; SaveAsPng reads them only when there are six or more entries.
    /// </summary>
    private int[] _chromaKeyMask;
    private int _bitsPerComponent;
    private PdfColorSpace _colorSpace;
    private byte[] _palette;
  }

  /// <summary>
  /// Represents a collection of images in a Pdf document.
  /// </summary>
  public class PdfVisualImageCollection : System.Collections.ObjectModel.ReadOnlyCollection<PdfVisualImage>
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="images"></param>
    internal PdfVisualImageCollection(IList<PdfVisualImage> images)
      : base(images)
    {
    }
  }
}
