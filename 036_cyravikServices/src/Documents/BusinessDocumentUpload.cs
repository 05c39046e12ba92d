using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using NHibernate;

namespace cyravik.Services.Documents
{
    /// <summary>
    /// Imports uploaded files as document versions of objects.
    /// </summary>
    internal class BusinessDocumentUpload : BusinessBase
    {
        internal BusinessDocumentUpload(BusinessContext context) : base(context)
        {
        }
    }
}
