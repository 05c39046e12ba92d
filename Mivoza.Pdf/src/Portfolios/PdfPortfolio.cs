/*
 * Opens or creates a PDF Portfolio: a document whose catalog holds a collection dictionary and
 * embedded files, shown behind a single cover page. Every constructor ends in InitDocument. It
 * stamps a random 16-byte ID, sets extension level 3 on PDF 1.7, makes sure a cover page exists,
 * then reads or creates the collection and rebuilds folder links from the prefixes on embedded
 * file names. Items, folders and the startup document live in memory until Save. Save calls
 * UpdateFileAttachments, which writes the names back with their folder prefixes and sorts them
 * before the file is written.
 */
using System;
using System.Globalization;
using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.Portfolios
{
	/// <summary>
	/// The PdfPortfolio class represents a PDF Portfolio. PDF Portfolios are a way to convey collections of information in a unified manner.
	/// </summary>
	public class PdfPortfolio : PdfDocument
	{
		private PdfCollectionDictionary _collection;
		/// <summary>
		/// The pages node that holds the cover page, taken from the cover page's /Parent; CoverPage
		/// edits its /Kids array.
		/// </summary>
		private PdfCosDictionary _pagesDictionary;
		private PdfPage _coverPage;
		private PdfVersionExtension _versionExtension;
		private PdfPortfolioItemCollection _items;

		/// <summary>
		/// Constructor.
		/// </summary>
		public PdfPortfolio()
		{
			pdfFile = new PdfFile();
			InitDocument(pdfFile);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="fileName">Name of the pdf file.</param>
		public PdfPortfolio(string fileName)
		{
			// The file stays open only for this block, so the parser reads everything it needs
			// inside InitDocument.
			using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				pdfFile = new PdfFile(stream, null, null);
				InitDocument(pdfFile);
				stream.Close();
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="password">Password to use to open the document.</param>
		public PdfPortfolio(string fileName, string password)
		{
			using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				pdfFile = new PdfFile(stream, password, null);
				InitDocument(pdfFile);
				stream.Close();
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="stream">The stream containing pdf document.</param>
		public PdfPortfolio(Stream stream) : this(stream, null)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="stream">The stream containing pdf document.</param>
		/// <param name="password">Password to use to open the document.</param>
		public PdfPortfolio(Stream stream, string password)
		{
			// The caller's stream is left open; it is neither closed nor disposed here.
			pdfFile = new PdfFile(stream, password, null);
			InitDocument(pdfFile);
		}

		internal PdfPortfolio(PdfFile file)
		{
			InitDocument(file);
		}

		/// <summary>
		/// Init document.
		/// </summary>
		/// <param name="file">Base pdfFile</param>
		protected override void InitDocument(PdfFile file)
		{
			base.InitDocument(file);

			// A new ID is drawn each time a document is initialised; Save passes it to the file
			// writer.
			Random random = new Random();
			id = new byte[16];
			for (int i = 0; i < id.Length; i++)
				id[i] = (byte)random.Next(256);

			var versionExtension = new PdfVersionExtension();
			versionExtension.Level = 3;
			versionExtension.PdfVersion = PdfVersion.Version17;
			VersionExtension = versionExtension;
			file.Catalog[PdfNames.PageMode] = PdfNames.UseAttachments;
			file.Catalog[PdfNames.Perms] = null;

			// Both steps read the parser's page list and catalog, so they must run before
			// FileParser is cleared below.
			InitCoverPage();
			InitCollection();

			pdfFile.FileParser = null;
		}

		private void InitCoverPage()
		{
			var pagesDictionary = pdfFile.Catalog[PdfNames.Pages] as PdfCosDictionary;
			if (pagesDictionary == null)
			{
				pagesDictionary = new PdfCosDictionaryContainer();
				pagesDictionary[PdfNames.Type] = PdfNames.Pages;
				pdfFile.Catalog[PdfNames.Pages] = pagesDictionary;
			}

			// A missing /Count reads as 0, so an empty or absent page tree gets one blank page of
			// 612 by 792 points (8.5 by 11 inches at 72 points per inch).
			if (pagesDictionary.GetKeyValueAsInt("/Count", 0) == 0)
			{
				pagesDictionary[PdfNames.Count] = new PdfCosNumber(1);
				var kidsArray = new PdfCosArray();
				pagesDictionary[PdfNames.Kids] = kidsArray;

				var pageDict = new PdfCosDictionaryContainer();
				pageDict[PdfNames.Type] = PdfNames.Page;
				pageDict[PdfNames.MediaBox] = new PdfCosArray(new double[] { 0.0, 0.0, 612.0, 792.0 });
				pageDict[PdfNames.Resources] = new PdfCosDictionary();
				pageDict[PdfNames.Parent] = pagesDictionary;
				kidsArray.Add(pageDict);

				_coverPage = new PdfPage(pageDict, 3, true, true);
			}
			else
			{
				// An existing document keeps its first parsed page as the cover; this needs
				// FileParser to still be set.
				_coverPage = new PdfPage((pdfFile.FileParser.Pages[0] as PdfCosDictionaryContainer), 3, true, true);
			}
			_pagesDictionary = _coverPage.CosDictionary[PdfNames.Parent] as PdfCosDictionary;
		}

		private void InitCollection()
		{
			_items = new PdfPortfolioItemCollection(pdfFile.Catalog);

			var collectionDictionary = pdfFile.Catalog[PdfNames.Collection] as PdfCosDictionary;
			if (collectionDictionary != null)
			{
				_collection = new PdfCollectionDictionary(collectionDictionary);

				// /D names the startup document; an empty or missing value leaves InitialDocument
				// unset.
				var initialDocument = _collection.Dictionary.GetKeyValueAsString("/D", "");
				if (initialDocument != "")
				{
					// NamesArray alternates name and file specification, so i steps over names and
					// i / 2 is the item index; for example, i = 4 is item 2. The loop does not
					// break, so the last matching name wins.
					for (int i = 0; i < _items.NamesArray.Length; i += 2)
					{
						var documentName = _items.NamesArray[i] as PdfCosString;
						if (documentName != null && documentName.Value == initialDocument)
							_collection.InitialDocument = _items[i / 2];
					}
				}

				if (_collection.RootFolder != null)
				{
					// setup folders
					for (int i = 0; i < _items.NamesArray.Length; i += 2)
					{
						var documentName = _items.NamesArray[i] as PdfCosString;
						if (documentName != null)
						{
							var name = documentName.Value;
							int startIndex = name.IndexOf("<");
							int endIndex = name.IndexOf(">");
							// A folder prefix needs at least one character between the angle
							// brackets. For example, "<3>a.pdf" gives start 0 and end 2, and 0 < 1
							// passes, so "3" is parsed. "<>a.pdf" gives 0 < 0 and is skipped.
							if (startIndex != -1 && endIndex != -1 && startIndex < (endIndex - 1))
							{
								var str = name.Substring(startIndex + 1, endIndex - startIndex - 1);
								int index = -1;
								// A prefix that is not an integer leaves the item without a
								// folder.
								if (int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
									_items[i / 2].Folder = _collection.RootFolder.InsertGroup(index);
							}
						}
					}
				}
			}
			else
			{
				// A document without /Collection gets a new one that starts in Details view and is
				// added to the catalog.
				_collection = new PdfCollectionDictionary();
				_collection.View = PdfPortfolioDisplayMode.Details;
				pdfFile.Catalog[PdfNames.Collection] = _collection.Dictionary;
			}
		}

		#region [.public instance properties.]

		/// <summary>
		/// Gets or sets the PdfVersion of the document.
		/// </summary>
		public PdfVersion PdfVersion
		{
			get
			{
				var result = PdfVersion.Unknown;
				// /Version is read as a name string such as "/1.7"; a missing or unlisted value
				// returns Unknown.
				var version = PdfFile.Catalog.GetKeyValueAsString("/Version", "");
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
				}

				return result;
			}
			set
			{
				if (value == PdfVersion.Unknown)
					throw new ArgumentOutOfRangeException("PdfVersion", "PdfVersion cannot be set to unknown.");

				// An enum value not listed below is written as "/1.4".
				var version = "/1.4";
				switch (value)
				{
					case PdfVersion.Version10:
						version = "/1.0";
						break;
					case PdfVersion.Version11:
						version = "/1.1";
						break;
					case PdfVersion.Version12:
						version = "/1.2";
						break;
					case PdfVersion.Version13:
						version = "/1.3";
						break;
					case PdfVersion.Version14:
						version = "/1.4";
						break;
					case PdfVersion.Version15:
						version = "/1.5";
						break;
					case PdfVersion.Version16:
						version = "/1.6";
						break;
					case PdfVersion.Version17:
						version = "/1.7";
						break;
				}

				PdfFile.Catalog[PdfNames.Version] = new PdfCosName(version);
			}
		}

		/// <summary>
		/// Gets or sets the PdfVersionExtension of the document.
		/// </summary>
		public PdfVersionExtension VersionExtension
		{
			get
			{
				return _versionExtension;
			}
			set
			{
				// Assigning the same instance does nothing, so changes made to that object after
				// it was assigned are not copied into the catalog.
				if (_versionExtension != value)
				{
					_versionExtension = value;

					if (_versionExtension != null)
					{
						var extensionsDictionary = PdfFile.Catalog[PdfNames.Extensions] as PdfCosDictionary;
						if (extensionsDictionary == null)
						{
							extensionsDictionary = new PdfCosDictionary();
							PdfFile.Catalog[PdfNames.Extensions] = extensionsDictionary;
						}
						var extensionDictionary = extensionsDictionary[PdfNames.ADBE] as PdfCosDictionary;
						// A new ADBE entry takes the extension's dictionary itself. An existing
						// one keeps its other keys, and only ExtensionLevel and BaseVersion are
						// copied into it.
						if (extensionDictionary == null)
							extensionsDictionary[PdfNames.ADBE] = _versionExtension.BatchBuildMenu;
						else
						{
							extensionDictionary[PdfNames.ExtensionLevel] = _versionExtension.BatchBuildMenu[PdfNames.ExtensionLevel];
							extensionDictionary[PdfNames.BaseVersion] = _versionExtension.BatchBuildMenu[PdfNames.BaseVersion];
						}
					}
					else
					{
						// Clearing removes only the level and base version and leaves the ADBE
						// dictionary in place.
						var extensionsDictionary = PdfFile.Catalog[PdfNames.Extensions] as PdfCosDictionary;
						if (extensionsDictionary != null)
						{
							var extensionDictionary = extensionsDictionary[PdfNames.ADBE] as PdfCosDictionary;
							if (extensionDictionary != null)
							{
								extensionDictionary[PdfNames.ExtensionLevel] = null;
								extensionDictionary[PdfNames.BaseVersion] = null;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets the collection of files contained in PDF Portfolio.
		/// </summary>
		public PdfPortfolioItemCollection Items
		{
			get
			{
				return _items;
			}
		}

		#endregion

		#region [.public instance properties.]

		/// <summary>
		/// Gets or sets the cover page of the portfolio.
		/// </summary>
		public PdfPage CoverPage
		{
			get
			{
				return _coverPage;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("CoverPage cannot be null");

				// The old cover's dictionary is removed from /Kids and the new one is put first,
				// so the new page becomes the first page of the tree.
				var kidsArray = _pagesDictionary[PdfNames.Kids] as PdfCosArray;
				kidsArray.Remove(_coverPage.CosDictionary);

				_coverPage = value;
				kidsArray.Insert(0, _coverPage.CosDictionary);
				_coverPage.CosDictionary[PdfNames.Parent] = _pagesDictionary;
			}
		}

		/// <summary>
		/// Gets or sets the display mode of the portfolio.
		/// </summary>
		public PdfPortfolioDisplayMode DisplayMode
		{
			get
			{
				return _collection.View;
			}
			set
			{
				_collection.View = value;
			}
		}

		/// <summary>
		/// Gets or sets the startup document.
		/// </summary>
		public PdfPortfolioItem StartupDocument
		{
			get
			{
				return _collection.InitialDocument;
			}
			set
			{
				_collection.InitialDocument = value;
			}
		}

		/// <summary>
		/// Gets or sets sort information.
		/// </summary>
		public PdfPortfolioSortInformation SortInformation
		{
			get
			{
				return _collection.Sort;
			}
			set
			{
				_collection.Sort = value;
			}
		}

		/// <summary>
		/// Gets or sets attribute definitions.
		/// </summary>
		public PdfPortfolioAttributeDefinitions AttributeDefinitions
		{
			get
			{
				return _collection.Schema;
			}
			set
			{
				_collection.Schema = value;
			}
		}

		/// <summary>
		/// Gets the folders of the portfolio.
		/// </summary>
		public PdfPortfolioFolderCollection Folders
		{
			get
			{
				// A collection with no folders object has no folders, so the collection is empty.
				return _collection.RootFolder != null ? _collection.RootFolder.Folders : new PdfPortfolioFolderCollection(new PdfCosDictionary());
			}
		}
		#endregion

		#region [.override methods.]
		/// <summary>
		/// Updates file attachments.
		/// </summary>
		protected override void UpdateFileAttachments()
		{
			// NavigateMemory runs on the root folder with a counter starting at zero, before the
			// folder values read below are used in names.
			if (_collection.RootFolder != null)
			{
				var index = 0;
				_collection.RootFolder.NavigateMemory(ref index);
			}

			if (_items != null)
			{
				// When there are no items, nothing is written, and any existing /Names entry is
				// left as it was.
				if (_items.Count > 0)
				{
					var namesDict = PdfFile.Catalog[PdfNames.Names] as PdfCosDictionary;
					if (namesDict == null)
					{
						namesDict = new PdfCosDictionary();
						PdfFile.Catalog[PdfNames.Names] = namesDict;
					}
					var embeddedFilesDict = namesDict[PdfNames.EmbeddedFiles] as PdfCosDictionary;
					if (embeddedFilesDict == null)
					{
						embeddedFilesDict = new PdfCosDictionaryContainer();
						namesDict[PdfNames.EmbeddedFiles] = embeddedFilesDict;
					}

					for (int i = 0; i < _items.NamesArray.Length; i += 2)
					{
						var name = "";
						if (_items[i / 2].Folder != null)
							name = "<" + _items[i / 2].Folder.SaveToolbar.ToString() + ">";

						var nameString = new PdfCosString(name + _items[i / 2].FileName);
						// The item keeps the same string object that goes into the array, so its
						// key and the array entry stay equal.
						_items[i / 2].NameKey = nameString;

						_items.NamesArray[i] = nameString;

						if (_collection != null)
						{
							if (_collection.InitialDocument != null)
							{
								// The specification dictionaries are compared by reference, and /D
								// is updated to the item's new prefixed name so it still matches
								// after renaming.
								if (_items.NamesArray[i + 1] == _collection.InitialDocument.FileSpecification.Dictionary)
									_collection.Dictionary[PdfNames.D] = nameString;
							}
						}
					}

					// Sorting runs after every name is rebuilt, because the sort order depends on
					// the prefixed names.
					_items.SortItems();

					embeddedFilesDict[PdfNames.Names] = _items.NamesArray;
				}
			}
		}

		/// <summary>
		/// Saves the document into the given stream.
		/// </summary>
		/// <param name="stream">The stream to which the document should be saved.</param>
		/// <param name="securityHandler">Security handler to use when save.</param>
		/// <param name="enableObjectCompression">Indicates whether the object compression should be enabled.</param>
		public override void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
		{
			// The names array must be written into the catalog before the file is saved, or the
			// output would hold outdated names and /D.
			UpdateFileAttachments();
			pdfFile.Save(stream, id, securityHandler, enableObjectCompression);
		}

		#endregion
	}
}
