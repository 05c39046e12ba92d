using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using NHibernate;
using NHibernate.Criterion;

namespace cyravik.Services.WorkflowRuntime
{
    /// <summary>
    /// Workflows and tasks at run time: the active user's tasks, workflow counts, starting and
    /// stopping workflows.
    /// </summary>
    internal class BusinessWorkflow : BusinessBase
    {
        internal BusinessWorkflow(BusinessContext context) : base(context)
        {
        }
    }
}
