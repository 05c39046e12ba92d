/*
 * A PDF exception that adds a read-only PDF/A error code to its message.
 */
using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Standards {
	public class PdfAException : PdfException {
		private PdfAError errorCode;

		public PdfAError ErrorCode {
			get{return this.errorCode;}
		}
		
		public PdfAException (PdfAError errorCode, string message) : base (message)
		{
			this.errorCode = errorCode;
		}
	}
}
