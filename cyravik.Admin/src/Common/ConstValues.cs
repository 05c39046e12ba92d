/*
 * Holds shared string keys for HTTP headers and for the request item that carries the user
 * session. Each value is the same as its constant's name.
 */
namespace cyravik.Admin.Common
{
    public class ConstValues
    {
        public const string HTTPRESPONSEHEADER_DETAILS = "HTTPRESPONSEHEADER_DETAILS";
        public const string HTTPHEADER_DVINTEGRATEDUSER = "HTTPHEADER_DVINTEGRATEDUSER";

        public const string HTTPHEADER_DVIPADDRESS = "HTTPHEADER_DVIPADDRESS";

        public const string ITEM_USERSESSION = "ITEM_USERSESSION";


    }
}
