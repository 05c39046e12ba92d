/*
 * Holds one object marked for deletion: its id and name, when and by whom the delete flag was set,
 * a numeric delete reason with optional free text, and a level value. DeleteReasonStandardText
 * turns the numeric reason into a localized resource text.
 */
using System;

namespace cyravik.Services.ObjectFunctions
{
    public class ObjectsDeleteListItem
    {
        public int Objectid { get; set; }
        public string Name { get; set; }
        public DateTime? DeleteFlagSetDate { get; set; }
        public string DeleteFlagSetBy { get; set; }
        public int? DeleteReason { get; set; }
        public string DeleteReasonText { get; set; }
        public string DeleteReasonStandardText
        {
            get
            {
                // Codes 1 to 5 map to fixed reason texts. A missing code or any other number, such
                // as 0 or 7, falls back to the "Other" text.
                if (!DeleteReason.HasValue) return Resources.BatchDeleteTask.DvDeleteReason_Other;

                switch (DeleteReason.Value)
                {
                    case 1: return Resources.BatchDeleteTask.DvDeleteReason_Invalid;
                    case 2: return Resources.BatchDeleteTask.DvDeleteReason_Duplicate;
                    case 3: return Resources.BatchDeleteTask.DvDeleteReason_Test;
                    case 4: return Resources.BatchDeleteTask.DvDeleteReason_Expired;
                    case 5: return Resources.BatchDeleteTask.DvDeleteReason_DataPrivacyProtection;
                    default: return Resources.BatchDeleteTask.DvDeleteReason_Other;
                }

            }
        }
        public int Level { get; set; }
    }
}
