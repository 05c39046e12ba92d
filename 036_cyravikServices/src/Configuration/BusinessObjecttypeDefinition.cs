using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using NHibernate;
using NHibernate.Criterion;

namespace cyravik.Services.Configuration
{
    /// <summary>
    /// Object type definitions: the field definitions (Objecttypedefinitions) of the object types.
    /// </summary>
    internal class BusinessObjecttypeDefinition : BusinessBase
    {
        internal BusinessObjecttypeDefinition(BusinessContext context) : base(context)
        {
        }
    }
}
