/*
 * A PDF/A exception that also carries a read-only collection of the PDF/A exceptions it groups.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Standards {
	public class PdfAAggregateException : PdfAException {
		private PdfAExceptionCollection innerExceptions;

		public PdfAExceptionCollection InnerExceptions {
			get{ return this.innerExceptions;}
		}

		internal PdfAAggregateException (PdfAError errorCode, string message, List<PdfAException> innerExceptions) : base (errorCode, message)
		{
			// ReadOnlyCollection wraps the list rather than copying it, so later changes to that
			// list show through.
			this.innerExceptions = new PdfAExceptionCollection (innerExceptions);
		}
	}
}
