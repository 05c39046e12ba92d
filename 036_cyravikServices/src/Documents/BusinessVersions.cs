using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using NHibernate;
using NHibernate.Criterion;

namespace cyravik.Services.Documents
{
    /// <summary>
    /// Document versions of objects: listing, storing, delete flags, version numbers, full text
    /// and the stored files.
    /// </summary>
    internal class BusinessVersions : BusinessBase
    {
        internal BusinessVersions(BusinessContext context) : base(context)
        {
        }
    }
}
