/*
 * Walks a content stream and collects every image it draws, both XObject images and inline images,
 * with their placement corners, pixel size and resolution. HandleOperator keeps a graphics state
 * stack through save, restore and matrix operators, so each image's unit square is mapped through
 * the current transformation matrix. Form XObjects are parsed by a child parser that starts from
 * the current state, and the child's images are appended to this parser's list. The _owner chain
 * keeps a form from being entered again while it is already being parsed. ProcessImages chooses
 * between full decoding and a lightweight record built from the image dictionary.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;

namespace Mivoza.Pdf.NetStandard
{
  /// <summary>
  /// Content parser that collects the images drawn by a content stream.
  /// </summary>
  internal class ImageContentParser : PdfContentParser
  {
    internal ImageContentParser()
    {
      _pdfVisualImages = new List<PdfVisualImage>();
    }

    internal ImageContentParser(PdfGraphicsState gs)
      : base(gs)
    {
      _pdfVisualImages = new List<PdfVisualImage>();
    }

    /// <summary>
    /// When true, XObject images are decoded through PdfImageDecoder; when false, only dictionary
    /// entries are read. It must be set before parsing, and child parsers copy it.
    /// </summary>
    internal bool ProcessImages
    {
      get { return _processImages; }
      set { _processImages = value; }
    }

    internal List<PdfVisualImage> Images
    {
      get { return _pdfVisualImages; }
    }

    public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands,
      List<PdfCosObject> objectOperands)
    {
      if (op == PdfContentStreamOperatorType.SaveGraphicsState)
      {
        // Pushes a copy of the top state, so matrix changes made afterwards are dropped by the
        // matching restore.
        PdfGraphicsState clone = new PdfGraphicsState(graphicsState.Peek());
        graphicsState.Push(clone);
      }
      else
      if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
      {
        // The popped state is discarded, and the one beneath it becomes current again.
        PdfGraphicsState g = this.graphicsState.Pop();
      }
      else
      if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
      {
        // The six matrix values are read from positions 1 through 6 of the operand array.
        PdfMatrix m = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4],
          doubleOperands[5], doubleOperands[6]);
        // Multiplies the top state's CTM in place, so it affects every later image until a
        // restore.
        graphicsState.Peek().CTM.Multiply(m);
      }
      else
      if (op == PdfContentStreamOperatorType.DisplayXObject)
      {
        PdfCosName name = (objectOperands[0]) as PdfCosName;
        // Looks the named XObject up in the current context's resources; when none is found, the
        // operator is ignored.
        PdfCosStream s = FindXObjectInResources((context as PdfCosDictionary), name);
        if (s != null)
        {
          // Not a copy: images use the top state as it is, and a form copies it only when a
          // /Matrix must be applied.
          PdfGraphicsState newGraphicsState = graphicsState.Peek();
          string subType = s.GetKeyValueAsString("/Subtype", "");
          if (subType == "/Image")
          {
            PdfVisualImage image = null;
            if (_processImages)
            {
              image = PdfImageDecoder.Decode(s, false, true, false, null);
            }
            else
            {
              // A lightweight record has no image stream, so Save on it throws.
              image = new PdfVisualImage();
              image.BitsPerComponent = s.GetKeyValueAsInt(PdfNames.BitsPerComponent, 0);
              PdfCosObject c = s[PdfNames.ColorSpace];
              if (c != null)
              {
                image.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(c);
              }
              image.IsImageMask = s.GetKeyValueAsBool(PdfNames.ImageMask, false);
              image.BaseObject = s;
            }

            image.ImageID = name.Value;

            // Mapping the unit square through the CTM gives the four page-space corners in the
            // order ImageCorners expects. For example, a CTM scaling by 200 and 100 and moving to
            // (50,50) gives (50,50),(250,50),(250,150),(50,150), which means a display size of 200
            // by 100.
            PdfPoint[] corners = new PdfPoint[]
            {
              new PdfPoint(0, 0),
              new PdfPoint(1, 0),
              new PdfPoint(1, 1),
              new PdfPoint(0, 1),
            };

            newGraphicsState.CTM.TransformPoints(corners);

            image.ImageCorners = corners;
            image.Width = s.GetKeyValueAsInt("/Width", 0);
            image.Height = s.GetKeyValueAsInt("/Height", 0);

            if (image.DisplayWidth != 0)
            {
              // Resolution in dpi, with page units taken as 1/72 inch: 600 pixels shown 200 units
              // wide gives 600*72/200 = 216. A display size of 0 leaves the dpi at 0.
              image.DpiX = image.Width * 72 / image.DisplayWidth;
            }

            if (image.DisplayHeight != 0)
            {
              image.DpiY = image.Height * 72 / image.DisplayHeight;
            }

            if (image.Mask != null)
            {
              // The mask shares the parent's placement and so its display size. Its own pixel size
              // may differ, which gives it its own dpi.
              image.Mask.DisplayWidth = image.DisplayWidth;
              image.Mask.DisplayHeight = image.DisplayHeight;
              image.ImageCorners = corners;

              if (image.Mask.DisplayWidth != 0)
              {
                image.Mask.DpiX = image.Mask.Width * 72 / image.Mask.DisplayWidth;
              }

              if (image.Mask.DisplayHeight != 0)
              {
                image.Mask.DpiY = image.Mask.Height * 72 / image.Mask.DisplayHeight;
              }
            }

            _pdfVisualImages.Add(image);
          }
          else
          if (subType == "/Form" && !IsFormInProgress(s))
          {
            // /Matrix is applied to a copy of the state, so the outer parser's CTM is left
            // unchanged.
            PdfCosArray matrix = s[PdfNames.Matrix] as PdfCosArray;
            if (matrix != null)
            {
              PdfMatrix m = new PdfMatrix(matrix.ToDoubleArray());
              newGraphicsState = new PdfGraphicsState(newGraphicsState);
              newGraphicsState.CTM.Multiply(m);
            }

            ImageContentParser c = new ImageContentParser(newGraphicsState);
            c._owner = this;
            c._form = s;
            // /Parent points at the current context only while the child parses, and is removed
            // once it finishes.
            s[PdfNames.Parent] = context as PdfCosDictionary;
            c.Context = s;
            c.ProcessImages = _processImages;
            c.ParseContent(s.DecodedStream, false, true);
            s[PdfNames.Parent] = null;
            for (int i = 0; i < c.Images.Count; i++)
            {
              this._pdfVisualImages.Add(c.Images[i]);
            }
          }
        }
      }
      else
      if (op == PdfContentStreamOperatorType.BeginImage)
      {
        // The inline image dictionary is parsed from the work buffer before the image data itself
        // is read.
        PdfCosDictionary imageDictionary = streamParser.ParseDictionary(workBuffer, 0, 0);

        PdfVisualImage image = new PdfVisualImage();
        image.ImageID = null;

        PdfPoint[] corners = new PdfPoint[]
        {
              new PdfPoint(0, 0),
              new PdfPoint(1, 0),
              new PdfPoint(1, 1),
              new PdfPoint(0, 1),
        };

        graphicsState.Peek().CTM.TransformPoints(corners);

        image.ImageCorners = corners;

        // Inline dictionaries may use the abbreviated keys /W, /H, /CS and /BPC. The full key is
        // tried first, and the short one is used when the full one gives 0 or null.
        image.Width = imageDictionary.GetKeyValueAsInt("/Width", 0);
        if (image.Width == 0)
        {
          image.Width = imageDictionary.GetKeyValueAsInt("/W", 0);
        }

        image.Height = imageDictionary.GetKeyValueAsInt("/Height", 0);

        if (image.Height == 0)
        {
          image.Height = imageDictionary.GetKeyValueAsInt("/H", 0);
        }

        if (image.DisplayWidth != 0)
        {
          image.DpiX = image.Width * 72 / image.DisplayWidth;
        }

        if (image.DisplayHeight != 0)
        {
          image.DpiY = image.Height * 72 / image.DisplayHeight;
        }

        // must be carefull here to exclude the newline char introduced by BI operator.
        char c = (char)streamParser.InputStream.ReadByte();
        // A CR immediately followed by LF also consumes the LF, so the image data begins at the
        // next byte.
        if (c == 0x0D && streamParser.InputStream.Peek() == 0x0A)
        {
          int b = streamParser.InputStream.ReadByte();
        }

        // When HandleInlineImage returns an image, its stream, color space and bits per component
        // are taken. Otherwise the color space and bits are read from the inline dictionary and no
        // pixel data is attached.
        PdfVisualImage decoded = HandleInlineImage(new PdfContentStreamContainer(context as Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer),
          imageDictionary, _processImages, null);

        if (decoded != null)
        {
          image.ImageStream = decoded.ImageStream;
          image.ColorSpace = decoded.ColorSpace;
          image.BitsPerComponent = decoded.BitsPerComponent;
        }
        else
        {
          PdfCosObject colorObject = imageDictionary[PdfNames.ColorSpace];
          if (colorObject == null)
          {
            colorObject = imageDictionary["/CS"];
          }
          if (colorObject != null)
          {
            image.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(colorObject);
          }
          image.BitsPerComponent = imageDictionary.GetKeyValueAsInt(PdfNames.BitsPerComponent, 0);
          if (image.BitsPerComponent == 0)
          {
            image.BitsPerComponent = imageDictionary.GetKeyValueAsInt("/BPC", 0);
          }
        }
        // Inline images keep a null ImageID, since they have no resource name.
        _pdfVisualImages.Add(image);
      }
    }

    /// <summary>
    /// Tells if the given form is already being parsed by this parser or one of its owners.
    /// </summary>
    private bool IsFormInProgress(PdfCosStream form)
    {
      // Walks from this parser up through the parsers that opened forms, comparing form streams by
      // reference.
      for (ImageContentParser p = this; p != null; p = p._owner)
      {
        if (p._form == form)
        {
          return true;
        }
      }
      return false;
    }

    private bool _processImages;
    private List<PdfVisualImage> _pdfVisualImages;
    /// <summary>
    /// The parser that opened this parser's form; it is null for the top-level parser.
    /// </summary>
    private ImageContentParser _owner;
    private PdfCosStream _form;
  }
}
