/*
 * Maps a standard field id to a one-letter data type code: D, N or B for the listed ids, and S for
 * every other id.
 */
using cyravik.Contract;
using cyravik.Data;
using cyravik.Data.Dal;

namespace cyravik.Services.Common
{
    internal class StandardFieldsHelper
    {
        internal static string GetDataTypeForStandardField(int standardFieldId)
        {
            switch (standardFieldId)
            {
                //Dates
                case -305:
                case -237:
                case -217:
                case -216:
                case -210:
                case -114:
                case -105:
                case -103:
                    return "D";

                //Integers
                case -308:
                case -306:
                case -204:
                case -202:
                case -201:
                case -200:
                case -109:
                case -108:
                case -100:
                    return "N";

                //Booleans
                case -107:
                    return "B";

                //Strings
                default:
                    return "S";
            }
        }
    }
}
