/*
 * Maps a delete reason, given either as the enum or as its raw integer, to its standard text from
 * the BatchDeleteTask resources. The integer overload converts and delegates to the enum overload,
 * and any reason without a matching case gets the Other text.
 */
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
					// An integer with no matching enum case, e.g. 99, passes through the switch
					// below and gets the Other text from its final return.
					dvDeleteReason dr = (dvDeleteReason) deleteReason;
					return GetDeleteReasonStandardText(dr);
				}
				catch
				{
					return GetDeleteReasonStandardText(dvDeleteReason.Other);
				}
			}

			public static string GetDeleteReasonStandardText(dvDeleteReason deleteReason)
			{
				switch (deleteReason)
				{
					case dvDeleteReason.Other:
						return BatchDeleteTask.DvDeleteReason_Other;
					case dvDeleteReason.Invalid:
						return BatchDeleteTask.DvDeleteReason_Invalid;
					case dvDeleteReason.Duplicate:
						return BatchDeleteTask.DvDeleteReason_Duplicate;
					case dvDeleteReason.Test:
						return BatchDeleteTask.DvDeleteReason_Test;
					case dvDeleteReason.Expired:
						return BatchDeleteTask.DvDeleteReason_Expired;
					case dvDeleteReason.DataPrivacyProtection:
						return BatchDeleteTask.DvDeleteReason_DataPrivacyProtection;
				}

				return BatchDeleteTask.DvDeleteReason_Other;
			}
	}
}
