/*
 * Loads a PDF from a stream through PdfFileParser, reports its encryption, password validity,
 * objects, pages, outlines, named destinations and attachments, and writes the object graph back
 * out as a complete file or as an appended incremental section. Every constructor that reads a
 * stream runs the same parser sequence (CheckAssembly, then SelectPane as a fallback, then further
 * setup calls) and copies the parser's catalog, document info and security handler into fields, so
 * the catalog field and the parser share one object. Methods that return destinations rewrite
 * indirect page references into page indexes through RemoveStub. Saving first numbers objects,
 * then sizes serializer.Offsets from that numbering, then writes the objects so their offsets fill
 * that array, and only then emits cross-reference data and the trailer from it. A negative
 * previousXrefOffset records that the loaded file ended with a cross-reference stream.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core
{
    /// <summary>
    /// Represents a PDF file.
    /// </summary>
    public class PdfFile
    {
        /// <summary>
        /// Seeded by CreateRandom; its Next values seed the save contexts built by WriteObjects and
        /// CreateObjectStreams, while the incremental save paths create their own unseeded Random
        /// instead.
        /// </summary>
        private Random randomGenerator;
        /// <summary>
        /// Set only by the features constructor from LoadFileWithFeatures: the loaded file's
        /// startxref offset, negated when that cross-reference data was a stream, and 0 on every
        /// other path. SearchSymbol, SaveIncremental and WriteTrailer read both its sign and its
        /// magnitude.
        /// </summary>
        private long previousXrefOffset;
        /// <summary>
        /// After loading this is the same object as fileParser.Catalog, so changes made through
        /// either reference are seen by both.
        /// </summary>
        private PdfCatalog catalog;
        /// <summary>
        /// Trailer /Info dictionary or null; when present it is numbered before any other object
        /// and referenced from the trailer or xref stream.
        /// </summary>
        private PdfCosDictionaryContainer documentInfo;
        /// <summary>
        /// Filled only while saving, from a handler's CreateEncryptDictionary, and always written
        /// through a pass-through handler so its own values stay unencrypted.
        /// </summary>
        private PdfCosDictionaryContainer encryptDictionary;
        /// <summary>
        /// Copied from the parser after loading; GetCosObjectByNumber hands it to AllocateControl
        /// when it loads an object on demand.
        /// </summary>
        private PdfSecurityHandler securityHandler;
        /// <summary>
        /// Stays null for a PdfFile made with the parameterless constructor, so every member that
        /// reads FileParser or fileParser needs a parsed file.
        /// </summary>
        private PdfFileParser fileParser;

        /// <summary>
        /// Initializes a new PdfFile object from a stream.
        /// </summary>
        /// <param name="stream">Stream that holds a PDF file.</param>
        public PdfFile(Stream stream) : this(stream, (string)null)
        {
        }

        /// <summary>
        /// Initializes a new PdfFile object from a stream using a password.
        /// </summary>
        /// <param name="stream">Stream that holds a PDF file.</param>
        /// <param name="password">Password.</param>
        public PdfFile(Stream stream, string password)
        {
            // Unlike the internal constructor that takes features, this path neither rejects an
            // empty stream nor wraps parser failures, and it stops after OpenFile without the
            // three further calls that LoadFile makes.
            this.OpenFile(stream, password);
            // The fields can only be copied after OpenFile, because fileParser does not exist
            // until OpenFile creates it.
            this.catalog = this.fileParser.Catalog;
            this.documentInfo = this.fileParser.DocumentInfo;
            this.securityHandler = this.fileParser.SecurityHandler;
            this.randomGenerator = this.CreateRandom();
        }

        /// <summary>
        /// Builds an empty document in memory: a catalog declaring version 1.4 whose page tree node
        /// has Count 0 and no Kids entry. No parser is created and no stream is read.
        /// </summary>
        internal PdfFile()
        {
            PdfCosDictionaryContainer pages = new PdfCosDictionaryContainer();
            pages[PdfNames.Type] = PdfNames.Pages;
            pages[PdfNames.Count] = new PdfCosNumber(0d);

            this.catalog = new PdfCatalog();
            this.catalog[PdfNames.Type] = PdfNames.Catalog;
            // Stored as a name with its leading slash; WriteHeader strips that first character to
            // get the text for the header line.
            this.catalog[PdfNames.Version] = new PdfCosName("/1.4");
            this.catalog[PdfNames.Pages] = pages;

            this.randomGenerator = this.CreateRandom();
        }

        /// <summary>
        /// With features the load goes through LoadFileWithFeatures and keeps the cross-reference
        /// offset for later incremental saves; without them LoadFile runs and previousXrefOffset
        /// stays 0.
        /// </summary>
        internal PdfFile(Stream stream, string password, PdfDocumentFeatures features)
        {
            // The null test comes first, so stream.Length is never read on a null stream.
            if ((stream == null) || (stream.Length == 0))
            {
                throw new PdfException("Invalid PDF file, its length is 0 bytes.");
            }

            // Password, encryption and invalid-data exceptions propagate unchanged so callers can
            // tell them apart; any other failure is wrapped in a PdfException that carries the
            // original as its inner exception.
            try
            {
                if (features != null)
                {
                    this.previousXrefOffset = this.LoadFileWithFeatures(stream, password, features);
                }
                else
                {
                    this.LoadFile(stream, password);
                }
            }
            catch (PdfInvalidPasswordException)
            {
                throw;
            }
            catch (PdfEncryptionException)
            {
                throw;
            }
            catch (PdfInvalidDataException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PdfException("Cannot load PDF file.", ex);
            }

            this.catalog = this.fileParser.Catalog;
            this.documentInfo = this.fileParser.DocumentInfo;
            this.securityHandler = this.fileParser.SecurityHandler;
            this.randomGenerator = this.CreateRandom();
        }

        /// <summary>
        /// Gets PDF file encryption algorithm.
        /// </summary>
        /// <param name="stream">Stream that holds a PDF file.</param>
        /// <param name="keySize">Encryption key size in bits.</param>
        /// <returns>Encryption algorithm used to secure PDF file.</returns>
        public static PdfEncryptionAlgorithm GetPdfFileEncryptionAlgorithm(System.IO.Stream stream, out int keySize)
        {
            // These are the results the caller gets when the parser ends with no security handler
            // at all.
            PdfEncryptionAlgorithm algorithm = PdfEncryptionAlgorithm.None;
            keySize = 0;

            // Remembered so the stream is handed back where it was; the same value is the starting
            // position given to SelectPane.
            long originalPosition = stream.Position;
            PdfFileParser pdfDocument = new PdfFileParser(stream);
            bool success = pdfDocument.CheckAssembly();

            if (!success)
            {
                // SelectPane is tried only when CheckAssembly fails; if both fail, Uncheck is
                // never called and the handler checks below see whatever the parser holds.
                success = pdfDocument.SelectPane(originalPosition);
            }

            if (success)
            {
                // An empty password with type 0 is passed, unlike the 1 and 2 that CheckPassword
                // uses; the return value is ignored because only the resulting SecurityHandler is
                // examined.
                pdfDocument.Uncheck("", 0);
            }

            // Restored on every path that does not throw, including when the parser could not be
            // set up.
            stream.Position = originalPosition;

            if (pdfDocument.SecurityHandler != null)
            {
                // PdfNullSecurityHandler is the pass-through handler, so it counts as unencrypted.
                if (pdfDocument.SecurityHandler is PdfNullSecurityHandler)
                {
                    algorithm = PdfEncryptionAlgorithm.None;
                }
                else if (pdfDocument.SecurityHandler is PdfRc4SecurityHandler)
                {
                    algorithm = PdfEncryptionAlgorithm.RC4;
                    keySize = (pdfDocument.SecurityHandler as PdfRc4SecurityHandler).KeySize;
                }
                else if (pdfDocument.SecurityHandler is PdfAesSecurityHandler)
                {
                    algorithm = PdfEncryptionAlgorithm.AES;
                    keySize = (pdfDocument.SecurityHandler as PdfAesSecurityHandler).KeySize;
                }
                else
                {
                    // Any other handler type maps to Unknown and leaves keySize at 0.
                    algorithm = PdfEncryptionAlgorithm.Unknown;
                }
            }

            return algorithm;
        }

        /// <summary>
        /// Determines whenever PDF file is encrypted.
        /// </summary>
        /// <param name="stream">Stream that holds a PDF file.</param>
        public static bool IsPdfFileEncrypted(System.IO.Stream stream)
        {
            int keySize = 0;
            // Any result other than None counts as encrypted, so Unknown also gives true; the key
            // size is discarded.
            return GetPdfFileEncryptionAlgorithm(stream, out keySize) != PdfEncryptionAlgorithm.None;
        }

        /// <summary>
        /// Determines whenever user password is valid for PDF file.
        /// </summary>
        /// <param name="stream">Stream that holds a PDF file.</param>
        /// <param name="password">Password.</param>
        public static bool IsPdfFileUserPassword(System.IO.Stream stream, string password)
        {
            return CheckPassword(stream, password, 1);
        }

        /// <summary>
        /// Determines whenever owner password is valid for PDF file.
        /// </summary>
        /// <param name="stream">Stream that holds a PDF file.</param>
        /// <param name="password">Password.</param>
        public static bool IsPdfFileOwnerPassword(System.IO.Stream stream, string password)
        {
            return CheckPassword(stream, password, 2);
        }

        /// <summary>
        /// Shared by the user and owner checks, which pass passwordType 1 and 2. It returns false
        /// without calling Uncheck when neither CheckAssembly nor SelectPane succeeds, and restores
        /// the stream position before returning.
        /// </summary>
        private static bool CheckPassword(System.IO.Stream stream, string password, int passwordType)
        {
            bool validPassword = false;

            long originalPosition = stream.Position;
            PdfFileParser pdfDocument = new PdfFileParser(stream);
            bool success = pdfDocument.CheckAssembly();

            if (!success)
            {
                success = pdfDocument.SelectPane(originalPosition);
            }

            if (success)
            {
                validPassword = pdfDocument.Uncheck(password, passwordType);
            }

            stream.Position = originalPosition;

            return validPassword;
        }

        /// <summary>
        /// Gets COS object count in cross-reference table.
        /// </summary>
        public int GetCosObjectCount()
        {
            // Counts xref slots, including slot 0 and any empty slots, so it is the exclusive
            // upper bound for numbers that GetCosObjectByNumber accepts rather than a count of
            // objects present.
            return this.FileParser.XrefEntries.Length;
        }

        /// <summary>
        /// Returns COS object by object number.
        /// </summary>
        /// <param name="objectNumber">Object number.</param>
        /// <param name="loadStreamContent">Specifies whenever stream content should be loaded.</param>
        public PdfCosObject GetCosObjectByNumber(uint objectNumber, bool loadStreamContent = true)
        {
            // Null is returned for numbers at or past the table length and for slots holding no
            // entry.
            PdfCosObject cosObject = null;

            if (objectNumber < this.FileParser.XrefEntries.Length)
            {
                PdfXrefEntry xrefEntry = this.FileParser.XrefEntries[objectNumber];
                if (xrefEntry != null)
                {
                    cosObject = xrefEntry.ReferencedObject;
                    // A load is needed when nothing is cached yet, or when the cached object is a
                    // stream whose data was not loaded and the caller now wants content. Example:
                    // a stream cached by an earlier call with loadStreamContent false is loaded
                    // again on a later call with true.
                    bool loadContent = (cosObject as PdfCosStream)?.DataNotLoaded == true && loadStreamContent;
                    if ((cosObject == null) || loadContent)
                    {
                        // Generation 0 is assumed for every lookup; the loaded object replaces the
                        // cached one so later calls reuse it.
                        PdfCosIndirectReference indirectReference = new PdfCosIndirectReference((int)objectNumber, 0);
                        cosObject = this.FileParser.AllocateControl(indirectReference, this.securityHandler, loadStreamContent, "");
                        xrefEntry.ReferencedObject = cosObject;
                    }
                }
            }

            return cosObject;
        }

        /// <summary>
        /// Extracts PDF document information.
        /// </summary>
        public PdfDocumentInformation ExtractDocumentInformation()
        {
            // A file without an /Info dictionary gives null rather than an empty information
            // object.
            PdfDocumentInformation documentInformation = null;

            if (this.documentInfo != null)
            {
                documentInformation = new PdfDocumentInformation(this.documentInfo);
            }

            return documentInformation;
        }

        /// <summary>
        /// Extracts XMP metadata.
        /// </summary>
        /// <returns>A string containing XMP file.</returns>
        public string ExtractXmpMetadata()
        {
            string xmpMetadata = null;

            // /Metadata may hold the stream itself or an indirect reference to it; the reference
            // case resolves through GetCosObjectByNumber, which loads stream content by default.
            PdfCosStream metadataStream = this.FileParser.Catalog[PdfNames.Metadata] as PdfCosStream;
            if (metadataStream == null)
            {
                PdfCosIndirectReference metadataReference = this.FileParser.Catalog[PdfNames.Metadata] as PdfCosIndirectReference;
                if (metadataReference != null)
                {
                    metadataStream = this.GetCosObjectByNumber((uint)metadataReference.ObjectNumber) as PdfCosStream;
                }
            }

            if (metadataStream != null)
            {
                // DecodedStream is taken as a PdfBlockStream and its bytes are read as UTF-8 text;
                // null is returned when no metadata stream is found.
                byte[] buffer = (metadataStream.DecodedStream as PdfBlockStream).ToArray();
                xmpMetadata = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
            }

            return xmpMetadata;
        }

        /// <summary>
        /// Extracts page content.
        /// </summary>
        /// <param name="pageNumber">Page number.</param>
        /// <param name="includeAnnotations">Specifies whenever annotations should be included in extracted content.</param>
        /// <param name="includeFormFields">Specifies whenever form fields should be included in exctracted content.</param>
        public PdfPageContent ExtractPageContent(int pageNumber, bool includeAnnotations = false, bool includeFormFields = false)
        {
            // A null clip rectangle leaves the crop box as the page defines it.
            return this.ExtractPageContent(pageNumber, null, includeAnnotations, includeFormFields);
        }

        /// <summary>
        /// Extracts page content.
        /// </summary>
        /// <param name="pageNumber">Page number.</param>
        /// <param name="clipRectangle">Rectangle used for clipping.</param>
        /// <param name="includeAnnotations">Specifies whenever annotations should be included in extracted content.</param>
        /// <param name="includeFormFields">Specifies whenever form fields should be included in exctracted content.</param>
        public PdfPageContent ExtractPageContent(int pageNumber, PdfVisualRectangle clipRectangle, bool includeAnnotations = false, bool includeFormFields = false)
        {
            // SortFunction supplies the page dictionary; everything below edits that dictionary in
            // place before it is wrapped in PdfPageContent.
            PdfCosDictionary cosPageDictionary = this.FileParser.SortFunction(pageNumber);

            // The clip rectangle is in visual coordinates given as Left and Top plus Width and
            // Height; both corners are mapped through VisualToPage using the current crop box, or
            // the media box when there is none, and the page rotation, and the mapped corners
            // become the new /CropBox.
            if (clipRectangle != null)
            {
                PdfCosArray mediaBox = cosPageDictionary[PdfNames.CropBox] as PdfCosArray;
                if (mediaBox == null)
                {
                    mediaBox = cosPageDictionary[PdfNames.MediaBox] as PdfCosArray;
                }

                double left = mediaBox.GetElementAsNumber(0);
                double top = mediaBox.GetElementAsNumber(1);
                double right = mediaBox.GetElementAsNumber(2);
                double bottom = mediaBox.GetElementAsNumber(3);
                // A page without /Rotate is treated as rotation 0.
                int rotate = cosPageDictionary.GetKeyValueAsInt(PdfNames.Rotate, 0);

                PdfPoint cropBoxTopLeft = PdfPageHelper.VisualToPage(new PdfPoint(clipRectangle.Left, clipRectangle.Top), left, top, right, bottom, rotate);
                PdfPoint cropBoxBottomRight = PdfPageHelper.VisualToPage(new PdfPoint(clipRectangle.Left + clipRectangle.Width, clipRectangle.Top + clipRectangle.Height), left, top, right, bottom, rotate);
                PdfStandardRectangle finalCropBox = new PdfStandardRectangle(cropBoxTopLeft.X, cropBoxTopLeft.Y, cropBoxBottomRight.X, cropBoxBottomRight.Y);

                cosPageDictionary[PdfNames.CropBox] = finalCropBox.MediaBoxArray;
            }

            // Annotations and widgets are handed to DetachDatabase with one extra content stream
            // tagged as a form-fields layer, and each one handled is taken out of /Annots.
            if (includeAnnotations || includeFormFields)
            {
                PdfCosStream contentStream = null;

                // A single /Contents stream is wrapped into a new array so the q, Q and layer
                // streams can be placed around it; an existing array is edited in place.
                PdfCosArray contentArray = cosPageDictionary[PdfNames.Contents] as PdfCosArray;
                if (contentArray == null)
                {
                    contentArray = new PdfCosArray();
                    contentArray.Add(cosPageDictionary[PdfNames.Contents]);
                }

                if (contentStream == null)
                {
                    contentStream = new PdfCosStream();
                    contentStream[PdfLibraryNames.Type] = PdfLibraryNames.FormFieldsLayer;
                    contentStream.InternalStream = new PdfBlockStream();
                }

                bool hasContent = false;

                // Removing the current element shifts the next one into index i, so i advances
                // only when an element is kept; advancing after a removal would skip the element
                // that moved into its place.
                int i = 0;
                PdfCosArray annots = cosPageDictionary[PdfNames.Annots] as PdfCosArray;
                if ((annots != null) && (annots.Length > 0))
                {
                    if (includeAnnotations)
                    {
                        while (i < annots.Length)
                        {
                            PdfCosDictionary annotDict = annots[i] as PdfCosDictionary;
                            if (annotDict != null)
                            {
                                // Every subtype other than /Widget is handled in this pass; a
                                // missing subtype reads as an empty string and is handled here
                                // too.
                                if (annotDict.GetKeyValueAsString(PdfNames.Subtype, "") != "/Widget")
                                {
                                    annotDict[PdfNames.P] = cosPageDictionary;
                                    // /P is pointed at this page before the annotation is passed
                                    // to DetachDatabase with the layer stream, and hasContent
                                    // records that the layer received something.
                                    PdfFormFieldHelper.DetachDatabase(null, annotDict, contentStream.InternalStream, false);
                                    hasContent = true;
                                    annots.Remove(annotDict);
                                }
                                else
                                {
                                    i++;
                                }
                            }
                            else
                            {
                                i++;
                            }
                        }
                    }

                    if (includeFormFields)
                    {
                        // The second pass restarts at 0 over the list already shortened by the
                        // first pass and handles only /Widget entries.
                        i = 0;
                        while (i < annots.Length)
                        {
                            PdfCosDictionary annotDict = annots[i] as PdfCosDictionary;
                            if (annotDict != null)
                            {
                                if (annotDict.GetKeyValueAsString(PdfNames.Subtype, "") == "/Widget")
                                {
                                    annotDict[PdfNames.P] = cosPageDictionary;
                                    PdfFormFieldHelper.DetachDatabase(null, annotDict, contentStream.InternalStream, false);
                                    hasContent = true;
                                    annots.Remove(annotDict);
                                }
                                else
                                {
                                    i++;
                                }
                            }
                            else
                            {
                                i++;
                            }
                        }
                    }
                }

                // The page's own streams are enclosed between a q stream at the front and a Q
                // stream, and the layer is appended last, so any graphics state the page changes
                // is restored before the layer is drawn. The leading space before Q keeps it apart
                // from the last token of the preceding stream when the streams are joined.
                if (hasContent)
                {
                    // Prepend content stream with 'q'.
                    PdfCosStream qStream = new PdfCosStream();
                    qStream.InternalStream = new PdfBlockStream();
                    PdfTokenWriter.Write(qStream.InternalStream, "q\r\n");
                    contentArray.Insert(0, qStream);

                    // Append content stream with 'Q'.
                    PdfCosStream QStream = new PdfCosStream();
                    QStream.InternalStream = new PdfBlockStream();
                    PdfTokenWriter.Write(QStream.InternalStream, " Q\r\n");
                    contentArray.Add(QStream);

                    contentArray.Add(contentStream);
                }


                // /Contents is replaced only when the array holds more than one stream, so a lone
                // original stream stays as it was.
                if (contentArray.Length > 1)
                {
                    cosPageDictionary[PdfNames.Contents] = contentArray;
                }
            }

            // /Annots is cleared on every path, even when neither flag was set, before the
            // dictionary is wrapped in PdfPageContent.
            cosPageDictionary[PdfNames.Annots] = null;
            PdfPageContent pageContent = new PdfPageContent(cosPageDictionary);
            // /SeparationInfo is looked up by its literal key and, when it is a dictionary, parsed
            // with access to the file parser.
            PdfCosDictionary cosSeparationInfoDictionary = cosPageDictionary["/SeparationInfo"] as PdfCosDictionary;
            if (cosSeparationInfoDictionary != null)
            {
                pageContent.SeparationInfo = new PdfSeparationInfo(cosSeparationInfoDictionary, this.FileParser);
            }

            return pageContent;
        }

        /// <summary>
        /// Extracts multiple page contents.
        /// <param name="fromPage">From page.</param>
        /// <param name="toPage">To page.</param>
        /// <param name="includeAnnotations">Specifies whenever annotations should be included in extracted content.</param>
        /// <param name="includeFormFields">Specifies whenever form fields should be included in exctracted content.</param>
        /// </summary>
        public PdfPageContent[] ExtractPageContent(int fromPage, int toPage, bool includeAnnotations = false, bool includeFormFields = false)
        {
            // Bounds are inclusive and not checked here; fromPage greater than toPage gives an
            // empty array, and each page goes through the single-page overload without a clip
            // rectangle.
            List<PdfPageContent> pageContents = new List<PdfPageContent>();
            for (int pageNumber = fromPage; pageNumber <= toPage; pageNumber++)
            {
                PdfPageContent pageContent = this.ExtractPageContent(pageNumber, includeAnnotations, includeFormFields);
                pageContents.Add(pageContent);
            }

            return pageContents.ToArray();
        }

        /// <summary>
        /// Extracts page optional content group names.
        /// </summary>
        /// <param name="pageNumber">Page number.</param>
        public string[] ExtractPageOptionalContentGroupNames(int pageNumber)
        {
            // Page numbers are zero-based: valid values run from 0 to PageCount - 1.
            if ((pageNumber < 0) || (pageNumber >= this.FileParser.PageCount))
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            // FreeDevice returns one dictionary per requested page number, so index 0 is the
            // requested page.
            PdfCosDictionary[] cosPages = this.FileParser.FreeDevice(new int[] { pageNumber }, true, false);
            List<string> onContentGroupNames = new List<string>();
            PdfCosDictionary cosResourcesDictionary = cosPages[0][PdfNames.Resources] as PdfCosDictionary;
            if (cosResourcesDictionary != null)
            {
                PdfCosDictionary cosPropertiesDictionary = cosResourcesDictionary[PdfNames.Properties] as PdfCosDictionary;
                if (cosPropertiesDictionary != null)
                {
                    // Values that are not PdfCosDictionary, or whose /Type is not /OCG, are
                    // skipped; a group without /Name contributes an empty string.
                    foreach (string key in cosPropertiesDictionary.Keys)
                    {
                        PdfCosDictionary cosOCDictionary = cosPropertiesDictionary[key] as PdfCosDictionary;
                        if (cosOCDictionary != null)
                        {
                            if (cosOCDictionary.GetKeyValueAsString(PdfNames.Type, "") == "/OCG")
                            {
                                string name = cosOCDictionary.GetKeyValueAsString(PdfNames.Name, "");
                                onContentGroupNames.Add(name);
                            }
                        }
                    }
                }
            }

            // An empty result is reported as null, not as an empty array.
            if (onContentGroupNames.Count > 0)
            {
                return onContentGroupNames.ToArray();
            }

            else
            {
                return null;
            }
        }

        /// <summary>
        /// Extracts optional content group content from page.
        /// </summary>
        /// <param name="pageNumber">Page number.</param>
        /// <param name="ocgName">Optional content group name.</param>
        public PdfPageOptionalContent ExtractPageOptionalContentGroup(int pageNumber, string ocgName)
        {
            // Null is returned when the page has no content stream or when the parser produced no
            // content for ocgName.
            PdfPageOptionalContent pageOptionalContent = null;

            PdfCosDictionary cosPageDictionary = this.FileParser.SortFunction(pageNumber);

            // /Contents may be a single stream or an array; a single stream is wrapped so the loop
            // below handles both forms.
            PdfCosArray contentArray = cosPageDictionary[PdfNames.Contents] as PdfCosArray;
            if (contentArray == null)
            {
                PdfCosStream contentStream = cosPageDictionary[PdfNames.Contents] as PdfCosStream;
                if (contentStream != null)
                {
                    contentArray = new PdfCosArray();
                    contentArray.Add(contentStream);
                }
            }

            if (contentArray != null)
            {
                OcgContentParser contentParser = new OcgContentParser();
                contentParser.GroupName = ocgName;
                contentParser.Context = cosPageDictionary;

                for (int i = 0; i < contentArray.Length; i++)
                {
                    PdfCosStream contentStream = contentArray[i] as PdfCosStream;
                    if (contentStream != null)
                    {
                        // Each stream's InternalStream position is saved before parsing and put
                        // back afterwards, so other readers of the page find the stream where it
                        // was.
                        Int64 originalPosition = contentStream.InternalStream.Position;
                        contentParser.ParseContent(contentStream.DecodedStream, false, false);
                        contentStream.InternalStream.Position = originalPosition;
                    }
                }

                // The same parser receives every stream in order and HandleEndParsing is called
                // once afterwards; its Content and Resources are read only after that call.
                contentParser.HandleEndParsing();

                if (contentParser.Content.Length > 0)
                {
                    // Content is rewound so that all of it, from the first byte, is compressed.
                    contentParser.Content.Position = 0;

                    PdfCosStream contentStream = new PdfCosStream();
                    contentStream.InternalStream = PdfStreamFilters.Compress(contentParser.Content);
                    contentStream[PdfNames.Filter] = PdfNames.FlateDecode;

                    PdfCosDictionary cosResourceDictionary = contentParser.Resources;
                    // The result is a new minimal page dictionary with the compressed content, the
                    // parser's resources and the original MediaBox, CropBox and Rotate values; the
                    // page dictionary from SortFunction is left unchanged.
                    cosPageDictionary = new PdfCosDictionary() { [PdfNames.Contents] = contentStream, [PdfNames.Resources] = cosResourceDictionary, [PdfNames.MediaBox] = cosPageDictionary[PdfNames.MediaBox], [PdfNames.CropBox] = cosPageDictionary[PdfNames.CropBox], [PdfNames.Rotate] = cosPageDictionary[PdfNames.Rotate] };
                    pageOptionalContent = new PdfPageOptionalContent(cosPageDictionary);
                }
            }

            return pageOptionalContent;
        }

        /// <summary>
        /// Extracts PDF page from PDF file.
        /// </summary>
        /// <param name="pageNumber">Page number.</param>
        public PdfPage ExtractPage(int pageNumber)
        {
            // Same zero-based range check as the other page methods, made before the parser is
            // used.
            if ((pageNumber < 0) || (pageNumber >= this.FileParser.PageCount))
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            return this.GetPages(new int[] { pageNumber }, false)[0];
        }

        /// <summary>
        /// Extracts multiple PDF pages from PDF file.
        /// </summary>
        /// <param name="fromPage">From page.</param>
        /// <param name="toPage">To page.</param>
        public PdfPage[] ExtractPages(int fromPage, int toPage)
        {
            if ((fromPage < 0) || (fromPage >= this.FileParser.PageCount))
            {
                throw new ArgumentOutOfRangeException("fromPage");
            }

            if ((toPage < 0) || (toPage >= this.FileParser.PageCount))
            {
                throw new ArgumentOutOfRangeException("toPage");
            }

            // Reversed bounds are swapped, so (5, 2) returns pages 2, 3, 4 and 5 in ascending
            // order.
            if (fromPage > toPage)
            {
                int temp = fromPage;
                fromPage = toPage;
                toPage = temp;
            }

            // Inclusive count: pages 2 to 5 give 5 - 2 + 1 = 4 entries.
            int[] pageNumbers = new int[toPage - fromPage + 1];
            for (int i = 0; i < pageNumbers.Length; i++)
            {
                pageNumbers[i] = fromPage + i;
            }

            return this.GetPages(pageNumbers, false);
        }

        /// <summary>
        /// Extracts page info.
        /// </summary>
        /// <param name="pageNumber">Page number.</param>
        public PdfPageInfo ExtractPageInfo(int pageNumber)
        {
            // Same zero-based check as ExtractPage; the page dictionary is wrapped as a
            // PdfPageInfo instead of a full PdfPage.
            if ((pageNumber < 0) || (pageNumber >= this.FileParser.PageCount))
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            PdfCosDictionary[] cosPages = this.FileParser.FreeDevice(new int[] { pageNumber }, false, false);
            PdfPageInfo pageInfo = new PdfPageInfo(cosPages[0]);

            PdfCosDictionary cosSeparationInfoDictionary = cosPages[0]["/SeparationInfo"] as PdfCosDictionary;
            if (cosSeparationInfoDictionary != null)
            {
                pageInfo.SeparationInfo = new PdfSeparationInfo(cosSeparationInfoDictionary, this.FileParser);
            }

            return pageInfo;
        }

        /// <summary>
        /// Builds PdfPage objects for the given zero-based page numbers in the same order, passing
        /// deepCopy to FreeDevice. A missing /CropBox is set to the media box and a missing /Rotate
        /// to 0 before PdfPage is built, so each page sees both entries.
        /// </summary>
        internal PdfPage[] GetPages(int[] pageNumbers, bool deepCopy)
        {
            PdfCosDictionary[] cosPages = this.fileParser.FreeDevice(pageNumbers, true, deepCopy);
            PdfCosDictionary cosPageDictionary = null;
            PdfPage[] pages = new PdfPage[pageNumbers.Length];
            for (int i = 0; i < pages.Length; i++)
            {
                cosPageDictionary = cosPages[i];
                if (cosPageDictionary[PdfNames.CropBox] == null)
                {
                    cosPageDictionary[PdfNames.CropBox] = cosPageDictionary[PdfNames.MediaBox];
                }
                if (cosPageDictionary[PdfNames.Rotate] == null)
                {
                    cosPageDictionary[PdfNames.Rotate] = new PdfCosNumber(0d);
                }

                // Annotation structure is resolved before ConvertLinkDestinations reads
                // page.Annotations; fields and optional content groups are then bound to the
                // document-level /AcroForm and optional content properties held by the parser.
                PdfPage page = new PdfPage(cosPageDictionary as PdfCosDictionaryContainer, 3, true, true);
                page.ResolveAnnotationStructure();
                this.ConvertLinkDestinations(page);
                page.LoadFields(this.fileParser.AcroForm);
                page.LoadOptionalContentGroups(this.fileParser.OCProperties);
                pages[i] = page;
            }

            return pages;
        }

        /// <summary>
        /// Turns link targets that name a page object into page-number destinations, both for a
        /// direct destination and for a GoTo action's destination; the first array element is
        /// replaced in place and the same array is reused. Example: [12 0 R /Fit], where RemoveStub
        /// maps object 12 to index 4, becomes [4 /Fit] wrapped in PdfPageNumberDestination. A
        /// negative index, or a first element that is not an indirect reference, leaves the
        /// destination unchanged.
        /// </summary>
        private void ConvertLinkDestinations(PdfPage page)
        {
            for (int i = 0; i < page.Annotations.Count; i++)
            {
                if (page.Annotations[i].Type == PdfAnnotationType.Link)
                {
                    PdfLinkAnnotation link = page.Annotations[i] as PdfLinkAnnotation;
                    PdfPageDirectDestination directDestination = link.Destination as PdfPageDirectDestination;
                    if (directDestination != null)
                    {
                        PdfCosIndirectReference pageReference = directDestination.DestinationArray[0] as PdfCosIndirectReference;
                        if (pageReference != null)
                        {
                            int pageIndex = this.fileParser.RemoveStub(pageReference.ObjectNumber);
                            if (pageIndex >= 0)
                            {
                                directDestination.DestinationArray[0] = new PdfCosNumber((double)pageIndex);
                                link.Destination = new PdfPageNumberDestination(directDestination.DestinationArray);
                            }
                        }
                    }
                    else
                    {
                        // The GoTo action is examined only when the link has no direct page
                        // destination.
                        PdfGoToAction goToAction = link.Action as PdfGoToAction;
                        if (goToAction != null)
                        {
                            directDestination = goToAction.Destination as PdfPageDirectDestination;
                            if (directDestination != null)
                            {
                                PdfCosIndirectReference pageReference = directDestination.DestinationArray[0] as PdfCosIndirectReference;
                                if (pageReference != null)
                                {
                                    int pageIndex = this.fileParser.RemoveStub(pageReference.ObjectNumber);
                                    if (pageIndex >= 0)
                                    {
                                        directDestination.DestinationArray[0] = new PdfCosNumber((double)pageIndex);
                                        goToAction.Destination = new PdfPageNumberDestination(directDestination.DestinationArray);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Extracts document level JavaScript fragments.
        /// </summary>
        public PdfJavaScriptBlockCollection ExtractJavaScriptFragments()
        {
            // The catalog field is the parser's own catalog, so ClearBookmark runs on the parser
            // before the collection is built from that shared catalog.
            this.fileParser.ClearBookmark();
            return new PdfJavaScriptBlockCollection(this.catalog);
        }

        /// <summary>
        /// Extracts named destinations.
        /// </summary>
        public PdfNamedDestinationCollection ExtractNamedDestinations()
        {
            return this.ExtractNamedDestinations(false);
        }

        /// <summary>
        /// Extracts named destinations.
        /// </summary>
        /// <param name="enableFastLookup">Specifies whenever fast lookup is enabled.</param>
        public PdfNamedDestinationCollection ExtractNamedDestinations(bool enableFastLookup)
        {
            // SplitPage runs on the parser first; then each named destination aimed at a page
            // object is turned into a page-number destination the same way ConvertLinkDestinations
            // does it for links.
            this.fileParser.SplitPage();
            // enableFastLookup is only passed on to the collection.
            PdfNamedDestinationCollection namedDestinations = new PdfNamedDestinationCollection(this.catalog, enableFastLookup);
            for (int i = 0; i < namedDestinations.Count; i++)
            {
                PdfPageDirectDestination directDestination = namedDestinations[i].Destination as PdfPageDirectDestination;
                if (directDestination != null)
                {
                    PdfCosIndirectReference pageReference = directDestination.DestinationArray[0] as PdfCosIndirectReference;
                    if (pageReference != null)
                    {
                        int pageIndex = this.fileParser.RemoveStub(pageReference.ObjectNumber);
                        if (pageIndex >= 0)
                        {
                            directDestination.DestinationArray[0] = new PdfCosNumber((double)pageIndex);
                            namedDestinations[i].Destination = new PdfPageNumberDestination(directDestination.DestinationArray);
                        }
                    }
                }
            }

            return namedDestinations;
        }

        /// <summary>
        /// Extracts document file attachments.
        /// </summary>
        public PdfDocumentFileAttachmentCollection ExtractFileAttachments()
        {
            // DetachWindow runs on the parser before the attachment collection reads the shared
            // catalog.
            this.fileParser.DetachWindow();
            return new PdfDocumentFileAttachmentCollection(this.catalog);
        }

        /// <summary>
        /// Extracts document outlines.
        /// </summary>
        public PdfOutlineItemCollection ExtractOutlines()
        {
            // A temporary PdfFixedDocument supplies an empty outline collection to fill; when
            // EnableFunction returns null the empty collection is returned as is.
            PdfFixedDocument document = new PdfFixedDocument();
            PdfCosDictionary cosOutlinesDictionary = this.fileParser.EnableFunction();
            if (cosOutlinesDictionary != null)
            {
                PdfCosDictionary cosFirstItem = cosOutlinesDictionary[PdfNames.First] as PdfCosDictionary;
                this.LoadOutlines(cosFirstItem, document.Outline);
            }

            PdfOutlineItemCollection outlines = document.Outline;
            // UpdateActivator is cleared on the returned collection, and the temporary document is
            // not kept.
            outlines.UpdateActivator = null;

            return outlines;
        }

        /// <summary>
        /// Walks one sibling level through /Next and recurses into each item's /First, so the
        /// collection mirrors the outline tree and recursion depth equals nesting depth. Page
        /// targets, whether direct or inside a GoTo action, become page-number destinations as in
        /// ConvertLinkDestinations.
        /// </summary>
        private void LoadOutlines(PdfCosDictionary cosOutlineItem, PdfOutlineItemCollection items)
        {
            while (cosOutlineItem != null)
            {
                PdfCosDictionary cosNextItem = cosOutlineItem[PdfNames.Next] as PdfCosDictionary;
                PdfOutlineItem item = new PdfOutlineItem(cosOutlineItem);
                items.Add(item);

                PdfPageDirectDestination directDestination = item.Destination as PdfPageDirectDestination;
                if (directDestination != null)
                {
                    PdfCosIndirectReference pageReference = directDestination.DestinationArray[0] as PdfCosIndirectReference;
                    if (pageReference != null)
                    {
                        int pageIndex = this.fileParser.RemoveStub(pageReference.ObjectNumber);
                        if (pageIndex >= 0)
                        {
                            directDestination.DestinationArray[0] = new PdfCosNumber((double)pageIndex);
                            item.Destination = new PdfPageNumberDestination(directDestination.DestinationArray);
                        }
                    }
                }
                else
                {
                    PdfGoToAction goToAction = item.Action as PdfGoToAction;
                    if (goToAction != null)
                    {
                        directDestination = goToAction.Destination as PdfPageDirectDestination;
                        if (directDestination != null)
                        {
                            PdfCosIndirectReference pageReference = directDestination.DestinationArray[0] as PdfCosIndirectReference;
                            if (pageReference != null)
                            {
                                int pageIndex = this.fileParser.RemoveStub(pageReference.ObjectNumber);
                                if (pageIndex >= 0)
                                {
                                    directDestination.DestinationArray[0] = new PdfCosNumber((double)pageIndex);
                                    goToAction.Destination = new PdfPageNumberDestination(directDestination.DestinationArray);
                                }
                            }
                        }
                    }
                }

                this.LoadOutlines(cosOutlineItem[PdfNames.First] as PdfCosDictionary, item.Items);

                cosOutlineItem = cosNextItem;
            }
        }

        internal PdfCatalog Catalog
        {
            get
            {
                return this.catalog;
            }
        }

        /// <summary>
        /// Settable, and read by every save path, so replacing or clearing it before saving changes
        /// what goes into /Info.
        /// </summary>
        internal PdfCosDictionaryContainer DocumentInfo
        {
            get
            {
                return this.documentInfo;
            }
            set
            {
                this.documentInfo = value;
            }
        }

        /// <summary>
        /// Overwritten by WriteObjects and SearchView whenever they receive a handler.
        /// </summary>
        internal PdfCosDictionaryContainer EncryptDictionary
        {
            get
            {
                return this.encryptDictionary;
            }
            set
            {
                this.encryptDictionary = value;
            }
        }

        /// <summary>
        /// Gets the security handler of the file.
        /// </summary>
        public PdfSecurityHandler SecurityHandler
        {
            get
            {
                return this.securityHandler;
            }
        }

        /// <summary>
        /// Settable; the extraction members read the parser through this property or directly
        /// through the field.
        /// </summary>
        internal PdfFileParser FileParser
        {
            get
            {
                return this.fileParser;
            }
            set
            {
                this.fileParser = value;
            }
        }

        /// <summary>
        /// Gets the number of pages in the file.
        /// </summary>
        public int PageCount
        {
            get
            {
                return this.fileParser.PageCount;
            }
        }

        /// <summary>
        /// The seed mixes the current tick count with a new GUID: the ticks are multiplied by each
        /// non-zero GUID byte, zeros being skipped so a single zero byte cannot reduce the seed to
        /// 0. The 64-bit result is folded to an int by adding its low and high halves. Example:
        /// seed 0x0000000200000003 gives low 3 and high 2, so Random is seeded with 5.
        /// </summary>
        private Random CreateRandom()
        {
            byte[] guidBytes = Guid.NewGuid().ToByteArray();
            long seed = DateTime.Now.Ticks;
            for (int i = 0; i < guidBytes.Length; i++)
            {
                if (guidBytes[i] != 0)
                {
                    seed *= guidBytes[i];
                }
            }

            int low = (int)seed;
            int high = (int)(seed >> 32 & 0xFFFFFFFFL);

            return new Random(low + high);
        }

        /// <summary>
        /// Runs the common OpenFile sequence and then three further parser calls that the public
        /// constructor does not make.
        /// </summary>
        private void LoadFile(Stream stream, string password)
        {
            this.OpenFile(stream, password);
            this.fileParser.BuildControl();
            this.fileParser.FormatEditor();
            this.fileParser.ToggleServer();
        }

        /// <summary>
        /// The parser is created at the stream's current position; CheckAssembly is tried first and
        /// SelectPane, given that starting position, only if it fails. The password goes to
        /// PublishDevice and the remaining setup calls run in fixed order only when one of those
        /// two succeeded; when both fail nothing is thrown here.
        /// </summary>
        private void OpenFile(Stream stream, string password)
        {
            long originalPosition = stream.Position;
            this.fileParser = new PdfFileParser(stream);
            bool success = this.fileParser.CheckAssembly();

            if (!success)
            {
                success = this.fileParser.SelectPane(originalPosition);
            }

            if (success)
            {
                this.fileParser.PublishDevice(password);
                this.fileParser.ListDevice();
                this.fileParser.ViewAssistant();
                this.fileParser.HideServer();
                this.fileParser.AttachStub();
                this.fileParser.RebuildTreeNode();
                this.fileParser.SearchSymbol();
            }
        }

        /// <summary>
        /// Starts like OpenFile, but only the calls up to ViewAssistant run unconditionally;
        /// page-tree work and each catalog entry are processed according to the features. Returns
        /// the startxref offset, negated when the cross-reference data is a stream, e.g. 48213
        /// becomes -48213; 0 means the parser could not be set up.
        /// </summary>
        private long LoadFileWithFeatures(Stream stream, string password, PdfDocumentFeatures features)
        {
            long originalPosition = stream.Position;
            this.fileParser = new PdfFileParser(stream);
            long xrefOffset = 0;
            bool success = this.fileParser.CheckAssembly();

            if (!success)
            {
                success = this.fileParser.SelectPane(originalPosition);
            }

            if (success)
            {
                xrefOffset = this.fileParser.StartXrefOffset;
                if (this.fileParser.XrefIsStream)
                {
                    xrefOffset = -xrefOffset;
                }

                this.fileParser.PublishDevice(password);
                this.fileParser.ListDevice();
                this.fileParser.ViewAssistant();
                // RebuildTreeNode and BuildControl run only when pages are wanted; the per-page
                // SearchForm loop below depends on the same flag.
                if (features.EnablePages)
                {
                    this.fileParser.RebuildTreeNode();
                    this.fileParser.BuildControl();
                }

                // Each catalog key goes to DisconnectNetwork under its own name, or for /Names
                // under the separate keys /JavaScript, /EmbeddedFiles, /Dests and /Threads, when
                // the matching feature is on; keys not listed here are always passed by the
                // default branch, whatever the features say.
                foreach (string key in this.fileParser.Catalog.Keys)
                {
                    switch (key)
                    {
                        case "/Pages":
                            if (features.EnablePages)
                            {
                                this.fileParser.DisconnectNetwork(key);
                            }
                            break;
                        case "/Outlines":
                            if (features.EnableDocumentOutline)
                            {
                                this.fileParser.DisconnectNetwork("/Outlines");
                            }
                            break;
                        case "/AcroForm":
                            if (features.EnableDocumentFormFields)
                            {
                                this.fileParser.DisconnectNetwork("/AcroForm");
                            }
                            break;
                        case "/Names":
                            if (features.EnableDocumentJavaScriptBlocks)
                            {
                                this.fileParser.DisconnectNetwork("/JavaScript");
                            }
                            if (features.EnableDocumentFileAttachments)
                            {
                                this.fileParser.DisconnectNetwork("/EmbeddedFiles");
                            }
                            if (features.EnableDocumentNamedDestinations)
                            {
                                this.fileParser.DisconnectNetwork("/Dests");
                            }
                            if (features.AllocateCommand)
                            {
                                this.fileParser.DisconnectNetwork("/Threads");
                            }
                            break;
                        case "/StructTreeRoot":
                            if (features.DetachDatabase)
                            {
                                this.fileParser.DisconnectNetwork("/StructTreeRoot");
                            }
                            break;
                        default:
                            this.fileParser.DisconnectNetwork(key);
                            break;
                    }
                }

                if (features.EnablePages)
                {
                    for (int i = 0; i < this.fileParser.PageCount; i++)
                    {
                        // Called once per page with the annotation and graphics feature flags.
                        this.fileParser.SearchForm(i, features.EnablePageAnnotations, features.EnablePageGraphics);
                    }
                }

                // IsModified is cleared last, after every call above has run, so whatever those
                // calls set on the catalog is reset.
                this.fileParser.Catalog.IsModified = false;
            }

            return xrefOffset;
        }

        /// <summary>
        /// Writes a complete file: header, every object, then a classic xref table, or with
        /// useXrefStream no table here because WriteTrailer builds an xref stream at the current
        /// position. previousOffset 0 means the trailer gets no /Prev, and fileId must hold at
        /// least 16 bytes.
        /// </summary>
        internal void Save(Stream stream, byte[] fileId, PdfSecurityHandler handler, bool useXrefStream)
        {
            this.WriteHeader(stream);
            PdfSaveContext serializer = this.WriteObjects(stream, handler, useXrefStream);
            long xrefOffset = 0;
            if (!useXrefStream)
            {
                xrefOffset = this.WriteXrefTable(serializer);
            }
            this.WriteTrailer(serializer, xrefOffset, 0, fileId, useXrefStream);
        }

        private void WriteHeader(Stream stream)
        {
            // The version is stored as a name such as /1.7; Substring(1) drops the slash so the
            // header line carries 1.7, and a catalog without /Version gives 1.4.
            string version = this.catalog.GetKeyValueAsString(PdfNames.Version, "/1.4");
            version = version.Substring(1);
            PdfTokenWriter.WriteHeader(stream, version);
        }

        /// <summary>
        /// Numbers objects from 1 in a fixed order (document info, the encrypt dictionary, then
        /// every object the catalog's GenerateBitmap returns), sizes Offsets from the final number
        /// and writes the objects. With an xref stream, objects other than streams and the catalog
        /// are packed into object streams, which take the next numbers and require Offsets to grow.
        /// </summary>
        private PdfSaveContext WriteObjects(Stream stream, PdfSecurityHandler handler, bool useXrefStream)
        {
            // Without a handler the objects go out through a pass-through handler and no encrypt
            // dictionary is created.
            PdfSecurityHandler writeHandler = handler ?? new PdfNullSecurityHandler();
            PdfSaveContext serializer = new PdfSaveContext(this.randomGenerator.Next(), stream, writeHandler, false);
            long objectNumber = 1;
            serializer.NextObjectNumber = objectNumber;

            if (this.documentInfo != null)
            {
                objectNumber = this.documentInfo.ProcessDrive(serializer, objectNumber);
            }
            if (handler != null)
            {
                this.encryptDictionary = handler.CreateEncryptDictionary();
                objectNumber = this.encryptDictionary.ProcessDrive(serializer, objectNumber);
            }

            LinkedList<AddinEditor> objects = this.catalog.GenerateBitmap(serializer);
            foreach (AddinEditor item in objects)
            {
                objectNumber = item.AssignObjectNumberNoCheck(serializer, objectNumber);
            }

            // Offsets is indexed by object number, as WriteXrefTable reads it; slot 0 belongs to
            // the free-list head and is never filled.
            serializer.Offsets = new long[objectNumber - serializer.NextObjectNumber + 1];

            if (this.documentInfo != null)
            {
                this.documentInfo.Save(serializer, this.documentInfo.ObjectNumber);
            }
            // The encrypt dictionary is written through a pass-through handler and the real one
            // restored afterwards, because a reader needs its values unencrypted to derive the
            // key.
            if (this.encryptDictionary != null)
            {
                writeHandler = serializer.SecurityHandler;
                serializer.SecurityHandler = new PdfNullSecurityHandler();
                this.encryptDictionary.Save(serializer, this.encryptDictionary.ObjectNumber);
                serializer.SecurityHandler = writeHandler;
            }

            // Stream objects cannot be placed inside object streams, and the catalog is also kept
            // out; both are written directly, while every other object goes into an object stream.
            if (useXrefStream)
            {
                List<AddinEditor> compressibleObjects = new List<AddinEditor>();
                List<AddinEditor> directObjects = new List<AddinEditor>();
                foreach (AddinEditor item in objects)
                {
                    PdfCosStream cosStream = item as PdfCosStream;
                    if (cosStream != null)
                    {
                        directObjects.Add(cosStream);
                    }
                    else if (ReferenceEquals(item, this.catalog))
                    {
                        directObjects.Add(item);
                    }
                    else
                    {
                        compressibleObjects.Add(item);
                    }
                }

                // CreateObjectStreams advances objectNumber by one for each object stream it
                // creates, so Offsets is resized afterwards and NextObjectNumber moves past those
                // numbers for the xref stream.
                List<PdfCosStream> objectStreams = this.CreateObjectStreams(serializer, compressibleObjects, ref objectNumber);
                serializer.ResizeOffsets(objectNumber);
                serializer.NextObjectNumber = objectNumber;

                // Direct objects are written first and object streams after them; packed objects
                // get no byte offset of their own, only the negative entry CreateObjectStreams put
                // in their slot.
                for (int i = 0; i < directObjects.Count; i++)
                {
                    directObjects[i].WriteNoCheck(serializer, directObjects[i].Number);
                }
                for (int i = 0; i < objectStreams.Count; i++)
                {
                    objectStreams[i].WriteNoCheck(serializer, objectStreams[i].Number);
                }
            }
            else
            {
                foreach (AddinEditor item in objects)
                {
                    item.WriteNoCheck(serializer, item.Number);
                }
            }

            return serializer;
        }

        /// <summary>
        /// Writes one subsection covering objects 0 to Offsets.Length - 1 and returns the position
        /// of the xref keyword for startxref. Each entry line is exactly 20 bytes, as the classic
        /// table format requires: offset 1234 becomes 0000001234 00000 n followed by CR LF.
        /// </summary>
        private long WriteXrefTable(PdfSaveContext serializer)
        {
            long xrefOffset = serializer.Output.Position;
            string header = string.Format(CultureInfo.InvariantCulture, "xref\r\n0 {0}\r\n", serializer.Offsets.Length);
            PdfTokenWriter.Write(serializer.Output, header);
            // Entry 0 is the head of the free list with generation 65535, which is why the loop
            // below starts at 1.
            PdfTokenWriter.Write(serializer.Output, "0000000000 65535 f\r\n");
            for (int i = 1; i < serializer.Offsets.Length; i++)
            {
                string entry = string.Format(CultureInfo.InvariantCulture, "{0:0000000000} 00000 n\r\n", serializer.Offsets[i]);
                PdfTokenWriter.Write(serializer.Output, entry);
            }

            return xrefOffset;
        }

        /// <summary>
        /// Builds the two-element /ID array from the first 16 bytes of fileId, each printed as two
        /// uppercase hex digits, and uses the same string twice. A trailer dictionary is written
        /// only when previousOffset is non-negative and no xref stream was requested; otherwise an
        /// xref stream carries the trailer keys. startxref and %%EOF close both forms.
        /// </summary>
        private void WriteTrailer(PdfSaveContext serializer, long xrefOffset, long previousOffset, byte[] fileId, bool useXrefStream)
        {
            string id = string.Format(CultureInfo.InvariantCulture, "<{0:X02}{1:X02}{2:X02}{3:X02}{4:X02}{5:X02}{6:X02}{7:X02}{8:X02}{9:X02}{10:X02}{11:X02}{12:X02}{13:X02}{14:X02}{15:X02}>",
                new object[] { fileId[0], fileId[1], fileId[2], fileId[3], fileId[4], fileId[5], fileId[6], fileId[7], fileId[8], fileId[9], fileId[10], fileId[11], fileId[12], fileId[13], fileId[14], fileId[15] });
            PdfCosArray idArray = new PdfCosArray();
            idArray.Add(new PdfCosRawString(id));
            idArray.Add(new PdfCosRawString(id));

            // A negative previousOffset means the earlier file ended with an xref stream, and the
            // code then writes an xref stream for the new section too; Math.Abs recovers the real
            // offset for /Prev in either form.
            if ((previousOffset >= 0) && !useXrefStream)
            {
                PdfTokenWriter.Write(serializer.Output, "trailer\r\n");
                PdfCosDictionary trailer = new PdfCosDictionary();
                trailer[PdfNames.Size] = new PdfCosNumber((double)serializer.Offsets.Length);
                trailer[PdfNames.Root] = this.catalog;
                if (this.documentInfo != null)
                {
                    trailer[PdfNames.Info] = this.documentInfo;
                }
                if (this.encryptDictionary != null)
                {
                    trailer[PdfNames.Encrypt] = this.encryptDictionary;
                }
                // 0 means there is no earlier section, as in a full Save.
                if (previousOffset != 0)
                {
                    trailer[PdfNames.Prev] = new PdfCosNumber((double)Math.Abs(previousOffset));
                }
                trailer[PdfNames.ID] = idArray;
                trailer.Save(serializer, 0);
            }
            else
            {
                PdfCosStream xrefStream = null;
                // For a full save the xref stream starts at the current position, which also
                // becomes the startxref value; for an incremental save the position returned by
                // WriteIncrementalXrefTable is kept.
                if (useXrefStream)
                {
                    xrefOffset = serializer.Output.Position;
                    xrefStream = this.CreateXrefStream(serializer, xrefOffset);
                    if (this.encryptDictionary != null)
                    {
                        xrefStream[PdfNames.Encrypt] = this.encryptDictionary;
                    }
                }
                else
                {
                    xrefStream = this.CreateIncrementalXrefStream(serializer);
                }

                xrefStream[PdfNames.Root] = this.catalog;
                xrefStream[PdfNames.Size] = new PdfCosNumber((double)serializer.Offsets.Length);
                if (previousOffset != 0)
                {
                    xrefStream[PdfNames.Prev] = new PdfCosNumber((double)Math.Abs(previousOffset));
                }
                xrefStream[PdfNames.ID] = idArray;
                // The xref stream itself must not be encrypted, so the handler is replaced before
                // it is saved; only plain tokens are written after this.
                serializer.SecurityHandler = new PdfNullSecurityHandler();
                xrefStream.Save(serializer, 0);
            }

            PdfTokenWriter.Write(serializer.Output, "\r\nstartxref\r\n");
            PdfTokenWriter.WriteIntegers(serializer.Output, new long[] { xrefOffset });
            PdfTokenWriter.Write(serializer.Output, "\r\n%%EOF\r\n");
        }

        /// <summary>
        /// Prepares a save context and numbers the page tree ahead of the rest of the catalog.
        /// objectNumber 1 means a new file, so the header is written and the context is not
        /// incremental; any other start number means an appended section. SearchSymbol continues
        /// numbering from the NextObjectNumber left here.
        /// </summary>
        internal PdfSaveContext SearchView(Stream stream, PdfSecurityHandler handler, long objectNumber)
        {
            bool incremental = true;
            if (objectNumber == 1)
            {
                this.WriteHeader(stream);
                incremental = false;
            }

            if (handler != null)
            {
                this.encryptDictionary = handler.CreateEncryptDictionary();
            }

            // A fresh unseeded Random supplies the serializer's seed here, not randomGenerator.
            Random serializerRandom = new Random();
            handler = handler ?? new PdfNullSecurityHandler();
            PdfSaveContext serializer = new PdfSaveContext(serializerRandom.Next(), stream, handler, incremental);
            PdfCosDictionaryContainer pages = this.catalog[PdfNames.Pages] as PdfCosDictionaryContainer;
            objectNumber = this.AssignPageTreeNumbers(pages, serializer, objectNumber);
            serializer.NextObjectNumber = objectNumber;

            return serializer;
        }

        /// <summary>
        /// Pre-order walk: a node is numbered before its kids and the kids follow /Kids order, so
        /// nodes receive numbers in tree order. Kids that are not dictionary containers are
        /// skipped.
        /// </summary>
        private long AssignPageTreeNumbers(PdfCosDictionaryContainer node, PdfSaveContext serializer, long objectNumber)
        {
            objectNumber = node.ProcessDrive(serializer, objectNumber);
            PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    PdfCosDictionaryContainer kid = kids[i] as PdfCosDictionaryContainer;
                    if (kid != null)
                    {
                        objectNumber = this.AssignPageTreeNumbers(kid, serializer, objectNumber);
                    }
                }
            }

            return objectNumber;
        }

        /// <summary>
        /// Finishes a save begun by SearchView: numbers document info, the encrypt dictionary and
        /// the remaining catalog objects, sizes Offsets, writes everything, then the
        /// cross-reference data and a trailer that uses previousXrefOffset for /Prev.
        /// </summary>
        internal void SearchSymbol(PdfSaveContext serializer, byte[] fileId)
        {
            long objectNumber = serializer.NextObjectNumber;
            if (this.documentInfo != null)
            {
                objectNumber = this.documentInfo.ProcessDrive(serializer, objectNumber);
            }
            if (this.encryptDictionary != null)
            {
                objectNumber = this.encryptDictionary.ProcessDrive(serializer, objectNumber);
            }

            // Both loops below enumerate this same dictionary, which is not modified in between,
            // so objects are written in the order they were numbered.
            Dictionary<AddinEditor, bool> objects = this.catalog.GenerateBitmap();
            foreach (KeyValuePair<AddinEditor, bool> entry in objects)
            {
                objectNumber = entry.Key.AssignObjectNumber(serializer, objectNumber);
            }

            serializer.NextObjectNumber = objectNumber;
            // When the previous file used an xref stream, one more slot is reserved beyond the new
            // objects, for the xref stream itself.
            if (this.previousXrefOffset < 0)
            {
                objectNumber++;
            }

            serializer.ResizeOffsets(objectNumber - 1);

            if (this.documentInfo != null)
            {
                this.documentInfo.Save(serializer, this.documentInfo.ObjectNumber);
            }
            if (this.encryptDictionary != null)
            {
                PdfSecurityHandler writeHandler = serializer.SecurityHandler;
                serializer.SecurityHandler = new PdfNullSecurityHandler();
                this.encryptDictionary.Save(serializer, this.encryptDictionary.ObjectNumber);
                serializer.SecurityHandler = writeHandler;
            }

            foreach (KeyValuePair<AddinEditor, bool> entry in objects)
            {
                entry.Key.Write(serializer, entry.Key.Number);
            }

            long xrefOffset = 0;
            // An incremental section lists only the slots that received offsets, while a new file
            // gets the full table. When the previous file used an xref stream the table is skipped
            // and WriteTrailer writes an xref stream at the returned position instead.
            if (serializer.Incremental)
            {
                xrefOffset = this.WriteIncrementalXrefTable(serializer, this.previousXrefOffset < 0);
            }
            else
            {
                xrefOffset = this.WriteXrefTable(serializer);
            }

            this.WriteTrailer(serializer, xrefOffset, this.previousXrefOffset, fileId, false);
        }

        /// <summary>
        /// Appends a new section to the end of the existing stream; the line feed keeps the first
        /// new object off the line that ended the previous section.
        /// </summary>
        internal void SaveIncremental(Stream stream, byte[] fileId, PdfSecurityHandler handler, long objectNumber)
        {
            stream.Seek(0, SeekOrigin.End);
            stream.WriteByte(10);
            PdfSaveContext serializer = this.WriteIncrementalObjects(stream, handler, objectNumber);
            long xrefOffset = this.WriteIncrementalXrefTable(serializer, this.previousXrefOffset < 0);
            this.WriteTrailer(serializer, xrefOffset, this.previousXrefOffset, fileId, false);
        }

        /// <summary>
        /// Like WriteObjects, but numbering continues from objectNumber, no encrypt dictionary is
        /// numbered or written, and only the objects GenerateBitmap returns are included. Offsets
        /// gets one slot per number below the final objectNumber, plus the reserved slot when the
        /// previous xref was a stream; slots of objects not written stay 0 and are left out of the
        /// xref data.
        /// </summary>
        private PdfSaveContext WriteIncrementalObjects(Stream stream, PdfSecurityHandler handler, long objectNumber)
        {
            Random serializerRandom = new Random();
            handler = handler ?? new PdfNullSecurityHandler();
            PdfSaveContext serializer = new PdfSaveContext(serializerRandom.Next(), stream, handler, true);
            serializer.NextObjectNumber = objectNumber;

            if (this.documentInfo != null)
            {
                objectNumber = this.documentInfo.ProcessDrive(serializer, objectNumber);
            }

            Dictionary<AddinEditor, bool> objects = this.catalog.GenerateBitmap();
            foreach (KeyValuePair<AddinEditor, bool> entry in objects)
            {
                objectNumber = entry.Key.AssignObjectNumber(serializer, objectNumber);
            }

            serializer.NextObjectNumber = objectNumber;
            if (this.previousXrefOffset < 0)
            {
                objectNumber++;
            }
            serializer.Offsets = new long[objectNumber];

            if (this.documentInfo != null)
            {
                this.documentInfo.Save(serializer, this.documentInfo.ObjectNumber);
            }

            foreach (KeyValuePair<AddinEditor, bool> entry in objects)
            {
                entry.Key.Write(serializer, entry.Key.Number);
            }

            return serializer;
        }

        /// <summary>
        /// Groups consecutive non-zero offsets into subsections. Example: Offsets {0, 0, 120, 340,
        /// 0, 560} gives subsection 2 2 with 120 and 340, then subsection 5 1 with 560. After a
        /// run, i += count lands on the zero that ended it and the loop's i++ moves past it.
        /// </summary>
        private long WriteIncrementalXrefTable(PdfSaveContext serializer, bool skipTable)
        {
            long xrefOffset = serializer.Output.Position;
            // When skipped, only the current position is returned, and WriteTrailer writes its
            // xref stream from there.
            if (!skipTable)
            {
                PdfTokenWriter.Write(serializer.Output, "xref\n");
                int i = 1;
                while (i < serializer.Offsets.Length)
                {
                    if (serializer.Offsets[i] != 0)
                    {
                        int count = 0;
                        int j = i;
                        while ((j < serializer.Offsets.Length) && (serializer.Offsets[j] != 0))
                        {
                            count++;
                            j++;
                        }

                        string section = string.Format(CultureInfo.InvariantCulture, "{0} {1}\n", i, count);
                        PdfTokenWriter.Write(serializer.Output, section);
                        for (j = i; j < i + count; j++)
                        {
                            string entry = string.Format(CultureInfo.InvariantCulture, "{0:0000000000} 00000 n\r\n", serializer.Offsets[j]);
                            PdfTokenWriter.Write(serializer.Output, entry);
                        }

                        i += count;
                    }
                    i++;
                }

                // When no slot had an offset only the five bytes of xref and its line feed were
                // written, so an empty 0 0 subsection is added after them.
                if (serializer.Output.Position - xrefOffset <= 5)
                {
                    PdfTokenWriter.Write(serializer.Output, "0 0\n");
                }
            }

            return xrefOffset;
        }

        /// <summary>
        /// Fills the whole buffer from the low bytes of value, most significant byte first; bytes
        /// that do not fit are dropped. Example: 500 in a 3-byte buffer gives 00 01 F4.
        /// </summary>
        private void WriteBigEndian(long value, byte[] buffer)
        {
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[buffer.Length - i - 1] = (byte)(value & 0xFF);
                value >>= 8;
            }
        }

        /// <summary>
        /// Builds the xref stream for a full save. Its own offset goes into the last Offsets slot
        /// and sets the middle field width, the number of bytes that offset needs (70000 needs 3).
        /// Each entry is 1 + width + 1 bytes: type, middle field, last byte.
        /// </summary>
        private PdfCosStream CreateXrefStream(PdfSaveContext serializer, long xrefOffset)
        {
            serializer.Offsets[serializer.Offsets.Length - 1] = xrefOffset;
            long maxOffset = serializer.Offsets[serializer.Offsets.Length - 1];
            int width = 0;
            for (; maxOffset > 0; maxOffset >>= 8)
            {
                width++;
            }

            byte[] buffer = new byte[width];
            PdfBlockStream data = new PdfBlockStream();
            // Entry 0 is a free entry: type 0, 65535 in the middle field and 0 in the last byte.
            data.WriteByte(0);
            this.WriteBigEndian(65535, buffer);
            data.Write(buffer, 0, width);
            data.WriteByte(0);

            for (int i = 1; i < serializer.Offsets.Length; i++)
            {
                byte entryType = 1;
                byte lastField = 0;
                long offset = serializer.Offsets[i];
                // Negative slots come from CreateObjectStreams as -((streamNumber << 8) + index).
                // Example: -10243 gives 10243, last byte 3 and 10243 >> 8 = 40, so the entry is
                // type 2 for index 3 of object stream 40.
                if (offset < 0)
                {
                    offset = -offset;
                    lastField = (byte)(offset & 0xFF);
                    offset >>= 8;
                    entryType = 2;
                }

                data.WriteByte(entryType);
                this.WriteBigEndian(offset, buffer);
                data.Write(buffer, 0, width);
                data.WriteByte(lastField);
            }

            PdfCosStream xrefStream = new PdfCosStream();
            // The xref stream takes the next object number from the serializer, the one left free
            // after the object streams.
            serializer.NextObjectNumber = xrefStream.ProcessDrive(serializer, serializer.NextObjectNumber);
            xrefStream.InternalStream = PdfStreamFilters.Compress(data);
            xrefStream[PdfNames.Filter] = PdfNames.FlateDecode;
            xrefStream[PdfNames.Type] = PdfNames.XRef;
            // W declares the 1, width, 1 layout written above, and Index covers every slot
            // starting at 0.
            xrefStream[PdfNames.W] = new PdfCosArray(new double[] { 1d, width, 1d });
            PdfCosArray index = new PdfCosArray();
            index.Add(new PdfCosNumber(0d));
            index.Add(new PdfCosNumber((double)serializer.Offsets.Length));
            xrefStream[PdfNames.Index] = index;
            if (this.documentInfo != null)
            {
                xrefStream[PdfNames.Info] = this.documentInfo;
            }

            return xrefStream;
        }

        /// <summary>
        /// Builds the xref stream for an appended section: only slots with non-zero offsets appear,
        /// grouped into Index pairs of first number and count as in WriteIncrementalXrefTable, each
        /// as a type 1 entry with generation 0. The width comes from the second-to-last slot, the
        /// one before the slot reserved for the xref stream.
        /// </summary>
        private PdfCosStream CreateIncrementalXrefStream(PdfSaveContext serializer)
        {
            long maxOffset = serializer.Offsets[serializer.Offsets.Length - 2];
            int width = 0;
            for (; maxOffset > 0; maxOffset >>= 8)
            {
                width++;
            }

            byte[] buffer = new byte[width];
            PdfCosArray index = new PdfCosArray();
            PdfBlockStream data = new PdfBlockStream();
            for (int i = 1; i < serializer.Offsets.Length; i++)
            {
                if (serializer.Offsets[i] != 0)
                {
                    int count = 0;
                    int j = i;
                    while ((j < serializer.Offsets.Length) && (serializer.Offsets[j] != 0))
                    {
                        count++;
                        j++;
                    }

                    index.Add(new PdfCosNumber((double)i));
                    index.Add(new PdfCosNumber((double)count));
                    for (j = i; j < i + count; j++)
                    {
                        data.WriteByte(1);
                        this.WriteBigEndian(serializer.Offsets[j], buffer);
                        data.Write(buffer, 0, width);
                        data.WriteByte(0);
                    }

                    i += count;
                }
            }

            PdfCosStream xrefStream = new PdfCosStream();
            serializer.NextObjectNumber = xrefStream.ProcessDrive(serializer, serializer.NextObjectNumber);
            xrefStream.InternalStream = PdfStreamFilters.Compress(data);
            xrefStream[PdfNames.Filter] = PdfNames.FlateDecode;
            xrefStream[PdfNames.Type] = PdfNames.XRef;
            xrefStream[PdfNames.W] = new PdfCosArray(new double[] { 1d, width, 1d });
            xrefStream[PdfNames.Index] = index;
            if (this.documentInfo != null)
            {
                xrefStream[PdfNames.Info] = this.documentInfo;
            }

            return xrefStream;
        }

        /// <summary>
        /// Packs the given dictionaries into object streams of at most 256 objects each. Every
        /// object is written unencrypted into objectData, its number and position are added to the
        /// header, and its Offsets slot gets the negative value CreateXrefStream decodes as a type
        /// 2 entry. Each flushed stream takes objectNumber, which then advances. Example: 300
        /// objects starting at 50 give stream 50 with indices 0 to 255 and stream 51 with 44,
        /// leaving objectNumber at 52.
        /// </summary>
        private List<PdfCosStream> CreateObjectStreams(PdfSaveContext serializer, List<AddinEditor> objects, ref long objectNumber)
        {
            List<PdfCosStream> objectStreams = new List<PdfCosStream>();
            int count = 0;
            PdfBlockStream objectData = new PdfBlockStream();
            PdfSaveContext objectSerializer = new PdfSaveContext(this.randomGenerator.Next(), objectData, new PdfNullSecurityHandler(), false);
            StringBuilder offsets = new StringBuilder();

            for (int i = 0; i < objects.Count; i++)
            {
                offsets.AppendFormat("{0} {1} ", objects[i].Number, objectData.Position);
                (objects[i] as PdfCosDictionaryContainer).WriteDictionary(objectSerializer, 0);
                // count is at most 255 here, since a stream is flushed once it reaches 256, so the
                // index fits the single byte CreateXrefStream takes from this value.
                serializer.Offsets[objects[i].Number] = -((objectNumber << 8) + count);
                count++;

                if ((count > 255) || (i == objects.Count - 1))
                {
                    PdfCosStream objectStream = new PdfCosStream();
                    // The header of number and position pairs is compressed ahead of the object
                    // data in one Flate stream, and /First is the header length, where the object
                    // data begins.
                    byte[] header = PdfWinAnsiEncoding.FreePlugin.DetachDatabase(offsets.ToString());
                    PdfBlockStream compressedData = new PdfBlockStream();
                    FlateCompressor compressor = new FlateCompressor(compressedData);
                    compressor.Compress(new MemoryStream(header));
                    objectData.Position = 0;
                    compressor.Compress(objectData);
                    compressor.Finish();

                    objectStream.InternalStream = compressedData;
                    objectStream[PdfNames.Filter] = PdfNames.FlateDecode;
                    objectStream[PdfNames.Type] = PdfNames.ObjStm;
                    objectStream[PdfNames.N] = new PdfCosNumber((double)count);
                    objectStream[PdfNames.First] = new PdfCosNumber((double)offsets.Length);
                    // The stream is numbered through the inner serializer; WriteObjects later
                    // writes it under that Number.
                    objectStream.AssignObjectNumber(objectSerializer, objectNumber);
                    objectStreams.Add(objectStream);

                    // The data buffer, count and header are reset so positions in the next object
                    // stream start at 0 again.
                    objectData.SetLength(0);
                    count = 0;
                    objectNumber = objectNumber + 1;
                    offsets.Remove(0, offsets.Length);
                }
            }

            return objectStreams;
        }
    }
}
