using System;
using System.Collections.Generic;
using System.IO;

using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Redaction
{
	/// <summary>
	/// The PdfContentRedactor class is used to permanently remove or redact existing PDF content within a specified area.
	/// </summary>
	public class PdfContentRedactor
	{
		private PdfPage redactedPage;
		private List<PdfStandardRectangle> redactionAreas;
		private List<PdfColor> redactionColors;
		private List<PdfContentRedactType> contentRedactTypes;
		private List<bool> includePartialCharacters;
		private bool redactionStarted;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="page">The PDF page whose content will be redacted.</param>
		public PdfContentRedactor(PdfPage page)
		{
			redactedPage = page;
			redactionStarted = false;
			redactionAreas = new List<PdfStandardRectangle>();
			redactionColors = new List<PdfColor>();
			contentRedactTypes = new List<PdfContentRedactType>();
			includePartialCharacters = new List<bool>();
		}

		/// <summary>
		/// Call this method to start a redaction.
		/// </summary>
		public void BeginRedaction()
		{
			redactionStarted = true;
		}

		/// <summary>
		/// Call this method to mark the end of the redaction and apply it to the page content.
		/// </summary>
		public void ApplyRedaction()
		{
			// A batch with no areas throws here, and so does calling Apply without Begin.
			if (!redactionStarted || redactionAreas.Count == 0)
				throw new InvalidOperationException("Redaction has not been initialized or no redaction areas have been created.");

			RedactContent(redactionAreas, redactionColors, contentRedactTypes, includePartialCharacters);
			// Clearing the flag means the next RedactArea call clears the lists and redacts on its
			// own again.
			redactionStarted = false;
		}

		/// <summary>
		/// Redacts specified area.
		/// </summary>
		/// <param name="redactionArea">The rectangle that defines an area whose content will be removed. The rectangle is defined in the default user coordinate space.</param>
		public void RedactArea(PdfVisualRectangle redactionArea)
		{
			RedactArea(redactionArea, (PdfColor)null);
		}

		/// <summary>
		/// Redacts specified area.
		/// </summary>
		/// <param name="redactionArea">The rectangle that defines an area whose content will be removed. The rectangle is defined in the default user coordinate space.</param>
		/// <param name="redactionColor">The color to use to fill the redaction area after redaction is applied on document (can be null).</param>
		public void RedactArea(PdfVisualRectangle redactionArea, PdfColor redactionColor)
		{
			RedactArea(redactionArea, redactionColor, PdfContentRedactType.Text | PdfContentRedactType.Image);
		}

		/// <summary>
		/// Redacts specified area.
		/// </summary>
		/// <param name="redactionArea">The rectangle that defines an area whose content will be removed. The rectangle is defined in the default user coordinate space.</param>
		/// <param name="redactionColor">The color to use to fill the redaction area after redaction is applied on document (can be null).</param>
		/// <param name="contentRedactType">Specifies what should be removed in redaction area.</param>
		public void RedactArea(PdfVisualRectangle redactionArea, PdfColor redactionColor, PdfContentRedactType contentRedactType)
		{
			var redactionOptions = new PdfContentRedactionOptions();
			redactionOptions.RedactionColor = redactionColor;
			redactionOptions.ContentRedactType = contentRedactType;

			RedactArea(redactionArea, redactionOptions);
		}

		/// <summary>
		/// Redacts specified area.
		/// </summary>
		/// <param name="redactionArea">The rectangle that defines an area whose content will be removed. The rectangle is defined in the default user coordinate space.</param>
		/// <param name="redactionOptions">An instance of <see cref="Mivoza.Pdf.Redaction.PdfContentRedactionOptions"/> that specifiy various redaction options.</param>
		public void RedactArea(PdfVisualRectangle redactionArea, PdfContentRedactionOptions redactionOptions)
		{
			if (redactionOptions == null)
				throw new ArgumentNullException("redactionOptions cannot be null.");

			if (!redactionStarted)
			{
				// Outside a Begin/Apply batch, each call redacts only its own area, so areas,
				// colours and options left over from an earlier call are dropped first.
				redactionAreas.Clear();
				redactionColors.Clear();
				contentRedactTypes.Clear();
				includePartialCharacters.Clear();
			}

			var redactAreaPdf = PdfPageHelper.VisualToPageRectangle(redactionArea, redactedPage);

			// The four lists are read in parallel by index, so one entry must go into each list
			// for every area, keeping their counts equal.
			redactionAreas.Add(redactAreaPdf);
			redactionColors.Add(redactionOptions.RedactionColor);
			contentRedactTypes.Add(redactionOptions.ContentRedactType);
			includePartialCharacters.Add(redactionOptions.IncludePartialCharacters);

			// Without BeginRedaction the area is applied right away; inside a batch it only waits
			// until ApplyRedaction.
			if (!redactionStarted)
				RedactContent(redactionAreas, redactionColors, contentRedactTypes, includePartialCharacters);
		}

		/// <summary>
		/// Redacts specified annotations on the page.
		/// </summary>
		public void RedactAnnotations()
		{
			var annotationAreas = new List<PdfStandardRectangle>();
			var annotationColors = new List<PdfColor>();
			var annotationRedactTypes = new List<PdfContentRedactType>();
			var annotationPartialCharacters = new List<bool>();
			var redactionAnnotations = new List<PdfRedactionAnnotation>();

			for (int annotationIndex = 0; annotationIndex < redactedPage.Annotations.Count; annotationIndex++)
			{
				var redactionAnnotation = redactedPage.Annotations[annotationIndex] as PdfRedactionAnnotation;
				if (redactionAnnotation != null)
				{
					annotationAreas.Add(redactionAnnotation.Rectangle);
					annotationColors.Add(null);
					annotationRedactTypes.Add(PdfContentRedactType.Text | PdfContentRedactType.Image);
					annotationPartialCharacters.Add(true);
					redactionAnnotations.Add(redactionAnnotation);
				}
			}

			// All redaction marks are applied in one pass, using text and image removal with
			// partial characters included and no fill colour. The appearance of each mark is drawn
			// afterwards so the removal cannot erase it.
			RedactContent(annotationAreas, annotationColors, annotationRedactTypes, annotationPartialCharacters);

			for (int annotationIndex = 0; annotationIndex < redactionAnnotations.Count; annotationIndex++)
			{
				var annotFormXObject = new PdfFormXObject(redactionAnnotations[annotationIndex].DisposeAddin());
				var annotationRectangle = redactionAnnotations[annotationIndex].VisualRectangle;
				redactedPage.Graphics.DrawFormXObject(annotFormXObject, annotationRectangle.Left, annotationRectangle.Top, annotationRectangle.Width, annotationRectangle.Height);
			}
		}

		/// <summary>
		/// Redacts specified annotation on the page.
		/// </summary>
		/// <param name="redactionAnnotation">Redaction annotation to be applied.</param>
		public void RedactAnnotation(PdfRedactionAnnotation redactionAnnotation)
		{
			if (redactionAnnotation == null)
				throw new ArgumentNullException("redactionAnnotation");

			// A mark from another page would remove content at its coordinates on the wrong page.
			if (redactionAnnotation.Page != redactedPage)
				throw new ArgumentException("The redaction annotation does not belong to current page.");

			var annotationAreas = new List<PdfStandardRectangle>();
			annotationAreas.Add(redactionAnnotation.Rectangle);

			var annotationColors = new List<PdfColor>();
			annotationColors.Add(null);

			var annotationRedactTypes = new List<PdfContentRedactType>();
			annotationRedactTypes.Add(PdfContentRedactType.Text | PdfContentRedactType.Image);

			var annotationPartialCharacters = new List<bool>();
			annotationPartialCharacters.Add(true);

			RedactContent(annotationAreas, annotationColors, annotationRedactTypes, annotationPartialCharacters);

			var redactionAnnotFormXObject = new PdfFormXObject(redactionAnnotation.DisposeAddin());
			var redactionAnnotationRectangle = redactionAnnotation.VisualRectangle;
			redactedPage.Graphics.DrawFormXObject(redactionAnnotFormXObject, redactionAnnotationRectangle.Left, redactionAnnotationRectangle.Top, redactionAnnotationRectangle.Width, redactionAnnotationRectangle.Height);
		}

		/// <summary>
		/// Each area's colour, removal type and partial-character flag are taken from the same
		/// index in the parallel lists.
		/// </summary>
		private void RedactContent(List<PdfStandardRectangle> areas, List<PdfColor> colors, List<PdfContentRedactType> redactTypes, List<bool> partialCharacters)
		{
			// A /Contents array or a single /Contents stream is rewritten here; when /Contents is
			// missing, this block is skipped and only the fill rectangles are drawn.
			var contentsObject = redactedPage.ContentStreamContainer[PdfNames.Contents];
			var contentsArray = contentsObject as PdfCosArray;
			var singleContentStream = contentsObject as PdfCosStream;
			if (contentsArray != null || singleContentStream != null)
			{
				var contentStreamParser = new RedactionContentParser();
				var redactionContext = new RedactionContext(redactedPage.ContentStreamContainer);
				redactionContext.RedactionAreas.AddRange(areas);
				redactionContext.RedactTypes.AddRange(redactTypes);
				redactionContext.PartialFlags.AddRange(partialCharacters);

				contentStreamParser.Context = redactionContext;

				var decodedStream = new PdfBlockStream();

				var streamIndex = 0;
				var previousPartitionIndex = -1;
				var partitionElementCount = 0;
				while (streamIndex < (contentsArray != null ? contentsArray.Length : 1) || decodedStream.Position > 0)
				{
					var atEnd = streamIndex >= (contentsArray != null ? contentsArray.Length : 1);
					var contentStream = atEnd ? null : (contentsArray != null ? contentsArray[streamIndex] as PdfCosStream : singleContentStream);
					if (contentStream != null || atEnd)
					{
						// Streams without the partition flag are joined into one buffer, with a
						// space between them, so that an operator split across two streams is
						// parsed as a whole. A flagged stream or the end of the array closes the run.
						if (!atEnd && !contentStream.Partition && contentsArray != null)
						{
							if (previousPartitionIndex == -1)
								previousPartitionIndex = streamIndex;

							contentStream.DecodedStream.WriteTo(decodedStream);
							// The separating space stops the last token of one stream from running
							// into the first token of the next.
							decodedStream.WriteByte((byte)' ');
							partitionElementCount++;
						}
						else if (decodedStream.Position > 0)
						{
							decodedStream.Position = 0;
							contentStreamParser.SplitOptions = new PdfBlockStream();
							contentStreamParser.ParseContent(decodedStream, true, true);

							contentStreamParser.SplitOptions.Position = 0;
							contentStream = new PdfCosStream();
							contentStream[PdfNames.Filter] = PdfNames.FlateDecode;
							contentStream.InternalStream = PdfStreamFilters.Compress(contentStreamParser.SplitOptions);

							// The run of joined streams is replaced by one Flate-compressed stream
							// at the index of its first element. For example, joined streams at 2,
							// 3 and 4 become a single stream at 2. The loop index then moves to
							// the element after it, so the flagged stream is parsed on its own.
							while (partitionElementCount > 0)
							{
								contentsArray.RemoveAt(previousPartitionIndex);
								partitionElementCount--;
							}
							contentsArray.Insert(previousPartitionIndex, contentStream);

							streamIndex = previousPartitionIndex + 1;
							previousPartitionIndex = -1;
							// The buffer is reset so the next run starts empty. A run still in the
							// buffer when the array ends is written back the same way.
							decodedStream.SetLength(0);
							continue;
						}
						else
						{
							contentStreamParser.SplitOptions = new PdfBlockStream();
							contentStreamParser.ParseContent(contentStream.DecodedStream, true, true);
							contentStreamParser.SplitOptions.Position = 0;

							// An unfiltered stream is stored raw so it stays consistent with its
							// dictionary, which names no filter.
							if (contentStream[PdfNames.Filter] != null)
							{
								contentStream[PdfNames.Filter] = PdfNames.FlateDecode;
								contentStream[PdfNames.DecodeParms] = null;
								contentStream.InternalStream = PdfStreamFilters.Compress(contentStreamParser.SplitOptions);
							}
							else
								contentStream.InternalStream = contentStreamParser.SplitOptions;
						}
					}

					streamIndex++;
				}
			}
			var rectBrush = new PdfBrush();

			// Fill rectangles are appended at the end of the page graphics so they are painted
			// over any remaining content. The space keeps them from joining the previous last
			// token.
			var contentStreamPosition = redactedPage.Graphics.ContentStream.InternalStream.Seek(0, SeekOrigin.End);
			redactedPage.Graphics.ContentStream.InternalStream.WriteByte((byte)' ');
			for (int rectIndex = 0; rectIndex < areas.Count; rectIndex++)
			{
				// A null colour means the area is cleared but not filled.
				if (colors[rectIndex] != null)
				{
					var annotationRectangle = PdfPageHelper.PageToVisualRectangle(areas[rectIndex], this.redactedPage);

					rectBrush.Color = colors[rectIndex];
					this.redactedPage.Graphics.DrawRectangle(rectBrush, annotationRectangle.Left, annotationRectangle.Top, annotationRectangle.Width, annotationRectangle.Height);
				}
			}
		}
	}
}
