using System;
using cyravik.Contract.Common;
using ServiceStack;
using ServiceStack.Text;

namespace cyravik.Services.Helper.SecuredContent
{
    /// <summary>
    /// Recognizes the JSON forms a secured content field value can take.
    /// </summary>
    internal static class SecuredContentHelper
    {
        /// <summary>
        /// True when the value is a stored (encrypted) secured content item.
        /// </summary>
        internal static bool IsSecuredContentItem(string value, out SecuredContentItem item)
        {
            item = null;
            if (!IsJsonObject(value)) return false;
            try
            {
                var obj = JsonObject.Parse(value);
                if (!obj.ContainsKey("V") || !obj.ContainsKey("Col") || !obj.ContainsKey("C")) return false;
                item = value.FromJson<SecuredContentItem>();
            }
            catch (Exception)
            {
                item = null;
            }
            return item != null && item.V > 0 && !string.IsNullOrEmpty(item.C);
        }

        /// <summary>
        /// True when the value is an input naming the collection to encrypt its data for.
        /// </summary>
        internal static bool IsDvSecuredContentDataItem(string value, out dvSecuredContentDataItem item)
        {
            item = null;
            if (!IsJsonObject(value)) return false;
            try
            {
                var obj = JsonObject.Parse(value);
                if (!obj.ContainsKey("CollectionName") || !obj.ContainsKey("Data")) return false;
                item = value.FromJson<dvSecuredContentDataItem>();
            }
            catch (Exception)
            {
                item = null;
            }
            return item != null && !string.IsNullOrEmpty(item.CollectionName);
        }

        private static bool IsJsonObject(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;
            string v = value.Trim();
            return v.StartsWith("{") && v.EndsWith("}");
        }
    }
}
