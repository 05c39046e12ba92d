/*
 * Holds one deleted version's row for a listing and turns its stored numeric delete reason into a
 * localized text taken from the batch delete resources.
 */
using System;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services.Helper;
using NHibernate;
using NHibernate.Linq;
using ServiceStack;
using Log = cyravik.Services.LogWrapper<cyravik.Services.ObjectFunctions.BusinessObjectDelete>;
using System.Transactions;

namespace cyravik.Services.ObjectFunctions
{
    public class VersionsDeleteListItem
    {
        public int Versionid { get; set; }
        public int Objectid { get; set; }
        public string Name { get; set; }
        public string VersionComment { get; set; }
        public DateTime? DeleteFlagSetDate { get; set; }
        public string DeleteFlagSetBy { get; set; }
        public int? DeleteReason { get; set; }

        /// <summary>
        /// Maps Invalid, Duplicate, Test and Expired to their own resource texts; a null reason,
        /// Other, and any number matching none of these cases all fall back to the Other text. For
        /// example, a DeleteReason holding (int)dvDeleteReason.Duplicate yields the Duplicate text,
        /// while an unmatched number yields Other.
        /// </summary>
        public string DeleteReasonText
        {
            get
            {
                if (!DeleteReason.HasValue) return Resources.BatchDeleteTask.DvDeleteReason_Other;
                switch (DeleteReason.Value)
                {
                    case (int)cyravik.Contract.Common.dvDeleteReason.Invalid:
                        return Resources.BatchDeleteTask.DvDeleteReason_Invalid;
                    case (int)cyravik.Contract.Common.dvDeleteReason.Duplicate:
                        return Resources.BatchDeleteTask.DvDeleteReason_Duplicate;
                    case (int)cyravik.Contract.Common.dvDeleteReason.Test:
                        return Resources.BatchDeleteTask.DvDeleteReason_Test;
                    case (int)cyravik.Contract.Common.dvDeleteReason.Expired:
                        return Resources.BatchDeleteTask.DvDeleteReason_Expired;
                    case (int)cyravik.Contract.Common.dvDeleteReason.Other:
                    default:
                        break;
                }
                return Resources.BatchDeleteTask.DvDeleteReason_Other;
            }
        }

    }
}
