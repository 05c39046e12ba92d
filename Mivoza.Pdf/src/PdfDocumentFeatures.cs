/*
 * Holds a set of on/off switches, one per kind of document or page content, each exposed as a
 * read/write property over a private field with no checks or side effects. The public constructor
 * turns on only pages and leaves every other switch false. The internal constructor sets all ten
 * switches to the same value. Eight switches are public, while AllocateCommand and DetachDatabase
 * are visible only inside the assembly.
 */
namespace Mivoza.Pdf
{
	public class PdfDocumentFeatures
	{
		/// <summary>
		/// The explicit false assignments match the field defaults. Graphics, annotations, outline,
		/// form fields, script blocks, attachments and named destinations stay false because bool
		/// fields start that way.
		/// </summary>
		public PdfDocumentFeatures()
		{
			this.allocateCommand = false;
			this.detachDatabase = false;
			this.pages = true;
		}

		/// <summary>
		/// Passing true enables every switch, including the two internal ones. Passing false turns
		/// all of them off, which differs from the public constructor, where pages stays on.
		/// </summary>
		internal PdfDocumentFeatures(bool enableAll)
		{
			this.documentFileAttachments = enableAll;
			this.documentFormFields = enableAll;
			this.documentJavaScriptBlocks = enableAll;
			this.documentNamedDestinations = enableAll;
			this.documentOutline = enableAll;
			this.detachDatabase = enableAll;
			this.allocateCommand = enableAll;
			this.pageAnnotations = enableAll;
			this.pageGraphics = enableAll;
			this.pages = enableAll;
		}

		public bool EnablePages
		{
			get
			{
				return this.pages;
			}
			set
			{
				this.pages = value;
			}
		}

		public bool EnablePageGraphics
		{
			get
			{
				return this.pageGraphics;
			}
			set
			{
				this.pageGraphics = value;
			}
		}

		public bool EnablePageAnnotations
		{
			get
			{
				return this.pageAnnotations;
			}
			set
			{
				this.pageAnnotations = value;
			}
		}

		public bool EnableDocumentOutline
		{
			get
			{
				return this.documentOutline;
			}
			set
			{
				this.documentOutline = value;
			}
		}

		public bool EnableDocumentFormFields
		{
			get
			{
				return this.documentFormFields;
			}
			set
			{
				this.documentFormFields = value;
			}
		}

		public bool EnableDocumentJavaScriptBlocks
		{
			get
			{
				return this.documentJavaScriptBlocks;
			}
			set
			{
				this.documentJavaScriptBlocks = value;
			}
		}

		public bool EnableDocumentFileAttachments
		{
			get
			{
				return this.documentFileAttachments;
			}
			set
			{
				this.documentFileAttachments = value;
			}
		}

		public bool EnableDocumentNamedDestinations
		{
			get
			{
				return this.documentNamedDestinations;
			}
			set
			{
				this.documentNamedDestinations = value;
			}
		}

		internal bool AllocateCommand
		{
			get
			{
				return this.allocateCommand;
			}
			set
			{
				this.allocateCommand = value;
			}
		}

		internal bool DetachDatabase
		{
			get
			{
				return this.detachDatabase;
			}
			set
			{
				this.detachDatabase = value;
			}
		}

		private bool pages;

		private bool pageGraphics;

		private bool pageAnnotations;

		private bool documentOutline;

		private bool documentFormFields;

		private bool documentJavaScriptBlocks;

		private bool documentFileAttachments;

		private bool documentNamedDestinations;

		private bool allocateCommand;

		private bool detachDatabase;
	}
}
