/*
 * Merges image XObjects that hold the same picture across a document's page resources and the form
 * XObjects nested in them. Either Deduplicate overload walks the pages into ProcessResources,
 * which compares each image stream with every image collected so far. On the first match, the
 * XObject entry is redirected to the collected stream; otherwise the image joins the collection.
 * Forms are followed recursively with the same collection.
 */
using System;
using System.Collections.Generic;

using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Replaces duplicate image streams in page resources with a single shared image stream.
	/// </summary>
	internal sealed class ImageDeduplicator 
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ImageDeduplicator"/> class.
		/// </summary>
		internal ImageDeduplicator() : base()
		{ }

		/// <summary>
		/// Converts joined images to fewer images.
		/// </summary>
		internal static void Deduplicate(PdfFileParser document)
		{
			// Collected images under generated keys, shared across all pages and forms for one
			// call.
			var images       = new Dictionary<string, PdfCosStream>();
			var pagesRoot = (document.Catalog[PdfNames.Pages] as PdfCosDictionary);

			// The loop reads document.Pages only after Clear and ClearGroup have run, so it visits
			// whatever the page list holds after those calls.
			document.Pages.Clear();
			document.ClearGroup(pagesRoot);

			int i = 0;
			while (i < document.Pages.Count)
			{
				var pageResources = (document.Pages[i] as PdfCosDictionary)[PdfNames.Resources] as PdfCosDictionary;
				if (pageResources != null)
				{
					ProcessResources(pageResources, images);
				}

				++i; }
		}

		/// <summary>
		/// Converts joined images to fewer images.
		/// </summary>
		internal static void Deduplicate(PdfFixedDocument document)
		{
			var images = new Dictionary<string, PdfCosStream>();
			int i = 0;
			while (i < document.Pages.Count)
			{
				var pageResources = document.Pages[i].CosDictionary[PdfNames.Resources] as PdfCosDictionary;
				if (pageResources != null)
				{
					ProcessResources(pageResources, images);
				}

				++i; }
		}

		/// <summary>
		/// Replaces the images of a resource dictionary, and of its form XObjects, with already collected equivalent images.
		/// </summary>
		private static void ProcessResources(PdfCosDictionary resources, Dictionary<string, PdfCosStream> images)
		{
			var xObjects = resources[PdfNames.XObject] as PdfCosDictionary;

			if (xObjects != null)
			{
				foreach (var xObjectKey in xObjects.Keys)
				{
					// Only stream entries are examined; a non-stream entry is skipped, and a form
					// is only followed when it is a stream.
					var xObject = xObjects[xObjectKey] as PdfCosStream;

					if (xObject != null)
					{
						var subtype = xObject.GetKeyValueAsString(PdfNames.Subtype, "");

						if (subtype == "/Image")
						{
							bool isReplaced = false;

							using (var enumerator = images.GetEnumerator())
							{
								while (enumerator.MoveNext())
								{
									var image = enumerator.Current;

									// check if we can move image 
									if (AreImagesEquivalent(image.Value, xObject))
									{
										// The first equivalent collected image wins; later
										// collected ones are not checked.
										xObjects[xObjectKey] = image.Value; // move image

										isReplaced = true;
										break;
									}
								}
							}

							if (!isReplaced)
							{
								// Count grows by one with every add, so the keys run Im0, Im1 and
								// so on and never collide; they name entries only inside this
								// dictionary.
								images["Im" + images.Count.ToString()] = xObject;
							}
						}

						if (subtype == "/Form")
						{
							var formResources = xObject[PdfNames.Resources] as PdfCosDictionary;

							if (formResources != null)
							{
								ProcessResources(formResources, images);
							}
						}
					}
				}
			}

		}

		/// <summary>
		/// Checks whether two image streams describe the same image.
		/// </summary>
		private static bool AreImagesEquivalent(PdfCosStream firstImage, PdfCosStream secondImage)
		{
			int firstWidth = firstImage.GetKeyValueAsInt(PdfNames.Width, 0);
			int secondWidth = secondImage.GetKeyValueAsInt(PdfNames.Width, 0);

			// A missing Width reads as 0, and 0 rejects the pair even when both are 0; Height and
			// BitsPerComponent follow the same rule.
			if (firstWidth != secondWidth || (firstWidth == secondWidth && firstWidth == 0))
			{
				return false;
			}

			int firstHeight = firstImage.GetKeyValueAsInt(PdfNames.Height, 0);
			int secondHeight = secondImage.GetKeyValueAsInt(PdfNames.Height, 0);

			if (firstHeight != secondHeight || (firstHeight == secondHeight && firstHeight == 0))
			{
				return false;
			}

			int firstBitsPerComponent       = firstImage.GetKeyValueAsInt(PdfNames.BitsPerComponent, 0);
			int secondBitsPerComponent = secondImage.GetKeyValueAsInt(PdfNames.BitsPerComponent, 0);

			if (firstBitsPerComponent != secondBitsPerComponent || (firstBitsPerComponent == secondBitsPerComponent && firstBitsPerComponent == 0))
			{
				return false;
			}

			var firstColorSpace = firstImage.GetKeyValueAsString(PdfNames.ColorSpace, "");
			var secondColorSpace = secondImage.GetKeyValueAsString(PdfNames.ColorSpace, "");

			// Differing or empty ColorSpace values can still pass if both ImageMask values are
			// equal and not "false"; for example, two images with no ColorSpace and ImageMask
			// "true" go on to the Length check.
			if (firstColorSpace != secondColorSpace || (firstColorSpace == secondColorSpace && firstColorSpace == ""))
			{
				var firstImageMask = firstImage.GetKeyValueAsString(PdfNames.ImageMask, "false");
				var secondImageMask = secondImage.GetKeyValueAsString(PdfNames.ImageMask, "false");

				if (firstImageMask != secondImageMask || (firstImageMask == secondImageMask && firstImageMask == "false"))
				{
					return false;
				}
			}

			// The declared Length of the stream is compared first, then the encoded bytes
			// themselves.
			int firstLength = firstImage.GetKeyValueAsInt(PdfNames.Length, 0);
			int secondLength = secondImage.GetKeyValueAsInt(PdfNames.Length, 0);

			// Equal non-zero declared Lengths are required before any bytes are read.
			if (firstLength != secondLength || (firstLength == secondLength && firstLength == 0))
			{
				return false;
			}

			// A missing InternalStream becomes an empty array, which can only equal another empty
			// array.
			byte[] firstData = firstImage.InternalStream != null ? firstImage.InternalStream.ToArray() : new byte[0];
			byte[] secondData = secondImage.InternalStream != null ? secondImage.InternalStream.ToArray() : new byte[0];

			// The byte comparison only runs on arrays of equal length, so it checks exactly
			// firstData.Length bytes from the start of each.
			return firstData.Length == secondData.Length && PdfSyntaxHelper.BytesEqual(firstData, 0, secondData, 0, firstData.Length);
		}


	}

}
