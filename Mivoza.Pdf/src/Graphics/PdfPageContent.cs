/*
 * Wraps an existing page as a form XObject so the page can be drawn elsewhere. The constructor
 * gives the form a fresh GUID-based name, then hands the page dictionary to LoadPageContent. That
 * method merges or adopts the page's content streams and copies its Group and Resources. It also
 * derives a bounding box, a matrix that undoes /Rotate, and the upright size. Width and Height
 * read that size back from two custom keys, so they only hold values once LoadPageContent has run.
 */
namespace Mivoza.Pdf.Graphics
{
	using System;

	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.NetStandard;

	public class PdfPageContent : PdfFormXObject
	{
		#region Constructors

		internal PdfPageContent(PdfCosDictionary pageDictionary)
			: base(new PdfCosStream())
		{
			var guid = Guid.NewGuid();
			// ToString("N") gives 32 hex digits with no hyphens, so every instance gets a distinct
			// uppercase name.
			string guidText = guid.ToString("N").ToUpper();

			ContentStreamContainer[PdfNames.Subtype] = (PdfCosObject)PdfNames.Form;
			ContentStreamContainer[PdfNames.Name] = new PdfCosName("/PageContent_" + guidText);
			LoadPageContent(pageDictionary);
		}

		#endregion



		#region Methods

		void LoadPageContent(PdfCosDictionary pageDictionary)
		{
			PdfCosArray contentStreams = null;
			// /Contents may be one stream or an array of streams, and both cases end up in
			// contentStreams. A missing or empty value becomes one empty stream, so element 0
			// exists later.
			var contentStream = pageDictionary[PdfNames.Contents] as PdfCosStream;
			if (contentStream == null)
			{
				contentStreams = pageDictionary[PdfNames.Contents] as PdfCosArray;

				if (contentStreams == null || contentStreams.Length == 0)
				{
					contentStreams = new PdfCosArray();
					contentStreams.Add(new PdfCosStream());
				}
			}
			else
			{
				contentStreams = new PdfCosArray();
				contentStreams.Add(contentStream);
			}

			var mediaBox = pageDictionary[PdfNames.MediaBox] as PdfCosArray;
			var cropBox = pageDictionary[PdfNames.CropBox] as PdfCosArray;

			if (cropBox == null)
			{
				cropBox = mediaBox;
			}

			var formStream = ContentStreamContainer as PdfCosStream;
			formStream[PdfNames.Type] = (PdfCosObject)PdfNames.XObject;
			formStream[PdfNames.Subtype] = (PdfCosObject)PdfNames.Form;
			formStream[PdfNames.BBox] = (PdfCosObject)cropBox;
			formStream[PdfNames.Group] = pageDictionary[PdfNames.Group];
			
			if (contentStreams.Length > 1)
			{
				// Several streams are decoded and written in order, each followed by a space byte,
				// so one stream's last token cannot run into the next stream's first token. The
				// joined data is then Flate-compressed, and the Filter entry is set to match.
				formStream.InternalStream = new PdfBlockStream();

				for (int i = 0; i < contentStreams.Length; i++)
				{
					contentStream = contentStreams[i] as PdfCosStream;
					contentStream.DecodedStream.WriteTo(formStream.InternalStream);
					formStream.InternalStream.WriteByte(0x20);
				}

				formStream.InternalStream = PdfStreamFilters.Compress(formStream.InternalStream);
				formStream[PdfNames.Filter] = (PdfCosObject)PdfNames.FlateDecode;
			}
			else
			{
				// A single stream's data is taken as it is, without decoding, so its Filter entry
				// must be copied with it for readers to decode the bytes correctly.
				formStream.InternalStream = (contentStreams[0] as PdfCosStream).InternalStream;
				formStream[PdfNames.Filter] = (contentStreams[0] as PdfCosStream)[PdfNames.Filter];
			}

			var resources = pageDictionary[PdfNames.Resources] as PdfCosDictionary;
			
			if (resources != null)
			{
				formStream[PdfNames.Resources] = resources;
			}

			double left = cropBox.GetElementAsNumber(0);
			double bottom = cropBox.GetElementAsNumber(1);
			double right = cropBox.GetElementAsNumber(2);
			double top = cropBox.GetElementAsNumber(3);

			double[] boundingBox = new double[4];
			double[] matrix = null;

			boundingBox[0] = left;
			boundingBox[1] = bottom;
			boundingBox[2] = right;
			boundingBox[3] = top;

			int rotation = pageDictionary.GetKeyValueAsInt("/Rotate", 0);
			// The remainder keeps its sign, so negative angles are shifted up: /Rotate -90 stays
			// -90 and then becomes 270, while /Rotate 450 gives 90.
			rotation %= 360;

			if (rotation < 0)
			{
				rotation = 360 + rotation;
			}

			switch (rotation)
			{
				case 0:
					{
						formStream["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(right - left));
						formStream["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(top - bottom));
						// Moves the crop box's lower-left corner to the origin: a crop box [10 20
						// 622 812] gives the matrix [1 0 0 1 -10 -20].
						matrix = new double[] { 1, 0, 0, 1, -left, -bottom };
					}
					break;

				case 90:
					{
						formStream["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(top - bottom));
						formStream["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(right - left));
						// Maps (x, y) to (y - bottom, right - x). For a crop box [0 0 612 792],
						// (0,0) lands at (0,612) and (612,792) lands at (792,0). The form is
						// therefore 792 wide and 612 high, matching the swapped size above.
						matrix = new double[] { 0, -1, 1, 0, -bottom, right };
					}
					break;

				case 180:
					{
						formStream["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(right - left));
						formStream["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(top - bottom));
						matrix = new double[] { -1, 0, 0, -1, right, top };
					}
					break;

				case 270:
					{
						formStream["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(top - bottom));
						formStream["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(right - left));
						matrix = new double[] { 0, 1, -1, 0, top, -left };
					}
					break;
			}

			formStream[PdfNames.BBox] = new PdfCosArray(boundingBox);
			formStream[PdfNames.Matrix] = new PdfCosArray(matrix);
		}

		#endregion



		#region Properties

		public override double Width
		{
			get
			{
				return contentStreamContainer.GetKeyValueAsNumber("/XFSPDF:SourceWidth", 0);
			}
		}

		public override double Height
		{
			get
			{
				return contentStreamContainer.GetKeyValueAsNumber("/XFSPDF:SourceHeight", 0);
			}
		}

		private PdfSeparationInfo separationInfo;
		public PdfSeparationInfo SeparationInfo
		{
			get
			{
				return separationInfo;
			}
			internal set
			{
				separationInfo = value;
			}
		}

		#endregion
	}
}
