using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Portfolios;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// The collection dictionary of a portfolio (the catalog's /Collection): view mode, sort
	/// order, schema, startup document and root folder.
	/// </summary>
	internal class PdfCollectionDictionary
	{
		private PdfCosDictionary variableToken;
		private PdfPortfolioItem rootSession;
		private PdfPortfolioFolder userDataLength;

		internal PdfCollectionDictionary()
		{
			this.variableToken = new PdfCosDictionary();
			this.variableToken[PdfNames.Type] = PdfNames.Collection;
		}

		internal PdfCollectionDictionary(PdfCosDictionary collection)
		{
			this.variableToken = collection;
		}

		/// <summary>
		/// The collection dictionary.
		/// </summary>
		internal PdfCosDictionary Dictionary
		{
			get { return this.variableToken; }
		}

		/// <summary>
		/// The startup document; /D is written with its name when the portfolio is saved, and
		/// removed when none is set.
		/// </summary>
		internal PdfPortfolioItem InitialDocument
		{
			get { return this.rootSession; }
			set
			{
				this.rootSession = value;
				if (value == null)
				{
					this.variableToken[PdfNames.D] = null;
				}
			}
		}

		/// <summary>
		/// The /View entry: /D details, /T tile, /H hidden.
		/// </summary>
		internal PdfPortfolioDisplayMode View
		{
			get
			{
				switch (this.variableToken.GetKeyValueAsString("/View", "/D"))
				{
					case "/T":
						return PdfPortfolioDisplayMode.Tile;
					case "/H":
						return PdfPortfolioDisplayMode.Hidden;
					default:
						return PdfPortfolioDisplayMode.Details;
				}
			}
			set
			{
				string view = value == PdfPortfolioDisplayMode.Tile ? "/T" : value == PdfPortfolioDisplayMode.Hidden ? "/H" : "/D";
				this.variableToken[PdfNames.View] = new PdfCosName(view);
			}
		}

		/// <summary>
		/// The /Sort entry.
		/// </summary>
		internal PdfPortfolioSortInformation Sort
		{
			get
			{
				PdfCosDictionary sort = this.variableToken["/Sort"] as PdfCosDictionary;
				return sort != null ? new PdfPortfolioSortInformation(sort) : null;
			}
			set { this.variableToken["/Sort"] = value != null ? value.Dictionary : null; }
		}

		/// <summary>
		/// The /Schema entry.
		/// </summary>
		internal PdfPortfolioAttributeDefinitions Schema
		{
			get
			{
				PdfCosDictionary schema = this.variableToken["/Schema"] as PdfCosDictionary;
				return schema != null ? new PdfPortfolioAttributeDefinitions(schema) : null;
			}
			set { this.variableToken["/Schema"] = value != null ? value.Dictionary : null; }
		}

		/// <summary>
		/// The root folder (/Folders), or null when the portfolio has no folders.
		/// </summary>
		internal PdfPortfolioFolder RootFolder
		{
			get
			{
				PdfCosDictionary folders = this.variableToken["/Folders"] as PdfCosDictionary;
				if (this.userDataLength == null && folders != null)
				{
					this.userDataLength = new PdfPortfolioFolder(folders);
				}
				return this.userDataLength;
			}
		}
	}
}
