using System;
using System.Globalization;
using System.Linq;


namespace cyravik.Admin.Helpers
{
    public static class ResourceHelper {
        /// <summary>
        /// The tag must keep one outer character at each end, so it needs at least two characters.
        /// "[ll:x::KEY::A,,B]" looks up KEY with the arguments "A" and "B".
        /// </summary>
        private static string extendedLang(string tag) {
            return extendedLang(tag, null);
        }

        private static string extendedLang(string tag, CultureInfo ci) {
            // This will remove first and last bracket [...], so that you could just pass ll:RESSOURCEID::TEXT,,AARG1::ARG2
            var tagLang = tag.Substring(1, tag.Length - 2);
            var tagLangParams = tagLang.Split(new[] { "::" }, System.StringSplitOptions.None);
            string langTag = null;
            string[] langArgs = null;
            if (tagLangParams.Length > 1) {
                langTag = tagLangParams[1];
            }
            if (tagLangParams.Length > 2) {
                var langArgsString = tagLangParams[2];
                langArgs = langArgsString.Split(new[] { ",," }, System.StringSplitOptions.None);
            }
            // Nested tags resolve in the given culture, or in English when none is given.
            return GetWebResource(langTag, ci, langArgs);
        }

        public static string GetWebResource(string tag, params string[] args) {
            return GetWebResource(tag, null, args);
        }

        public static string GetWebResource(string tag, CultureInfo ci = null, params string[] args) {
            var resource = tag;
            if (ci == null) {
                // English is used when no culture is given.
                ci = new CultureInfo("en");
            }
            // The last argument lets lookups fall back to parent cultures.
            var resourceSet = Resources.Web.ResourceManager.GetResourceSet(ci, true, true);
            if (!string.IsNullOrEmpty(tag) && (tag.IndexOf("[ll:") == 0))
            {
                // Sample: [ll:ADMIN_CTL_SERVICE_UNKNOWN!][ll:ADMIN_CTL_SERVICE_UNKNOWN!]

                // this will seperate the language tags. All subcases have to be handled as a complete ressource tag.
                string[] tagArray = tag.Split(new[] { "][ll:" }, StringSplitOptions.None);

                //  => Array(0 To 1) 
                //  {
                //    [0] "[ll:ADMIN_CTL_SERVICE_UNKNOWN!]",
                //    [1] "ADMIN_CTL_SERVICE_UNKNOWN!][ll:ADMIN_CTL_SERVICE_UNKNOWN!"
                //}

                if (tagArray.Length > 1) {
                    // We Need to extract the first tag and complete its closing bracket
                    resource = extendedLang(tagArray[0] + "]", ci);
                    // Splitting "[ll:A][ll:B][ll:C]" gives "[ll:A", "B" and "C]". Each piece gets
                    // back whatever the split removed, and the results are joined in order.
                    for (int i = 1, loopTo = tagArray.Length - 2; i <= loopTo; i++) {
                        var tempLangTag = "[ll:" + tagArray[i] + "]";
                        resource += extendedLang(tempLangTag, ci);
                    }
                    resource += extendedLang("[ll:" + tagArray[tagArray.Length - 1], ci);
                }
                else {
                    resource = extendedLang(tag, ci);
                }
            }
            else {
                // The lookup ignores case. A missing key yields null.
                resource = resourceSet.GetString(tag, true);

                // The text is formatted only when it was found and arguments were given. Otherwise
                // it is returned as is.
                if (!string.IsNullOrEmpty(resource)) {
                    if ((args != null) && (args.Length > 0)) {
                        var strTemp = resource;
                        resource = string.Format(strTemp, args.ToArray());
                    }
                }
            }


            return resource;
        }
    }
}
