/*
 * Reads a PDF file from a seekable stream and loads its objects on demand. CheckAssembly finds the
 * header and the last cross-reference offset, then reads every table or stream in the chain into
 * xrefEntries (indexed by object number) and collects their trailers. SelectPane instead rebuilds
 * both by scanning the whole file for object headers. AllocateControl turns an indirect reference
 * into an object through those entries and caches it there, so all methods share one set of loaded
 * objects. The calls build on each other in order: tables first, then PublishDevice, then
 * ListDevice for the catalog, then RebuildTreeNode, whose /Count bounds every page-index check.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    internal class PdfFileParser
    {
        /// <summary>
        /// Both this class and parser read from this instance, so every read depends on the
        /// position the last seek left. Methods seek explicitly before each parse because nested
        /// loads move the position elsewhere.
        /// </summary>
        CachedInputStream input;
        /// <summary>
        /// Tokenizes and parses objects from input. PublishDevice gives it the security handler
        /// once an encryption dictionary is found.
        /// </summary>
        PdfObjectParser parser;
        /// <summary>
        /// Null until PublishDevice or Uncheck runs. It is passed to every AllocateControl call, so
        /// stream data read later goes through whichever handler is current at that time.
        /// </summary>
        PdfSecurityHandler securityHandler;
        /// <summary>
        /// Set by AllocateGroup from the three bytes that follow the header signature. It stays
        /// null when no signature is found.
        /// </summary>
        string version;
        /// <summary>
        /// Offset that CopyPath reads near the end of the file. CheckAssembly needs it to be
        /// positive before it follows the chain.
        /// </summary>
        long startXrefOffset;
        /// <summary>
        /// The first section ReduceConfig reads sets this flag and xrefIsStream. Later sections in
        /// the chain cannot change them, so XrefIsStream describes the first section read only.
        /// </summary>
        bool xrefKindKnown;
        bool xrefIsStream;
        /// <summary>
        /// Holds one trailer per cross-reference section, in the order read. CloneReference starts
        /// at the newest section and adds its trailer before following /XRefStm and /Prev, so index
        /// 0 holds the newest trailer; every lookup of /Root, /Encrypt, /ID and /Info uses that
        /// one. SelectPane inserts at 0 instead, which gives the same role to the last trailer it
        /// scans.
        /// </summary>
        List<PdfCosStream> trailers;
        /// <summary>
        /// Set by ListDevice or GenerateBitmap. Every method that reads catalog entries needs one
        /// of them to have run first.
        /// </summary>
        PdfCatalog catalog;
        PdfCosDictionary ocProperties;
        PdfCosDictionary acroForm;
        PdfCosDictionaryContainer documentInfo;
        /// <summary>
        /// Indexed by object number; a null slot means no entry. Readers fill only null slots, so
        /// for each number the first section read wins. ReferencedObject on an entry is the cache
        /// that AllocateControl fills and returns.
        /// </summary>
        PdfXrefEntry[] xrefEntries;
        /// <summary>
        /// Page objects collected by LoadPageTree and ClearGroup, in tree order. FreeDevice takes
        /// pages from here by index before it falls back to a tree search.
        /// </summary>
        List<PdfCosObject> pages;
        /// <summary>
        /// One megabyte of scratch space for tokens, shared by every parse call including nested
        /// ones. Its contents are only valid until the next read.
        /// </summary>
        byte[] buffer = new byte[1024 * 1024];
        /// <summary>
        /// Holds the OriginalObjectNumber of each leaf page in traversal order. RemoveStub maps an
        /// object number back to a page index by its position in this list.
        /// </summary>
        List<Int64> pageObjectNumbers;
        /// <summary>
        /// Set by RebuildTreeNode from the root /Count or by the PageCount setter. Every page index
        /// must fall in the range 0 to pageCount - 1.
        /// </summary>
        int pageCount;

        /// <summary>
        /// Only wraps the stream; nothing is read until CheckAssembly or SelectPane runs. The
        /// parser is built over the same CachedInputStream instance, so seeks made here also move
        /// the position the parser reads from.
        /// </summary>
        internal PdfFileParser(Stream stream)
        {
            this.input = new CachedInputStream(stream);
            this.parser = new PdfObjectParser(this.input);
            trailers = new List<PdfCosStream>();
            pages = new List<PdfCosObject>();
            pageObjectNumbers = new List<Int64>();
        }

        /// <summary>
        /// Chooses the security handler from the first trailer. If /Encrypt is absent or does not
        /// resolve to a dictionary, a PdfNullSecurityHandler is kept and parser.SecurityHandler is
        /// left alone. Otherwise the handler from PdfStandardSecurityHandler.CloseSolution is
        /// stored and also given to parser, so later parses use it. Requires at least one trailer,
        /// which CheckAssembly or SelectPane supplies; with none it throws PdfInvalidDataException.
        /// </summary>
        internal void PublishDevice(String password)
        {
            if (trailers.Count == 0)
            {
                throw new PdfInvalidDataException("PDF file does not contain any trailer objects.");
            }

            PdfCosDictionary encryptDictionary = null;
            // Set before the /Encrypt lookup, so the encryption dictionary itself is loaded with
            // the null handler.
            this.securityHandler = new PdfNullSecurityHandler();
            // /Encrypt may be stored either as an indirect reference or inline, and both forms are
            // checked.
            PdfCosIndirectReference encryptReference = trailers[0]["/Encrypt"] as PdfCosIndirectReference;
            if (encryptReference != null)
            {
                encryptDictionary = AllocateControl(encryptReference, this.securityHandler) as PdfCosDictionary;
            }
            else
            {
                encryptDictionary = trailers[0]["/Encrypt"] as PdfCosDictionary;
            }

            if (encryptDictionary != null)
            {
                // Replaces the references nested in the encryption dictionary with their objects,
                // so the handler reads direct values. Detach false keeps their object numbers.
                ResolveReferences(encryptDictionary, false);
                byte[] documentId = null;
                // Without an /ID array, documentId stays null and is passed on as null. When the
                // array is present only its first element is used, and that element must be a
                // string, or the cast yields null and reading BinaryValue throws.
                PdfCosArray idArray = trailers[0]["/ID"] as PdfCosArray;
                if (idArray != null)
                {
                    documentId = (idArray[0] as PdfCosString).BinaryValue;
                }
                this.securityHandler = PdfStandardSecurityHandler.CloseSolution(encryptDictionary, documentId, password);
                parser.SecurityHandler = this.securityHandler;
            }
        }

        /// <summary>
        /// Runs one of two password checks. Only an /Encrypt stored as a reference is considered;
        /// an inline dictionary, or none at all, returns true without any check. Unlike
        /// PublishDevice, /ID must exist here and its first element must be a string, otherwise the
        /// cast chain throws. The handler built here replaces securityHandler but is not given to
        /// parser.
        /// </summary>
        internal bool Uncheck(String password, int checkKind)
        {
            bool result = true;
            this.securityHandler = new PdfNullSecurityHandler();
            PdfCosIndirectReference encryptReference = trailers[0]["/Encrypt"] as PdfCosIndirectReference;
            if (encryptReference != null)
            {
                PdfCosDictionaryContainer encryptDictionary = AllocateControl(encryptReference, this.securityHandler) as PdfCosDictionaryContainer;
                if (encryptDictionary != null)
                {
                    ResolveReferences(encryptDictionary, false);
                    byte[] documentId = ((trailers[0]["/ID"] as PdfCosArray)[0] as PdfCosString).BinaryValue;
                    byte[] firstKey, secondKey, thirdKey, fourthKey, fifthKey;
                    // TestNetwork returns the handler and five keys. Only firstKey and secondKey
                    // are used below, and both checks use them.
                    this.securityHandler = PdfStandardSecurityHandler.TestNetwork(encryptDictionary, documentId, password, out firstKey, out secondKey, out thirdKey, out fourthKey, out fifthKey);
                    // checkKind 1 runs SearchDeployment and 2 runs UnregisterActivity. Any other
                    // value leaves result at true.
                    switch (checkKind)
                    {
                        case 1:
                            result = (this.securityHandler as PdfStandardSecurityHandler).SearchDeployment(firstKey, secondKey);
                            break;

                        case 2:
                            result = (this.securityHandler as PdfStandardSecurityHandler).UnregisterActivity(firstKey, secondKey);
                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Loads the catalog from the /Root reference of the newest trailer, using whatever
        /// securityHandler is current. Throws when the reference is absent or the loaded object is
        /// not a PdfCosDictionaryContainer.
        /// </summary>
        internal void ListDevice()
        {
            PdfCosIndirectReference rootReference = trailers[0][PdfNames.Root] as PdfCosIndirectReference;
            if (rootReference == null)
            {
                throw new PdfInvalidDataException("Root entry is missing in file trailer.");
            }
            PdfCosDictionaryContainer root = AllocateControl(rootReference, this.securityHandler) as
            PdfCosDictionaryContainer;
            if (root == null)
            {
                throw new PdfInvalidDataException("Root object is missing in Pdf file.");
            }
            catalog = new PdfCatalog(root);
            catalog.StubNumber = root.StubNumber;
            catalog.OriginalObjectNumber = root.StubNumber;
            // Storing the catalog in the root's cache slot makes later AllocateControl calls for
            // that number return this same PdfCatalog, so edits made through Catalog and through
            // references reach one object. The slot index is root.StubNumber, so that number must
            // equal the root's object number.
            xrefEntries[root.StubNumber].ReferencedObject = catalog;
        }

        /// <summary>
        /// Loads the OCProperties dictionary into the ocProperties field, then resolves one level
        /// each of its PdfNames.D entry and that entry's ON, OFF and Locked arrays. Each of those
        /// loaded objects is written back in place of its reference. ocProperties itself is not
        /// written back, so the catalog keeps the reference. Entries that fail to load, or load as
        /// the wrong type, are left as they were.
        /// </summary>
        internal void AttachStub()
        {
            ocProperties = catalog[PdfNames.OCProperties] as PdfCosDictionary;
            if (ocProperties == null)
            {
                PdfCosIndirectReference ocPropertiesReference = catalog[PdfNames.OCProperties] as PdfCosIndirectReference;
                if (ocPropertiesReference != null)
                {
                    ocProperties = AllocateControl(ocPropertiesReference, this.securityHandler) as PdfCosDictionary;
                }
            }
            if (ocProperties != null)
            {
                PdfCosDictionary defaultConfig = ocProperties[PdfNames.D] as PdfCosDictionary;
                if (defaultConfig == null)
                {
                    PdfCosIndirectReference defaultConfigReference = ocProperties[PdfNames.D] as PdfCosIndirectReference;
                    if (defaultConfigReference != null)
                    {
                        defaultConfig = AllocateControl(defaultConfigReference, this.securityHandler) as PdfCosDictionary;
                        if (defaultConfig != null)
                        {
                            ocProperties[PdfNames.D] = defaultConfig;
                        }
                    }
                }

                if (defaultConfig != null)
                {
                    // ON, OFF and Locked are handled the same way. A direct array is used as it
                    // is; a reference is loaded and stored back only when it yields an array.
                    PdfCosArray onArray = defaultConfig[PdfNames.ON] as PdfCosArray;
                    if (onArray == null)
                    {
                        PdfCosIndirectReference onReference = defaultConfig[PdfNames.ON] as PdfCosIndirectReference;
                        if (onReference != null)
                        {
                            onArray = AllocateControl(onReference, this.securityHandler) as PdfCosArray;
                            if (onArray != null)
                            {
                                defaultConfig[PdfNames.ON] = onArray;
                            }
                        }
                    }
                    PdfCosArray offArray = defaultConfig[PdfNames.OFF] as PdfCosArray;
                    if (offArray == null)
                    {
                        PdfCosIndirectReference offReference = defaultConfig[PdfNames.OFF] as PdfCosIndirectReference;
                        if (offReference != null)
                        {
                            offArray = AllocateControl(offReference, this.securityHandler) as PdfCosArray;
                            if (offArray != null)
                            {
                                defaultConfig[PdfNames.OFF] = offArray;
                            }
                        }
                    }
                    PdfCosArray lockedArray = defaultConfig[PdfNames.Locked] as PdfCosArray;
                    if (lockedArray == null)
                    {
                        PdfCosIndirectReference lockedReference = defaultConfig[PdfNames.Locked] as PdfCosIndirectReference;
                        if (lockedReference != null)
                        {
                            lockedArray = AllocateControl(lockedReference, this.securityHandler) as PdfCosArray;
                            if (lockedArray != null)
                            {
                                defaultConfig[PdfNames.Locked] = lockedArray;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the AcroForm dictionary into acroForm, then its DR dictionary and that
        /// dictionary's Font dictionary. The loaded DR and Font objects are stored back in place of
        /// their references, but acroForm is not written back to the catalog. Only the Font
        /// dictionary is resolved all the way down, through ResolveReferences with detach false, so
        /// the font objects it names are loaded in place and keep their object numbers.
        /// </summary>
        internal void HideServer()
        {
            acroForm = catalog[PdfNames.AcroForm] as PdfCosDictionary;
            if (acroForm == null)
            {
                PdfCosIndirectReference acroFormReference = catalog[PdfNames.AcroForm] as PdfCosIndirectReference;
                if (acroFormReference != null)
                {
                    acroForm = AllocateControl(acroFormReference, this.securityHandler) as PdfCosDictionary;
                }
            }
            if (acroForm != null)
            {
                PdfCosDictionary defaultResources = acroForm[PdfNames.DR] as PdfCosDictionary;
                if (defaultResources == null)
                {
                    PdfCosIndirectReference defaultResourcesReference = acroForm[PdfNames.DR] as PdfCosIndirectReference;
                    if (defaultResourcesReference != null)
                    {
                        defaultResources = AllocateControl(defaultResourcesReference, this.securityHandler) as PdfCosDictionary;
                        if (defaultResources != null)
                        {
                            acroForm[PdfNames.DR] = defaultResources;
                        }
                    }
                }
                if (defaultResources != null)
                {
                    PdfCosDictionary fonts = defaultResources[PdfNames.Font] as PdfCosDictionary;
                    if (fonts == null)
                    {
                        PdfCosIndirectReference fontsReference = defaultResources[PdfNames.Font] as PdfCosIndirectReference;
                        if (fontsReference != null)
                        {
                            fonts = AllocateControl(fontsReference, this.securityHandler) as PdfCosDictionary;
                            if (fonts != null)
                            {
                                defaultResources[PdfNames.Font] = fonts;
                            }
                        }
                    }
                    if (fonts != null)
                    {
                        ResolveReferences(fonts, false);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the /Info dictionary only when the newest trailer holds it as a reference. An
        /// inline /Info, or a loaded object that is not a PdfCosDictionaryContainer, leaves
        /// documentInfo null.
        /// </summary>
        internal void ViewAssistant()
        {
            PdfCosIndirectReference infoReference = trailers[0][PdfNames.Info] as PdfCosIndirectReference;
            if (infoReference != null)
            {
                documentInfo = AllocateControl(infoReference, this.securityHandler) as PdfCosDictionaryContainer;
            }
        }

        /// <summary>
        /// Rebuilds the pages list and pageObjectNumbers from the tree. The catalog's /Pages must
        /// already be a dictionary, which RebuildTreeNode arranges. LoadPageTree runs first and
        /// resolves kids in nodes whose /Count differs from their kid count; Clear then discards
        /// the pages it collected, so the list ends up holding only what ClearGroup gathers.
        /// pageObjectNumbers is appended to here, not cleared.
        /// </summary>
        internal void BuildControl()
        {
            PdfCosDictionary pagesRoot = catalog[PdfNames.Pages] as PdfCosDictionary;
            LoadPageTree(pagesRoot);
            pages.Clear();
            ClearGroup(pagesRoot);
        }

        /// <summary>
        /// Loads the page-tree root from the catalog's /Pages reference, stores it back into the
        /// catalog as a PdfCosDictionaryContainer, and sets pageCount from its /Count (0 when
        /// absent). Throws when /Pages is absent or not a reference, or when it loads as something
        /// other than a dictionary or container.
        /// </summary>
        internal PdfCosDictionary RebuildTreeNode()
        {
            PdfCosIndirectReference pagesReference = catalog[PdfNames.Pages] as PdfCosIndirectReference;
            if (pagesReference == null)
            {
                throw new PdfInvalidDataException("Pages entry is missing in document catalog.");
            }
            PdfCosDictionaryContainer pagesRoot = null;
            PdfCosObject pagesObject = AllocateControl(pagesReference, this.securityHandler);
            if (pagesObject == null || (pagesObject.Type != PdfCosObjectType.Dictionary && pagesObject.Type != PdfCosObjectType.Cos))
            {
                throw new PdfInvalidDataException("Pages object is missing in Pdf file.");
            }
            // A plain dictionary is wrapped in a new container that carries the reference's object
            // number. The cache entry for that number still holds the unwrapped dictionary, so
            // AllocateControl returns a different object from the one now in the catalog.
            if (pagesObject.Type == PdfCosObjectType.Dictionary)
            {
                pagesRoot = new PdfCosDictionaryContainer(pagesObject as PdfCosDictionary);
                pagesRoot.StubNumber = pagesReference.ObjectNumber;
                pagesRoot.OriginalObjectNumber = pagesReference.ObjectNumber;
            }
            else
            {
                pagesRoot = pagesObject as PdfCosDictionaryContainer;
            }

            catalog[PdfNames.Pages] = pagesRoot;
            if (pagesRoot[PdfNames.Count] != null)
            {
                // An indirect /Count is loaded and stored in place, so GetKeyValueAsInt below
                // reads the loaded value directly.
                if (pagesRoot[PdfNames.Count].Type == PdfCosObjectType.IndirectReference)
                {
                    PdfCosObject count = AllocateControl(pagesRoot[PdfNames.Count] as PdfCosIndirectReference, this.securityHandler);
                    pagesRoot[PdfNames.Count] = count;
                }
            }

            pageCount = pagesRoot.GetKeyValueAsInt("/Count", 0);
            return pagesRoot;
        }

        /// <summary>
        /// Depth-first walk that resolves kids and collects leaves into pages. A node whose Kids
        /// length equals its /Count is taken to hold only leaves, and its kids are appended to
        /// pages as they stand, references included, without being loaded. Otherwise each
        /// referenced kid is loaded, stored in place and walked, while kids held inline are neither
        /// loaded nor walked. Example: a root with /Count 10 and two kids of /Count 5, each holding
        /// five kids, recurses into both and appends ten entries.
        /// </summary>
        void LoadPageTree(PdfCosDictionary node)
        {
            // /Visited is a temporary key that stays set while a node is on the current path.
            // Meeting it again means Kids forms a cycle, so the walk returns instead of recursing
            // forever. The key is removed before the method returns.
            if (node["/Visited"] != null)
            {
                return;
            }

            node["/Visited"] = PdfCosNull.Instance;
            PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
            if (kids == null)
            {
                PdfCosIndirectReference kidsReference = node[PdfNames.Kids] as PdfCosIndirectReference;
                if (kidsReference != null)
                {
                    kids = AllocateControl(kidsReference, this.securityHandler) as PdfCosArray;
                }
            }

            int count = node.GetKeyValueAsInt("/Count", 0);
            if (kids != null)
            {
                // /Count counts the leaves below a node, so a mismatch means some kid is an
                // intermediate node. Equal values skip the descent, even when a kid is an
                // intermediate node whose totals happen to match.
                if (kids.Length != count)
                {
                    for (int kidIndex = 0; kidIndex < kids.Length; kidIndex++)
                    {
                        PdfCosIndirectReference kidReference = kids[kidIndex] as PdfCosIndirectReference;
                        if (kidReference != null)
                        {
                            PdfCosObject kid = AllocateControl(kidReference, this.securityHandler);
                            if (kid != null)
                            {
                                kids[kidIndex] = kid;
                                LoadPageTree(kid as PdfCosDictionaryContainer);
                            }
                        }
                    }
                    // Storing loaded kids in place and adding the temporary /Visited key both
                    // change these objects. The modified flags are cleared so that these reads are
                    // not counted as edits.
                    kids.IsModified = false;
                }
                else
                {
                    for (int kidIndex = 0; kidIndex < kids.Length; kidIndex++)
                    {
                        pages.Add(kids[kidIndex]);
                    }
                }
            }
            node.RemoveKey("/Visited");
            node.IsModified = false;
        }

        /// <summary>
        /// Walks the page tree and replaces each kid reference and each /Parent reference with the
        /// loaded object. Every node without Kids is appended to pages, and its
        /// OriginalObjectNumber to pageObjectNumbers. A kid that does not resolve to a dictionary
        /// is removed from Kids, and each ancestor's /Count is reduced by one so that FindPage's
        /// arithmetic still holds. Leaves must be PdfCosDictionaryContainer objects, since
        /// OriginalObjectNumber is read through that cast.
        /// </summary>
        internal void ClearGroup(PdfCosDictionary node)
        {
            if (node["/Visited"] != null)
            {
                return;
            }

            node["/Visited"] = PdfCosNull.Instance;
            PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
            // A Kids reference is loaded into a local only; the node keeps the reference.
            if (kids == null)
            {
                PdfCosIndirectReference kidsReference = node[PdfNames.Kids] as PdfCosIndirectReference;
                if (kidsReference != null)
                {
                    kids = AllocateControl(kidsReference, this.securityHandler) as PdfCosArray;
                }
            }

            PdfCosIndirectReference parentReference = node[PdfNames.Parent] as PdfCosIndirectReference;
            if (parentReference != null)
            {
                // /Parent is replaced by the loaded object, so InheritPageBox, InheritRotation and
                // InheritResources can walk up through direct dictionaries. A failed load stores
                // the null result.
                node[PdfNames.Parent] = AllocateControl(parentReference, this.securityHandler);
            }
            if (kids != null)
            {
                for (int kidIndex = 0; kidIndex < kids.Length; kidIndex++)
                {
                    PdfCosDictionary kid = kids[kidIndex] as PdfCosDictionary;
                    if (kid == null)
                    {
                        PdfCosIndirectReference kidReference = kids[kidIndex] as PdfCosIndirectReference;
                        if (kidReference != null)
                        {
                            kid = AllocateControl(kidReference, this.securityHandler) as PdfCosDictionary;
                        }
                    }
                    if (kid != null)
                    {
                        kids[kidIndex] = kid;
                        ClearGroup(kid as PdfCosDictionaryContainer);
                    }
                    else
                    {
                        // The slot is removed and the index stepped back, so the next element,
                        // which has now shifted into this slot, is not skipped. Example: a root
                        // with /Count 4 above a node with /Count 2 that loses one kid ends with
                        // the node at 1 and the root at 3. An ancestor already at 0 stays at 0.
                        kids.RemoveAt(kidIndex);
                        kidIndex--;
                        PdfCosDictionary ancestor = node;
                        PdfCosDictionary nextAncestor = node;
                        // The ancestor walk starts at this node and climbs /Parent, either through
                        // direct dictionaries or by loading references, which are not written
                        // back. It stops when a parent is absent or fails to load.
                        while (ancestor != null)
                        {
                            int count = ancestor.GetKeyValueAsInt(PdfNames.Count, 0);
                            if (count != 0)
                            {
                                count--;
                                ancestor[PdfNames.Count] = new PdfCosNumber(count);
                            }
                            nextAncestor = ancestor[PdfNames.Parent] as PdfCosDictionary;
                            if (nextAncestor == null)
                            {
                                PdfCosIndirectReference ancestorReference = ancestor[PdfNames.Parent] as PdfCosIndirectReference;
                                if (ancestorReference != null)
                                {
                                    nextAncestor = AllocateControl(ancestorReference, this.securityHandler) as PdfCosDictionary;
                                }
                            }
                            ancestor = nextAncestor;
                        }
                    }
                }
                kids.IsModified = false;
            }
            else
            {
                // A node with no Kids, or with a Kids reference that fails to load as an array,
                // counts as a leaf.
                pages.Add(node);
                pageObjectNumbers.Add((node as PdfCosDictionaryContainer).OriginalObjectNumber);
            }
            node.RemoveKey("/Visited");
            node.IsModified = false;
        }

        /// <summary>
        /// Fills pageObjectNumbers, and through ClearGroup also pages, from the catalog's /Pages
        /// dictionary. Like BuildControl, it needs RebuildTreeNode to have stored /Pages as a
        /// dictionary first.
        /// </summary>
        internal void SearchSymbol()
        {
            PdfCosDictionary pagesRoot = catalog[PdfNames.Pages] as PdfCosDictionary;
            CollectPageObjectNumbers(pagesRoot);
        }

        /// <summary>
        /// Handles only the root level itself. Each kid that resolves to a dictionary is stored in
        /// place and handed to ClearGroup, so everything below the root follows ClearGroup's rules,
        /// including removing unresolvable kids and appending to pages. Here, unlike in ClearGroup,
        /// a kid that does not resolve is skipped and stays in Kids. Only a root without Kids is
        /// recorded directly as a page number.
        /// </summary>
        void CollectPageObjectNumbers(PdfCosDictionary node)
        {
            if (node["/Visited"] != null)
            {
                return;
            }
            node["/Visited"] = PdfCosNull.Instance;
            PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
            if (kids == null)
            {
                PdfCosIndirectReference kidsReference = node[PdfNames.Kids] as PdfCosIndirectReference;
                if (kidsReference != null)
                {
                    kids = AllocateControl(kidsReference, this.securityHandler) as PdfCosArray;
                }
            }
            if (kids != null)
            {
                for (int kidIndex = 0; kidIndex < kids.Length; kidIndex++)
                {
                    PdfCosDictionary kid = kids[kidIndex] as PdfCosDictionary;
                    if (kid == null)
                    {
                        PdfCosIndirectReference kidReference = kids[kidIndex] as PdfCosIndirectReference;
                        if (kidReference != null)
                        {
                            kid = AllocateControl(kidReference, this.securityHandler) as PdfCosDictionary;
                        }
                    }
                    if (kid != null)
                    {
                        kids[kidIndex] = kid;
                        ClearGroup(kid as PdfCosDictionaryContainer);
                    }
                }
                kids.IsModified = false;
            }
            else
            {
                pageObjectNumbers.Add((node as PdfCosDictionaryContainer).OriginalObjectNumber);
            }
            node.RemoveKey("/Visited");
            node.IsModified = false;
        }

        /// <summary>
        /// Loads every entry not yet cached, in object-number order, and reads stream data whose
        /// /Length is an indirect reference. For a type 'o' entry the containing stream is loaded
        /// and all objects in it are cached at once, so later entries from the same stream already
        /// have ReferencedObject and are skipped by the first check. Type 'f' entries cache
        /// PdfCosNull, and any other type is left uncached.
        /// </summary>
        internal void FormatBookmark()
        {
            for (int objectNumber = 0; objectNumber < xrefEntries.Length; objectNumber++)
            {
                if (xrefEntries[objectNumber] != null)
                {
                    if (xrefEntries[objectNumber].ReferencedObject != null)
                    {
                        continue;
                    }
                    switch (xrefEntries[objectNumber].Type)
                    {
                        case 'n':
                            long position = input.Seek(xrefEntries[objectNumber].Offset, SeekOrigin.Begin);
                            xrefEntries[objectNumber].ReferencedObject = parser.ParseIndirectObject(buffer, true, "");
                            PdfCosStream stream = xrefEntries[objectNumber].ReferencedObject as PdfCosStream;
                            if (stream == null)
                            {
                                continue;
                            }
                            // Streams without a data offset, with data already read, or with a
                            // direct /Length are left as the parser returned them. Only an
                            // indirect /Length needs the second load below.
                            if (stream.DataOffset <= 0)
                            {
                                continue;
                            }
                            if (stream.InternalStream != null)
                            {
                                continue;
                            }
                            PdfCosIndirectReference lengthReference = stream[PdfNames.Length] as PdfCosIndirectReference;
                            if (lengthReference == null)
                            {
                                continue;
                            }
                            PdfCosNumber length = AllocateControl(lengthReference, this.securityHandler) as PdfCosNumber;
                            // When the length object cannot be loaded as a number, the size is
                            // taken as /Width × /Height × 3, each defaulting to 0. For example,
                            // 100 × 50 gives 15000 bytes, and absent dimensions give 0.
                            if (length == null)
                            {
                                int width = stream.GetKeyValueAsInt(PdfNames.Width, 0);
                                int height = stream.GetKeyValueAsInt(PdfNames.Height, 0);
                                length = new PdfCosNumber(width * height * 3);
                            }
                            if (length == null)
                            {
                                continue;
                            }
                            // Seeks back to the data, because loading the length object moved the
                            // shared input elsewhere.
                            input.Seek(stream.DataOffset, SeekOrigin.Begin);
                            int streamLength = (int)length.Value;
                            stream.InternalStream = parser.ReadStreamData(streamLength, (int)stream.StubNumber,
                            (int)stream.SecondaryNumber, this.securityHandler, buffer);
                            continue;

                        case 'o':
                            // For a type 'o' entry the Offset field holds the number of the
                            // containing stream, which is loaded as that object number with
                            // generation 0.
                            PdfCosIndirectReference objectStreamReference = new PdfCosIndirectReference((int)xrefEntries[objectNumber].Offset, 0);
                            PdfCosStream objectStream = AllocateControl(objectStreamReference, securityHandler) as PdfCosStream;
                            if (objectStream == null)
                            {
                                continue;
                            }
                            LoadObjectStream(objectStream, objectNumber);
                            continue;

                        case 'f':
                            xrefEntries[objectNumber].ReferencedObject = PdfCosNull.Instance;
                            continue;

                        default:
                            continue;
                    }
                }
            }
        }

        /// <summary>
        /// Like FormatBookmark, loads every uncached entry, but defers reading stream data. Each
        /// directly parsed stream that has a data offset but no data, or empty data, is kept in
        /// pendingStreams keyed by object number. Object streams are read at once because their
        /// contents are needed to fill 'o' entries. After the loop, each pending stream's data is
        /// read using its /Length or, when that is 0, a length guessed from where the next object
        /// begins.
        /// </summary>
        internal void FormatEditor()
        {
            Dictionary<int, PdfCosStream> pendingStreams = new Dictionary<int, PdfCosStream>();
            for (int objectNumber = 0; objectNumber < xrefEntries.Length; objectNumber++)
            {
                if (xrefEntries[objectNumber] != null)
                {
                    if (xrefEntries[objectNumber].ReferencedObject != null)
                    {
                        continue;
                    }
                    switch (xrefEntries[objectNumber].Type)
                    {
                        case 'n':
                            long position = input.Seek(xrefEntries[objectNumber].Offset, SeekOrigin.Begin);
                            xrefEntries[objectNumber].ReferencedObject = parser.ParseIndirectObject(buffer, true, "");
                            PdfCosStream stream = xrefEntries[objectNumber].ReferencedObject as PdfCosStream;
                            if (stream == null)
                            {
                                continue;
                            }
                            if (stream.DataOffset <= 0)
                            {
                                continue;
                            }
                            if (stream.InternalStream != null)
                            {
                                if (stream.InternalStream.Length != 0)
                                {
                                    continue;
                                }
                            }
                            pendingStreams[objectNumber] = stream;
                            continue;

                        case 'o':
                            PdfCosIndirectReference objectStreamReference = new PdfCosIndirectReference((int)xrefEntries[objectNumber].Offset, 0);
                            PdfCosStream objectStream = AllocateControl(objectStreamReference, this.securityHandler) as PdfCosStream;
                            if (objectStream == null)
                            {
                                continue;
                            }
                            // An object stream whose data is still absent is read here from its
                            // referenced /Length. It is then taken out of pendingStreams, keyed by
                            // OriginalObjectNumber, in case the main loop queued it earlier as an
                            // 'n' entry. A stream that still has no data afterwards is skipped.
                            if (objectStream.InternalStream == null)
                            {
                                PdfCosIndirectReference lengthReference = objectStream[PdfNames.Length] as PdfCosIndirectReference;
                                if (lengthReference != null)
                                {
                                    PdfCosNumber length = AllocateControl(lengthReference, this.securityHandler) as PdfCosNumber;
                                    if (length != null)
                                    {
                                        long streamPosition = input.Seek(objectStream.DataOffset, SeekOrigin.Begin);
                                        int streamLength = (int)length.Value;
                                        objectStream.InternalStream = parser.ReadStreamData(streamLength,
                                        (int)objectStream.StubNumber, (int)objectStream.SecondaryNumber, this.securityHandler, buffer);
                                        bool removed = pendingStreams.Remove((int)objectStream.OriginalObjectNumber);
                                    }
                                }
                            }
                            if (objectStream.InternalStream == null)
                            {
                                continue;
                            }
                            LoadObjectStream(objectStream, objectNumber);
                            continue;

                        case 'f':
                            xrefEntries[objectNumber].ReferencedObject = PdfCosNull.Instance;
                            continue;

                        default:
                            continue;
                    }
                }
            }
            if (pendingStreams.Count > 0)
            {
                long[] sortedOffsets = GetSortedOffsets();
                foreach (KeyValuePair<int, PdfCosStream> pending in pendingStreams)
                {
                    PdfCosStream pendingStream = pending.Value;
                    string subtype = pendingStream.GetKeyValueAsString("/Subtype", "");
                    // Length source: an indirect /Length is loaded, falling back to 0 when it is
                    // not a number; otherwise a direct /Length number is used. Any other /Length,
                    // including none, leaves pendingLength null and the stream untouched.
                    PdfCosNumber pendingLength = null;
                    PdfCosIndirectReference pendingLengthReference = pendingStream[PdfNames.Length] as PdfCosIndirectReference;
                    if (pendingLengthReference != null)
                    {
                        pendingLength = AllocateControl(pendingLengthReference, this.securityHandler) as PdfCosNumber;
                        if (pendingLength == null)
                        {
                            pendingLength = new PdfCosNumber(0);
                        }
                    }
                    else
                    {
                        pendingLength = pendingStream[PdfNames.Length] as PdfCosNumber;
                    }
                    if (pendingLength != null)
                    {
                        bool lengthGuessed = false;
                        this.input.Seek(pendingStream.DataOffset, SeekOrigin.Begin);
                        int dataLength = (int)pendingLength.Value;
                        // A length of 0 is replaced by a guess: the gap from this stream's data
                        // offset to the next larger offset among all entries, or to the end of the
                        // file. Example: an object at offset 1000 whose data starts at 1050, with
                        // the next entry offset at 1400, gets 350 bytes.
                        if (dataLength == 0)
                        {
                            long offset = xrefEntries[pending.Key].Offset;
                            int offsetIndex = Array.IndexOf(sortedOffsets, offset);
                            if (offsetIndex != -1)
                            {
                                // Array.IndexOf finds the first copy of this offset, and the empty
                                // loop skips every entry with the same value, so the next distinct
                                // offset is used. If the offset is not in the array, no guess is
                                // made and dataLength stays 0.
                                for (; offsetIndex < sortedOffsets.Length && sortedOffsets[offsetIndex] == offset;
                                offsetIndex++)
                                    ;
                                if (offsetIndex == sortedOffsets.Length)
                                {
                                    dataLength = (int)(parser.InputStream.Length - pendingStream.DataOffset);
                                }
                                else
                                {
                                    dataLength = (int)(sortedOffsets[offsetIndex] - pendingStream.DataOffset);
                                }

                                lengthGuessed = true;
                            }
                        }
                        if (dataLength > 0)
                        {
                            pendingStream.InternalStream = parser.ReadStreamData(dataLength, (int)pendingStream.StubNumber,
                            (int)pendingStream.SecondaryNumber, securityHandler, buffer);
                            // A guessed span runs up to the next object, so it also holds the
                            // bytes that close this one. For non-image streams, the data is
                            // searched backwards for endStreamKeyword and cut where it starts; for
                            // example, 350 guessed bytes with the keyword found at position 320
                            // keep 320. The search stops before position 0, so a match at 0, or no
                            // match, leaves the length unchanged.
                            if (subtype != "/Image" & lengthGuessed)
                            {
                                byte[] endStreamKeyword = new byte[] {
                                    101, 110, 100, 115, 116, 114, 101, 97, 109
                                    }
                                    ;
                                byte[] candidate = new byte[endStreamKeyword.Length];
                                if (pendingStream.InternalStream.Length > endStreamKeyword.Length)
                                {
                                    long end = pendingStream.InternalStream.Length - endStreamKeyword.Length;
                                    for (; end > 0; end--)
                                    {
                                        pendingStream.InternalStream.Position = end;
                                        int bytesRead = pendingStream.InternalStream.Read(candidate, 0, candidate.Length);
                                        if (PdfSyntaxHelper.BytesEqual(endStreamKeyword, 0, candidate, 0, endStreamKeyword.Length))
                                        {
                                            break;
                                        }
                                    }
                                    if (end > 0)
                                    {
                                        pendingStream.InternalStream.SetLength(end);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A length that is still 0 or negative gives the stream empty data
                            // instead of leaving InternalStream unset.
                            pendingStream.InternalStream = new PdfBlockStream();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the Offset of every non-null entry whatever its type, so 'o' entries contribute
        /// their containing stream number and 'f' entries whatever their offset field holds. Null
        /// slots contribute 0, which sorts to the front. FormatEditor searches this sorted array
        /// for the next object after a stream.
        /// </summary>
        private long[] GetSortedOffsets()
        {
            long[] offsets = new long[xrefEntries.Length];
            for (int objectNumber = 0; objectNumber < xrefEntries.Length; objectNumber++)
            {
                if (xrefEntries[objectNumber] != null)
                {
                    offsets[objectNumber] = xrefEntries[objectNumber].Offset;
                }
            }
            Array.Sort(offsets);
            return offsets;
        }

        /// <summary>
        /// Looks up key first in the catalog and, if it is absent there, in the /Names dictionary,
        /// which is loaded and stored back into the catalog when it is a reference. A value found
        /// as a reference is loaded, and the loaded object is stored back in whichever dictionary
        /// held the key. Containers, dictionaries and arrays are then resolved recursively with
        /// detach false. A reference that fails to load leaves the dictionary unchanged.
        /// </summary>
        internal void DisconnectNetwork(String key)
        {
            PdfCosDictionary owner = catalog;
            PdfCosObject value = owner[key];
            if (value == null)
            {
                PdfCosDictionary names = owner[PdfNames.Names] as PdfCosDictionary;
                if (names == null)
                {
                    PdfCosIndirectReference namesReference = catalog[PdfNames.Names] as PdfCosIndirectReference;
                    if (namesReference != null)
                    {
                        names = AllocateControl(namesReference, this.securityHandler) as PdfCosDictionary;
                        if (names != null)
                        {
                            catalog[PdfNames.Names] = names;
                        }
                    }
                }
                if (names != null)
                {
                    owner = names;
                    value = owner[key];
                }
            }

            if (value != null)
            {
                if (value.Type == PdfCosObjectType.IndirectReference)
                {
                    value = AllocateControl(value as PdfCosIndirectReference, this.securityHandler);
                }
            }
            if (value != null)
            {
                owner[key] = value;

                if (value.Type == PdfCosObjectType.Cos || value.Type == PdfCosObjectType.Dictionary || value.Type == PdfCosObjectType.Array)
                {
                    ResolveReferences(value, false);
                }
            }
        }

        /// <summary>
        /// Returns the /Outlines dictionary with every reference below it resolved and detached, or
        /// null when there is none. LoadPageTree first runs over the catalog's /Pages dictionary,
        /// loading kids of mismatched nodes into the cache and appending leaves to pages. The
        /// outlines dictionary itself is not stored back into the catalog.
        /// </summary>
        internal PdfCosDictionary EnableFunction()
        {
            LoadPageTree(catalog[PdfNames.Pages] as PdfCosDictionary);
            PdfCosDictionary outlines = catalog[PdfNames.Outlines] as PdfCosDictionary;
            if (outlines == null)
            {
                PdfCosIndirectReference outlinesReference = catalog[PdfNames.Outlines] as PdfCosIndirectReference;
                if (outlinesReference != null)
                {
                    outlines = AllocateControl(outlinesReference, this.securityHandler) as PdfCosDictionary;
                }
            }
            if (outlines != null)
            {
                // With detach true, every container reached gets StubNumber 0. /Page and /Pages
                // objects stay references, so the outline tree is loaded without pulling in the
                // page tree.
                ResolveReferences(outlines, true);
            }
            return outlines;
        }

        /// <summary>
        /// Loads /Names, storing it back in the catalog when it was a reference, then loads its
        /// JavaScript entry. That entry is stored back and everything below it is resolved with
        /// detach true. DetachWindow and SplitPage follow the same steps for EmbeddedFiles and
        /// Dests.
        /// </summary>
        internal void ClearBookmark()
        {
            PdfCosDictionary names = catalog[PdfNames.Names] as PdfCosDictionary;
            if (names == null)
            {
                PdfCosIndirectReference namesReference = catalog[PdfNames.Names] as PdfCosIndirectReference;
                if (namesReference != null)
                {
                    names = AllocateControl(namesReference, this.securityHandler) as PdfCosDictionary;
                    if (names != null)
                    {
                        catalog[PdfNames.Names] = names;
                    }
                }
            }

            if (names != null)
            {
                PdfCosDictionary javaScript = names[PdfNames.JavaScript] as PdfCosDictionary;
                if (javaScript == null)
                {
                    PdfCosIndirectReference javaScriptReference = names[PdfNames.JavaScript] as PdfCosIndirectReference;
                    if (javaScriptReference != null)
                    {
                        javaScript = AllocateControl(javaScriptReference, this.securityHandler) as PdfCosDictionary;
                    }
                }
                if (javaScript != null)
                {
                    names[PdfNames.JavaScript] = javaScript;
                    ResolveReferences(javaScript, true);
                }
            }
        }

        /// <summary>
        /// Same steps as ClearBookmark, applied to the EmbeddedFiles entry of /Names.
        /// </summary>
        internal void DetachWindow()
        {
            PdfCosDictionary names = catalog[PdfNames.Names] as PdfCosDictionary;
            if (names == null)
            {
                PdfCosIndirectReference namesReference = catalog[PdfNames.Names] as PdfCosIndirectReference;
                if (namesReference != null)
                {
                    names = AllocateControl(namesReference, this.securityHandler) as PdfCosDictionary;
                    if (names != null)
                    {
                        catalog[PdfNames.Names] = names;
                    }
                }
            }
            if (names != null)
            {
                PdfCosDictionary embeddedFiles = names[PdfNames.EmbeddedFiles] as PdfCosDictionary;
                if (embeddedFiles == null)
                {
                    PdfCosIndirectReference embeddedFilesReference = names[PdfNames.EmbeddedFiles] as PdfCosIndirectReference;
                    if (embeddedFilesReference != null)
                    {
                        embeddedFiles = AllocateControl(embeddedFilesReference, securityHandler) as PdfCosDictionary;
                    }
                }
                if (embeddedFiles != null)
                {
                    names[PdfNames.EmbeddedFiles] = embeddedFiles;
                    ResolveReferences(embeddedFiles, true);
                }
            }
        }

        /// <summary>
        /// Same steps as ClearBookmark, applied to the Dests entry of /Names. References to /Page
        /// objects inside stay references, since ResolveReferences does not replace them.
        /// </summary>
        internal void SplitPage()
        {
            PdfCosDictionary names = catalog[PdfNames.Names] as PdfCosDictionary;
            if (names == null)
            {
                PdfCosIndirectReference namesReference = catalog[PdfNames.Names] as PdfCosIndirectReference;
                if (namesReference != null)
                {
                    names = AllocateControl(namesReference, this.securityHandler) as PdfCosDictionary;
                    if (names != null)
                    {
                        catalog[PdfNames.Names] = names;
                    }
                }
            }
            if (names != null)
            {
                PdfCosDictionary dests = names[PdfNames.Dests] as PdfCosDictionary;
                if (dests == null)
                {
                    PdfCosIndirectReference destsReference = names[PdfNames.Dests] as PdfCosIndirectReference;
                    if (destsReference != null)
                    {
                        dests = AllocateControl(destsReference, this.securityHandler) as PdfCosDictionary;
                    }
                }
                if (dests != null)
                {
                    names[PdfNames.Dests] = dests;
                    ResolveReferences(dests, true);
                }
            }
        }

        /// <summary>
        /// Finds the page at pageIndex and resolves its entries one level; the bound is pageCount,
        /// so RebuildTreeNode must have run. /Annots is resolved in depth only when loadAnnotations
        /// is set, and /Contents is handled only when loadContents is set and it is a reference.
        /// /Resources and six of its subentries are loaded one level, and any other referenced
        /// value is loaded and stored in place. The returned dictionary is the tree node itself,
        /// not a copy.
        /// </summary>
        internal PdfCosDictionary SearchForm(int pageIndex, bool loadAnnotations, bool loadContents)
        {
            if (pageIndex < 0 || pageIndex >= pageCount)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            PdfCosDictionary page = RebuildSolution(pageIndex);
            foreach (string key in page.Keys)
            {
                switch (key)
                {
                    case "/Annots":
                        if (!loadAnnotations)
                        {
                            continue;
                        }
                        ResolveReferences(page[PdfNames.Annots], false);
                        continue;

                    case "/Contents":
                        if (!loadContents)
                        {
                            continue;
                        }
                        PdfCosObject contents = page[PdfNames.Contents];
                        if (contents.Type != PdfCosObjectType.IndirectReference)
                        {
                            continue;
                        }
                        PdfCosIndirectReference contentsReference = contents as PdfCosIndirectReference;
                        long contentsObjectNumber = contentsReference.ObjectNumber;
                        contents = AllocateControl(contentsReference, this.securityHandler);
                        // A single contents object of type Cos becomes a one-element array holding
                        // the reference, and an array is stored directly. In both cases the cache
                        // entry for that number is cleared, so a later AllocateControl for it
                        // parses the object again from the file. Any other loaded type leaves
                        // /Contents as the reference.
                        if (contents.Type == PdfCosObjectType.Cos)
                        {
                            xrefEntries[contentsObjectNumber].ReferencedObject = null;
                            PdfCosArray contentsArray = new PdfCosArray();
                            contentsArray.Add(contentsReference);
                            page[PdfNames.Contents] = contentsArray;
                            continue;
                        }
                        if (contents.Type != PdfCosObjectType.Array)
                        {
                            continue;
                        }
                        xrefEntries[contentsObjectNumber].ReferencedObject = null;
                        page[PdfNames.Contents] = contents;
                        continue;

                    case "/Resources":
                        PdfCosObject resources = page[PdfNames.Resources];
                        if (resources.Type == PdfCosObjectType.IndirectReference)
                        {
                            resources = AllocateControl(resources as PdfCosIndirectReference, this.securityHandler);
                        }
                        if (resources == null)
                        {
                            continue;
                        }
                        page[PdfNames.Resources] = resources;
                        PdfCosDictionary resourcesDictionary = resources as PdfCosDictionary;
                        // Only these six entries are loaded, and only one level deep: their values
                        // become the loaded objects, but references inside them stay. A failed
                        // load stores null.
                        PdfCosIndirectReference fontReference = resourcesDictionary[PdfNames.Font] as PdfCosIndirectReference;
                        if (fontReference != null)
                        {
                            resourcesDictionary[PdfNames.Font] = AllocateControl(fontReference, this.securityHandler);
                        }
                        PdfCosIndirectReference xObjectReference = resourcesDictionary[PdfNames.XObject] as PdfCosIndirectReference;
                        if (xObjectReference != null)
                        {
                            resourcesDictionary[PdfNames.XObject] = AllocateControl(xObjectReference, this.securityHandler);
                        }
                        PdfCosIndirectReference colorSpaceReference = resourcesDictionary[PdfNames.ColorSpace] as PdfCosIndirectReference;
                        if (colorSpaceReference != null)
                        {
                            resourcesDictionary[PdfNames.ColorSpace] = AllocateControl(colorSpaceReference, this.securityHandler);
                        }
                        PdfCosIndirectReference patternReference = resourcesDictionary[PdfNames.Pattern] as PdfCosIndirectReference;
                        if (patternReference != null)
                        {
                            resourcesDictionary[PdfNames.Pattern] = AllocateControl(patternReference, this.securityHandler);
                        }
                        PdfCosIndirectReference shadingReference = resourcesDictionary[PdfNames.Shading] as PdfCosIndirectReference;
                        if (shadingReference != null)
                        {
                            resourcesDictionary[PdfNames.Shading] = AllocateControl(shadingReference, this.securityHandler);
                        }
                        PdfCosIndirectReference propertiesReference = resourcesDictionary[PdfNames.Properties] as PdfCosIndirectReference;
                        if (propertiesReference != null)
                        {
                            resourcesDictionary[PdfNames.Properties] = AllocateControl(propertiesReference, this.securityHandler);
                        }
                        resourcesDictionary.IsModified = false;
                        continue;

                    default:
                        PdfCosObject value = page[key];
                        if (value.Type == PdfCosObjectType.IndirectReference)
                        {
                            value = AllocateControl(value as PdfCosIndirectReference, this.securityHandler);
                            page[key] = value;
                        }
                        continue;
                }
            }
            page.IsModified = false;
            return page;
        }

        /// <summary>
        /// Returns the requested pages with resources merged from ancestors and inheritable boxes
        /// and rotation filled in. Each page comes from pages when its index is below pages.Count
        /// and the entry is a dictionary; otherwise it comes from a tree search. With clonePages,
        /// each page is replaced by a copy from PageDictionaryCopier.CopyPage that keeps the source
        /// object number, has its references resolved and detached, and gets its own /Annots array.
        /// </summary>
        internal PdfCosDictionary[] FreeDevice(int[] pageIndexes, bool clonePages, bool reuseXrefEntries)
        {
            PdfXrefEntry[] originalEntries = xrefEntries;
            // With clonePages and without reuseXrefEntries, the entry array is swapped for one
            // holding new PdfXrefEntry(entry) objects, so every cache write during this call lands
            // on those copies. The array held before the call is put back before returning, and
            // the writes made to the copies are not seen afterwards.
            if (clonePages)
            {
                if (!reuseXrefEntries)
                {
                    PdfXrefEntry[] entriesCopy = new PdfXrefEntry[xrefEntries.Length];
                    for (int entryIndex = 0;
                    entryIndex < entriesCopy.Length;
                    entryIndex++)
                    {
                        if (xrefEntries[entryIndex] != null)
                        {
                            entriesCopy[entryIndex] = new PdfXrefEntry(xrefEntries[entryIndex]);
                        }
                    }
                    xrefEntries = entriesCopy;
                }
            }
            PdfCosDictionary[] result = new PdfCosDictionary[pageIndexes.Length];
            for (int pageIndex = 0; pageIndex < pageIndexes.Length; pageIndex++)
            {
                PdfCosDictionary page = null;
                // An index beyond pages.Count, or an entry that is not a dictionary (LoadPageTree
                // can append unloaded references), is found through the tree instead.
                if (pageIndexes[pageIndex] < pages.Count)
                {
                    page = pages[pageIndexes[pageIndex]] as PdfCosDictionary;
                }
                if (page == null)
                {
                    page = RebuildSolution(pageIndexes[pageIndex]);
                }
                // Resources are merged before any copy is made, so the copy made below already
                // carries them.
                InheritResources(page);
                if (clonePages)
                {
                    long originalObjectNumber = (page as
                    PdfCosDictionaryContainer).OriginalObjectNumber;
                    // OriginalObjectNumber is read before the copy is made and set on the copy
                    // afterwards, so the copy still reports the source page's number.
                    page = PageDictionaryCopier.CopyPage(page);
                    (page as PdfCosDictionaryContainer).OriginalObjectNumber = originalObjectNumber;
                    ResolveReferences(page, true);
                    // The Annots array is rebuilt element by element, so the copy does not share
                    // the array instance with the source page. The annotation objects themselves
                    // are shared.
                    PdfCosArray annotations = page[PdfNames.Annots] as PdfCosArray;
                    if (annotations != null)
                    {
                        PdfCosArray annotationsCopy = new PdfCosArray();
                        int annotationIndex = 0;
                        while (annotationIndex < annotations.Length)
                        {
                            annotationsCopy.Add(annotations[annotationIndex]);
                            annotationIndex++;
                        }
                        page[PdfNames.Annots] = annotationsCopy;
                    }
                }
                // Boxes and rotation are filled in after cloning. When the parent has /Type
                // /Pages, resolving the copy keeps /Parent as a reference, and the inherit methods
                // can follow such a reference through cached entries.
                InheritPageBox(page, PdfNames.MediaBox);
                InheritPageBox(page, PdfNames.CropBox);
                InheritPageBox(page, PdfNames.TrimBox);
                InheritPageBox(page, PdfNames.BleedBox);
                InheritPageBox(page, PdfNames.ArtBox);
                InheritRotation(page);
                result[pageIndex] = page;
            }
            xrefEntries = originalEntries;
            return result;
        }

        /// <summary>
        /// Copies boxName from the nearest ancestor that has it, and only when the page has none.
        /// When /Parent is a reference, the first walk follows references through entries already
        /// cached, without loading anything, and sees only direct arrays. When /Parent is a direct
        /// dictionary, as ClearGroup leaves it, the second walk climbs direct parents and also
        /// loads a box stored as a reference. Only one walk can apply to a given page. The array
        /// found is shared, not copied.
        /// </summary>
        void InheritPageBox(PdfCosDictionary page, PdfCosName boxName)
        {
            if (page[boxName] == null)
            {
                PdfCosArray box = null;
                if (page[PdfNames.Parent] != null)
                {
                    PdfCosIndirectReference parentReference = page[PdfNames.Parent] as PdfCosIndirectReference;
                    while (parentReference != null)
                    {
                        PdfXrefEntry parentEntry = xrefEntries[parentReference.ObjectNumber];
                        if (parentEntry == null)
                        {
                            break;
                        }
                        PdfCosDictionary parent = parentEntry.ReferencedObject as PdfCosDictionary;
                        if (parent == null)
                        {
                            break;
                        }
                        box = parent[boxName] as PdfCosArray;
                        if (box != null)
                        {
                            break;
                        }
                        parentReference = parent[PdfNames.Parent] as PdfCosIndirectReference;
                    }
                    PdfCosDictionary ancestor = page[PdfNames.Parent] as PdfCosDictionary;
                    while (ancestor != null)
                    {
                        box = ancestor[boxName] as PdfCosArray;
                        if (box == null)
                        {
                            PdfCosIndirectReference boxReference = ancestor[boxName] as
                            PdfCosIndirectReference;
                            if (boxReference != null)
                            {
                                PdfXrefEntry boxEntry = xrefEntries[boxReference.ObjectNumber];
                                if (boxEntry == null)
                                {
                                    break;
                                }
                                // A referenced box is loaded into its entry's cache the first time
                                // it is needed, and later pages reuse that cached array.
                                if (boxEntry.ReferencedObject == null)
                                {
                                    boxEntry.ReferencedObject = AllocateControl(boxReference, securityHandler) as PdfCosArray;
                                }
                                box = boxEntry.ReferencedObject as PdfCosArray;
                            }
                        }
                        if (box != null)
                        {
                            break;
                        }
                        ancestor = ancestor[PdfNames.Parent] as PdfCosDictionary;
                    }
                }
                if (box != null)
                {
                    page[boxName] = box;
                }
            }
        }

        /// <summary>
        /// Uses the same two walks as InheritPageBox, for a /Rotate held as a number, and the
        /// number object found is shared with the ancestor. A /Rotate that is neither a number nor
        /// a reference is ignored, and the walk continues upward.
        /// </summary>
        void InheritRotation(PdfCosDictionary page)
        {
            if (page[PdfNames.Rotate] == null)
            {
                PdfCosNumber rotation = null;
                if (page[PdfNames.Parent] != null)
                {
                    PdfCosIndirectReference parentReference = page[PdfNames.Parent] as PdfCosIndirectReference;
                    while (parentReference != null)
                    {
                        PdfXrefEntry parentEntry = xrefEntries[parentReference.ObjectNumber];
                        if (parentEntry == null)
                        {
                            break;
                        }
                        PdfCosDictionary parent = parentEntry.ReferencedObject as PdfCosDictionary;
                        if (parent == null)
                        {
                            break;
                        }
                        rotation = parent[PdfNames.Rotate] as PdfCosNumber;
                        if (rotation != null)
                        {
                            break;
                        }
                        parentReference = parent[PdfNames.Parent] as PdfCosIndirectReference;
                    }
                    PdfCosDictionary ancestor = page[PdfNames.Parent] as PdfCosDictionary;
                    while (ancestor != null)
                    {
                        rotation = ancestor[PdfNames.Rotate] as PdfCosNumber;
                        if (rotation == null)
                        {
                            PdfCosIndirectReference rotationReference = ancestor[PdfNames.Rotate] as PdfCosIndirectReference;
                            if (rotationReference != null)
                            {
                                PdfXrefEntry rotationEntry = xrefEntries[rotationReference.ObjectNumber];
                                if (rotationEntry == null)
                                {
                                    break;
                                }
                                if (rotationEntry.ReferencedObject == null)
                                {
                                    rotationEntry.ReferencedObject = AllocateControl(rotationReference, this.securityHandler);
                                }
                                rotation = rotationEntry.ReferencedObject as PdfCosNumber;
                            }
                        }
                        if (rotation != null)
                        {
                            break;
                        }
                        ancestor = ancestor[PdfNames.Parent] as PdfCosDictionary;
                    }
                }
                if (rotation != null)
                {
                    page[PdfNames.Rotate] = rotation;
                }
            }
        }

        /// <summary>
        /// Finds the nearest ancestor /Resources, by the same two walks as InheritPageBox, and the
        /// page's own /Resources. If both are present and different, the result is
        /// PdfPageHelper.MergeResources(own, inherited); if they are the same object, that object
        /// is kept. If only the inherited one is present, it is used. If only the page's own is
        /// present, /Resources is left untouched, because resources is reset to null. A container
        /// result is rewrapped as a plain PdfCosDictionary built from its Items before being
        /// stored.
        /// </summary>
        void InheritResources(PdfCosDictionary page)
        {
            PdfCosDictionary inheritedResources = null;
            if (page[PdfNames.Parent] != null)
            {
                PdfCosIndirectReference parentReference = page[PdfNames.Parent] as PdfCosIndirectReference;
                while (parentReference != null)
                {
                    PdfXrefEntry parentEntry = xrefEntries[parentReference.ObjectNumber];
                    if (parentEntry == null)
                    {
                        break;
                    }
                    PdfCosDictionary parent = parentEntry.ReferencedObject as PdfCosDictionary;
                    if (parent == null)
                    {
                        break;
                    }
                    inheritedResources = parent[PdfNames.Resources] as PdfCosDictionary;
                    if (inheritedResources != null)
                    {
                        break;
                    }
                    parentReference = parent[PdfNames.Parent] as PdfCosIndirectReference;
                }
                PdfCosDictionary ancestor = page[PdfNames.Parent] as PdfCosDictionary;
                while (ancestor != null)
                {
                    inheritedResources = ancestor[PdfNames.Resources] as PdfCosDictionary;
                    if (inheritedResources == null)
                    {
                        PdfCosIndirectReference inheritedReference = ancestor[PdfNames.Resources] as PdfCosIndirectReference;
                        if (inheritedReference != null)
                        {
                            PdfXrefEntry inheritedEntry = xrefEntries[inheritedReference.ObjectNumber];
                            if (inheritedEntry != null)
                            {
                                if (inheritedEntry.ReferencedObject == null)
                                {
                                    inheritedEntry.ReferencedObject = AllocateControl(inheritedReference, this.securityHandler);
                                }
                                inheritedResources = inheritedEntry.ReferencedObject as PdfCosDictionary;
                            }
                        }
                    }
                    if (inheritedResources != null)
                    {
                        break;
                    }
                    ancestor = ancestor[PdfNames.Parent] as PdfCosDictionary;
                }
            }
            PdfCosDictionary resources = page[PdfNames.Resources] as PdfCosDictionary;
            if (resources == null)
            {
                PdfCosIndirectReference resourcesReference = page[PdfNames.Resources] as PdfCosIndirectReference;
                if (resourcesReference != null)
                {
                    PdfXrefEntry resourcesEntry = xrefEntries[resourcesReference.ObjectNumber];
                    if (resourcesEntry != null)
                    {
                        if (resourcesEntry.ReferencedObject == null)
                        {
                            resourcesEntry.ReferencedObject = AllocateControl(resourcesReference, this.securityHandler);
                        }
                        resources = resourcesEntry.ReferencedObject as PdfCosDictionary;
                        if (resources != null)
                        {
                            // Only a /Resources reached through a reference has its /Type assigned
                            // null here; a direct one keeps its /Type.
                            resources[PdfNames.Type] = null;
                        }
                    }
                }
            }
            if (resources != null && inheritedResources != null)
            {
                if (resources != inheritedResources)
                {
                    resources = PdfPageHelper.MergeResources(resources, inheritedResources);
                }
            }
            else
            {
                resources = inheritedResources;
            }

            if (resources != null)
            {
                // Rewrapping means the page holds a plain dictionary rather than the container
                // object that carries an object number.
                if (resources.Type == PdfCosObjectType.Cos)
                {
                    resources = new PdfCosDictionary(resources.Items);
                }
                page[PdfNames.Resources] = resources;
            }
        }

        /// <summary>
        /// Builds a reduced copy of the page containing only MediaBox, CropBox, Rotate, Contents,
        /// Resources, Group and Annots, resolved and detached, with its own Annots array. MediaBox
        /// and CropBox are first inherited onto the tree page itself, so this call changes that
        /// page. Rotate and Resources are not inherited here, so only values set on the page are
        /// copied.
        /// </summary>
        internal PdfCosDictionary SortFunction(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= pageCount)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }
            PdfCosDictionary page = RebuildSolution(pageIndex);
            InheritPageBox(page, PdfNames.MediaBox);
            InheritPageBox(page, PdfNames.CropBox);
            PdfCosDictionary pageCopy = new PdfCosDictionary();
            pageCopy[PdfNames.MediaBox] = page[PdfNames.MediaBox];
            pageCopy[PdfNames.CropBox] = page[PdfNames.CropBox];
            pageCopy[PdfNames.Rotate] = page[PdfNames.Rotate];
            pageCopy[PdfNames.Contents] = page[PdfNames.Contents];
            pageCopy[PdfNames.Resources] = page[PdfNames.Resources];
            pageCopy[PdfNames.Group] = page[PdfNames.Group];
            pageCopy[PdfNames.Annots] = page[PdfNames.Annots];
            ResolveReferences(pageCopy, true);
            InheritPageBox(pageCopy, PdfNames.MediaBox);
            InheritPageBox(pageCopy, PdfNames.CropBox);
            PdfCosArray annotations = pageCopy[PdfNames.Annots] as PdfCosArray;
            if (annotations != null)
            {
                PdfCosArray annotationsCopy = new PdfCosArray();
                for (int annotationIndex = 0; annotationIndex < annotations.Length; annotationIndex++)
                {
                    annotationsCopy.Add(annotations[annotationIndex]);
                }
                pageCopy[PdfNames.Annots] = annotationsCopy;
            }
            return pageCopy;
        }

        internal PdfObjectParser Parser
        {
            get { return this.parser; }
        }

        internal PdfSecurityHandler SecurityHandler
        {
            get { return this.securityHandler; }
        }

        internal String Version { get { return version; } }

        internal Int64 StartXrefOffset { get { return startXrefOffset; } }

        internal bool XrefIsStream { get { return xrefIsStream; } }

        internal PdfCatalog Catalog { get { return catalog; } }

        internal PdfCosDictionary OCProperties
        {
            get { return ocProperties; }
        }

        internal PdfCosDictionary AcroForm
        {
            get { return acroForm; }
        }

        internal PdfCosDictionaryContainer DocumentInfo
        {
            get { return documentInfo; }
        }

        internal PdfXrefEntry[] XrefEntries
        {
            get { return xrefEntries; }
        }

        internal List<PdfCosObject> Pages
        {
            get { return pages; }
        }

        /// <summary>
        /// The setter changes the bound that SearchForm, SortFunction and RebuildSolution check
        /// page indexes against.
        /// </summary>
        internal int PageCount
        {
            get { return pageCount; }
            set { pageCount = value; }
        }

        /// <summary>
        /// Counts array slots, including null ones, so it equals the highest object number the
        /// array can hold plus one.
        /// </summary>
        internal Int64 XrefEntryCount
        {
            get { return this.xrefEntries.Length; }
        }

        /// <summary>
        /// Reads the cross-reference chain from the file's own pointers: the header, then the
        /// offset near the end, then each section. Returns false when the header signature is
        /// absent, the offset is not positive, a section fails, or any in-use ('n') entry points
        /// outside the file. Entries and trailers read before a failure are kept.
        /// </summary>
        internal bool CheckAssembly()
        {
            bool valid = false;
            int headerOffset = AllocateGroup();
            if (headerOffset >= 0)
            {
                startXrefOffset = CopyPath();
                if (startXrefOffset > 0)
                {
                    if (CloneReference(buffer, startXrefOffset, headerOffset))
                    {
                        valid = true;
                        for (int objectNumber = 0; objectNumber < xrefEntries.Length; objectNumber++)
                        {
                            if (xrefEntries[objectNumber] != null)
                            {
                                if (xrefEntries[objectNumber].Type == 'n')
                                {
                                    // An in-use entry must start inside the file, and a single bad
                                    // offset marks the whole chain invalid.
                                    if (xrefEntries[objectNumber].Offset < 0 || xrefEntries[objectNumber].Offset >= input.Length)
                                    {
                                        valid = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return valid;
        }

        /// <summary>
        /// Grows the entry array to at least size and keeps existing entries at their numbers; it
        /// never shrinks the array. Example: 10 slots and a size of 25 give 25 slots with the first
        /// 10 copied.
        /// </summary>
        private void EnsureXrefCapacity(long size)
        {
            if (xrefEntries == null)
            {
                xrefEntries = new PdfXrefEntry[size];
            }
            else
            {
                if (size > xrefEntries.Length)
                {
                    PdfXrefEntry[] resized = new PdfXrefEntry[size];
                    Array.Copy(xrefEntries, 0, resized, 0, xrefEntries.Length);
                    xrefEntries = resized;
                }
            }
        }

        /// <summary>
        /// Reads the first 1024 bytes into buffer and returns the offset of headerSignature within
        /// them, or a negative value when it is absent. A non-zero offset means bytes precede the
        /// header, and ReduceConfig uses it to retry cross-reference offsets shifted by that
        /// amount.
        /// </summary>
        internal int AllocateGroup()
        {
            long position = input.Seek(0, SeekOrigin.Begin);
            int bytesRead = input.Read(buffer, 0, 1024);
            byte[] headerSignature = new byte[] {
                37, 80, 68, 70, 45
                }
                ;
            int headerOffset = PdfSyntaxHelper.IndexOf(buffer, 0, headerSignature);
            if (headerOffset >= 0)
            {
                // The three bytes after the five-byte signature are decoded as the version string.
                version = PdfWinAnsiEncoding.FreePlugin.HideOptions(buffer, headerOffset + 5, 3);
            }
            return headerOffset;
        }

        /// <summary>
        /// Finds the offset that follows the last occurrence of startXrefKeyword in the final 4096
        /// bytes, or in the whole file if it is shorter. The scan runs backwards so that the last
        /// occurrence wins. After the keyword, whitespace is skipped and a run of decimal digits is
        /// parsed; for example, the keyword followed by a newline and 12345 returns 12345. Returns
        /// -1 when the keyword is not found.
        /// </summary>
        internal long CopyPath()
        {
            byte[] tail = new byte[1024 * 4];
            long startXref = -1;
            long tailStart = 0;
            if (input.Length < tail.Length)
            {
                tailStart = 0;
            }
            else
            {
                tailStart = input.Length - tail.Length;
            }
            long position = input.Seek(tailStart, SeekOrigin.Begin);
            int bytesRead = input.Read(tail, 0, tail.Length);
            if (bytesRead > 0)
            {
                byte[] startXrefKeyword = new byte[] {
                    115, 116, 97, 114, 116, 120, 114, 101, 102
                    }
                    ;
                for (int index = bytesRead - startXrefKeyword.Length; index >= 0; index--)
                {
                    if (PdfSyntaxHelper.BytesEqual(tail, index, startXrefKeyword, 0, startXrefKeyword.Length))
                    {
                        // Skips the nine bytes of the matched keyword.
                        index += 9;
                        while (index < bytesRead && PdfSyntaxHelper.IsWhiteSpace(tail[index])) index++;
                        int numberStart = index;
                        for (;
                        index < bytesRead &&
                        tail[index] >= 48 && tail[index] <= 57;
                        index++)
                            ;
                        startXref = (long)PdfTokenConverter.ParseNumber(tail, numberStart, index - numberStart);
                        break;
                    }
                }
            }
            return startXref;
        }

        /// <summary>
        /// Reads the section at xrefOffset, then the sections it points to, depth first: its
        /// /XRefStm stream first, then its /Prev section. Because entries only fill empty slots,
        /// the reading order sets precedence: the newest section wins, then its /XRefStm stream,
        /// then older sections. A /Prev equal to the offset just read counts as failure, which
        /// stops a section that names itself. Any failure along the chain returns false.
        /// </summary>
        internal bool CloneReference(byte[] tokenBuffer, long xrefOffset, int headerOffset)
        {
            if (ReduceConfig(tokenBuffer, xrefOffset, headerOffset))
            {
                // This is the trailer ReduceConfig just added for this section. /XRefStm and /Prev
                // are read from it before recursing, because recursion appends more trailers.
                PdfCosStream trailer = trailers[trailers.Count -
                1];
                long xrefStreamOffset = (long)trailer.GetKeyValueAsNumber("/XRefStm", -1);
                if (xrefStreamOffset > 0)
                {
                    if (!CloneReference(tokenBuffer, xrefStreamOffset, headerOffset))
                    {
                        return false;
                    }
                }
                long previousOffset = (long)trailer.GetKeyValueAsNumber("/Prev", -1);
                if (previousOffset > 0)
                {
                    if (previousOffset == xrefOffset)
                    {
                        return false;
                    }
                    if (!CloneReference(tokenBuffer, previousOffset, headerOffset))
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reads one section at xrefOffset. After skipping whitespace, a byte equal to 'x' starts a
        /// table and a digit starts a stream object's header; anything else fails. On failure with
        /// a non-zero headerOffset it tries once more at xrefOffset + headerOffset, adding
        /// headerOffset to the in-use offsets it reads. Example: with 20 bytes before the header
        /// and offset 5000, the retry reads at 5020, and an entry for byte 300 is stored as 320.
        /// </summary>
        internal bool ReduceConfig(byte[] tokenBuffer, long xrefOffset, int headerOffset)
        {
            bool loaded = false;
            int offsetShift = 0;
            int attempt = 0;
            while (attempt < 2)
            {
                long position = this.input.Seek(xrefOffset, SeekOrigin.Begin);
                int current = this.input.ReadByte();
                while (PdfSyntaxHelper.IsWhiteSpace(current)) current = this.input.ReadByte();
                // Steps back one byte so the tokenizer starts at the first non-whitespace byte,
                // which was just consumed.
                this.input.Seek(-1, SeekOrigin.Current);
                if (current == 'x')
                {
                    // Only the first section ever read sets the kind; later sections leave
                    // XrefIsStream as it is.
                    if (!xrefKindKnown)
                    {
                        xrefKindKnown = true;
                        xrefIsStream = false;
                    }
                    loaded = ReadXrefTable(tokenBuffer, offsetShift);
                }
                else
                {
                    if (current >= '0' && current <= '9')
                    {
                        if (!xrefKindKnown)
                        {
                            xrefKindKnown = true;
                            xrefIsStream = true;
                        }
                        loaded = CopyBitmap(tokenBuffer, offsetShift);
                    }
                }

                if (loaded || headerOffset == 0)
                {
                    break;
                }
                attempt++;
                xrefOffset += headerOffset;
                offsetShift = headerOffset;
            }
            return loaded;
        }

        /// <summary>
        /// Parses a table section: a categoryHandle token, then subsections each opened by a first
        /// object number and a count. Each entry is an offset, a generation and a type taken from
        /// the first byte of its third token. The loop ends at the first byte that is not a digit.
        /// A captionHandle token and a filterList token must then follow, and the dictionary parsed
        /// there is converted to a stream and added to trailers. Any unexpected token returns false
        /// and keeps the entries stored so far.
        /// </summary>
        bool ReadXrefTable(byte[] tokenBuffer, int offsetShift)
        {
            ConnectionStack tokenType;
            int tokenLength = this.parser.Lexer.ReadToken(tokenBuffer, out tokenType);
            if (tokenType != ConnectionStack.categoryHandle)
            {
                return false;
            }
            int nextByte, firstObject, objectCount, objectNumber;
            long offset;
            int generation;
            char entryType;
            while (true)
            {
                this.parser.Lexer.SkipWhitespace();
                nextByte = this.input.Peek();
                if (nextByte < '0' || nextByte > '9')
                {
                    break;
                }
                tokenLength = this.parser.Lexer.ReadToken(tokenBuffer, out tokenType);
                if (tokenType != ConnectionStack.variableToken)
                {
                    return false;
                }
                firstObject = (int)PdfTokenConverter.ParseNumber(tokenBuffer, 0, tokenLength);
                tokenLength = this.parser.Lexer.ReadToken(tokenBuffer, out tokenType);
                if (tokenType != ConnectionStack.variableToken)
                {
                    return false;
                }
                objectCount = (int)PdfTokenConverter.ParseNumber(tokenBuffer, 0, tokenLength);
                // Rejects negative values and ranges whose end exceeds the file's byte length, so
                // array growth is bounded by the file size.
                if (firstObject < 0 || objectCount < 0 || (long)firstObject + objectCount > this.input.Length)
                {
                    return false;
                }
                EnsureXrefCapacity(firstObject + objectCount);
                for (objectNumber = firstObject; objectNumber < firstObject + objectCount; objectNumber++)
                {
                    tokenLength = this.parser.Lexer.ReadToken(tokenBuffer, out tokenType);
                    if (tokenType != ConnectionStack.variableToken)
                    {
                        return false;
                    }
                    offset = (long)PdfTokenConverter.ParseNumber(tokenBuffer, 0, tokenLength);
                    tokenLength = this.parser.Lexer.ReadToken(tokenBuffer, out tokenType);
                    if (tokenType != ConnectionStack.variableToken)
                    {
                        return false;
                    }
                    generation = (int)PdfTokenConverter.ParseNumber(tokenBuffer, 0, tokenLength);
                    tokenLength = this.parser.Lexer.ReadToken(tokenBuffer, out tokenType);
                    entryType = (char)tokenBuffer[0];

                    // An entry with offset 0, generation 65535 and type f, read as object 1, is
                    // stored as object 0 instead. The loop then continues from 1, so the remaining
                    // entries of this subsection take numbers one lower than the subsection header
                    // gives.
                    if (offset == 0 && generation == 65535 && entryType == 'f' && objectNumber == 1)
                    {
                        objectNumber = 0;
                    }
                    // Only empty slots are filled, so a number already set by a newer section
                    // keeps that entry. Here offsetShift is added to every entry, whatever its
                    // type.
                    if (xrefEntries[objectNumber] == null)
                    {
                        xrefEntries[objectNumber] = new PdfXrefEntry(offset + offsetShift, generation, entryType);
                    }
                }
            }
            tokenLength = this.parser.Lexer.ReadToken(tokenBuffer, out tokenType);
            if (tokenType != ConnectionStack.captionHandle)
            {
                return false;
            }
            tokenLength = this.parser.Lexer.ReadToken(tokenBuffer, out tokenType);
            if (tokenType != ConnectionStack.filterList)
            {
                return false;
            }
            PdfCosDictionary trailerDictionary = this.parser.ParseDictionary(tokenBuffer, 0, 0);
            if (trailerDictionary == null)
            {
                return false;
            }
            PdfCosStream trailer = trailerDictionary.ToStream();
            trailers.Add(trailer);
            return true;
        }

        /// <summary>
        /// Parses a cross-reference stream object at the current position and reads its entries.
        /// The stream is added to trailers before any check, so a stream rejected below still stays
        /// there. /Size and the stream's own number must lie between 0 and the file length, and the
        /// array grows to cover both. Without /W nothing is read and false is returned. Without
        /// /Index one run covers 0 to /Size - 1; otherwise each pair of /Index values is a first
        /// number and a count, read in order until one fails.
        /// </summary>
        internal bool CopyBitmap(byte[] tokenBuffer, int offsetShift)
        {
            bool loaded = false;
            PdfCosStream xrefStream = this.parser.ParseIndirectObject(tokenBuffer, true, "") as PdfCosStream;
            if (xrefStream != null)
            {
                trailers.Add(xrefStream);
                int size = xrefStream.GetKeyValueAsInt("/Size", 0);
                if (size < 0 || size > this.input.Length || xrefStream.StubNumber < 0 || xrefStream.StubNumber >= this.input.Length)
                {
                    return false;
                }
                EnsureXrefCapacity(size);
                if (xrefStream.StubNumber >= xrefEntries.Length)
                {
                    EnsureXrefCapacity(xrefStream.StubNumber + 1);
                }
                PdfCosArray fieldWidths = xrefStream["/W"] as PdfCosArray;
                if (fieldWidths != null)
                {
                    int typeWidth = fieldWidths.GetElementAsInt(0);
                    int offsetWidth = fieldWidths.GetElementAsInt(1);
                    int generationWidth = fieldWidths.GetElementAsInt(2);
                    // All runs read from this one decoded stream in sequence, so each
                    // ConnectSymbol call continues where the previous one stopped. Example: /Index
                    // [0 5 10 3] reads objects 0 to 4 and then 10 to 12.
                    PdfBlockStream entryData = xrefStream.DecodedStream as PdfBlockStream;
                    PdfCosArray subsections = xrefStream["/Index"] as PdfCosArray;
                    if (subsections == null)
                    {
                        loaded = ConnectSymbol(entryData, 0, size, typeWidth, offsetWidth, generationWidth, offsetShift);
                    }
                    else
                    {
                        // An odd trailing element of /Index is ignored, since each run needs a
                        // pair.
                        for (int subsectionIndex = 0; subsectionIndex + 1 < subsections.Length; subsectionIndex += 2)
                        {
                            int firstObject = subsections.GetElementAsInt(subsectionIndex);
                            int objectCount = subsections.GetElementAsInt(subsectionIndex + 1);
                            loaded = ConnectSymbol(entryData, firstObject, objectCount, typeWidth, offsetWidth, generationWidth, offsetShift);
                            if (!loaded)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return loaded;
        }

        /// <summary>
        /// Decodes objectCount fixed-width records, each made of three big-endian fields of
        /// typeWidth, offsetWidth and generationWidth bytes. Example: widths 1, 2, 1 and bytes 01
        /// 03 E8 00 give type 1, offset 1000 and generation 0. A type width of 0 means type 1.
        /// Every record is read even when its slot is already taken, so the data stays aligned for
        /// the next record.
        /// </summary>
        internal bool ConnectSymbol(PdfBlockStream entryData, int firstObject, int objectCount, int typeWidth, int offsetWidth, int generationWidth, int offsetShift)
        {
            int typeField = 0, offsetField = 0, generationField = 0;
            if (firstObject < 0 || objectCount < 0 || (long)firstObject + objectCount > this.input.Length)
            {
                return false;
            }
            EnsureXrefCapacity(firstObject + objectCount);
            for (int objectNumber = firstObject; objectNumber < firstObject + objectCount; objectNumber++)
            {
                generationField = offsetField = typeField = 0;
                for (int byteIndex = 0; byteIndex < typeWidth; byteIndex++)
                {
                    typeField = (typeField << 8) + entryData.ReadByte();
                }
                for (int byteIndex = 0; byteIndex < offsetWidth; byteIndex++)
                {
                    offsetField = (offsetField << 8) + entryData.ReadByte();
                }
                for (int byteIndex = 0; byteIndex < generationWidth; byteIndex++)
                {
                    generationField = (generationField << 8) + entryData.ReadByte();
                }
                if (xrefEntries[objectNumber] == null)
                {
                    // Type 2 becomes 'o', 1 becomes 'n', 0 becomes 'f', and anything else '\x0'.
                    // For 'o' the second field is the containing stream's number, which
                    // AllocateControl reads back from Offset. offsetShift is added only to 'n'
                    // entries, whose values are byte positions.
                    int entryKind = typeWidth != 0 ? typeField : 1;
                    char entryType;
                    switch (entryKind)
                    {
                        case 2:
                            entryType = 'o';
                            break;

                        case 1:
                            entryType = 'n';
                            break;

                        case 0:
                            entryType = 'f';
                            break;

                        default:
                            entryType = '\x0';
                            break;
                    }
                    long offset = offsetWidth != 0 ? offsetField : 0;
                    if (entryType == 'n')
                    {
                        offset += offsetShift;
                    }
                    int generation = generationWidth != 0 ? generationField : 0;
                    xrefEntries[objectNumber] = new PdfXrefEntry(offset, generation, entryType);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the object for reference and caches it on its entry. Only the object number is
        /// used; the reference's generation is ignored. Numbers at or below 0, numbers beyond the
        /// array, and numbers without an entry give null. A cached value is returned unless it is a
        /// stream with DataNotLoaded and loadStream is set. Type 'n' is parsed at its offset, 'o'
        /// is taken from its object stream, and 'f' gives PdfCosNull. For any other type the cached
        /// value, possibly null, is kept. Whatever results is stored back on the entry.
        /// </summary>
        internal PdfCosObject AllocateControl(PdfCosIndirectReference reference, PdfSecurityHandler handler, bool loadStream = true, string expectedType = "")
        {
            PdfCosObject result = null;
            long objectNumber = reference.ObjectNumber;
            if (objectNumber > 0 && objectNumber < xrefEntries.Length)
            {
                PdfXrefEntry entry = xrefEntries[objectNumber];
                if (entry != null)
                {
                    result = entry.ReferencedObject;
                    PdfCosStream cachedStream = result as PdfCosStream;
                    bool reload = (cachedStream != null && cachedStream.DataNotLoaded) && loadStream;
                    if (result == null || reload)
                    {
                        switch (entry.Type)
                        {
                            case 'n':
                                this.input.Seek(entry.Offset, SeekOrigin.Begin);
                                result = this.parser.ParseIndirectObject(buffer, loadStream, expectedType);
                                PdfCosStream stream = result as PdfCosStream;
                                // Stream data with an indirect /Length is read here. The length
                                // object is loaded first, which moves the shared input, so the
                                // code seeks back to DataOffset before reading. A length that
                                // fails to load leaves the stream without data.
                                if ((stream != null && stream.DataOffset > 0) && loadStream && stream.InternalStream == null)
                                {
                                    PdfCosIndirectReference lengthReference = stream[PdfNames.Length] as PdfCosIndirectReference;
                                    if (lengthReference != null)
                                    {
                                        PdfCosNumber length = AllocateControl(lengthReference, handler, loadStream, "number") as PdfCosNumber;
                                        if (length != null)
                                        {
                                            long position = this.input.Seek(stream.DataOffset, SeekOrigin.Begin);
                                            stream.InternalStream = this.parser.ReadStreamData((int)length.Value,
                                            (int)stream.StubNumber, (int)stream.SecondaryNumber, handler, buffer);
                                        }
                                    }
                                }
                                break;

                            case 'o':
                                PdfCosIndirectReference objectStreamReference = new PdfCosIndirectReference((int)entry.Offset, 0);
                                // Loading the containing stream recurses into this method.
                                // LoadObjectStream then caches every object that stream holds, and
                                // this object is read back from its entry. A dictionary found
                                // there is wrapped in a container carrying its object number, as
                                // ListDevice and the page-tree methods read dictionaries through
                                // PdfCosDictionaryContainer.
                                PdfCosStream objectStream = AllocateControl(objectStreamReference, handler) as PdfCosStream;
                                if (objectStream != null)
                                {
                                    LoadObjectStream(objectStream, (int)objectNumber);
                                    result = xrefEntries[objectNumber].ReferencedObject;
                                    PdfCosDictionary dictionary = result as PdfCosDictionary;
                                    if (dictionary != null)
                                    {
                                        PdfCosDictionaryContainer container = new PdfCosDictionaryContainer(dictionary);
                                        container.StubNumber = objectNumber;
                                        container.OriginalObjectNumber = objectNumber;
                                        xrefEntries[objectNumber].ReferencedObject = container;
                                        result = container;
                                    }
                                }
                                break;

                            case 'f':
                                result = PdfCosNull.Instance;
                                break;
                        }

                        entry.ReferencedObject = result;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Parses an object stream's contents. /N pairs of object number and relative offset form a
        /// header, and each object is parsed at /First plus its offset in the decoded data; for
        /// example, /N 2, /First 20 and header 7 0 9 15 put object 7 at byte 20 and object 9 at
        /// byte 35. An object is cached only when its entry is type 'o' and names this stream's
        /// number. Throws when /N is negative or exceeds the data length, or when an object number
        /// falls outside 1 to the array length minus 1.
        /// </summary>
        void LoadObjectStream(PdfCosStream objectStream, int objectNumber)
        {
            int objectCount = objectStream.GetKeyValueAsInt("/N", 0);
            int firstOffset = objectStream.GetKeyValueAsInt("/First", 0);
            PdfBlockStream data = objectStream.DecodedStream as PdfBlockStream;
            if (objectCount < 0 || objectCount > data.Length)
            {
                throw new PdfInvalidDataException(string.Format("Object stream object count {0} is out of range.", objectCount));
            }
            int[] objectNumbers = new int[objectCount];
            int[] objectOffsets = new int[objectCount];
            PdfObjectParser streamParser = new PdfObjectParser(data);
            ConnectionStack tokenType;
            for (int headerIndex = 0; headerIndex < objectCount; headerIndex++)
            {
                // A header token that is not a number leaves 0 in its slot, and the range check
                // below then rejects it.
                int tokenLength = streamParser.Lexer.ReadToken(buffer, out tokenType);
                if (tokenType == ConnectionStack.variableToken)
                {
                    objectNumbers[headerIndex] = (int)PdfTokenConverter.ParseNumber(buffer, 0, tokenLength);
                }
                tokenLength = streamParser.Lexer.ReadToken(buffer, out tokenType);
                if (tokenType == ConnectionStack.variableToken)
                {
                    objectOffsets[headerIndex] = (int)PdfTokenConverter.ParseNumber(buffer, 0, tokenLength);
                }
            }
            for (int objectIndex = 0; objectIndex < objectCount; objectIndex++)
            {
                if (objectNumbers[objectIndex] < 1 || objectNumbers[objectIndex] >= xrefEntries.Length)
                {
                    throw new PdfInvalidDataException(string.Format("Object {0} is out of range (1..{1})",
                    objectNumbers[objectIndex], xrefEntries.Length - 1));
                }
                long position = data.Seek(firstOffset + objectOffsets[objectIndex], SeekOrigin.Begin);
                PdfCosObject loadedObject = streamParser.ParseValue(buffer, objectNumbers[objectIndex]);
                if (xrefEntries[objectNumbers[objectIndex]].Type == 'o')
                {
                    if (xrefEntries[objectNumbers[objectIndex]].Offset == objectStream.StubNumber)
                    {
                        xrefEntries[objectNumbers[objectIndex]].ReferencedObject = loadedObject;
                    }
                }
            }
        }

        /// <summary>
        /// Walks every cached object in entry order and replaces the references inside it,
        /// including those in nested direct dictionaries and arrays, with loaded objects;
        /// unresolvable ones become PdfCosNull. It does not descend into the objects it loads, so
        /// reference cycles end. An object loaded during the walk at a higher number is still
        /// processed when the loop reaches it, but one loaded at a lower number is not revisited.
        /// </summary>
        internal void ToggleServer()
        {
            for (int objectNumber = 0; objectNumber < xrefEntries.Length; objectNumber++)
            {
                if (xrefEntries[objectNumber] != null)
                {
                    if (xrefEntries[objectNumber].ReferencedObject != null)
                    {
                        PdfCosObjectType objectType = xrefEntries[objectNumber].ReferencedObject.Type;
                        switch (objectType)
                        {
                            case PdfCosObjectType.Cos:
                            case PdfCosObjectType.Dictionary:
                            case PdfCosObjectType.Stream:
                                ResolveDictionary(xrefEntries[objectNumber].ReferencedObject as PdfCosDictionary);
                                break;

                            case PdfCosObjectType.Array:
                                ResolveArray(xrefEntries[objectNumber].ReferencedObject as PdfCosArray);
                                break;

                            default:
                                continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recurses into direct dictionaries and arrays only; a value that was just loaded is
        /// stored but not entered.
        /// </summary>
        void ResolveDictionary(PdfCosDictionary dictionary)
        {
            foreach (string key in dictionary.Keys)
            {
                PdfCosObjectType valueType = dictionary[key].Type;
                switch (valueType)
                {
                    case PdfCosObjectType.IndirectReference:
                        PdfCosObject value = AllocateControl(dictionary[key] as PdfCosIndirectReference, this.securityHandler);
                        if (value == null)
                        {
                            value = PdfCosNull.Instance;
                        }
                        dictionary[key] = value;
                        break;

                    case PdfCosObjectType.Dictionary:
                        ResolveDictionary(dictionary[key] as PdfCosDictionary);
                        break;

                    case PdfCosObjectType.Array:
                        ResolveArray(dictionary[key] as PdfCosArray);
                        break;
                }
            }
        }

        /// <summary>
        /// Applies the same rules as ResolveDictionary to array items.
        /// </summary>
        void ResolveArray(PdfCosArray array)
        {
            for (int itemIndex = 0; itemIndex < array.Length; itemIndex++)
            {
                PdfCosObjectType itemType = array[itemIndex].Type;
                switch (itemType)
                {
                    case PdfCosObjectType.IndirectReference:
                        PdfCosObject item = AllocateControl(array[itemIndex] as PdfCosIndirectReference, this.securityHandler);
                        if (item == null)
                        {
                            item = PdfCosNull.Instance;
                        }
                        array[itemIndex] = item;
                        break;

                    case PdfCosObjectType.Dictionary:
                        ResolveDictionary(array[itemIndex] as PdfCosDictionary);
                        break;

                    case PdfCosObjectType.Array:
                        ResolveArray(array[itemIndex] as PdfCosArray);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the page index for an object number, taken from its first position in
        /// pageObjectNumbers, or -1. The result is only meaningful after ClearGroup or
        /// CollectPageObjectNumbers has filled that list.
        /// </summary>
        internal int RemoveStub(long objectNumber)
        {
            return pageObjectNumbers.IndexOf(objectNumber);
        }

        /// <summary>
        /// Finds the page at pageIndex by descending from the catalog's /Pages dictionary, guided
        /// by /Count. RebuildTreeNode must have stored /Pages as a dictionary and set pageCount.
        /// Returns null when a Kids array it needs cannot be loaded.
        /// </summary>
        internal PdfCosDictionary RebuildSolution(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= pageCount)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }
            PdfCosDictionary pagesRoot = catalog[PdfNames.Pages] as PdfCosDictionary;
            int pagesBefore = 0;
            return FindPage(pagesRoot, pageIndex, ref pagesBefore);
        }

        /// <summary>
        /// Descends using each node's /Count. A node with /Type /Page, or with no Kids, is a leaf
        /// and matches when the running pagesBefore equals pageIndex; /Count defaults to 1, so such
        /// a leaf counts as one page. A subtree whose range does not contain the index is skipped
        /// by adding its count; otherwise its kids are tried in order. Example: a root with /Count
        /// 5 has kids A (/Count 2) and B (three leaves). For index 3, A is skipped (pagesBefore
        /// becomes 2), B is entered, its first leaf is skipped (pagesBefore becomes 3), and the
        /// second leaf matches.
        /// </summary>
        PdfCosDictionary FindPage(PdfCosDictionary node, int pageIndex, ref int pagesBefore)
        {
            if (node.GetKeyValueAsString("/Type", "") == "/Page" || node[PdfNames.Kids] == null)
            {
                if (pageIndex == pagesBefore)
                {
                    return node;
                }
            }
            int count = node.GetKeyValueAsInt("/Count", 1);
            if (pageIndex >= pagesBefore && pageIndex < pagesBefore + count)
            {
                PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
                // A loaded Kids array and loaded kids are used here but not stored back into the
                // tree.
                if (kids == null)
                {
                    PdfCosIndirectReference kidsReference = node[PdfNames.Kids] as PdfCosIndirectReference;
                    if (kidsReference != null)
                    {
                        kids = AllocateControl(kidsReference, this.securityHandler) as PdfCosArray;
                    }
                }
                if (kids == null)
                {
                    return null;
                }
                PdfCosDictionary kid = null;
                for (int kidIndex = 0; kidIndex < kids.Length; kidIndex++)
                {
                    kid = kids[kidIndex] as PdfCosDictionary;
                    if (kid == null)
                    {
                        PdfCosIndirectReference kidReference = kids[kidIndex] as PdfCosIndirectReference;
                        if (kidReference != null)
                        {
                            kid = AllocateControl(kidReference, this.securityHandler) as PdfCosDictionary;
                        }
                    }
                    kid = FindPage(kid, pageIndex, ref pagesBefore);
                    if (kid != null)
                    {
                        return kid;
                    }
                }
            }
            else
            {
                pagesBefore += count;
            }
            return null;
        }

        /// <summary>
        /// Resolves every reference reachable from root, using an explicit stack instead of
        /// recursion. Referenced values are replaced by loaded objects, except that loaded /Page
        /// containers, and in dictionaries also /Pages containers, stay references and are not
        /// entered, which keeps the page tree out of the walk. Streams loaded from dictionary
        /// values are entered as dictionaries, but streams in arrays are not. With detach, every
        /// container popped from the stack gets StubNumber 0. Failed loads leave the reference in
        /// place.
        /// </summary>
        void ResolveReferences(PdfCosObject root, bool detach)
        {
            Stack<PdfCosObject> pending = new Stack<PdfCosObject>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                PdfCosObject current = pending.Pop();
                switch (current.Type)
                {
                    case PdfCosObjectType.Cos:
                    case PdfCosObjectType.Dictionary:
                    case PdfCosObjectType.Stream:
                        if (current.Type == PdfCosObjectType.Cos)
                        {
                            if (detach)
                            {
                                (current as PdfCosDictionaryContainer).StubNumber = 0;
                                (current as PdfCosDictionaryContainer).IsModified = true;
                            }
                        }
                        PdfCosDictionary dictionary = current as PdfCosDictionary;
                        string[] keys = dictionary.Keys;
                        for (int keyIndex = 0; keyIndex < keys.Length; keyIndex++)
                        {
                            current = dictionary[keys[keyIndex]];
                            PdfCosObjectType valueType = current.Type;
                            if (valueType == PdfCosObjectType.IndirectReference)
                            {
                                current = AllocateControl(current as PdfCosIndirectReference, securityHandler);
                                if (current != null)
                                {
                                    PdfCosObject reference = dictionary[keys[keyIndex]];
                                    // A value that is already a direct container keeps type Cos
                                    // and is not pushed. Only containers just loaded from a
                                    // reference are pushed, with valueType changed to Dictionary.
                                    valueType = current.Type == PdfCosObjectType.Stream ? PdfCosObjectType.Dictionary : current.Type;
                                    dictionary[keys[keyIndex]] = current;
                                    if (current.Type == PdfCosObjectType.Cos)
                                    {
                                        current = current as PdfCosDictionaryContainer;
                                        valueType = PdfCosObjectType.Dictionary;
                                        string objectType = (current as PdfCosDictionary).GetKeyValueAsString("/Type", "");
                                        if (objectType == "/Page" || objectType == "/Pages")
                                        {
                                            valueType = PdfCosObjectType.IndirectReference;
                                            dictionary[keys[keyIndex]] = reference;
                                        }
                                    }
                                }
                            }
                            if (valueType == PdfCosObjectType.Array || valueType == PdfCosObjectType.Dictionary)
                            {
                                pending.Push(current);
                            }
                        }
                        dictionary.IsModified = false;
                        continue;

                    case PdfCosObjectType.Array:
                        PdfCosArray array = current as PdfCosArray;
                        for (int itemIndex = 0; itemIndex < array.Length; itemIndex++)
                        {
                            current = array[itemIndex];
                            PdfCosObjectType itemType = current.Type;
                            if (itemType == PdfCosObjectType.IndirectReference)
                            {
                                current = AllocateControl(current as PdfCosIndirectReference, securityHandler);
                                if (current != null)
                                {
                                    if (current.Type == PdfCosObjectType.Cos)
                                    {
                                        // In arrays only /Page is kept as a reference; a /Pages
                                        // container found in an array is replaced and entered.
                                        if ((current as PdfCosDictionary).GetKeyValueAsString("/Type", "") != "/Page")
                                        {
                                            array[itemIndex] = current;
                                            itemType = PdfCosObjectType.Dictionary;
                                        }
                                    }
                                    else
                                    {
                                        itemType = current.Type;
                                        array[itemIndex] = current;
                                    }
                                }
                            }
                            if (itemType == PdfCosObjectType.Array || itemType == PdfCosObjectType.Dictionary)
                            {
                                pending.Push(current);
                            }
                        }
                        array.IsModified = false;
                        continue;
                }
            }
        }

        /// <summary>
        /// Rebuilds entries and trailers by scanning the file from offset to its end. Each object
        /// header is recorded as object number, generation and the position of the number token,
        /// and the body is skipped with ReadObjectBody. Encrypt, ID, Root, Info and Prev values
        /// carry forward through the scan. Each trailer or /XRef dictionary met inserts a new
        /// trailer at index 0 holding the values so far, so trailers[0] ends with the latest ones.
        /// Every recorded header then becomes an 'n' entry, and object 0 is set free.
        /// </summary>
        internal bool SelectPane(long offset)
        {
            this.input.Position = offset;
            long start = this.input.Position;

            int bytesRead = this.input.Read(buffer, 0, 1024);
            this.input.Position = start;
            byte[] headerSignature = new byte[] {
                37, 80, 68, 70, 45
                }
                ;
            int headerOffset = PdfSyntaxHelper.IndexOf(buffer, 0, headerSignature);
            if (headerOffset >= 0)
            {
                // When headerSignature is found in the first 1024 bytes, the scan starts eight
                // bytes after it, past the signature and the three version bytes; otherwise the
                // scan starts at offset.
                this.input.Position = start + headerOffset + 8;
            }
            PdfCosObject encrypt = null;
            PdfCosObject id = null;
            PdfCosObject root = null;
            PdfCosObject info = null;
            PdfCosObject prev = null;
            long tokenPosition = 0, previousNumber = 0, maxObjectNumber = 0, previousNumberPosition = 0, lastNumber = 0, lastNumberPosition = 0;
            List<long[]> objectHeaders = new List<long[]>();
            int tokenLength = 0;
            ConnectionStack tokenType;
            do
            {
                tokenPosition = this.input.Position;
                tokenLength = parser.Lexer.ReadToken(buffer, out tokenType);
                // The last two numbers, and the position where the earlier one began, are tracked
                // so that the pair and its start are known when a urlHandle token follows.
                // Example: tokens 12 and 0 at positions 5000 and 5003, followed by urlHandle,
                // record [12, 0, 5000].
                if (tokenType == ConnectionStack.variableToken)
                {
                    previousNumberPosition = lastNumberPosition;
                    previousNumber = lastNumber;
                    lastNumberPosition = tokenPosition;
                    lastNumber = (int)PdfTokenConverter.ParseNumber(buffer, 0, tokenLength);
                }
                if (tokenType == ConnectionStack.urlHandle)
                {
                    long[] foundHeader = new long[] {
                        previousNumber, lastNumber, previousNumberPosition
                    }
                    ;
                    objectHeaders.Add(foundHeader);
                    if (previousNumber > maxObjectNumber)
                    {
                        maxObjectNumber = previousNumber;
                    }
                    // ReadObjectBody leaves the input after the object's data, so the scan resumes
                    // past it. Its dictionary is used here only when it has /Type /XRef.
                    PdfCosDictionary objectDictionary = ReadObjectBody(ref encrypt, ref id);
                    if (objectDictionary != null)
                    {
                        if (objectDictionary.GetKeyValueAsString(PdfNames.Type, "") == "/XRef")
                        {
                            if (objectDictionary[PdfNames.Encrypt] != null)
                            {
                                encrypt = objectDictionary[PdfNames.Encrypt];
                            }
                            if (objectDictionary[PdfNames.ID] != null)
                            {
                                id = objectDictionary[PdfNames.ID];
                            }
                            if (objectDictionary[PdfNames.Root] != null)
                            {
                                root = objectDictionary[PdfNames.Root];
                            }
                            if (objectDictionary[PdfNames.Info] != null)
                            {
                                info = objectDictionary[PdfNames.Info];
                            }
                            if (objectDictionary[PdfNames.Prev] != null)
                            {
                                prev = objectDictionary[PdfNames.Prev];
                            }
                            PdfCosStream rebuiltTrailer = new PdfCosStream();
                            // /Size is the highest object number seen so far plus one, not the
                            // maximum over the whole file.
                            rebuiltTrailer[PdfNames.Size] = new PdfCosNumber(maxObjectNumber + 1);
                            rebuiltTrailer[PdfNames.Root] = root;
                            rebuiltTrailer[PdfNames.Encrypt] = encrypt;
                            rebuiltTrailer[PdfNames.Info] = info;
                            rebuiltTrailer[PdfNames.Prev] = prev;
                            rebuiltTrailer[PdfNames.ID] = id;
                            trailers.Insert(0, rebuiltTrailer);
                        }
                    }
                }
                // A filterList token reached at the top level, outside any object body, is parsed
                // as a dictionary and treated as a trailer in the same way.
                if (tokenType == ConnectionStack.filterList)
                {
                    PdfCosDictionary trailerDictionary = parser.ParseDictionary(buffer, 0, 0);
                    if (trailerDictionary[PdfNames.Encrypt] != null)
                    {
                        encrypt = trailerDictionary[PdfNames.Encrypt];
                    }
                    if (trailerDictionary[PdfNames.ID] != null)
                    {
                        id = trailerDictionary[PdfNames.ID];
                    }
                    if (trailerDictionary[PdfNames.Root] != null)
                    {
                        root = trailerDictionary[PdfNames.Root];
                    }
                    if (trailerDictionary[PdfNames.Info] != null)
                    {
                        info = trailerDictionary[PdfNames.Info];
                    }
                    if (trailerDictionary[PdfNames.Prev] != null)
                    {
                        prev = trailerDictionary[PdfNames.Prev];
                    }
                    PdfCosStream trailer = new PdfCosStream();
                    trailer[PdfNames.Size] = new PdfCosNumber(maxObjectNumber + 1);
                    trailer[PdfNames.Root] = root;
                    trailer[PdfNames.Encrypt] = encrypt;
                    trailer[PdfNames.Info] = info;
                    trailer[PdfNames.Prev] = prev;
                    trailer[PdfNames.ID] = id;
                    trailers.Insert(0, trailer);
                }
                // A generatorLength token is followed by one extra byte, which is consumed.
                if (tokenType == ConnectionStack.generatorLength)
                {
                    int skipped = this.input.ReadByte();
                }
            }
            while (tokenType != ConnectionStack.parentGenerator);
            // The array grows to maxObjectNumber + 1, so every recorded number fits. Slots for
            // numbers not seen in the scan keep whatever entries they already held.
            EnsureXrefCapacity(maxObjectNumber + 1);
            int headerIndex = 0;
            while (headerIndex < objectHeaders.Count)
            {
                long[] objectHeader = objectHeaders[headerIndex];
                previousNumber = objectHeader[0];
                lastNumber = objectHeader[1];
                previousNumberPosition = objectHeader[2];
                // Later headers for the same number overwrite earlier ones, so the last copy in
                // the file wins.
                xrefEntries[previousNumber] = new PdfXrefEntry(previousNumberPosition, (int)lastNumber, 'n');
                headerIndex++;
            }
            // Object 0 is replaced by a free entry whatever the scan found.
            xrefEntries[0] = new PdfXrefEntry(0, 65536, 'f');
            return true;
        }

        /// <summary>
        /// Skips one object body after its header and returns its dictionary, or null when the
        /// first token is not a filterList. For /XRef dictionaries, /Encrypt and /ID are copied
        /// into the caller's variables. Tokens are then read until parentQuery, propStoreInstance,
        /// generatorLength or parentGenerator appears. After parentQuery the input jumps over
        /// /Length bytes and checks that a dataAvailable token follows; if it does not, the input
        /// goes back and is scanned byte by byte. The input is left after whatever ended the body.
        /// </summary>
        PdfCosDictionary ReadObjectBody(ref PdfCosObject encrypt, ref PdfCosObject id)
        {
            long streamLength = 0, streamStart = 0;
            PdfCosDictionary dictionary = null;
            ConnectionStack tokenType;

            int tokenLength = this.parser.Lexer.ReadToken(buffer, out tokenType);
            if (tokenType == ConnectionStack.filterList)
            {
                dictionary = this.parser.ParseDictionary(buffer, 0, 0);
                if (dictionary == null)
                {
                    throw new PdfInvalidDataException("Cannot parse dictionary.");
                }
                if (dictionary.GetKeyValueAsString("/Type", "") == "/XRef")
                {
                    if (dictionary[PdfNames.Encrypt] != null)
                    {
                        encrypt = dictionary[PdfNames.Encrypt];
                    }
                    if (dictionary[PdfNames.ID] != null)
                    {
                        id = dictionary[PdfNames.ID];
                    }
                }
                string subtype = dictionary.GetKeyValueAsString("/Subtype", "");
                streamLength = dictionary.GetKeyValueAsInt("/Length", 0);
                // A /Length of 0 that is actually an indirect reference, or an image without a
                // usable length, is raised to 1 so that the token after the data is still checked
                // and the byte scan can take over. Any other length of 0 leaves the input at the
                // start of the data.
                if (streamLength == 0 && ((dictionary[PdfNames.Length] is PdfCosIndirectReference) ||
                subtype == "/Image"))
                {
                    streamLength++;
                }
            }

            while (tokenType != ConnectionStack.parentQuery && tokenType != ConnectionStack.propStoreInstance && tokenType !=
            ConnectionStack.generatorLength && tokenType != ConnectionStack.parentGenerator)
            {
                tokenLength = this.parser.Lexer.ReadToken(buffer, out tokenType);
            }

            if (tokenType == ConnectionStack.parentQuery)
            {
                // One line ending after the keyword is consumed: one byte, plus a following byte
                // 10 when the first byte was 13.
                int current = this.input.ReadByte();
                if (current == 13)
                {
                    current = this.input.Peek();
                    if (current == 10)
                    {
                        this.input.ReadByte();
                    }
                }
                streamStart = this.input.Position;
                if (streamLength > 0)
                {
                    this.input.Position = streamStart + streamLength;
                    int endTokenLength = this.parser.Lexer.ReadToken(buffer, out tokenType);
                    if (tokenType != ConnectionStack.dataAvailable)
                    {
                        // The window holds keywordLength bytes, the length of endObjectKeyword,
                        // and is compared against the first keywordLength bytes of both keywords.
                        // Each step shifts the window left by one and appends the next byte, until
                        // one keyword matches or the file ends.
                        this.input.Position = streamStart;
                        byte[] endStreamKeyword = new byte[] { 101, 110, 100, 115, 116, 114, 101, 97, 109 };
                        byte[] endObjectKeyword = new byte[] { 101, 110, 100, 111, 98, 106 };
                        int keywordLength = endObjectKeyword.Length;
                        this.input.Read(buffer, 0, keywordLength);
                        while (!PdfSyntaxHelper.BytesEqual(buffer, 0, endStreamKeyword, 0, keywordLength) && !PdfSyntaxHelper.BytesEqual(buffer, 0,
                        endObjectKeyword, 0, keywordLength))
                        {
                            current = this.input.ReadByte();
                            if (current == -1)
                            {
                                break;
                            }
                            for (int shiftIndex = 0; shiftIndex < keywordLength - 1; shiftIndex++)
                            {
                                buffer[shiftIndex] = buffer[shiftIndex + 1];
                            }
                            buffer[keywordLength - 1] = (byte)current;
                        }
                        streamLength = this.input.Position - streamStart - keywordLength;
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Builds the catalog after a scan from the /Root reference in trailers[0], using the
        /// object already cached on that entry. It loads nothing itself, so the entry must be
        /// loaded first; FormatBookmark and FormatEditor load every entry. Unlike ListDevice, it
        /// does not store the catalog back on the entry. A /Root that is absent or not a reference
        /// leaves catalog unchanged.
        /// </summary>
        internal void GenerateBitmap()
        {
            PdfCosIndirectReference rootReference = trailers[0][PdfNames.Root] as PdfCosIndirectReference;
            if (rootReference != null)
            {
                PdfXrefEntry rootEntry = xrefEntries[rootReference.ObjectNumber];
                catalog = new PdfCatalog(rootEntry.ReferencedObject as PdfCosDictionary);
            }
        }
    }
}
