using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using NHibernate;
using NHibernate.Criterion;

namespace cyravik.Services.Security
{
    /// <summary>
    /// Access rights of the active user on objects, from the access rules assigned to the user and
    /// the user's groups.
    /// </summary>
    internal class RuleBasedSecurity : BusinessBase
    {
        internal RuleBasedSecurity(BusinessContext context) : base(context)
        {
        }
    }
}
