/*
 * Checks a PDF document's object tree against PDF/A rules and, for saving, stamps the PDF/A part
 * and conformance level into its XMP metadata. Verification starts at the catalog: document-level
 * checks run first, then the output intents are read into two flags, then the page tree is walked
 * and each page's annotations, content streams and resources are checked. The colour checks on
 * pages, annotations, colour spaces and shadings all depend on those two flags, so the intents
 * must be read before the pages. Every problem is collected in a list rather than thrown at once,
 * and a non-empty list ends in one aggregate exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Standards
{
    /// <summary>
    /// Verification state lives in instance fields that each run resets and fills, so one instance
    /// should run one verification at a time.
    /// </summary>
    public class PdfAFormatter : PdfStandardFormatter
    {
        /// <summary>
        /// XObject streams already examined during the current verification, so an XObject shared
        /// by many pages or forms is checked once and a form whose resources point back to itself
        /// is not re-entered.
        /// </summary>
        Dictionary<PdfCosDictionary, bool> checkedXObjects;
        /// <summary>
        /// The requested PDF/A variant; it selects the extra PDF/A-1b checks and the part and
        /// conformance values written to XMP.
        /// </summary>
        PdfAFormat targetFormat;
        /// <summary>
        /// Standard name inserted into error messages, derived from targetFormat in the public
        /// constructor.
        /// </summary>
        string errorShortMessage;
        /// <summary>
        /// Accumulated problems; they are thrown together as one PdfAAggregateException by Save and
        /// JoinProcess.
        /// </summary>
        List<PdfAException> errors;
        /// <summary>
        /// Set by ReadOutputIntents when a /GTS_PDFA1 intent carries a 4-component profile; read by
        /// the colour checks.
        /// </summary>
        bool hasCmykOutputProfile;
        /// <summary>
        /// Set by ReadOutputIntents when a /GTS_PDFA1 intent carries a 3-component profile; read by
        /// the colour and annotation checks.
        /// </summary>
        bool hasRgbOutputProfile;

        /// <summary>
        /// Shared by the public constructor through this(), so the error list exists before any
        /// verification runs.
        /// </summary>
        PdfAFormatter()
        {
            errors = new List<PdfAException>();
        }

        public PdfAFormatter(PdfAFormat format)
            : this()
        {
            targetFormat = format;
            // The generic "PDF/A" label stays for any format value not listed in the switch below.
            errorShortMessage = "PDF/A";
            switch (format)
            {
                case PdfAFormat.PdfA1b:
                    errorShortMessage = "PDF/A-1";
                    break;
                case PdfAFormat.PdfA2a:
                case PdfAFormat.PdfA2b:
                case PdfAFormat.PdfA2u:
                    errorShortMessage = "PDF/A-2";
                    break;
                case PdfAFormat.PdfA3a:
                case PdfAFormat.PdfA3b:
                case PdfAFormat.PdfA3u:
                    errorShortMessage = "PDF/A-3";
                    break;
            }
            checkedXObjects = new Dictionary<PdfCosDictionary, bool>();
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file, and FileShare.Read lets other readers open
        /// it while it is written; if verification throws, the file is left created but without the
        /// document.
        /// </summary>
        public static void Save(PdfFixedDocument document, string fileName, PdfAFormat format)
        {
            using (var outputStream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
            {
                Save(document, outputStream, format);
                outputStream.Flush();
                outputStream.Close();
            }
        }

        /// <summary>
        /// The order matters: pages are detached, the catalog is verified with TrueType embedding
        /// checks on, and only a fully valid document gets its XMP part and conformance set and is
        /// written. Any error throws before anything reaches the stream.
        /// </summary>
        public static void Save(PdfFixedDocument document, Stream stream, PdfAFormat format)
        {
            // A fresh formatter per call, so the error list and XObject cache start empty.
            var formatter = new PdfAFormatter(format);
            document.DetachPagesFromDocument();
            formatter.VerifyDocument(document.CosDictionary, true);
            if (formatter.errors.Count > 0)
            {
                throw new PdfAAggregateException(PdfAError.InvalidPdfADocument, "One or more errors have occured.", formatter.errors);
            }
            formatter.NavigateMemory(document);
            document.Save(stream);
        }

        /// <summary>
        /// Entry used through the base formatter; the error list is cleared first because the
        /// instance may already hold errors from an earlier run, while VerifyDocument clears the
        /// XObject cache itself.
        /// </summary>
        internal override void JoinProcess(PdfFixedDocument document, bool verifyTrueTypeFonts)
        {
            errors.Clear();
            VerifyDocument(document.CosDictionary, verifyTrueTypeFonts);
            if (errors.Count > 0)
            {
                throw new PdfAAggregateException(PdfAError.InvalidPdfADocument, "One or more errors have occured.", errors);
            }
        }

        /// <summary>
        /// Marks the XMP metadata with the part number and conformance letter of targetFormat; for
        /// example PdfA2u gives Part "2" and Conformance "U". A format not in the switch still sets
        /// DetachDatabase but leaves Part and Conformance as they were.
        /// </summary>
        internal override void NavigateMemory(PdfFixedDocument document)
        {
            document.XmpMetadata.DetachDatabase = true;
            switch (targetFormat)
            {
                case PdfAFormat.PdfA1b:
                    document.XmpMetadata.Part = "1";
                    document.XmpMetadata.Conformance = "B";
                    break;
                case PdfAFormat.PdfA2a:
                    document.XmpMetadata.Part = "2";
                    document.XmpMetadata.Conformance = "A";
                    break;
                case PdfAFormat.PdfA2b:
                    document.XmpMetadata.Part = "2";
                    document.XmpMetadata.Conformance = "B";
                    break;
                case PdfAFormat.PdfA2u:
                    document.XmpMetadata.Part = "2";
                    document.XmpMetadata.Conformance = "U";
                    break;
                case PdfAFormat.PdfA3a:
                    document.XmpMetadata.Part = "3";
                    document.XmpMetadata.Conformance = "A";
                    break;
                case PdfAFormat.PdfA3b:
                    document.XmpMetadata.Part = "3";
                    document.XmpMetadata.Conformance = "B";
                    break;
                case PdfAFormat.PdfA3u:
                    document.XmpMetadata.Part = "3";
                    document.XmpMetadata.Conformance = "U";
                    break;
            }
        }

        /// <summary>
        /// Runs every check in a fixed order and only appends to errors. ReadOutputIntents has to
        /// come before VerifyPages because page, annotation, colour-space and shading checks read
        /// the output-profile flags it sets.
        /// </summary>
        void VerifyDocument(PdfCosDictionary catalog, bool verifyTrueTypeFonts)
        {
            // Forget XObjects from a previous run so shared XObjects are checked again against
            // this catalog.
            checkedXObjects.Clear();
            // Attachments and optional content are rejected only when the target is PDF/A-1b;
            // other targets skip both checks.
            if (targetFormat == PdfAFormat.PdfA1b)
            {
                VerifyAttachments(catalog, errorShortMessage);
            }
            if (targetFormat == PdfAFormat.PdfA1b)
            {
                VerifyOptionalContent(catalog, errorShortMessage);
            }
            VerifyDocumentActions(catalog, errorShortMessage);
            VerifyMetadata(catalog, errorShortMessage);
            VerifyAcroForm(catalog, errorShortMessage);
            ReadOutputIntents(catalog);
            VerifyPages(catalog, verifyTrueTypeFonts, targetFormat, errorShortMessage);
        }

        void VerifyAttachments(PdfCosDictionary catalog, string standardName)
        {
            // Only an /EmbeddedFiles dictionary inside a /Names dictionary counts; one error is
            // added however many files it lists.
            var names = catalog[PdfNames.Names] as PdfCosDictionary;
            if (names != null && names[PdfNames.EmbeddedFiles] is PdfCosDictionary)
            {
                errors.Add(new PdfAException(PdfAError.DocumentAttachmentsAreNotAllowed, "Document: File attachments are not allowed in a " + standardName + " document."));
            }
        }

        void VerifyOptionalContent(PdfCosDictionary catalog, string standardName)
        {
            if (catalog[PdfNames.OCProperties] is PdfCosDictionary)
            {
                errors.Add(new PdfAException(PdfAError.OptionalContentIsNotAllowed, "Document: Optional content is not allowed in a " + standardName + " document."));
            }
        }

        void VerifyDocumentActions(PdfCosDictionary catalog, string standardName)
        {
            // Any /AA dictionary on the catalog is an error, whatever actions it holds.
            if (catalog[PdfNames.AA] is PdfCosDictionary)
            {
                errors.Add(new PdfAException(PdfAError.DocumentAdditionalActionsAreNotAllowed, "Document: Document additional actions are not allowed in a " + standardName + " document."));
            }
            // An /OpenAction that is not a dictionary is not inspected here; for a dictionary, a
            // missing /S gives an empty string, which IsActionTypeNotAllowed accepts.
            var openAction = catalog[PdfNames.OpenAction] as PdfCosDictionary;
            if (openAction != null)
            {
                var actionType = openAction.GetKeyValueAsString("/S", "");
                if (IsActionTypeNotAllowed(actionType))
                {
                    errors.Add(new PdfAException(PdfAError.DocumentOpenActionTypeIsNotAllowed, "Document: The type of the document's open action is not allowed in a " + standardName + " document."));
                }
            }
        }

        void VerifyMetadata(PdfCosDictionary catalog, string standardName)
        {
            // The entry must be a stream: a missing /Metadata or one of another type both produce
            // the error.
            if (!(catalog[PdfNames.Metadata] is PdfCosStream))
            {
                errors.Add(new PdfAException(PdfAError.DocumentMetadataIsMissing, "Document: Document metadata is mandatory in a " + standardName + " document."));
            }
        }

        void VerifyAcroForm(PdfCosDictionary catalog, string standardName)
        {
            var acroForm = catalog[PdfNames.AcroForm] as PdfCosDictionary;
            if (acroForm != null)
            {
                // A missing /NeedAppearances defaults to false and passes; only a true value is
                // rejected.
                if (acroForm.GetKeyValueAsBool("/NeedAppearances", false))
                {
                    errors.Add(new PdfAException(PdfAError.DocumentAcroFormNeedAppearancesKeyIsNotAllowed, "Document: The /NeedAppearances key in document's AcroForm cannot be set to true in a " + standardName + " document."));
                }
            }
        }

        /// <summary>
        /// Only output intents whose /S is /GTS_PDFA1 count. The /N value of the profile decides
        /// the flag: 3 components mark an RGB profile and 4 mark a CMYK profile. Any other count,
        /// or a missing profile stream, leaves both flags as they were. Both flags are cleared
        /// first for each document, and several intents can set both.
        /// </summary>
        void ReadOutputIntents(PdfCosDictionary catalog)
        {
            hasRgbOutputProfile = false;
            hasCmykOutputProfile = false;
            var outputIntents = catalog[PdfNames.OutputIntents] as PdfCosArray;
            if (outputIntents != null)
            {
                for (var i = 0; i < outputIntents.Length; i++)
                {
                    var outputIntent = outputIntents[i] as PdfCosDictionary;
                    if (outputIntent != null)
                    {
                        if (outputIntent.GetKeyValueAsString("/S", "") == "/GTS_PDFA1")
                        {
                            var destOutputProfile = outputIntent[PdfNames.DestOutputProfile] as PdfCosStream;
                            if (destOutputProfile != null)
                            {
                                var componentCount = destOutputProfile.GetKeyValueAsInt("/N", 0);
                                if (componentCount == 3)
                                {
                                    hasRgbOutputProfile = true;
                                }
                                if (componentCount == 4)
                                {
                                    hasCmykOutputProfile = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A catalog without a /Pages dictionary, or a root without /Kids, verifies no pages and
        /// adds no error.
        /// </summary>
        void VerifyPages(PdfCosDictionary catalog, bool verifyTrueTypeFonts, PdfAFormat format, string standardName)
        {
            var pages = catalog[PdfNames.Pages] as PdfCosDictionary;
            if (pages != null)
            {
                var pageIndex = 0;
                var kids = pages[PdfNames.Kids] as PdfCosArray;
                if (kids != null)
                {
                    // pageIndex counts every leaf entry in /Kids, including ones that are not
                    // dictionaries. Intermediate /Pages nodes are walked recursively and are
                    // not counted themselves.
                    VerifyPageKids(kids, ref pageIndex, new HashSet<PdfCosDictionary>(), verifyTrueTypeFonts, format, standardName);
                }
            }
        }

        /// <summary>
        /// Walks a /Kids array depth first and numbers leaves in reading order. For Kids [A, B, E]
        /// where B holds Kids [C, D], the indexes are A 0, C 1, D 2, E 3. The visited set guards
        /// against cycles in intermediate nodes: a node is descended only the first time it is met,
        /// and a repeated one is skipped without advancing pageIndex.
        /// </summary>
        void VerifyPageKids(PdfCosArray kids, ref int pageIndex, HashSet<PdfCosDictionary> visited, bool verifyTrueTypeFonts, PdfAFormat format, string standardName)
        {
            for (var i = 0; i < kids.Length; i++)
            {
                var page = kids[i] as PdfCosDictionary;
                // An entry is treated as an intermediate node only when it is a dictionary with a
                // /Kids array; anything else is handled as a leaf.
                var subKids = page != null ? page[PdfNames.Kids] as PdfCosArray : null;
                if (subKids != null)
                {
                    if (visited.Add(page))
                    {
                        VerifyPageKids(subKids, ref pageIndex, visited, verifyTrueTypeFonts, format, standardName);
                    }
                    continue;
                }
                if (page != null)
                {
                    VerifyPage(page, pageIndex, verifyTrueTypeFonts, format, standardName);
                }
                // Incremented for non-dictionary entries too, so later page numbers keep their
                // position in the tree.
                pageIndex++;
            }
        }

        /// <summary>
        /// Checks annotations, then the page's own content streams, then the /Resources dictionary
        /// taken directly from the page; messages for the resources use the location "Page n".
        /// </summary>
        void VerifyPage(PdfCosDictionary page, int pageIndex, bool verifyTrueTypeFonts, PdfAFormat format, string standardName)
        {
            VerifyAnnotations(page, pageIndex, verifyTrueTypeFonts, format, standardName);
            VerifyPageContent(page, pageIndex, standardName);
            var resources = page[PdfNames.Resources] as PdfCosDictionary;
            VerifyResources(resources, "Page " + pageIndex.ToString(), verifyTrueTypeFonts, format, standardName);
        }

        void VerifyPageContent(PdfCosDictionary page, int pageIndex, string standardName)
        {
            // /Contents may be a single stream or an array of streams; a single stream is wrapped
            // in a temporary array so one loop handles both, and a missing entry gives an empty
            // array and no parsing.
            PdfCosArray contents = page[PdfNames.Contents] as PdfCosArray;
            if (contents == null)
            {
                contents = new PdfCosArray();
                var contentsStream = page[PdfNames.Contents] as PdfCosStream;
                if (contentsStream != null)
                {
                    contents.Add(contentsStream);
                }
            }
            bool usesRgbColors = false;
            bool usesCmykColors = false;
            // One parser, with the page as its context, is reused for every content stream of the
            // page.
            DeviceColorUsageParser contentParser = new DeviceColorUsageParser();
            contentParser.Context = page;
            for (var i = 0; i < contents.Length; i++)
            {
                PdfCosStream contentStream = contents[i] as PdfCosStream;
                if (contentStream != null)
                {
                    // The internal stream position is saved and restored around parsing, so
                    // reading the decoded content leaves the stream where later code expects it.
                    long position = contentStream.InternalStream.Position;
                    contentParser.ParseContent(contentStream.DecodedStream, false, false);
                    contentStream.InternalStream.Position = position;
                }
                // The parser's SelectPane value feeds usesRgbColors and its ExitForm value feeds
                // usesCmykColors; once either becomes true it stays true for the rest of the page.
                usesRgbColors = usesRgbColors || contentParser.SelectPane;
                usesCmykColors = usesCmykColors || contentParser.ExitForm;
            }
            contentParser.HandleEndParsing();
            // The error needs device colour use and no output profile of either kind; a document
            // with only a CMYK profile passes this check even when RGB is used.
            if ((usesRgbColors || usesCmykColors) && !hasRgbOutputProfile && !hasCmykOutputProfile)
            {
                errors.Add(new PdfAException(PdfAError.RgbCmykMixIsNotAllowed, "Page " + pageIndex.ToString() + ": RGB and/or CMYK colors cannot be used if the document does not include an output profile."));
            }
        }

        /// <summary>
        /// Each entry of /Annots goes through the general annotation checks, and widget annotations
        /// additionally through VerifyWidget; the index in messages is the entry's position in the
        /// array.
        /// </summary>
        void VerifyAnnotations(PdfCosDictionary page, int pageIndex, bool verifyTrueTypeFonts, PdfAFormat format, string standardName)
        {
            PdfCosArray annots = page.GetKeyValueAsArray("/Annots", null);
            if (annots != null)
            {
                for (var i = 0; i < annots.Length; i++)
                {
                    var annot = annots[i] as PdfCosDictionary;
                    var subtype = annot.GetKeyValueAsString("/Subtype", "");
                    VerifyAnnotation(annot, pageIndex, i, verifyTrueTypeFonts, format, standardName);
                    if (subtype == "/Widget")
                    {
                        VerifyWidget(annot, pageIndex, i, format, standardName);
                    }
                }
            }
        }

        /// <summary>
        /// Collects every rule an annotation breaks rather than stopping at the first, so one
        /// annotation can add several errors.
        /// </summary>
        void VerifyAnnotation(PdfCosDictionary annot, int pageIndex, int annotIndex, bool verifyTrueTypeFonts, PdfAFormat format, string standardName)
        {
            var annotationType = annot.GetKeyValueAsString("/Subtype", "");
            // Subtypes outside this list are rejected, and a missing /Subtype reads as an empty
            // string and is rejected too.
            if (!(annotationType == "/Text" || annotationType == "/Link" ||
                annotationType == "/FreeText" || annotationType == "/Line" ||
                annotationType == "/Square" || annotationType == "/Circle" ||
                annotationType == "/Highlight" ||
                annotationType == "/Underline" || annotationType == "/Squiggly" ||
                annotationType == "/StrikeOut" || annotationType == "/Stamp" ||
                annotationType == "/Ink" || annotationType == "/Popup" ||
                annotationType == "/Widget" || annotationType == "/PrinterMark" ||
                (annotationType == @"/TrapNet")))
            {
                errors.Add(new PdfAException(PdfAError.AnnotationTypeIsNotAllowed, "Page " + pageIndex.ToString() + " Annotation " + annotIndex.ToString() + ": Annotation type \"" + annotationType + "\" is not allowed in a " + standardName + " document."));
            }
            // Rejected whenever /AA is a dictionary, with an empty message.
            if (annot[PdfNames.AA] is PdfCosDictionary)
            {
                errors.Add(new PdfAException(PdfAError.AnnotationAdditionalActionsAreNotAllowed, ""));
            }

            var action = annot[PdfNames.A] as PdfCosDictionary;
            if (action != null)
            {
                var actionType = action.GetKeyValueAsString("/S", "");
                if (IsActionTypeNotAllowed(actionType))
                {
                    errors.Add(new PdfAException(PdfAError.AnnotationActionTypeIsNotAllowed, "Page " + pageIndex.ToString() + " Annotation " + annotIndex.ToString() + ": Annotation action type \"" + actionType + "\" is not allowed in a " + standardName + " document."));
                }
            }

            // The /CA opacity check applies only to PDF/A-1b; a missing /CA defaults to 1 and
            // passes.
            if (format == PdfAFormat.PdfA1b)
            {
                var ca = annot.GetKeyValueAsNumber("/CA", 1d);
                if (ca < 1)
                {
                    errors.Add(new PdfAException(PdfAError.AnnotationOpacityIsNotAllowed, "Page " + pageIndex.ToString() + " Annotation " + annotIndex.ToString() + ": Annotation opacity cannot be less than 1 in a " + standardName + " document."));
                }
            }

            if (annot[PdfNames.F] == null)
            {
                errors.Add(new PdfAException(PdfAError.AnnotationFKeyIsMissing, "Page " + pageIndex.ToString() + " Annotation " + annotIndex.ToString() + ": Annotation F (Flags) key is mandatory in a " + standardName + " document."));
            }
            else
            {
                // Flag bits checked: value 1 must be clear, value 2 must be clear and value 4 must
                // be set. For example F = 4 passes, F = 6 fails the hidden check, and F = 0 fails
                // the print check.
                var flags = annot.GetKeyValueAsInt("/F", 0);
                if ((flags & 1) == 1) // invisible
                {
                    errors.Add(new PdfAException(PdfAError.AnnotationIsNotVisible, "Page " + pageIndex.ToString() + " Annotation " + annotIndex.ToString() + ": Invisible annotation is not allowed in a " + standardName + " document."));
                }
                if ((flags & 2) == 2) // hidden
                {
                    errors.Add(new PdfAException(PdfAError.AnnotationIsHidden, "Page " + pageIndex.ToString() + " Annotation " + annotIndex.ToString() + ": Annotation cannot be hidden in a " + standardName + " document."));
                }
                if ((flags & 4) == 0) // print
                {
                    errors.Add(new PdfAException(PdfAError.AnnotationIsNotPrintable, "Page " + pageIndex.ToString() + " Annotation " + annotIndex.ToString() + ": Unprintable annotation is not allowed in a " + standardName + " document."));
                }
                // Text annotations also need values 8 and 16 set: F = 4 on a /Text annotation adds
                // two errors, while F = 28 (4 + 8 + 16) adds none.
                if (annotationType == "/Text")
                {
                    if ((flags & 8) == 0) // nozoom
                    {
                        errors.Add(new PdfAException(PdfAError.TextAnnotationCanBeZoomed, "Page " + pageIndex.ToString() + " Annotation " + annotIndex.ToString() + ": Text annotation with NoZoom flag set to false is not allowed in a " + standardName + " document."));
                    }
                    if ((flags & 16) == 0) // norotate
                    {
                        errors.Add(new PdfAException(PdfAError.TextAnnotationCanBeRotated, "Page " + pageIndex.ToString() + " Annotation " + annotIndex.ToString() + ": Text annotation with NoRotate flag set to false is not allowed in a " + standardName + " document."));
                    }
                }
            }

            // A /C value that is present but not an array leaves isValid true and adds no error.
            // An array passes only with exactly 3 entries and an RGB output profile, so [1 0 0]
            // with only a CMYK profile fails, and an empty array always fails.
            if (annot[PdfNames.C] != null)
            {
                var isValid = true;
                var c = annot[PdfNames.C] as PdfCosArray;
                if (c != null)
                {
                    if (c.Length != 3 || (c.Length == 3 && !hasRgbOutputProfile))
                    {
                        isValid = false;
                    }
                }
                if (!isValid)
                {
                    errors.Add(new PdfAException(PdfAError.AnnotationColorIsNotRgb, "Page " + pageIndex.ToString() + " Annotation " + annotIndex.ToString() + ": Annotation color must be RGB and document Output Profile must be RGB in a " + standardName + " document."));
                }
            }

            // Same rule as /C, applied to the interior colour: only a three-entry array in a
            // document with an RGB output profile passes.
            if (annot[PdfNames.IC] != null)
            {
                var isValid = true;
                var ic = annot[PdfNames.IC] as PdfCosArray;
                if (ic != null)
                {
                    if (ic.Length != 3 || (ic.Length == 3 && !hasRgbOutputProfile))
                    {
                        isValid = false;
                    }
                }
                if (!isValid)
                {
                    errors.Add(new PdfAException(PdfAError.AnnotationInteriorColorIsNotRgb, "Page " + pageIndex.ToString() + " Annotation " + annotIndex.ToString() + ": Annotation interior color must be RGB and document Output Profile must be RGB in a " + standardName + " document."));
                }
            }

            // Annotations without an /AP dictionary skip all appearance checks here; widgets are
            // checked for a missing appearance separately in VerifyWidget.
            var ap = annot[PdfNames.AP] as PdfCosDictionary;
            if (ap != null)
            {
                if (ap[PdfNames.N] == null)
                {
                    errors.Add(new PdfAException(PdfAError.AnnotationNormalAppearanceIsMissing, "Page " + pageIndex.ToString() + " Annotation " + annotIndex.ToString() + ": Annotation normal appearance is mandatory in a " + standardName + " document."));
                }
                else
                {
                    // The dictionary already holds /N at this point, so any count other than 1
                    // means extra appearances such as /D or /R, which are rejected.
                    if (ap.Count != 1)
                    {
                        errors.Add(new PdfAException(PdfAError.AnnotationAppearancesAreNotAllowed, "Page " + pageIndex.ToString() + " Annotation " + annotIndex.ToString() + ": Annotation down and rollover appearances are not allowed in a " + standardName + " document."));
                    }

                    var n = ap[PdfNames.N] as PdfCosDictionary;
                    if (n == null)
                    {
                        errors.Add(new PdfAException(PdfAError.AnnotationNormalAppearanceIsMissing, "Page " + pageIndex.ToString() + " Annotation " + annotIndex.ToString() + ": Annotation normal appearance is mandatory in a " + standardName + " document."));
                    }
                    else
                    {
                        // An /N carrying /BBox is taken as one appearance and its /Resources are
                        // verified. Otherwise /N is read as a dictionary of appearance states,
                        // where each value must be a stream and each stream's resources are
                        // verified.
                        if (n[PdfNames.BBox] != null)
                        {
                            var resources = n[PdfNames.Resources] as PdfCosDictionary;
                            VerifyResources(resources, "Page " + pageIndex.ToString() + " Annotation " + annotIndex.ToString(), verifyTrueTypeFonts, format, standardName);
                        }
                        else
                        {
                            foreach (string key in n.Keys)
                            {
                                var normAP = n[key] as PdfCosStream;
                                if (normAP == null)
                                {
                                    errors.Add(new PdfAException(PdfAError.AnnotationAppearanceIsInvalid, "Page " + pageIndex.ToString() + " Annotation " + annotIndex.ToString() + ": Annotation normal appearance must be a form XObject in a " + standardName + " document."));
                                }
                                else
                                {
                                    var resources = normAP[PdfNames.Resources] as PdfCosDictionary;
                                    VerifyResources(resources, "Page " + pageIndex.ToString() + " Annotation " + annotIndex.ToString(), verifyTrueTypeFonts, format, standardName);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Widget-only rules. The widget's own /AA was already handled in VerifyAnnotation; here
        /// the /Parent chain of the field is walked upward, and each ancestor holding an /AA
        /// dictionary adds its own error.
        /// </summary>
        void VerifyWidget(PdfCosDictionary widget, int pageIndex, int annotIndex, PdfAFormat format, string standardName)
        {
            if (widget[PdfNames.A] is PdfCosDictionary)
            {
                errors.Add(new PdfAException(PdfAError.FieldWidgetActionIsNotAllowed, "Page " + pageIndex.ToString() + " Widget annotation " + annotIndex.ToString() + ": Widget action is not allowed in a " + standardName + " document."));
            }
            var ap = widget[PdfNames.AP] as PdfCosDictionary;
            // Unlike VerifyAnnotation, a widget without /AP, or with an empty /AP, is an error.
            if (ap == null || ap.Count == 0)
            {
                errors.Add(new PdfAException(PdfAError.FieldWidgetAppearanceIsMissing, "Page " + pageIndex.ToString() + " Widget annotation " + annotIndex.ToString() + ": Widget normal appearance is mandatory in a " + standardName + " document."));
            }
            var parent = widget[PdfNames.Parent] as PdfCosDictionary;
            while (parent != null)
            {
                if (parent[PdfNames.AA] is PdfCosDictionary)
                {
                    errors.Add(new PdfAException(PdfAError.FieldAdditionalActionsAreNotAllowed, "Page " + pageIndex.ToString() + " Widget annotation " + annotIndex.ToString() + ": Widget additional actions are not allowed in a " + standardName + " document."));
                }
                parent = parent[PdfNames.Parent] as PdfCosDictionary;
            }
        }

        /// <summary>
        /// Dispatches each resource category present in the dictionary to its own check, passing
        /// location as the prefix for messages. A null dictionary is accepted silently, which lets
        /// callers pass a missing /Resources straight through.
        /// </summary>
        void VerifyResources(PdfCosDictionary resources, string location, bool verifyTrueTypeFonts, PdfAFormat format, string standardName)
        {
            if (resources == null)
            {
                return;
            }
            var xObjects = resources[PdfNames.XObject] as PdfCosDictionary;
            if (xObjects != null)
            {
                VerifyXObjects(xObjects, location, verifyTrueTypeFonts, format, standardName);
            }
            var fonts = resources[PdfNames.Font] as PdfCosDictionary;
            if (fonts != null)
            {
                VerifyFonts(fonts, location, verifyTrueTypeFonts, standardName);
            }
            var extGState = resources[PdfNames.ExtGState] as PdfCosDictionary;
            if (extGState != null)
            {
                VerifyExtendedGraphicStates(extGState, location, format, standardName);
            }
            var cs = resources[PdfNames.ColorSpace] as PdfCosDictionary;
            if (cs != null)
            {
                VerifyColorSpaces(cs, location, standardName);
            }
            var pattern = resources[PdfNames.Pattern] as PdfCosDictionary;
            if (pattern != null)
            {
                VerifyPatterns(pattern, location, verifyTrueTypeFonts, format, standardName);
            }
            var shading = resources[PdfNames.Shading] as PdfCosDictionary;
            if (shading != null)
            {
                VerifyShadings(shading, location);
            }
        }

        /// <summary>
        /// Each XObject is checked once per verification through checkedXObjects. A shared XObject
        /// is therefore reported only under the location where it is first met.
        /// </summary>
        void VerifyXObjects(PdfCosDictionary xObjects, string location, bool verifyTrueTypeFonts, PdfAFormat format, string standardName)
        {
            foreach (string key in xObjects.Keys)
            {
                var xObject = xObjects[key] as PdfCosStream;
                if (!checkedXObjects.ContainsKey(xObject))
                {
                    // The transparency checks apply only to PDF/A-1b and run before the
                    // subtype-specific checks.
                    if (format == PdfAFormat.PdfA1b)
                    {
                        VerifyXObjectTransparency(xObject, location + " " + key, standardName);
                    }
                    var subType = xObject.GetKeyValueAsString("/Subtype", "");
                    if (subType == "/Image")
                    {
                        VerifyImage(xObject, location + " " + key, standardName);
                    }
                    if (subType == "/Form")
                    {
                        VerifyForm(xObject, location + " " + key, standardName);
                    }
                    if (subType == "/PS")
                    {
                        errors.Add(new PdfAException(PdfAError.PostScriptFormXObjectIsNotAllowed, location + " " + key + " XObject resource: PostScript form XObject is not allowed in a " + standardName + " document."));
                    }
                    // Marked as checked before its own resources are visited, so a form that
                    // reaches itself through its resources is not verified again and the recursion
                    // ends.
                    checkedXObjects[xObject] = true;
                    var resources = xObject[PdfNames.Resources] as PdfCosDictionary;
                    if (resources != null)
                    {
                        // Nested resources keep the outer location, without the XObject key, in
                        // their messages.
                        VerifyResources(resources, location, verifyTrueTypeFonts, format, standardName);
                    }
                }
            }
        }

        void VerifyXObjectTransparency(PdfCosStream xObject, string location, string standardName)
        {
            // A missing /SMask defaults to /None and passes; any other value is rejected.
            if (xObject.GetKeyValueAsString("/SMask", @"/None") != @"/None")
            {
                errors.Add(new PdfAException(PdfAError.XObjectSoftMaskIsNotAllowed, location + " XObject Resource: XObject softmask is not allowed in a " + standardName + " document."));
            }
            var group = xObject[PdfNames.Group] as PdfCosDictionary;
            if (group != null && group.GetKeyValueAsString("/S", "") == @"/Transparency")
            {
                errors.Add(new PdfAException(PdfAError.XObjectTransparencyGroupIsNotAllowed, location + " XObject Resource: XObject transparency group is not allowed in a " + standardName + " document."));
            }
        }

        /// <summary>
        /// /Alternates and /OPI are rejected whenever present, /Interpolate only when true, and
        /// /Intent must be one of four rendering intents, with a missing /Intent defaulting to
        /// /RelativeColorimetric.
        /// </summary>
        void VerifyImage(PdfCosStream image, string location, string standardName)
        {
            if (image[PdfNames.Alternates] != null)
            {
                errors.Add(new PdfAException(PdfAError.ImageAlternatesKeyIsNotAllowed, location + " XObject Resource: /Alternates key in image XObject is not allowed in a " + standardName + " document."));
            }
            if (image[PdfNames.OPI] != null)
            {
                errors.Add(new PdfAException(PdfAError.ImageOPIKeyIsNotAllowed, location + " XObject Resource: /OPI key in image XObject is not allowed in a " + standardName + " document."));
            }
            if (image.GetKeyValueAsBool("/Interpolate", false))
            {
                errors.Add(new PdfAException(PdfAError.ImageInterpolateKeyIsNotAllowed, location + " XObject Resource: /Interpolate key in image XObject is not allowed in a " + standardName + " document."));
            }

            var intent = image.GetKeyValueAsString("/Intent", "/RelativeColorimetric");
            if (intent != "/RelativeColorimetric" &&
                intent != "/AbsoluteColorimetric" &&
                intent != "/Perceptual" &&
                intent != "/Saturation")
            {
                errors.Add(new PdfAException(PdfAError.ImageRenderingIntentIsNotAllowed, location + " XObject Resource: /Intent key in image XObject has a value that is not allowed in a " + standardName + " document."));
            }
        }

        /// <summary>
        /// Each of /OPI, /Subtype2, /PS and /Ref adds its own error when present, whatever its
        /// value.
        /// </summary>
        void VerifyForm(PdfCosStream form, string location, string standardName)
        {
            if (form[PdfNames.OPI] != null)
            {
                errors.Add(new PdfAException(PdfAError.XObjectOPIKeyIsNotAllowed, location + " XObject Resource: /OPI key in form XObject is not allowed in a " + standardName + " document."));
            }
            if (form[PdfNames.Subtype2] != null)
            {
                errors.Add(new PdfAException(PdfAError.XObjectSubtype2KeyIsNotAllowed, location + " XObject Resource: /Subtype2 key in form XObject is not allowed in a " + standardName + " document."));
            }
            if (form[PdfNames.PS] != null)
            {
                errors.Add(new PdfAException(PdfAError.XObjectPSKeyIsNotAllowed, location + " XObject Resource: /PS key in form XObject is not allowed in a " + standardName + " document."));
            }
            if (form[PdfNames.Ref] != null)
            {
                errors.Add(new PdfAException(PdfAError.XObjectRefKeyIsNotAllowed, location + " XObject Resource: /Ref key in form XObject is not allowed in a " + standardName + " document."));
            }
        }

        void VerifyFonts(PdfCosDictionary fonts, string location, bool verifyTrueTypeFonts, string standardName)
        {
            foreach (string key in fonts.Keys)
            {
                var font = fonts[key] as PdfCosDictionary;
                VerifyFont(font, location + " " + key, verifyTrueTypeFonts, standardName);
            }
        }

        /// <summary>
        /// Decides whether a font is embedded by looking for font-file streams in its descriptor. A
        /// font without its own descriptor is looked up through its first descendant font, so for
        /// composite fonts the subtype checked below is the descendant's, such as /CIDFontType0 or
        /// /CIDFontType2.
        /// </summary>
        void VerifyFont(PdfCosDictionary font, string location, bool verifyTrueTypeFonts, string standardName)
        {
            var fontDescriptor = font[PdfNames.FontDescriptor] as PdfCosDictionary;
            if (fontDescriptor == null)
            {
                var descendantFonts = font[PdfNames.DescendantFonts] as PdfCosArray;
                if (descendantFonts != null)
                {
                    font = descendantFonts[0] as PdfCosDictionary;
                    if (font != null)
                    {
                        fontDescriptor = font[PdfNames.FontDescriptor] as PdfCosDictionary;
                    }
                }
            }
            // A font with no descriptor on itself or on its first descendant is reported as a
            // base-14 font, and the remaining checks are skipped.
            if (fontDescriptor == null)
            {
                errors.Add(new PdfAException(PdfAError.StandardPdfFontIsNotAllowed, location + " Font Resource: Standard base 14 PDF fonts are not allowed in a " + standardName + " document."));
                return;
            }
            bool fontFile = fontDescriptor[PdfNames.FontFile] is PdfCosStream;
            bool fontFile2 = fontDescriptor[PdfNames.FontFile2] is PdfCosStream;
            bool fontFile3 = fontDescriptor[PdfNames.FontFile3] is PdfCosStream;
            var fontType = font.GetKeyValueAsString("/Subtype", "");
            // A Type1 font counts as embedded with either /FontFile or /FontFile3.
            if (fontType == "/Type1" && !fontFile3 && !fontFile)
            {
                errors.Add(new PdfAException(PdfAError.Type1FontIsNotEmbedded, location + " Font Resource: Type1 font must be embedded in a " + standardName + " document."));
            }
            // TrueType embedding is checked only when verifyTrueTypeFonts is true; Save always
            // passes true, while JoinProcess passes its caller's value.
            if ((fontType == "/TrueType" || fontType == "/CIDFontType2") && !fontFile2 && verifyTrueTypeFonts)
            {
                errors.Add(new PdfAException(PdfAError.TrueTypeFontIsNotEmbedded, location + " Font Resource: TrueType font must be embedded in a " + standardName + " document."));
            }
            // Subtypes not matched by any of these conditions, for example /Type3, pass the
            // embedding checks.
            if (fontType == "/CIDFontType0" && !fontFile3)
            {
                errors.Add(new PdfAException(PdfAError.Type0FontIsNotEmbedded, location + " Font Resource: Type0 font must be embedded in a " + standardName + " document."));
            }
        }

        void VerifyExtendedGraphicStates(PdfCosDictionary extGStates, string location, PdfAFormat targetFormat, string standardName)
        {
            foreach (string key in extGStates.Keys)
            {
                var egs = extGStates[key] as PdfCosDictionary;
                VerifyExtendedGraphicState(egs, location + " " + key, targetFormat, standardName);
            }
        }

        /// <summary>
        /// The targetFormat parameter shadows the field of the same name; callers pass the format
        /// they received. /TR is rejected in any form, /TR2 unless it is /Default, and /RI must be
        /// one of four intents, with a missing /RI defaulting to /RelativeColorimetric.
        /// </summary>
        void VerifyExtendedGraphicState(PdfCosDictionary egs, string location, PdfAFormat targetFormat, string standardName)
        {
            if (egs[PdfNames.TR] != null)
            {
                errors.Add(new PdfAException(PdfAError.ExtendedGraphicStateTRKeyIsNotAllowed, location + " Extended Graphic State Resource: /TR key is not allowed in an extended graphic state in a " + standardName + " document."));
            }
            if (egs.GetKeyValueAsString("/TR2", "/Default") != "/Default")
            {
                errors.Add(new PdfAException(PdfAError.ExtendedGraphicStateTR2KeyIsNotAllowed, location + " Extended Graphic State Resource: /TR2 key with a value other than \"Default\" is not allowed in an extended graphic state in a " + standardName + " document."));
            }
            var ri = egs.GetKeyValueAsString("/RI", "/RelativeColorimetric");
            if (ri != "/RelativeColorimetric" && ri != "/AbsoluteColorimetric" &&
                ri != "/Perceptual" && ri != "/Saturation")
            {
                errors.Add(new PdfAException(PdfAError.ExtendedGraphicStateRenderingIntentIsNotAllowed, location + " Extended Graphic State Resource: Rendering intent \"" + ri + "\" is not allowed in an extended graphic state in a " + standardName + " document."));
            }
            // Only PDF/A-1b forbids soft masks, blend modes other than /Normal or /Compatible, and
            // alpha values other than 1.
            if (targetFormat == PdfAFormat.PdfA1b)
            {
                if (egs.GetKeyValueAsString("/SMask", "/None") != "/None")
                {
                    errors.Add(new PdfAException(PdfAError.ExtendedGraphicStateSoftMaskIsNotAllowed, location + " Extended Graphic State Resource: Softmask is not allowed in an extended graphic state in a " + standardName + " document."));
                }
                var blendMode = egs.GetKeyValueAsString("/BM", @"/Normal");
                if (blendMode != @"/Normal" && blendMode != @"/Compatible")
                {
                    errors.Add(new PdfAException(PdfAError.ExtendedGraphicStateBlendModeIsNotAllowed, location + " Extended Graphic State Resource: Blend mode \"" + blendMode + "\" is not allowed in an extended graphic state in a " + standardName + " document."));
                }
                var ca = egs.GetKeyValueAsNumber("/CA", 1d);
                // Both bounds are tested, so /CA 0.5 and /CA 1.5 are each rejected; only exactly
                // 1, or a missing key, passes.
                if (ca < 1 || ca > 1)
                {
                    errors.Add(new PdfAException(PdfAError.ExtendedGraphicStateAlphaChannelIsNotAllowed, location + " Extended Graphic State Resource: Stroke alpha with a value less than 1 is not allowed in an extended graphic state in a " + standardName + " document."));
                }
                ca = egs.GetKeyValueAsNumber("/ca", 1d);
                if (ca < 1 || ca > 1)
                {
                    errors.Add(new PdfAException(PdfAError.ExtendedGraphicStateAlphaChannelIsNotAllowed, location + " Extended Graphic State Resource: Fill alpha with a value less than 1 is not allowed in an extended graphic state in a " + standardName + " document."));
                }
            }
        }

        /// <summary>
        /// Examines only colour spaces given as arrays whose first element is /Separation or
        /// /DeviceN, and reads their alternate space at index 2. The flags cover the whole
        /// ColorSpace dictionary, so each rule adds at most one error per dictionary. For example,
        /// a Separation with a /DeviceCMYK alternate in a document with only a 3-component profile
        /// adds one CMYK error.
        /// </summary>
        void VerifyColorSpaces(PdfCosDictionary colorSpaces, string location, string standardName)
        {
            var hasRGB = false;
            var hasCMYK = false;
            var hasGray = false;
            foreach (string key in colorSpaces.Keys)
            {
                var cs = colorSpaces.GetKeyValueAsArray(key, null);
                if (cs != null)
                {
                    var csType = cs[0] as PdfCosName;
                    if (csType != null)
                    {
                        if (csType.Value == "/Separation")
                        {
                            var altColorSpace = cs[2] as PdfCosName;
                            if (altColorSpace != null)
                            {
                                if (altColorSpace.Value == "/DeviceRGB")
                                {
                                    hasRGB = true;
                                }
                                if (altColorSpace.Value == "/DeviceCMYK")
                                {
                                    hasCMYK = true;
                                }
                            }
                        }
                        if (csType.Value == "/DeviceN")
                        {
                            var altColorSpace = cs[2] as PdfCosName;
                            if (altColorSpace != null)
                            {
                                if (altColorSpace.Value == "/DeviceRGB")
                                {
                                    hasRGB = true;
                                }
                                if (altColorSpace.Value == "/DeviceCMYK")
                                {
                                    hasCMYK = true;
                                }
                            }
                        }
                    }
                }
            }
            // An RGB alternate and a CMYK alternate in the same resource dictionary are rejected
            // together, independently of the output profile checks below.
            if (hasRGB && hasCMYK)
            {
                errors.Add(new PdfAException(PdfAError.RgbCmykMixIsNotAllowed, location + " ColorSpace Resource: RGB and CMYK colors cannot be used in the same time in a " + standardName + " document."));
            }
            if ((hasGray || hasRGB) && !hasRgbOutputProfile)
            {
                errors.Add(new PdfAException(PdfAError.RgbOutputProfileDoesNotMatchDocumentContent, location + " ColorSpace Resource: ColorSpace uses RGB colors but the document Output Profile is not set to RGB."));
            }
            if ((hasGray || hasCMYK) && !hasCmykOutputProfile)
            {
                errors.Add(new PdfAException(PdfAError.CmykOutputProfileDoesNotMatchDocumentContent, location + " ColorSpace Resource: ColorSpace uses CMYK colors but the document Output Profile is not set to CMYK."));
            }
        }

        /// <summary>
        /// Each key is turned into its matching name before lookup. A missing /PatternType is read
        /// as 1. Type 1 patterns have their resources verified, type 2 patterns their graphic state
        /// and shading, and any other type is not examined.
        /// </summary>
        void VerifyPatterns(PdfCosDictionary patterns, string location, bool verifyTrueTypeFonts, PdfAFormat format, string standardName)
        {
            foreach (string key in patterns.Keys)
            {
                var patternName = PdfNames.GetMatchingName(key);
                var pattern = patterns[patternName] as PdfCosDictionary;
                int patternType = pattern.GetKeyValueAsInt(@"/PatternType", 1);
                switch (patternType)
                {
                    case 1:
                        var resources = pattern[PdfNames.Resources] as PdfCosDictionary;
                        if (resources == null)
                        {
                            // Inside the switch, continue moves on to the next pattern key; a
                            // tiling pattern without resources has nothing to check.
                            continue;
                        }
                        VerifyResources(resources, location + " " + key + " Pattern Resource", verifyTrueTypeFonts, format, standardName);
                        break;

                    case 2:
                        var extGState = pattern[PdfNames.ExtGState] as PdfCosDictionary;
                        if (extGState != null)
                        {
                            // A type 2 pattern carries a single graphic state, so it goes straight
                            // to VerifyExtendedGraphicState rather than through the per-key loop.
                            VerifyExtendedGraphicState(extGState, location + " " + key, format, standardName);
                        }
                        var shading = pattern[PdfNames.Shading] as PdfCosDictionary;
                        if (shading != null)
                        {
                            VerifyShading(shading, location + " " + key);
                        }
                        break;
                }
            }
        }

        void VerifyShadings(PdfCosDictionary shadings, string location)
        {
            foreach (string key in shadings.Keys)
            {
                var shading = shadings[key] as PdfCosDictionary;
                VerifyShading(shading, location + " " + key);
            }
        }

        /// <summary>
        /// Compares the shading's /ColorSpace as a name: /DeviceRGB needs an RGB profile,
        /// /DeviceCMYK needs a CMYK profile, and /DeviceGray must pass both tests. So a gray
        /// shading in a document with only an RGB profile adds one CMYK error. Any other value adds
        /// nothing.
        /// </summary>
        void VerifyShading(PdfCosDictionary shading, string location)
        {
            var cs = shading.GetKeyValueAsString(PdfNames.ColorSpace, "");
            if (cs == "/DeviceGray" || cs == "/DeviceRGB")
            {
                if (!hasRgbOutputProfile)
                {
                    errors.Add(new PdfAException(PdfAError.RgbOutputProfileDoesNotMatchDocumentContent, location + " Shading Resource: Shading content uses RGB colors but the document Output Profile is not set to RGB."));
                }
            }
            if (cs == "/DeviceGray" || cs == "/DeviceCMYK")
            {
                if (!hasCmykOutputProfile)
                {
                    errors.Add(new PdfAException(PdfAError.CmykOutputProfileDoesNotMatchDocumentContent, location + " Shading Resource: Shading content uses CMYK colors but the document Output Profile is not set to CMYK."));
                }
            }
        }

        /// <summary>
        /// A blocklist of six action types; every other value, including the empty string returned
        /// for a missing /S, is allowed.
        /// </summary>
        bool IsActionTypeNotAllowed(string actionType)
        {
            switch (actionType)
            {
                case "/Launch": // launch file
                case "/Sound": // sound
                case "/Movie": // movie
                case "/ResetForm": // reset form
                case "/ImportData": // importdata
                case "/JavaScript": // javascript
                    return true;

                default:
                    return false;
            }
        }
    }
}
