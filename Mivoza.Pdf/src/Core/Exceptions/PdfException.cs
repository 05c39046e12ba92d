using System;

namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// Base exception of the PDF library.
    /// </summary>
    public class PdfException : Exception
    {
        public PdfException() { }

        public PdfException(string message) : base(message) { }

        public PdfException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// The PDF data is damaged or not PDF at all.
    /// </summary>
    public class PdfInvalidDataException : PdfException
    {
        public PdfInvalidDataException() { }

        public PdfInvalidDataException(string message) : base(message) { }

        public PdfInvalidDataException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// A page content stream cannot be parsed.
    /// </summary>
    public class PdfInvalidPageContentException : PdfException
    {
        public PdfInvalidPageContentException() { }

        public PdfInvalidPageContentException(string message) : base(message) { }

        public PdfInvalidPageContentException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// The password does not open the encrypted file.
    /// </summary>
    public class PdfInvalidPasswordException : PdfException
    {
        public PdfInvalidPasswordException() { }

        public PdfInvalidPasswordException(string message) : base(message) { }

        public PdfInvalidPasswordException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// The file's encryption cannot be handled.
    /// </summary>
    public class PdfEncryptionException : PdfException
    {
        public PdfEncryptionException() { }

        public PdfEncryptionException(string message) : base(message) { }

        public PdfEncryptionException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// The data uses a feature the library does not support.
    /// </summary>
    public class PdfUnsupportedDataException : PdfException
    {
        public PdfUnsupportedDataException() { }

        public PdfUnsupportedDataException(string message) : base(message) { }

        public PdfUnsupportedDataException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Flow content cannot be laid out as it is set up.
    /// </summary>
    public class PdfInvalidFlowLayoutException : PdfException
    {
        public PdfInvalidFlowLayoutException(string message) : base(message) { }
    }
}
