/*
 * Request and response contract for checking work day settings. The client sends a start date, a
 * span in ticks and a WorkDaySettings value, and the response returns the computed date. It is
 * POST-only under a workflowadmin route.
 */
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using cyravik.Contract.WorkflowModel;

namespace cyravik.Contract.Operations.WorkflowConfiguration
{
    /// <summary>
    /// Calculates from a start date and a time span the result date given the work day settings specified by client
    /// </summary>
    [Description("Calculates time spans for workflow engine given custom work day settings.")]
    [ServiceStack.Route("/workflowadmin_testworkdaysettings", "POST")]
    [DataContract]
    public class WorkflowAdmin_TestWorkDaySettings : IRequiresDvSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        [DataMember(Order = 10)]
        public DateTime TestStartDate { get; set; }

        /// <summary>
        /// A span in .NET ticks of 100 nanoseconds each, so one hour is 36,000,000,000.
        /// </summary>
        [DataMember(Order = 11)]
        public long TestTicks { get; set; }

        [DataMember(Order = 12)]
        public WorkDaySettings TestWorkDaySettings { get; set; }
    }

    [DataContract]
    public class WorkflowAdmin_TestWorkDaySettingsResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        /// <summary>
        /// Non-nullable, so it always serializes a date, DateTime.MinValue if never set.
        /// </summary>
        [DataMember(Order = 10)]
        public DateTime ResultDate { get; set; }
    }
}
