/*
 * Wraps a parsed PDF file as an editable document. Construction parses a file or stream, and
 * InitDocument then builds views of pages, outline, form, destinations, attachments, scripts,
 * optional content and metadata from the catalog, gated by the feature flags. Setters write their
 * values through to the catalog or file at once, while collection-backed parts are written back
 * only at save time by the Update and Cleanup helpers. Save and the BeginSave/EndSave pair run the
 * same preparation sequence, write either a complete file or an incremental update, and then patch
 * signature byte ranges and contents into the written output. InsertFile merges another file's
 * pages, outline, destinations, scripts, attachments and optional content order into this
 * document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.DigitalSignatures;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Standards;
using Mivoza.Pdf.Annotations;

namespace Mivoza.Pdf
{
	public class PdfFixedDocument : PdfDocument
	{
		/// <summary>
		/// Created by a BeginSave overload and consumed by EndSave, which reads it directly, so a
		/// BeginSave call must come first.
		/// </summary>
		private PdfSaveContext saveSerializer;

		/// <summary>
		/// Feature set given at load time. Null means InitDocument loads with a default
		/// PdfDocumentFeatures(true) and saves write a complete file; non-null switches saving to
		/// an incremental update.
		/// </summary>
		private PdfDocumentFeatures features;

		/// <summary>
		/// Incremental start value passed to the save routines: 1 by default, or the parser's xref
		/// entry count when the document was opened with explicit features.
		/// </summary>
		private long incrementalUpdateStart;

		/// <summary>
		/// Snapshot of the objects referenced by the parser's xref entries, indexed by object
		/// number; empty slots are fetched on demand by GetCosObjectByNumber.
		/// </summary>
		private PdfCosObject[] cosObjects;

		/// <summary>
		/// Maps structure element dictionaries to their wrappers; InitDocument creates it empty on
		/// every load.
		/// </summary>
		private Dictionary<PdfCosDictionary, PdfStructureElement> structureElements;

		private PdfVersionExtension versionExtension;

		private PdfPageCollection pages;

		private PdfOutlineItemCollection outline;

		private PdfForm form;

		private PdfNamedDestinationCollection namedDestinations;

		private PdfJavaScriptBlockCollection javaScriptBlocks;

		private PdfDocumentFileAttachmentCollection fileAttachments;

		private PdfOutputIntentCollection outputIntents;

		private PdfPageLabelingRangeCollection pageLabelingRanges;

		private PdfOptionalContentProperties optionalContentProperties;

		private PdfXmpMetadata xmpMetadata;

		private PdfAction openAction;

		private PdfJavaScriptAction beforeCloseAction;

		private PdfJavaScriptAction beforeSaveAction;

		private PdfJavaScriptAction afterSaveAction;

		private PdfJavaScriptAction beforePrintAction;

		private PdfJavaScriptAction afterPrintAction;

		private PdfDocumentInformation documentInformation;

		private PdfViewerPreferences viewerPreferences;

		private PdfStructureTree structureTree;

		private PdfMarkInformation markInformation;

		public PdfFixedDocument()
		{
			// A fresh PdfFile starts an empty document; features stays null, so saves write a
			// complete file.
			pdfFile = new PdfFile();
			InitDocument(pdfFile);
		}

		public PdfFixedDocument(string fileName)
			: this(fileName, null, null)
		{
		}

		public PdfFixedDocument(string fileName, PdfDocumentFeatures documentFeatures)
			: this(fileName, null, documentFeatures)
		{
		}

		public PdfFixedDocument(string fileName, string password)
			: this(fileName, password, null)
		{
		}

		public PdfFixedDocument(string fileName, string password, PdfDocumentFeatures documentFeatures)
		{
			// The file is opened read-only with read sharing and released when the constructor
			// returns; Save(string) later reopens the path by name.
			using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				pdfFile = new PdfFile(fileStream, password, documentFeatures);
				// features is assigned before InitDocument because InitDocument reads it to choose
				// what to load and how the incremental start is set.
				features = documentFeatures;
				InitDocument(pdfFile);
				fileStream.Close();
			}
		}

		public PdfFixedDocument(Stream stream)
			: this(stream, null, null)
		{
		}

		public PdfFixedDocument(Stream stream, PdfDocumentFeatures documentFeatures)
			: this(stream, null, documentFeatures)
		{
		}

		public PdfFixedDocument(Stream stream, string password)
			: this(stream, password, null)
		{
		}

		public PdfFixedDocument(Stream stream, string password, PdfDocumentFeatures documentFeatures)
		{
			// The caller keeps ownership of the stream; it is not closed here.
			pdfFile = new PdfFile(stream, password, documentFeatures);
			features = documentFeatures;
			InitDocument(pdfFile);
		}

		internal PdfFixedDocument(PdfFile file)
		{
			// features stays null on this path, so loading uses the defaults and saves write a
			// complete file.
			InitDocument(file);
		}

		public void AppendFile(string fileName)
		{
			using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				AppendFile(fileStream);
			}
		}

		public void InsertFile(int pageIndex, int outlineIndex, string fileName)
		{
			using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				InsertFile(pageIndex, outlineIndex, fileStream);
			}
		}

		public void AppendFile(Stream stream)
		{
			// Appending is an insert after the last page and the last top-level outline item; with
			// 10 pages and 3 items this calls InsertFile(10, 3, stream).
			InsertFile(Pages.Count, Outline.Count, stream);
		}

		public void InsertFile(int pageIndex, int outlineIndex, Stream stream)
		{
			// The source is parsed without a password.
			PdfFile sourceFile = new PdfFile(stream);
			PdfPage pdfPage = null;
			// A one-element index array is reused to pull pages out one at a time, and source page
			// i goes to pageIndex + i. Example: 3 pages inserted at 2 land at 2, 3 and 4, and host
			// pages from 2 on move up by 3.
			int[] pageIndices = new int[1];
			for (int i = 0; i < sourceFile.PageCount; i++)
			{
				pageIndices[0] = i;
				pdfPage = sourceFile.GetPages(pageIndices, true)[0];
				Pages.Insert(pageIndex + i, pdfPage);
			}
			// Outline and named destinations are taken from the source before any rewriting,
			// because both are rebased onto host page positions below.
			PdfOutlineItemCollection pdfOutlineItemCollection = sourceFile.ExtractOutlines();
			PdfNamedDestinationCollection pdfNamedDestinationCollection = sourceFile.ExtractNamedDestinations(true);
			// Page-number named destinations are shifted by pageIndex so they count host pages:
			// source page 0 inserted at 5 becomes page 5. Other destination kinds are left
			// unchanged.
			for (int j = 0; j < pdfNamedDestinationCollection.Count; j++)
			{
				PdfPageNumberDestination pdfPageNumberDestination = pdfNamedDestinationCollection[j].Destination as PdfPageNumberDestination;
				if (pdfPageNumberDestination != null)
				{
					pdfPageNumberDestination.PageNumber += pageIndex;
				}
			}
			// Links are rewritten after the pages are in place and after the shift above, since
			// they look up host pages by index and may take over the shifted named destinations.
			UpdateLinkDestinations(this, pageIndex, sourceFile.PageCount, pdfNamedDestinationCollection);
			UpdateOutlineDestinations(this, pageIndex, pdfOutlineItemCollection, pdfNamedDestinationCollection);
			// Outline items keep their source order, starting at outlineIndex.
			for (int k = 0; k < pdfOutlineItemCollection.Count; k++)
			{
				Outline.Insert(k + outlineIndex, pdfOutlineItemCollection[k]);
			}
			PdfJavaScriptBlockCollection pdfJavaScriptBlockCollection = sourceFile.ExtractJavaScriptFragments();
			int suffix = 0;
			for (int l = 0; l < pdfJavaScriptBlockCollection.Count; l++)
			{
				suffix = 0;
				// A clashing name gets a suffix, and each retry appends to the current name
				// instead of replacing the suffix: if "init" exists it becomes "init_0", then
				// "init_0_1", then "init_0_1_2" until no block has that name.
				if (JavaScriptBlocks[pdfJavaScriptBlockCollection[l].Name] != null)
				{
					pdfJavaScriptBlockCollection[l].Name = pdfJavaScriptBlockCollection[l].Name + "_" + suffix;
					while (JavaScriptBlocks[pdfJavaScriptBlockCollection[l].Name] != null)
					{
						suffix++;
						pdfJavaScriptBlockCollection[l].Name = pdfJavaScriptBlockCollection[l].Name + "_" + suffix;
					}
				}
				JavaScriptBlocks.Add(pdfJavaScriptBlockCollection[l]);
			}
			PdfDocumentFileAttachmentCollection pdfDocumentFileAttachmentCollection = sourceFile.ExtractFileAttachments();
			for (int m = 0; m < pdfDocumentFileAttachmentCollection.Count; m++)
			{
				suffix = 0;
				// Attachments use the same renaming on NameKey.Value before being added.
				if (FileAttachments[pdfDocumentFileAttachmentCollection[m].NameKey.Value] != null)
				{
					pdfDocumentFileAttachmentCollection[m].NameKey.Value = pdfDocumentFileAttachmentCollection[m].NameKey.Value + "_" + suffix;
					while (FileAttachments[pdfDocumentFileAttachmentCollection[m].NameKey.Value] != null)
					{
						suffix++;
						pdfDocumentFileAttachmentCollection[m].NameKey.Value = pdfDocumentFileAttachmentCollection[m].NameKey.Value + "_" + suffix;
					}
				}
				FileAttachments.Add(pdfDocumentFileAttachmentCollection[m]);
			}
			// Without optional content properties in this document, the source's Order tree is not
			// merged and the method ends here.
			if (optionalContentProperties == null)
			{
				return;
			}
			if (sourceFile.FileParser.OCProperties != null)
			{
				// The source Order array is read from the D dictionary of its OCProperties; a
				// missing or differently typed entry at any step skips the merge.
				PdfCosDictionary pdfCosDictionary = sourceFile.FileParser.OCProperties[PdfNames.D] as PdfCosDictionary;
				if (pdfCosDictionary != null)
				{
					PdfCosArray pdfCosArray = pdfCosDictionary[PdfNames.Order] as PdfCosArray;
					if (pdfCosArray != null)
					{
						// A temporary root collects the parsed nodes, and only its children move
						// into the host display tree, after any nodes already there.
						PdfOptionalContentDisplayTreeNode pdfOptionalContentDisplayTreeNode = new PdfOptionalContentDisplayTreeNode("dummy");
						LoadDisplayTreeNodes(pdfOptionalContentDisplayTreeNode, pdfCosArray);
						for (int n = 0; n < pdfOptionalContentDisplayTreeNode.Nodes.Count; n++)
						{
							optionalContentProperties.DisplayTree.Nodes.Add(pdfOptionalContentDisplayTreeNode.Nodes[n]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Converts an Order array into display tree nodes under parentNode. A running node
		/// remembers the last node added at this level, so a nested array becomes the children of
		/// the entry before it: [ref 10, [ref 11]] makes the node for 11 a child of the node for
		/// 10, while a nested array with nothing before it attaches to parentNode.
		/// </summary>
		private void LoadDisplayTreeNodes(PdfOptionalContentDisplayTreeNode parentNode, PdfCosArray order)
		{
			PdfOptionalContentDisplayTreeNode pdfOptionalContentDisplayTreeNode = parentNode;
			for (int i = 0; i < order.Length; i++)
			{
				PdfCosIndirectReference pdfCosIndirectReference = order[i] as PdfCosIndirectReference;
				if (pdfCosIndirectReference != null)
				{
					// References are matched against this document's groups by
					// OriginalObjectNumber; each match adds a node and becomes the running node,
					// and a reference with no match adds nothing.
					for (int j = 0; j < optionalContentProperties.Groups.Count; j++)
					{
						if (((optionalContentProperties.Groups[j].GroupDictionary as PdfCosDictionaryContainer).OriginalObjectNumber == pdfCosIndirectReference.ObjectNumber))
						{
							pdfOptionalContentDisplayTreeNode = new PdfOptionalContentDisplayTreeNode(optionalContentProperties.Groups[j]);
							parentNode.Nodes.Add(pdfOptionalContentDisplayTreeNode);
						}
					}
					continue;
				}
				PdfCosString pdfCosString = order[i] as PdfCosString;
				if (pdfCosString != null)
				{
					pdfOptionalContentDisplayTreeNode = new PdfOptionalContentDisplayTreeNode(pdfCosString.Value);
					parentNode.Nodes.Add(pdfOptionalContentDisplayTreeNode);
					continue;
				}
				PdfCosArray pdfCosArray = order[i] as PdfCosArray;
				if (pdfCosArray != null)
				{
					LoadDisplayTreeNodes(pdfOptionalContentDisplayTreeNode, pdfCosArray);
				}
			}
		}

		/// <summary>
		/// Rewrites link annotations on the inserted pages pageIndex to pageIndex + pageCount - 1.
		/// The annotation's own Destination is used when set; a GoTo action's destination is looked
		/// at only when Destination is null.
		/// </summary>
		private void UpdateLinkDestinations(PdfFixedDocument document, int pageIndex, int pageCount, PdfNamedDestinationCollection sourceDestinations)
		{
			for (int i = 0; i < pageCount; i++)
			{
				PdfAnnotationCollection annotations = Pages[i + pageIndex].Annotations;
				for (int j = 0; j < annotations.Count; j++)
				{
					PdfLinkAnnotation pdfLinkAnnotation = annotations[j] as PdfLinkAnnotation;
					if (pdfLinkAnnotation == null)
					{
						continue;
					}
					if (pdfLinkAnnotation.Destination != null)
					{
						if (pdfLinkAnnotation.Destination.Type == PdfDestinationType.NamedDestination)
						{
							// Names are looked up in the source file's collection, already shifted
							// by InsertFile; an unknown name leaves the link's named destination
							// as it was.
							PdfNamedDestination pdfNamedDestination = sourceDestinations[(pdfLinkAnnotation.Destination as PdfNamedDestination).Name];
							if (pdfNamedDestination != null)
							{
								pdfLinkAnnotation.Destination = pdfNamedDestination.Destination;
							}
							continue;
						}
						if (pdfLinkAnnotation.Destination.Type == PdfDestinationType.PageNumberDestination)
						{
							PdfPageNumberDestination pdfPageNumberDestination = pdfLinkAnnotation.Destination as PdfPageNumberDestination;
							// A page-number target becomes a direct page destination with the same
							// array entries. Example: pageIndex 4 and PageNumber 1 give host page
							// 5 when the document has more than 5 pages; otherwise the destination
							// is set to null.
							PdfCosArray pdfCosArray = new PdfCosArray();
							for (int k = 0; k < pdfPageNumberDestination.DestinationArray.Length; k++)
							{
								pdfCosArray.Add(pdfPageNumberDestination.DestinationArray[k]);
							}
							PdfPageDirectDestination pdfPageDirectDestination = null;
							if (pageIndex + pdfPageNumberDestination.PageNumber < document.Pages.Count)
							{
								pdfPageDirectDestination = new PdfPageDirectDestination(pdfCosArray);
								pdfPageDirectDestination.Page = document.Pages[pageIndex + pdfPageNumberDestination.PageNumber];
							}
							pdfLinkAnnotation.Destination = pdfPageDirectDestination;
							continue;
						}
						// Other destination types are left as they are.
						continue;
					}
					// Without a Destination, the same named and page-number rules apply to a GoTo
					// action's destination; other actions are skipped.
					PdfGoToAction pdfGoToAction = pdfLinkAnnotation.Action as PdfGoToAction;
					if (pdfGoToAction == null || pdfGoToAction.Destination == null)
					{
						continue;
					}
					if (pdfGoToAction.Destination.Type == PdfDestinationType.NamedDestination)
					{
						PdfNamedDestination pdfNamedDestination2 = sourceDestinations[(pdfGoToAction.Destination as PdfNamedDestination).Name];
						if (pdfNamedDestination2 != null)
						{
							pdfGoToAction.Destination = pdfNamedDestination2.Destination;
						}
					}
					else if (pdfGoToAction.Destination.Type == PdfDestinationType.PageNumberDestination)
					{
						PdfPageNumberDestination pdfPageNumberDestination2 = pdfGoToAction.Destination as PdfPageNumberDestination;
						PdfCosArray pdfCosArray2 = new PdfCosArray();
						for (int l = 0; l < pdfPageNumberDestination2.DestinationArray.Length; l++)
						{
							pdfCosArray2.Add(pdfPageNumberDestination2.DestinationArray[l]);
						}
						PdfPageDirectDestination pdfPageDirectDestination2 = null;
						if (pageIndex + pdfPageNumberDestination2.PageNumber < document.Pages.Count)
						{
							pdfPageDirectDestination2 = new PdfPageDirectDestination(pdfCosArray2);
							pdfPageDirectDestination2.Page = document.Pages[pageIndex + pdfPageNumberDestination2.PageNumber];
						}
						pdfGoToAction.Destination = pdfPageDirectDestination2;
					}
				}
			}
		}

		/// <summary>
		/// Applies the same rebasing to an outline tree: an item's Destination first, else its GoTo
		/// action, and then its children recursively, depth first.
		/// </summary>
		private void UpdateOutlineDestinations(PdfFixedDocument document, int pageIndex, PdfOutlineItemCollection outlineItems, PdfNamedDestinationCollection sourceDestinations)
		{
			for (int i = 0; i < outlineItems.Count; i++)
			{
				if (outlineItems[i].Destination != null)
				{
					if (outlineItems[i].Destination.Type == PdfDestinationType.NamedDestination)
					{
						PdfNamedDestination pdfNamedDestination = sourceDestinations[(outlineItems[i].Destination as PdfNamedDestination).Name];
						if (pdfNamedDestination != null)
						{
							outlineItems[i].Destination = pdfNamedDestination.Destination;
						}
					}
					else if (outlineItems[i].Destination.Type == PdfDestinationType.PageNumberDestination)
					{
						PdfPageNumberDestination pdfPageNumberDestination = outlineItems[i].Destination as PdfPageNumberDestination;
						PdfCosArray pdfCosArray = new PdfCosArray();
						for (int j = 0; j < pdfPageNumberDestination.DestinationArray.Length; j++)
						{
							pdfCosArray.Add(pdfPageNumberDestination.DestinationArray[j]);
						}
						PdfPageDirectDestination pdfPageDirectDestination = new PdfPageDirectDestination(pdfCosArray);
						// Example: pageIndex 2 and PageNumber 3 point the item at
						// document.Pages[5].
						pdfPageDirectDestination.Page = document.Pages[pageIndex + pdfPageNumberDestination.PageNumber];
						outlineItems[i].Destination = pdfPageDirectDestination;
					}
				}
				else
				{
					PdfGoToAction pdfGoToAction = outlineItems[i].Action as PdfGoToAction;
					if (pdfGoToAction != null && pdfGoToAction.Destination != null)
					{
						if (pdfGoToAction.Destination.Type == PdfDestinationType.NamedDestination)
						{
							PdfNamedDestination pdfNamedDestination2 = sourceDestinations[(pdfGoToAction.Destination as PdfNamedDestination).Name];
							if (pdfNamedDestination2 != null)
							{
								pdfGoToAction.Destination = pdfNamedDestination2.Destination;
							}
						}
						else if (pdfGoToAction.Destination.Type == PdfDestinationType.PageNumberDestination)
						{
							PdfPageNumberDestination pdfPageNumberDestination2 = pdfGoToAction.Destination as PdfPageNumberDestination;
							PdfCosArray pdfCosArray2 = new PdfCosArray();
							for (int k = 0; k < pdfPageNumberDestination2.DestinationArray.Length; k++)
							{
								pdfCosArray2.Add(pdfPageNumberDestination2.DestinationArray[k]);
							}
							PdfPageDirectDestination pdfPageDirectDestination2 = new PdfPageDirectDestination(pdfCosArray2);
							pdfPageDirectDestination2.Page = document.Pages[pageIndex + pdfPageNumberDestination2.PageNumber];
							pdfGoToAction.Destination = pdfPageDirectDestination2;
						}
					}
				}
				if (outlineItems[i].Items.Count > 0)
				{
					UpdateOutlineDestinations(document, pageIndex, outlineItems[i].Items, sourceDestinations);
				}
			}
		}

		/// <summary>
		/// A document opened with explicit features is saved by appending to an existing file:
		/// FileMode.Open requires the file to exist, and the seek to its end puts the incremental
		/// update after the original bytes. Otherwise the file is created or truncated and written
		/// through an 8 MiB buffer.
		/// </summary>
		public override void Save(string fileName, PdfSecurityHandler securityHandler, bool enableObjectCompression)
		{
			FileMode fileMode = (features != null) ? FileMode.Open : FileMode.Create;
			using (FileStream fileStream = new FileStream(fileName, fileMode, FileAccess.ReadWrite, FileShare.Read))
			{
				if (features != null)
				{
					long length = fileStream.Seek(0L, SeekOrigin.End);
					Save(fileStream, securityHandler, enableObjectCompression);
					fileStream.Flush();
					fileStream.Close();
					return;
				}
				BufferedStream bufferedStream = new BufferedStream(fileStream, 8388608);
				Save(bufferedStream, securityHandler, enableObjectCompression);
				// The buffer is flushed before the file stream so its last block reaches the file.
				bufferedStream.Flush();
				fileStream.Flush();
			}
		}

		internal PdfSaveContext SaveSerializer
		{
			get
			{
				return saveSerializer;
			}
		}

		internal Dictionary<PdfCosDictionary, PdfStructureElement> StructureElements
		{
			get
			{
				return structureElements;
			}
		}

		public PdfVersion PdfVersion
		{
			get
			{
				PdfVersion result = PdfVersion.Unknown;
				// The catalog's Version name takes precedence; when it is absent, the parser's
				// header version gets a slash prefix so both match the same cases. Example: header
				// "1.5" becomes "/1.5" and reads as Version15; any other text yields Unknown.
				string version = base.PdfFile.Catalog.GetKeyValueAsString(PdfNames.Version, "");
				if (version == "")
				{
					version = "/" + pdfFile.FileParser.Version;
				}
				switch (version)
				{
				case "/1.0":
					result = PdfVersion.Version10;
					break;
				case "/1.1":
					result = PdfVersion.Version11;
					break;
				case "/1.2":
					result = PdfVersion.Version12;
					break;
				case "/1.3":
					result = PdfVersion.Version13;
					break;
				case "/1.4":
					result = PdfVersion.Version14;
					break;
				case "/1.5":
					result = PdfVersion.Version15;
					break;
				case "/1.6":
					result = PdfVersion.Version16;
					break;
				case "/1.7":
					result = PdfVersion.Version17;
					break;
				case "/2.0":
					result = PdfVersion.Version20;
					break;
				}
				return result;
			}
			set
			{
				// Unknown is rejected; an enum value without a case falls back to "/1.4". The
				// written catalog Version then takes precedence over the header for the getter.
				if (value == PdfVersion.Unknown)
				{
					throw new ArgumentOutOfRangeException("PdfVersion", "PdfVersion cannot be set to unknown.");
				}
				string text = "/1.4";
				switch (value)
				{
				case PdfVersion.Version10:
					text = "/1.0";
					break;
				case PdfVersion.Version11:
					text = "/1.1";
					break;
				case PdfVersion.Version12:
					text = "/1.2";
					break;
				case PdfVersion.Version13:
					text = "/1.3";
					break;
				case PdfVersion.Version14:
					text = "/1.4";
					break;
				case PdfVersion.Version15:
					text = "/1.5";
					break;
				case PdfVersion.Version16:
					text = "/1.6";
					break;
				case PdfVersion.Version17:
					text = "/1.7";
					break;
				case PdfVersion.Version20:
					text = "/2.0";
					break;
				}
				base.PdfFile.Catalog[PdfNames.Version] = new PdfCosName(text);
			}
		}

		public PdfVersionExtension VersionExtension
		{
			get
			{
				return versionExtension;
			}
			set
			{
				// Assigning the same instance does nothing. A value creates Extensions if needed,
				// then either stores the extension's BatchBuildMenu dictionary under its developer
				// ID or, when an entry exists, copies just ExtensionLevel and BaseVersion into it.
				if (versionExtension != value)
				{
					versionExtension = value;
					if (versionExtension != null)
					{
						PdfCosDictionary pdfCosDictionary = base.PdfFile.Catalog[PdfNames.Extensions] as PdfCosDictionary;
						if (pdfCosDictionary == null)
						{
							pdfCosDictionary = new PdfCosDictionary();
							base.PdfFile.Catalog[PdfNames.Extensions] = pdfCosDictionary;
						}
						PdfCosDictionary pdfCosDictionary2 = pdfCosDictionary[versionExtension.ExtensionDeveloperID] as PdfCosDictionary;
						if (pdfCosDictionary2 == null)
						{
							pdfCosDictionary[versionExtension.ExtensionDeveloperID] = versionExtension.BatchBuildMenu;
						}
						else
						{
							pdfCosDictionary2[PdfNames.ExtensionLevel] = versionExtension.BatchBuildMenu[PdfNames.ExtensionLevel];
							pdfCosDictionary2[PdfNames.BaseVersion] = versionExtension.BatchBuildMenu[PdfNames.BaseVersion];
						}
					}
					else
					{
						// Clearing blanks ExtensionLevel and BaseVersion on the ADBE entry, the
						// same entry LoadVersionExtension reads, and keeps the Extensions
						// dictionary itself.
						PdfCosDictionary pdfCosDictionary3 = base.PdfFile.Catalog[PdfNames.Extensions] as PdfCosDictionary;
						if (pdfCosDictionary3 != null)
						{
							PdfCosDictionary pdfCosDictionary4 = pdfCosDictionary3[PdfNames.ADBE] as PdfCosDictionary;
							if (pdfCosDictionary4 != null)
							{
								pdfCosDictionary4[PdfNames.ExtensionLevel] = null;
								pdfCosDictionary4[PdfNames.BaseVersion] = null;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Null when the loading features disable pages.
		/// </summary>
		public PdfPageCollection Pages
		{
			get
			{
				return pages;
			}
		}

		/// <summary>
		/// Null when the loading features disable the outline.
		/// </summary>
		public PdfOutlineItemCollection Outline
		{
			get
			{
				return outline;
			}
		}

		/// <summary>
		/// Null unless both pages and form fields were enabled at load time.
		/// </summary>
		public PdfForm Form
		{
			get
			{
				return form;
			}
		}

		/// <summary>
		/// Null when named destination loading is disabled; UpdateNamedDestinations writes it back
		/// at save.
		/// </summary>
		public PdfNamedDestinationCollection NamedDestinations
		{
			get
			{
				return namedDestinations;
			}
		}

		/// <summary>
		/// Null when JavaScript block loading is disabled; InsertFile adds merged blocks here and
		/// UpdateJavaScriptBlocks writes them at save.
		/// </summary>
		public PdfJavaScriptBlockCollection JavaScriptBlocks
		{
			get
			{
				return javaScriptBlocks;
			}
		}

		/// <summary>
		/// Null when file attachment loading is disabled; written back by UpdateFileAttachments at
		/// save.
		/// </summary>
		public PdfDocumentFileAttachmentCollection FileAttachments
		{
			get
			{
				return fileAttachments;
			}
		}

		/// <summary>
		/// Setters of this kind write through at once: a value stores its COS form under the
		/// catalog key, and null removes the key.
		/// </summary>
		public PdfOutputIntentCollection OutputIntents
		{
			get
			{
				return outputIntents;
			}
			set
			{
				outputIntents = value;
				if (outputIntents != null)
				{
					pdfFile.Catalog[PdfNames.OutputIntents] = outputIntents.DisconnectSelection;
				}
				else
				{
					pdfFile.Catalog[PdfNames.OutputIntents] = null;
				}
			}
		}

		/// <summary>
		/// Always non-null after InitDocument; an empty collection makes CleanupPageLabels drop
		/// PageLabels at save.
		/// </summary>
		public PdfPageLabelingRangeCollection PageLabelingRanges
		{
			get
			{
				return pageLabelingRanges;
			}
		}

		/// <summary>
		/// Setting replaces OCProperties with SaveToolbar; the order and usage entries inside it
		/// are rebuilt at save by UpdateOptionalContent.
		/// </summary>
		public PdfOptionalContentProperties OptionalContentProperties
		{
			get
			{
				return optionalContentProperties;
			}
			set
			{
				optionalContentProperties = value;
				if (optionalContentProperties != null)
				{
					pdfFile.Catalog[PdfNames.OCProperties] = optionalContentProperties.SaveToolbar;
				}
				else
				{
					pdfFile.Catalog[PdfNames.OCProperties] = null;
				}
			}
		}

		/// <summary>
		/// At save, UpdateXmpMetadata hands DocumentInformation to this object when both are set.
		/// </summary>
		public PdfXmpMetadata XmpMetadata
		{
			get
			{
				return xmpMetadata;
			}
			set
			{
				xmpMetadata = value;
				if (xmpMetadata != null)
				{
					pdfFile.Catalog[PdfNames.Metadata] = xmpMetadata.AllocateCommand;
				}
				else
				{
					pdfFile.Catalog[PdfNames.Metadata] = null;
				}
			}
		}

		public PdfAction OpenAction
		{
			get
			{
				return openAction;
			}
			set
			{
				openAction = value;
				if (openAction != null)
				{
					base.PdfFile.Catalog[PdfNames.OpenAction] = openAction.CosAction;
				}
				else
				{
					base.PdfFile.Catalog[PdfNames.OpenAction] = null;
				}
			}
		}

		/// <summary>
		/// Each script trigger is stored in the catalog's AA dictionary under its own key through
		/// SetAdditionalAction; the field keeps the typed action for the getter.
		/// </summary>
		public PdfJavaScriptAction BeforeCloseAction
		{
			get
			{
				return beforeCloseAction;
			}
			set
			{
				beforeCloseAction = value;
				SetAdditionalAction(PdfNames.WC, beforeCloseAction);
			}
		}

		public PdfJavaScriptAction BeforeSaveAction
		{
			get
			{
				return beforeSaveAction;
			}
			set
			{
				beforeSaveAction = value;
				SetAdditionalAction(PdfNames.WS, beforeSaveAction);
			}
		}

		public PdfJavaScriptAction AfterSaveAction
		{
			get
			{
				return afterSaveAction;
			}
			set
			{
				afterSaveAction = value;
				SetAdditionalAction(PdfNames.DS, afterSaveAction);
			}
		}

		public PdfJavaScriptAction BeforePrintAction
		{
			get
			{
				return beforePrintAction;
			}
			set
			{
				beforePrintAction = value;
				SetAdditionalAction(PdfNames.WP, beforePrintAction);
			}
		}

		public PdfJavaScriptAction AfterPrintAction
		{
			get
			{
				return afterPrintAction;
			}
			set
			{
				afterPrintAction = value;
				SetAdditionalAction(PdfNames.DP, afterPrintAction);
			}
		}

		public PdfDocumentInformation DocumentInformation
		{
			get
			{
				return documentInformation;
			}
			set
			{
				// Reference comparison skips writes when the same instance is assigned. Clearing
				// also removes the catalog's Metadata entry.
				if (documentInformation != value)
				{
					documentInformation = value;
					if (documentInformation != null)
					{
						base.PdfFile.DocumentInfo = documentInformation.DisconnectSelection;
						return;
					}
					base.PdfFile.DocumentInfo = null;
					base.PdfFile.Catalog[PdfNames.Metadata] = null;
				}
			}
		}

		public PdfViewerPreferences ViewerPreferences
		{
			get
			{
				return viewerPreferences;
			}
			set
			{
				// Assigning the same instance does nothing.
				if (viewerPreferences != value)
				{
					viewerPreferences = value;
					if (viewerPreferences != null)
					{
						base.PdfFile.Catalog[PdfNames.ViewerPreferences] = viewerPreferences.CosDictionary;
					}
					else
					{
						base.PdfFile.Catalog[PdfNames.ViewerPreferences] = null;
					}
				}
			}
		}

		public PdfDisplayMode DisplayMode
		{
			get
			{
				// A missing or unrecognised PageMode reads as UseNone.
				PdfDisplayMode result = PdfDisplayMode.UseNone;
				string key = base.PdfFile.Catalog.GetKeyValueAsString(PdfNames.PageMode, "/UseNone");
				if (key == "/UseNone")
				{
					result = PdfDisplayMode.UseNone;
				}
				else if (key == "/UseOutlines")
				{
					result = PdfDisplayMode.UseOutlines;
				}
				else if (key == "/UseThumbs")
				{
					result = PdfDisplayMode.UseThumbs;
				}
				else if (key == "/FullScreen")
				{
					result = PdfDisplayMode.FullScreen;
				}
				else if (key == "/UseOC")
				{
					result = PdfDisplayMode.UseOC;
				}
				else if (key == "/UseAttachments")
				{
					result = PdfDisplayMode.UseAttachments;
				}
				return result;
			}
			set
			{
				// Writes "/" plus the enum name, so UseOutlines becomes "/UseOutlines", and only
				// when it differs from the current reading; setting UseNone on a file without
				// PageMode therefore writes nothing.
				if (DisplayMode != value)
				{
					base.PdfFile.Catalog[PdfNames.PageMode] = new PdfCosName("/" + value);
				}
			}
		}

		public PdfPageLayout PageLayout
		{
			get
			{
				// A missing or unrecognised PageLayout reads as SinglePage; the setter follows the
				// same rule as DisplayMode.
				PdfPageLayout result = PdfPageLayout.SinglePage;
				string key = base.PdfFile.Catalog.GetKeyValueAsString("/PageLayout", "/SinglePage");
				if (key == "/SinglePage")
				{
					result = PdfPageLayout.SinglePage;
				}
				else if (key == "/OneColumn")
				{
					result = PdfPageLayout.OneColumn;
				}
				else if (key == "/TwoColumnLeft")
				{
					result = PdfPageLayout.TwoColumnLeft;
				}
				else if (key == "/TwoColumnRight")
				{
					result = PdfPageLayout.TwoColumnRight;
				}
				else if (key == "/TwoPageLeft")
				{
					result = PdfPageLayout.TwoPageLeft;
				}
				else if (key == "/TwoPageRight")
				{
					result = PdfPageLayout.TwoPageRight;
				}
				return result;
			}
			set
			{
				if (PageLayout != value)
				{
					base.PdfFile.Catalog[PdfNames.PageLayout] = new PdfCosName("/" + value);
				}
			}
		}

		public PdfStructureTree StructureTree
		{
			get
			{
				return structureTree;
			}
			set
			{
				structureTree = value;
				if (structureTree != null)
				{
					base.PdfFile.Catalog[PdfNames.StructTreeRoot] = structureTree.NavigateMemory;
					// The tree also receives a back-reference to this document through
					// InsertGroup.
					structureTree.InsertGroup = this;
				}
				else
				{
					base.PdfFile.Catalog[PdfNames.StructTreeRoot] = null;
				}
			}
		}

		public PdfMarkInformation MarkInformation
		{
			get
			{
				return markInformation;
			}
			set
			{
				markInformation = value;
				if (markInformation != null)
				{
					base.PdfFile.Catalog[PdfNames.MarkInfo] = markInformation.CosDictionary;
				}
				else
				{
					base.PdfFile.Catalog[PdfNames.MarkInfo] = null;
				}
			}
		}

		/// <summary>
		/// Stores or removes one entry of the catalog's AA dictionary, creating AA when needed.
		/// Removing the last entry drops AA: clearing BeforePrintAction when only WP is present
		/// removes the whole dictionary.
		/// </summary>
		private void SetAdditionalAction(PdfCosName actionName, PdfAction action)
		{
			if (action != null)
			{
				PdfCosDictionary pdfCosDictionary = base.PdfFile.Catalog[PdfNames.AA] as PdfCosDictionary;
				if (pdfCosDictionary == null)
				{
					pdfCosDictionary = new PdfCosDictionary();
					base.PdfFile.Catalog[PdfNames.AA] = pdfCosDictionary;
				}
				pdfCosDictionary[actionName] = action.CosAction;
				return;
			}
			PdfCosDictionary pdfCosDictionary2 = base.PdfFile.Catalog[PdfNames.AA] as PdfCosDictionary;
			if (pdfCosDictionary2 != null)
			{
				pdfCosDictionary2[actionName] = null;
				if (pdfCosDictionary2.Count == 0)
				{
					base.PdfFile.Catalog[PdfNames.AA] = null;
				}
			}
		}

		/// <summary>
		/// Save and EndSave call this after the catalog updates and before signatures are prepared;
		/// nothing happens when pages were not loaded.
		/// </summary>
		internal void DetachPagesFromDocument()
		{
			if (pages != null)
			{
				for (int i = 0; i < Pages.Count; i++)
				{
					Pages[i].DetachFromDocument();
				}
			}
		}

		/// <summary>
		/// Merges each top-level field's DR resources into the form's DR and detaches the field
		/// from its parent. The IsModified flag is saved and restored around the Parent write
		/// so that clearing Parent does not change it.
		/// </summary>
		private void PrepareFormFields()
		{
			if (Form == null)
			{
				return;
			}
			// The form's DR is the starting point and each top-level field's DR is folded into it
			// by MergeResources; the result is written back to the form even when no field had
			// one.
			PdfCosDictionary pdfCosDictionary = Form.CosDictionary[PdfNames.DR] as PdfCosDictionary;
			if (Form != null)
			{
				PdfCosArray pdfCosArray = Form.CosDictionary[PdfNames.Fields] as PdfCosArray;
				if (pdfCosArray != null)
				{
					for (int i = 0; i < pdfCosArray.Length; i++)
					{
						PdfCosDictionary pdfCosDictionary2 = pdfCosArray[i] as PdfCosDictionary;
						if (pdfCosDictionary2 == null)
						{
							continue;
						}
						bool searchDeployment = pdfCosDictionary2.IsModified;
						pdfCosDictionary2[PdfNames.Parent] = null;
						pdfCosDictionary2.IsModified = searchDeployment;
						PdfCosDictionary pdfCosDictionary3 = pdfCosDictionary2[PdfNames.DR] as PdfCosDictionary;
						if (pdfCosDictionary3 != null)
						{
							pdfCosDictionary = PdfPageHelper.MergeResources(pdfCosDictionary, pdfCosDictionary3);
						}
					}
				}
				Form.CosDictionary[PdfNames.DR] = pdfCosDictionary;
			}
		}

		private void UpdateJavaScriptBlocks()
		{
			// A missing or empty collection leaves the catalog's Names entry untouched, so script
			// name trees stay as loaded.
			if (javaScriptBlocks == null || javaScriptBlocks.Count <= 0)
			{
				return;
			}
			// Names and its JavaScript node are created when missing, and the node's Names array
			// is replaced by the collection's DisconnectSelection after UpdateActivator runs.
			PdfCosDictionary pdfCosDictionary = pdfFile.Catalog[PdfNames.Names] as PdfCosDictionary;
			if (pdfCosDictionary == null)
			{
				pdfCosDictionary = new PdfCosDictionary();
				pdfFile.Catalog[PdfNames.Names] = pdfCosDictionary;
			}
			PdfCosDictionary pdfCosDictionary2 = pdfCosDictionary[PdfNames.JavaScript] as PdfCosDictionary;
			if (pdfCosDictionary2 == null)
			{
				pdfCosDictionary2 = new PdfCosDictionaryContainer();
				pdfCosDictionary[PdfNames.JavaScript] = pdfCosDictionary2;
			}
			javaScriptBlocks.UpdateActivator();
			pdfCosDictionary2[PdfNames.Names] = javaScriptBlocks.DisconnectSelection;
		}

		private void UpdateNamedDestinations()
		{
			if (namedDestinations == null || namedDestinations.Count <= 0)
			{
				return;
			}
			PdfCosDictionary pdfCosDictionary = pdfFile.Catalog[PdfNames.Names] as PdfCosDictionary;
			if (pdfCosDictionary == null)
			{
				pdfCosDictionary = new PdfCosDictionary();
				pdfFile.Catalog[PdfNames.Names] = pdfCosDictionary;
			}
			// Same lazy creation as for scripts, under the Dests key.
			PdfCosDictionary pdfCosDictionary2 = pdfCosDictionary[PdfNames.Dests] as PdfCosDictionary;
			if (pdfCosDictionary2 == null)
			{
				pdfCosDictionary2 = new PdfCosDictionaryContainer();
				pdfCosDictionary[PdfNames.Dests] = pdfCosDictionary2;
			}
			namedDestinations.DisposeSymbol();
			pdfCosDictionary2[PdfNames.Names] = namedDestinations.BatchBuildMenu;
			// Kids is removed so the Dests node holds only the flat Names array built from the
			// collection.
			pdfCosDictionary2[PdfNames.Kids] = null;
		}

		protected override void UpdateFileAttachments()
		{
			if (fileAttachments == null || fileAttachments.Count <= 0)
			{
				return;
			}
			PdfCosDictionary pdfCosDictionary = base.PdfFile.Catalog[PdfNames.Names] as PdfCosDictionary;
			if (pdfCosDictionary == null)
			{
				pdfCosDictionary = new PdfCosDictionary();
				base.PdfFile.Catalog[PdfNames.Names] = pdfCosDictionary;
			}
			PdfCosDictionary pdfCosDictionary2 = pdfCosDictionary[PdfNames.EmbeddedFiles] as PdfCosDictionary;
			if (pdfCosDictionary2 == null)
			{
				pdfCosDictionary2 = new PdfCosDictionaryContainer();
				pdfCosDictionary[PdfNames.EmbeddedFiles] = pdfCosDictionary2;
			}
			// Any Kids entry already on the EmbeddedFiles node is left in place; only Names is
			// replaced.
			fileAttachments.PrepareKeys();
			pdfCosDictionary2[PdfNames.Names] = fileAttachments.BatchBuildMenu;
		}

		/// <summary>
		/// Only the outline root created by this class carries the marker key; it is removed before
		/// saving, and the whole root is dropped when no items were added, so no empty outline is
		/// written. The IsModified flag is restored afterwards.
		/// </summary>
		private void CleanupOutlines()
		{
			// Outlines read from a loaded file carry no marker, since LoadOutline adds it only to
			// a root it creates, so they return here unchanged.
			if (!(pdfFile.Catalog[PdfNames.Outlines] is PdfCosDictionary pdfCosDictionary) || pdfCosDictionary["/Source:MIVOZA.Pdf"] == null)
			{
				return;
			}
			bool searchDeployment = pdfFile.Catalog.IsModified;
			if (Outline.Count == 0)
			{
				pdfFile.Catalog[PdfNames.Outlines] = null;
			}
			pdfCosDictionary["/Source:MIVOZA.Pdf"] = null;
			pdfFile.Catalog.IsModified = searchDeployment;
		}

		/// <summary>
		/// An empty labeling collection removes PageLabels; the IsModified flag is restored
		/// afterwards.
		/// </summary>
		private void CleanupPageLabels()
		{
			// InitDocument always creates pageLabelingRanges, so no null check is needed.
			if (pageLabelingRanges.Count == 0)
			{
				bool searchDeployment = pdfFile.Catalog.IsModified;
				base.PdfFile.Catalog[PdfNames.PageLabels] = null;
				pdfFile.Catalog.IsModified = searchDeployment;
			}
		}

		private void UpdateXmpMetadata()
		{
			// In EndSave this runs after the formatter's first NavigateMemory call and before
			// signatures are prepared.
			if (xmpMetadata != null && documentInformation != null)
			{
				xmpMetadata.Uncheck(documentInformation);
			}
		}

		private void UpdateOptionalContent()
		{
			// The catalog flag is captured so removing OCProperties below is not counted as an
			// edit.
			bool searchDeployment = pdfFile.Catalog.IsModified;
			if (optionalContentProperties != null && optionalContentProperties.Groups.Count > 0)
			{
				PdfCosArray pdfCosArray = new PdfCosArray();
				PdfCosArray pdfCosArray2 = new PdfCosArray();
				PdfCosArray pdfCosArray3 = new PdfCosArray();
				// Each group is sorted by state: On into NavigateMemory, Off into InsertGroup, any
				// other default state into neither; Locked groups also go to AllocateCommand, and
				// non-zero view, print and export states add the group dictionary to three
				// separate arrays.
				for (int i = 0; i < optionalContentProperties.Groups.Count; i++)
				{
					if (optionalContentProperties.Groups[i].DefaultState == PdfOptionalContentGroupDefaultState.On)
					{
						optionalContentProperties.NavigateMemory.Add(optionalContentProperties.Groups[i]);
					}
					else if (optionalContentProperties.Groups[i].DefaultState == PdfOptionalContentGroupDefaultState.Off)
					{
						optionalContentProperties.InsertGroup.Add(optionalContentProperties.Groups[i]);
					}
					if (optionalContentProperties.Groups[i].Locked)
					{
						optionalContentProperties.AllocateCommand.Add(optionalContentProperties.Groups[i]);
					}
					if (optionalContentProperties.Groups[i].VisibilityState != 0)
					{
						pdfCosArray.Add(optionalContentProperties.Groups[i].GroupDictionary);
					}
					if (optionalContentProperties.Groups[i].PrintState != 0)
					{
						pdfCosArray2.Add(optionalContentProperties.Groups[i].GroupDictionary);
					}
					if (optionalContentProperties.Groups[i].ExportState != 0)
					{
						pdfCosArray3.Add(optionalContentProperties.Groups[i].GroupDictionary);
					}
				}
				PdfCosDictionary pdfCosDictionary = optionalContentProperties.SaveToolbar[PdfNames.D] as PdfCosDictionary;
				// Order is rebuilt from the display tree on every save, so display tree edits,
				// including InsertFile merges, reach the file.
				pdfCosDictionary[PdfNames.Order] = optionalContentProperties.DisplayTree.Nodes.ToggleToolbox();
				PdfCosArray pdfCosArray4 = null;
				// AS is created only when at least one usage array has entries, and its entries
				// appear in the order View, Print, Export. Example: one group with only a non-zero
				// PrintState gives AS a single Print entry whose OCGs lists that group.
				if (pdfCosArray.Length > 0 || pdfCosArray2.Length > 0 || pdfCosArray3.Length > 0)
				{
					pdfCosArray4 = new PdfCosArray();
					pdfCosDictionary[PdfNames.AS] = pdfCosArray4;
				}
				if (pdfCosArray.Length > 0)
				{
					PdfCosArray pdfCosArray5 = new PdfCosArray();
					pdfCosArray5.Add(PdfNames.View);
					PdfCosDictionary pdfCosDictionary2 = new PdfCosDictionary();
					pdfCosDictionary2[PdfNames.Event] = PdfNames.View;
					pdfCosDictionary2[PdfNames.OCGs] = pdfCosArray;
					pdfCosDictionary2[PdfNames.Category] = pdfCosArray5;
					pdfCosArray4.Add(pdfCosDictionary2);
				}
				if (pdfCosArray2.Length > 0)
				{
					PdfCosArray pdfCosArray6 = new PdfCosArray();
					pdfCosArray6.Add(PdfNames.Print);
					PdfCosDictionary pdfCosDictionary3 = new PdfCosDictionary();
					pdfCosDictionary3[PdfNames.Event] = PdfNames.Print;
					pdfCosDictionary3[PdfNames.OCGs] = pdfCosArray2;
					pdfCosDictionary3[PdfNames.Category] = pdfCosArray6;
					pdfCosArray4.Add(pdfCosDictionary3);
				}
				if (pdfCosArray3.Length > 0)
				{
					PdfCosArray pdfCosArray7 = new PdfCosArray();
					pdfCosArray7.Add(PdfNames.Export);
					PdfCosDictionary pdfCosDictionary4 = new PdfCosDictionary();
					pdfCosDictionary4[PdfNames.Event] = PdfNames.Export;
					pdfCosDictionary4[PdfNames.OCGs] = pdfCosArray3;
					pdfCosDictionary4[PdfNames.Category] = pdfCosArray7;
					pdfCosArray4.Add(pdfCosDictionary4);
				}
				return;
			}
			// With no properties or no groups, OCProperties is removed and the catalog's modified
			// flag restored.
			pdfFile.Catalog[PdfNames.OCProperties] = null;
			pdfFile.Catalog.IsModified = searchDeployment;
		}

		/// <summary>
		/// Preparation runs in a fixed order: structure tree, form fields, outline and label
		/// cleanup, name trees, optional content, XMP, page detaching and signature preparation,
		/// then the file body. WriteSignatures comes last because it needs the finished output to
		/// compute byte ranges.
		/// </summary>
		public override void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
		{
			if (structureTree != null)
			{
				structureTree.HideOptions();
			}
			PrepareFormFields();
			CleanupOutlines();
			CleanupPageLabels();
			UpdateJavaScriptBlocks();
			UpdateNamedDestinations();
			UpdateFileAttachments();
			UpdateOptionalContent();
			UpdateXmpMetadata();
			DetachPagesFromDocument();
			PrepareSignatures();
			if (securityHandler != null)
			{
				// The handler receives the document ID before EnableFunction, the same order
				// BeginSave uses.
				securityHandler.DocumentID = id;
				securityHandler.EnableFunction();
			}
			// Without explicit features a complete file is written; otherwise an incremental
			// update using incrementalUpdateStart.
			if (features == null)
			{
				pdfFile.Save(stream, id, securityHandler, enableObjectCompression);
			}
			else
			{
				pdfFile.SaveIncremental(stream, id, securityHandler, incrementalUpdateStart);
			}
			WriteSignatures(stream);
		}

		public void BeginSave(Stream stream)
		{
			// Starts a two-phase save without encryption; EndSave must be called to finish it.
			BeginSave(stream, (PdfSecurityHandler)null);
		}

		public void BeginSave(Stream stream, PdfSecurityHandler securityHandler)
		{
			if (securityHandler != null)
			{
				securityHandler.DocumentID = id;
				securityHandler.EnableFunction();
			}
			// saveSerializer holds the output and state until EndSave.
			saveSerializer = pdfFile.SearchView(stream, securityHandler, incrementalUpdateStart);
		}

		public void BeginSave(Stream stream, PdfStandardFormatter standardFormatter)
		{
			// This overload uses no security handler; the formatter is stored for EndSave's hooks.
			saveSerializer = pdfFile.SearchView(stream, null, incrementalUpdateStart);
			saveSerializer.StandardFormatter = standardFormatter;
		}

		/// <summary>
		/// Runs the same preparation as Save(Stream) against the serializer from BeginSave, with
		/// formatter hooks around the XMP and signature steps.
		/// </summary>
		public void EndSave()
		{
			if (structureTree != null)
			{
				structureTree.HideOptions();
			}
			PrepareFormFields();
			CleanupOutlines();
			CleanupPageLabels();
			UpdateJavaScriptBlocks();
			UpdateNamedDestinations();
			UpdateFileAttachments();
			UpdateOptionalContent();
			if (saveSerializer.StandardFormatter != null)
			{
				// The formatter runs once before the XMP update so its changes are part of what
				// UpdateXmpMetadata sees.
				saveSerializer.StandardFormatter.NavigateMemory(this);
			}
			UpdateXmpMetadata();
			DetachPagesFromDocument();
			PrepareSignatures();
			if (saveSerializer.StandardFormatter != null)
			{
				// After signatures are prepared, the formatter runs JoinProcess and then
				// NavigateMemory a second time.
				saveSerializer.StandardFormatter.JoinProcess(this, true);
				saveSerializer.StandardFormatter.NavigateMemory(this);
			}
			pdfFile.SearchSymbol(saveSerializer, id);
			// Output is flushed before the signature pass reads its position and seeks back into
			// it.
			saveSerializer.Output.Flush();
			WriteSignatures(saveSerializer.Output);
		}

		public int GetCosObjectCount()
		{
			// Returns 0 when there was no parser to build the object snapshot from.
			int result = 0;
			if (cosObjects != null)
			{
				result = cosObjects.Length;
			}
			return result;
		}

		public PdfCosObject GetCosObjectByNumber(uint objectNumber, bool loadStreamContent = true)
		{
			PdfCosObject pdfCosObject = null;
			// The ulong comparison checks the full uint range before the int cast. Example: with
			// 50 cached slots, numbers 0 to 49 are served and 50 or above returns null without
			// asking the file.
			if (cosObjects != null && (ulong)objectNumber < (ulong)cosObjects.Length)
			{
				pdfCosObject = cosObjects[(int)objectNumber];
				PdfCosStream pdfCosStream = pdfCosObject as PdfCosStream;
				// A cached object is reused unless its slot is empty or it is a stream with
				// unloaded data and content was requested; an object fetched from the file is
				// returned without being stored into cosObjects.
				bool reloadStream = pdfCosStream != null && pdfCosStream.DataNotLoaded && loadStreamContent;
				if (pdfCosObject == null || reloadStream)
				{
					pdfCosObject = pdfFile.GetCosObjectByNumber(objectNumber, loadStreamContent);
				}
			}
			return pdfCosObject;
		}

		/// <summary>
		/// Only fields holding a PdfDigitalSignature are prepared. SigFlags is set to 3 only when
		/// the form has none, and AttachStub and ViewAssistant run only for signatures with a
		/// certificate or for document time stamps.
		/// </summary>
		private void PrepareSignatures()
		{
			if (Form == null)
			{
				return;
			}
			for (int i = 0; i < Form.Fields.Count; i++)
			{
				if (!(Form.Fields[i] is PdfSignatureField pdfSignatureField) || pdfSignatureField.Signature == null)
				{
					continue;
				}
				if (!(pdfSignatureField.Signature is PdfDigitalSignature pdfDigitalSignature))
				{
					continue;
				}
				if (Form.CosDictionary[PdfNames.SigFlags] == null)
				{
					Form.CosDictionary[PdfNames.SigFlags] = new PdfCosNumber(3.0);
				}
				if (pdfDigitalSignature.Certificate != null || pdfSignatureField.Signature is PdfDocumentTimeStamp)
				{
					pdfDigitalSignature.AttachStub();
					pdfDigitalSignature.ViewAssistant();
				}
			}
		}

		private void WriteSignatures(Stream stream)
		{
			if (Form == null)
			{
				return;
			}
			// The current position marks the end of the written output and closes the second byte
			// range.
			long position = stream.Position;
			for (int i = 0; i < Form.Fields.Count; i++)
			{
				if (!(Form.Fields[i] is PdfSignatureField pdfSignatureField) || pdfSignatureField.Signature == null)
				{
					continue;
				}
				PdfBaseDigitalSignature signature = pdfSignatureField.Signature;
				long contentsStart = signature.NavigateMemory;
				long contentsEnd = signature.InsertGroup;
				// Example: contents at 1000 to 9194 in a 12000-byte output give remainingLength
				// 2806 and the range text "[0 1000 9194 2806]".
				long remainingLength = position - contentsEnd;
				long byteRangeOffset = signature.AllocateCommand;
				if (contentsStart > 0)
				{
					string byteRange = string.Format(CultureInfo.InvariantCulture, "[0 {0} {1} {2}]", contentsStart, contentsEnd, remainingLength);
					// That 18-character text is padded with 16 spaces to 34 characters before
					// being written at byteRangeOffset.
					if (byteRange.Length < 34)
					{
						byteRange = byteRange.PadRight(34, ' ');
					}
					long seekPosition = stream.Seek(byteRangeOffset, SeekOrigin.Begin);
					byte[] bytes = PdfWinAnsiEncoding.FreePlugin.DetachDatabase(byteRange);
					stream.Write(bytes, 0, bytes.Length);
				}
				bool hasComputeHandler = pdfSignatureField.Signature is PdfCmsDigitalSignature && ((PdfCmsDigitalSignature)pdfSignatureField.Signature).OnComputeSignature != null;
				// Content is computed for signatures that are not PdfComputedDigitalSignature and
				// have a certificate with a private key or a compute handler, and for time stamps
				// and custom signatures; other fields get only the byte range.
				if ((!(signature is PdfComputedDigitalSignature) && (signature.Certificate != null && (signature.Certificate.HasPrivateKey || hasComputeHandler))) || pdfSignatureField.Signature is PdfDocumentTimeStamp || pdfSignatureField.Signature is PdfCustomDigitalSignature)
				{
					// The four values are offset/length pairs: 0 to contentsStart and contentsEnd
					// to the end of output, covering every byte outside the contents area.
					ByteRangeStream rangeStream = new ByteRangeStream(stream, new long[4]
					{
						0L,
						contentsStart,
						contentsEnd,
						remainingLength
					});
					byte[] signatureBytes = signature.BatchBuildMenu(rangeStream);
					if (signatureBytes != null)
					{
						// Shorter results are zero-padded to ContentsLength: 6000 bytes with
						// ContentsLength 8192 get 2192 zero bytes. The hex text is then written at
						// contentsStart.
						if (signatureBytes.Length < signature.ContentsLength)
						{
							byte[] paddedBytes = new byte[signature.ContentsLength];
							Array.Copy(signatureBytes, paddedBytes, signatureBytes.Length);
							signatureBytes = paddedBytes;
						}
						string signatureText = PdfTokenConverter.FormatHexString(signatureBytes);
						long contentsPosition = stream.Seek(contentsStart, SeekOrigin.Begin);
						byte[] bytes2 = PdfWinAnsiEncoding.FreePlugin.DetachDatabase(signatureText);
						stream.Write(bytes2, 0, bytes2.Length);
					}
				}
			}
		}

		public void CertifyDocument(PdfSignatureField signatureField, PdfDigitalSignatureAllowedChanges allowedChanges)
		{
			// ArgumentException is thrown when the field has no signature.
			if (signatureField.Signature == null)
			{
				throw new ArgumentException("The signature field does not include a valid signature.");
			}
			(signatureField.Signature as PdfDigitalSignature).ListDevice(allowedChanges);
			// InitDocument clears Perms on load, so the DocMDP entry written here comes from this
			// call; Perms is created when missing.
			PdfCosDictionary pdfCosDictionary = pdfFile.Catalog[PdfNames.Perms] as PdfCosDictionary;
			if (pdfCosDictionary == null)
			{
				pdfCosDictionary = new PdfCosDictionary();
				pdfFile.Catalog[PdfNames.Perms] = pdfCosDictionary;
			}
			pdfCosDictionary[PdfNames.DocMDP] = signatureField.Signature.Signature;
		}

		protected override void InitDocument(PdfFile file)
		{
			// Loading order matters: pages come before outline, form, links, named destinations
			// and optional content, which all resolve targets against the page list.
			base.InitDocument(file);
			securityHandler = file.SecurityHandler;
			structureElements = new Dictionary<PdfCosDictionary, PdfStructureElement>();
			// Null features mean a default PdfDocumentFeatures(true) for loading, while the
			// features field itself stays null.
			PdfDocumentFeatures pdfDocumentFeatures = features ?? new PdfDocumentFeatures(true);
			// Perms is removed on every load; CertifyDocument adds it back.
			file.Catalog[PdfNames.Perms] = null;
			if (pdfDocumentFeatures.EnablePages)
			{
				pages = new PdfPageCollection(this, pdfDocumentFeatures.EnablePageGraphics, pdfDocumentFeatures.EnablePageAnnotations, pdfDocumentFeatures.EnableDocumentFormFields);
			}
			LoadVersionExtension();
			if (pdfDocumentFeatures.EnableDocumentOutline)
			{
				LoadOutline();
			}
			// Form and link destinations need pages loaded as well as their own flags.
			if (pdfDocumentFeatures.EnablePages && pdfDocumentFeatures.EnableDocumentFormFields)
			{
				LoadForm(file.Catalog);
			}
			if (pdfDocumentFeatures.EnablePages && pdfDocumentFeatures.EnablePageAnnotations)
			{
				LoadLinkDestinations();
			}
			if (pdfDocumentFeatures.EnableDocumentFileAttachments)
			{
				LoadFileAttachments();
			}
			if (pdfDocumentFeatures.EnableDocumentNamedDestinations)
			{
				LoadNamedDestinations();
			}
			if (pdfDocumentFeatures.EnableDocumentJavaScriptBlocks)
			{
				LoadJavaScriptBlocks();
			}
			// Page labels, actions, output intents, optional content and document information load
			// regardless of feature flags.
			LoadPageLabelingRanges();
			LoadActions();
			LoadOutputIntents();
			LoadOptionalContent();
			LoadDocumentInformation();
			if (pdfFile.Catalog[PdfNames.DSS] is PdfCosDictionary securityStoreDictionary)
			{
				documentSecurityStore = new PdfDocumentSecurityStore(securityStoreDictionary);
			}
			// The flag is cleared after loading, so the catalog writes made while loading, such as
			// Perms, the outline root and AF, do not count as edits.
			pdfFile.Catalog.IsModified = false;
			incrementalUpdateStart = 1L;
			if (features != null)
			{
				incrementalUpdateStart = pdfFile.FileParser.XrefEntryCount;
			}
			// Without a parser cosObjects stays null and GetCosObjectCount returns 0.
			if (pdfFile.FileParser != null)
			{
				cosObjects = new PdfCosObject[pdfFile.FileParser.XrefEntries.Length];
				for (int i = 0; i < cosObjects.Length; i++)
				{
					if (pdfFile.FileParser.XrefEntries[i] != null)
					{
						cosObjects[i] = pdfFile.FileParser.XrefEntries[i].ReferencedObject;
					}
				}
			}
		}

		private void LoadVersionExtension()
		{
			// Only the ADBE extension entry is read.
			PdfCosDictionary extensions = base.PdfFile.Catalog[PdfNames.Extensions] as PdfCosDictionary;
			if (extensions != null && extensions[PdfNames.ADBE] is PdfCosDictionary extension)
			{
				versionExtension = new PdfVersionExtension(extension);
			}
		}

		private void LoadLinkDestinations()
		{
			// Each page's annotation structure is resolved before its links are read. A non-named
			// GoTo action takes precedence over the link's own direct destination; the target page
			// dictionary is located with pages.BatchBuildMenu, and -1 or an out-of-range index
			// leaves Page unset.
			for (int i = 0; i < pages.Count; i++)
			{
				pages[i].ResolveAnnotationStructure();
				PdfAnnotationCollection annotations = pages[i].Annotations;
				for (int j = 0; j < annotations.Count; j++)
				{
					if (!(annotations[j] is PdfLinkAnnotation pdfLinkAnnotation))
					{
						continue;
					}
					if (pdfLinkAnnotation.Action is PdfGoToAction pdfGoToAction && pdfGoToAction.Destination != null && pdfGoToAction.Destination.Type != PdfDestinationType.NamedDestination)
					{
						if (!(pdfGoToAction.Destination.DestinationArray[0] is PdfCosDictionary pdfCosDictionary))
						{
							continue;
						}
						int actionPageIndex = pages.BatchBuildMenu(pdfCosDictionary);
						if (actionPageIndex != -1 && actionPageIndex < pages.Count)
						{
							(pdfGoToAction.Destination as PdfPageDirectDestination).Page = pages[actionPageIndex];
						}
					}
					else if (pdfLinkAnnotation.Destination is PdfPageDirectDestination pageDestination && pageDestination.DestinationArray[0] is PdfCosDictionary pageDictionary)
					{
						int pageIndex = pages.BatchBuildMenu(pageDictionary);
						if (pageIndex != -1 && pageIndex < pages.Count)
						{
							pageDestination.Page = pages[pageIndex];
						}
					}
				}
			}
		}

		private void LoadOutline()
		{
			// The root collection has no parent item and keeps a back-reference to this document
			// through UpdateActivator.
			outline = new PdfOutlineItemCollection(null);
			outline.UpdateActivator = this;
			if (base.PdfFile.Catalog[PdfNames.Outlines] is PdfCosDictionary outlines)
			{
				PdfCosDictionary pdfCosDictionary = outlines[PdfNames.First] as PdfCosDictionary;
				Dictionary<PdfCosDictionary, PdfCosDictionary> visitedItems = new Dictionary<PdfCosDictionary, PdfCosDictionary>();
				LoadOutlineItems(pdfCosDictionary, outline, visitedItems);
				outlines.IsModified = false;
				return;
			}
			// A new root is made, flagged unmodified and marked, so CleanupOutlines can drop the
			// marker, or the whole root when it stays empty, at save.
			outlines = new PdfCosDictionaryContainer();
			outlines[PdfNames.Type] = PdfNames.Outlines;
			outlines[PdfNames.Count] = new PdfCosNumber(0.0);
			outlines["/Source:MIVOZA.Pdf"] = new PdfCosBoolean(true);
			outlines.IsModified = false;
			base.PdfFile.Catalog[PdfNames.Outlines] = outlines;
		}

		/// <summary>
		/// Loads one sibling chain through Next and recurses into each item's First child. The
		/// first item of a chain goes into visitedItems and later siblings into the local set; a
		/// Next that returns to any of them ends the chain. Example: A.Next = B and B.Next = A
		/// loads A and B, then stops.
		/// </summary>
		private void LoadOutlineItems(PdfCosDictionary item, PdfOutlineItemCollection items, Dictionary<PdfCosDictionary, PdfCosDictionary> visitedItems)
		{
			if (item != null)
			{
				if (visitedItems.ContainsKey(item))
				{
					return;
				}
				visitedItems[item] = item;
			}
			Dictionary<PdfCosDictionary, PdfCosDictionary> dictionary = new Dictionary<PdfCosDictionary, PdfCosDictionary>();
			// DisposeSymbol is true while items from the file are added and reset once the chain
			// ends through a null Next.
			items.DisposeSymbol = true;
			while (item != null)
			{
				PdfCosDictionary pdfCosDictionary = item[PdfNames.Next] as PdfCosDictionary;
				PdfOutlineItem pdfOutlineItem = new PdfOutlineItem(item);
				items.Add(pdfOutlineItem);
				if (items.ConnectRegistry != null)
				{
					items.ConnectRegistry.ItemDictionary.IsModified = false;
				}
				// Page objects are found by reference equality between the destination's page
				// dictionary and each page's ContentStreamContainer; no match leaves Page unset.
				if (pdfOutlineItem.Destination is PdfPageDirectDestination pdfPageDirectDestination)
				{
					if (pdfPageDirectDestination.DestinationArray[0] is PdfCosDictionary pdfCosDictionary2)
					{
						for (int i = 0; i < pages.Count; i++)
						{
							if (pdfCosDictionary2 == pages[i].ContentStreamContainer)
							{
								pdfPageDirectDestination.Page = pages[i];
								break;
							}
						}
					}
				}
				else if (pdfOutlineItem.Action is PdfGoToAction pdfGoToAction && pdfGoToAction.Destination is PdfPageDirectDestination pdfPageDirectDestination2 && pdfPageDirectDestination2.DestinationArray[0] is PdfCosDictionary pdfCosDictionary3)
				{
					for (int j = 0; j < pages.Count; j++)
					{
						if (pdfCosDictionary3 == pages[j].ContentStreamContainer)
						{
							pdfPageDirectDestination2.Page = pages[j];
							break;
						}
					}
				}
				LoadOutlineItems(item[PdfNames.First] as PdfCosDictionary, pdfOutlineItem.Items, visitedItems);
				item = pdfCosDictionary;
				// The modified flag is cleared after the children have loaded, so building the
				// tree does not mark items as edited.
				pdfOutlineItem.ItemDictionary.IsModified = false;
				if (item != null)
				{
					if (visitedItems.ContainsKey(item) || dictionary.ContainsKey(item))
					{
						return;
					}
					dictionary[item] = item;
				}
			}
			items.DisposeSymbol = false;
			if (item != null)
			{
				visitedItems.Remove(item);
			}
		}

		private void LoadForm(PdfCosDictionary catalog)
		{
			form = new PdfForm(this, catalog);
			// HideOptions runs on the form right after construction.
			form.HideOptions();
		}

		private void LoadActions()
		{
			// An OpenAction that is not a dictionary leaves openAction null.
			if (base.PdfFile.Catalog[PdfNames.OpenAction] is PdfCosDictionary openActionDictionary)
			{
				openAction = PdfAction.CreateAction(openActionDictionary);
			}
			if (!(base.PdfFile.Catalog[PdfNames.AA] is PdfCosDictionary pdfCosDictionary))
			{
				return;
			}
			// Each trigger is cast to PdfJavaScriptAction, so an action of another type becomes
			// null.
			if (pdfCosDictionary[PdfNames.WC] is PdfCosDictionary pdfCosDictionary2)
			{
				beforeCloseAction = PdfAction.CreateAction(pdfCosDictionary2) as PdfJavaScriptAction;
			}
			if (pdfCosDictionary[PdfNames.WS] is PdfCosDictionary pdfCosDictionary3)
			{
				beforeSaveAction = PdfAction.CreateAction(pdfCosDictionary3) as PdfJavaScriptAction;
			}
			if (pdfCosDictionary[PdfNames.DS] is PdfCosDictionary pdfCosDictionary4)
			{
				afterSaveAction = PdfAction.CreateAction(pdfCosDictionary4) as PdfJavaScriptAction;
			}
			if (pdfCosDictionary[PdfNames.WP] is PdfCosDictionary pdfCosDictionary5)
			{
				beforePrintAction = PdfAction.CreateAction(pdfCosDictionary5) as PdfJavaScriptAction;
			}
			if (pdfCosDictionary[PdfNames.DP] is PdfCosDictionary pdfCosDictionary6)
			{
				afterPrintAction = PdfAction.CreateAction(pdfCosDictionary6) as PdfJavaScriptAction;
			}
		}

		private void LoadDocumentInformation()
		{
			// Document information, viewer preferences and XMP metadata load only when present
			// with the expected COS type.
			if (base.PdfFile.DocumentInfo != null)
			{
				documentInformation = new PdfDocumentInformation(base.PdfFile.DocumentInfo);
			}
			if (base.PdfFile.Catalog[PdfNames.ViewerPreferences] is PdfCosDictionary preferencesDictionary)
			{
				viewerPreferences = new PdfViewerPreferences(preferencesDictionary);
			}
			if (base.PdfFile.Catalog[PdfNames.Metadata] is PdfCosStream metadataStream)
			{
				xmpMetadata = new PdfXmpMetadata(metadataStream);
			}
		}

		private void LoadJavaScriptBlocks()
		{
			javaScriptBlocks = new PdfJavaScriptBlockCollection(pdfFile.Catalog);
		}

		private void LoadNamedDestinations()
		{
			// Targets are mapped to pages through the parser's RemoveStub on the container's
			// StubNumber; a negative result leaves Page unset.
			namedDestinations = new PdfNamedDestinationCollection(pdfFile.Catalog, false);
			for (int i = 0; i < namedDestinations.Count; i++)
			{
				if (!(namedDestinations[i].Destination is PdfPageDirectDestination pdfPageDirectDestination))
				{
					continue;
				}
				if (pdfPageDirectDestination.DestinationArray[0] is PdfCosDictionaryContainer pdfCosDictionaryContainer)
				{
					int pageIndex = pdfFile.FileParser.RemoveStub(pdfCosDictionaryContainer.StubNumber);
					if (pageIndex >= 0)
					{
						pdfPageDirectDestination.Page = pages[pageIndex];
					}
				}
			}
		}

		private void LoadFileAttachments()
		{
			// The catalog's AF entry is replaced by an empty array before the collection reads the
			// catalog.
			pdfFile.Catalog["/AF"] = new PdfCosArray();
			fileAttachments = new PdfDocumentFileAttachmentCollection(pdfFile.Catalog);
		}

		private void LoadOutputIntents()
		{
			if (base.PdfFile.Catalog[PdfNames.OutputIntents] is PdfCosArray intentsArray)
			{
				outputIntents = new PdfOutputIntentCollection(intentsArray);
			}
		}

		private void LoadOptionalContent()
		{
			// Pages' Properties resources are scanned so each page's OptionalContentGroups maps
			// resource names to loaded groups.
			if (pdfFile.Catalog[PdfNames.OCProperties] is PdfCosDictionary propertiesDictionary)
			{
				optionalContentProperties = new PdfOptionalContentProperties(propertiesDictionary);
				for (int i = 0; pages != null && i < pages.Count; i++)
				{
					if (!(pages[i].CosDictionary[PdfNames.Resources] is PdfCosDictionary pdfCosDictionary) || !(pdfCosDictionary[PdfNames.Properties] is PdfCosDictionary pageProperties))
					{
						continue;
					}
					// The page's group collection is flagged while it is filled and unflagged
					// afterwards.
					pages[i].OptionalContentGroups.BatchBuildMenu = true;
					foreach (string item in pageProperties.Keys)
					{
						// Only dictionaries typed /OCG that match a known group are registered,
						// keyed by their resource name.
						if (!(pageProperties[item] is PdfCosDictionary groupDictionary) || !(groupDictionary.GetKeyValueAsString(PdfNames.Type, "") == "/OCG"))
						{
							continue;
						}
						PdfOptionalContentGroup optionalContentGroupForCosObject = optionalContentProperties.Groups.GetOptionalContentGroupForCosObject(groupDictionary);
						if (optionalContentGroupForCosObject != null)
						{
							pages[i].OptionalContentGroups.UpdateActivator(item, optionalContentGroupForCosObject);
						}
					}
					pages[i].OptionalContentGroups.BatchBuildMenu = false;
				}
			}
		}

		private void LoadPageLabelingRanges()
		{
			// Always created, even when the catalog has no page labels.
			pageLabelingRanges = new PdfPageLabelingRangeCollection(pdfFile.Catalog);
		}
	}
}
