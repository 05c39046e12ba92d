/*
 * Represents one file in a portfolio, backed by a file specification whose embedded-files
 * dictionary holds an embedded file stream. Payload, MIME type and both dates live on that stream.
 * Their getters return null or DateTime.MinValue when any link in the chain is missing, and their
 * setters build the missing links first. FileName and Description go to the file specification
 * itself, and FileName is also copied into NameKey, the string the item collection pairs with the
 * specification. Attributes are mirrored into the specification's CI entry, while Folder is only
 * held in a field.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Portfolios
{
  public class PdfPortfolioItem
  {
    private PdfFileSpecification fileSpecification;
    /// <summary>
    /// Starts as an empty string. The item collection replaces it with the key read from the
    /// document, or fills it when it is still empty on insert.
    /// </summary>
    private PdfCosString nameKey;
    private PdfPortfolioItemAttributes attributes;
    /// <summary>
    /// Kept only in this field; nothing here writes it to any dictionary.
    /// </summary>
    private PdfPortfolioFolder folder;

    /// <summary>
    /// Builds the whole specification chain up front, so the getters find a stream, and gives both
    /// dates the same instant.
    /// </summary>
    public PdfPortfolioItem()
    {
      var embeddedFile = new PdfEmbeddedFileStream();
      var embeddedFiles = new PdfEmbeddedFileDictionary();
      embeddedFiles.EmbeddedFile = embeddedFile;
      fileSpecification = new PdfFileSpecification();
      fileSpecification.EmbeddedFiles = embeddedFiles;
      nameKey = new PdfCosString();
      var now = DateTime.Now;
      CreationDate = now;
      ModifyDate = now;
    }

    internal PdfPortfolioItem(PdfCosDictionary fileSpecificationDictionary)
    {
      nameKey = new PdfCosString();
      this.fileSpecification = new PdfFileSpecification(fileSpecificationDictionary);
      // A CI dictionary, when present, becomes the item's attributes. Otherwise Attributes stays
      // null.
      var cosDictionary = fileSpecificationDictionary[Mivoza.Pdf.Core.PdfNames.CI] as PdfCosDictionary;
      if (cosDictionary != null)
        attributes = new PdfPortfolioItemAttributes(cosDictionary);
      // These setters write through to the embedded file, so only dates the item lacks are filled
      // in and the dates stored with it are kept.
      var now = DateTime.Now;
      if (CreationDate == DateTime.MinValue)
        CreationDate = now;
      if (ModifyDate == DateTime.MinValue)
        ModifyDate = now;
    }

    /// <summary>
    /// The chained constructor dates the item, and then the Payload setter stamps both dates again
    /// with fresh DateTime.Now calls.
    /// </summary>
    internal PdfPortfolioItem(byte[] data)
      : this()
    {
      Payload = data;
    }

    internal PdfFileSpecification FileSpecification
    {
      get
      {
        return fileSpecification;
      }
      set
      {
        fileSpecification = value;
      }
    }

    internal PdfCosString NameKey
    {
      get
      {
        return nameKey;
      }
      set
      {
        nameKey = value;
      }
    }

    public byte[] Payload
    {
      get
      {
        byte[] numArray = null;
        // Returns null when the specification, its embedded files or the stream is missing.
        if (fileSpecification != null && fileSpecification.EmbeddedFiles != null && fileSpecification.EmbeddedFiles.EmbeddedFile != null)
          numArray = fileSpecification.EmbeddedFiles.EmbeddedFile.Data;
        return numArray;
      }
      set
      {
        // Null data is rejected before any missing link is created.
        if (value == null)
          throw new ArgumentNullException("Data");
        if (fileSpecification == null)
          fileSpecification = new PdfFileSpecification();
        if (fileSpecification.EmbeddedFiles == null)
          fileSpecification.EmbeddedFiles = new PdfEmbeddedFileDictionary();
        if (fileSpecification.EmbeddedFiles.EmbeddedFile == null)
          fileSpecification.EmbeddedFiles.EmbeddedFile = new PdfEmbeddedFileStream();
        fileSpecification.EmbeddedFiles.EmbeddedFile.Data = value;
        // Each assignment resets the creation date as well as the modification date, including on
        // items loaded from a document.
        fileSpecification.EmbeddedFiles.EmbeddedFile.CreationDate = DateTime.Now;
        fileSpecification.EmbeddedFiles.EmbeddedFile.ModificationDate = DateTime.Now;
      }
    }

    public string FileName
    {
      get
      {
        return fileSpecification.FileName;
      }
      set
      {
        // An unchanged name returns without writing. Otherwise the same NameKey object gets the
        // new value, so whatever holds that object sees it.
        if (!(value != FileName))
          return;
        fileSpecification.FileName = value;
        nameKey.Value = value;
      }
    }

    public string MimeType
    {
      get
      {
        string str = null;
        if (fileSpecification != null && fileSpecification.EmbeddedFiles != null && fileSpecification.EmbeddedFiles.EmbeddedFile != null)
          str = fileSpecification.EmbeddedFiles.EmbeddedFile.Subtype;
        return str;
      }
      set
      {
        if (fileSpecification == null)
          fileSpecification = new PdfFileSpecification();
        if (fileSpecification.EmbeddedFiles == null)
          fileSpecification.EmbeddedFiles = new PdfEmbeddedFileDictionary();
        if (fileSpecification.EmbeddedFiles.EmbeddedFile == null)
          fileSpecification.EmbeddedFiles.EmbeddedFile = new PdfEmbeddedFileStream();
        fileSpecification.EmbeddedFiles.EmbeddedFile.Subtype = value;
        // Changing the MIME type touches only the modification date.
        fileSpecification.EmbeddedFiles.EmbeddedFile.ModificationDate = DateTime.Now;
      }
    }

    public string Description
    {
      get
      {
        return fileSpecification.Description;
      }
      set
      {
        fileSpecification.Description = value;
        // The date is set through ModifyDate, which creates the embedded file chain if it is
        // missing.
        ModifyDate = DateTime.Now;
      }
    }

    public DateTime CreationDate
    {
      get
      {
        // DateTime.MinValue stands for no date. The document-wrapping constructor tests for it to
        // fill in missing dates.
        DateTime dateTime = DateTime.MinValue;
        if (fileSpecification != null && fileSpecification.EmbeddedFiles != null && fileSpecification.EmbeddedFiles.EmbeddedFile != null)
          dateTime = fileSpecification.EmbeddedFiles.EmbeddedFile.CreationDate;
        return dateTime;
      }
      set
      {
        if (fileSpecification == null)
          fileSpecification = new PdfFileSpecification();
        if (fileSpecification.EmbeddedFiles == null)
          fileSpecification.EmbeddedFiles = new PdfEmbeddedFileDictionary();
        if (fileSpecification.EmbeddedFiles.EmbeddedFile == null)
          fileSpecification.EmbeddedFiles.EmbeddedFile = new PdfEmbeddedFileStream();
        fileSpecification.EmbeddedFiles.EmbeddedFile.CreationDate = value;
      }
    }

    public DateTime ModifyDate
    {
      get
      {
        DateTime dateTime = DateTime.MinValue;
        if (fileSpecification != null && fileSpecification.EmbeddedFiles != null && fileSpecification.EmbeddedFiles.EmbeddedFile != null)
          dateTime = fileSpecification.EmbeddedFiles.EmbeddedFile.ModificationDate;
        return dateTime;
      }
      set
      {
        if (fileSpecification == null)
          fileSpecification = new PdfFileSpecification();
        if (fileSpecification.EmbeddedFiles == null)
          fileSpecification.EmbeddedFiles = new PdfEmbeddedFileDictionary();
        if (fileSpecification.EmbeddedFiles.EmbeddedFile == null)
          fileSpecification.EmbeddedFiles.EmbeddedFile = new PdfEmbeddedFileStream();
        fileSpecification.EmbeddedFiles.EmbeddedFile.ModificationDate = value;
      }
    }

    public PdfPortfolioItemAttributes Attributes
    {
      get
      {
        return attributes;
      }
      set
      {
        // Comparison is by reference, so assigning the same object again writes nothing.
        if (attributes == value)
          return;
        attributes = value;
        // The CI entry always mirrors the field. Assigning null writes null into CI.
        if (attributes != null)
          fileSpecification.Dictionary[Mivoza.Pdf.Core.PdfNames.CI] = attributes.Dictionary;
        else
          fileSpecification.Dictionary[Mivoza.Pdf.Core.PdfNames.CI] = null;
      }
    }

    public PdfPortfolioFolder Folder
    {
      get
      {
        return folder;
      }
      set
      {
        folder = value;
      }
    }
  }
}
