using cyravik.Contract.Common;
using cyravik.Services.Resources;

namespace cyravik.Services.Helper
{
	public static class DeleteReasonStandardTextHelper
	{
			public static string GetDeleteReasonStandardText(int deleteReason)
			{
				try
				{
					dvDeleteReason dr = (dvDeleteReason) deleteReason;
					return GetDeleteReasonStandardText(dr);
				}
				catch
				{
					return GetDeleteReasonStandardText(dvDeleteReason.dv_deletereason_Undefined);
				}
			}

			public static string GetDeleteReasonStandardText(dvDeleteReason deleteReason)
			{
				switch (deleteReason)
				{
					case dvDeleteReason.dv_deletereason_Undefined:
						return BatchDeleteTask.DvDeleteReason_Other;
					case dvDeleteReason.dv_deletereason_Invalid:
						return BatchDeleteTask.DvDeleteReason_Invalid;
					case dvDeleteReason.dv_deletereason_Duplicate:
						return BatchDeleteTask.DvDeleteReason_Duplicate;
					case dvDeleteReason.dv_deletereason_Test:
						return BatchDeleteTask.DvDeleteReason_Test;
					case dvDeleteReason.dv_deletereason_Expired:
						return BatchDeleteTask.DvDeleteReason_Expired;
					case dvDeleteReason.dv_deletereason_DataPrivacyProtection:
						return BatchDeleteTask.DvDeleteReason_DataPrivacyProtection;
				}

				return BatchDeleteTask.DvDeleteReason_Other;
			}
	}
}
