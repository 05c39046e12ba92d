/*
 * Looks up message and field texts in two embedded resource tables. Each message pairs its
 * invariant-culture text with its text in a user's UI culture. The GetMessage overloads differ in
 * where that culture comes from (the session's CurrentUICultureInfo or a culture name) and in
 * whether placeholders are filled. The field helpers fall back to the field name when no text
 * exists.
 */
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;

namespace cyravik.Services.Helper
{
    class LocalizedMessageHelper
    {
        private static ResourceManager _msgResourceManager = new ResourceManager("cyravik.Services.Resources.Messages", Assembly.GetExecutingAssembly());
        private static ResourceManager _fieldResourceManager = new ResourceManager("cyravik.Services.Resources.FieldAliases", Assembly.GetExecutingAssembly());

        /// <summary>
        /// Culture identifier 127 is the invariant culture. Every GetMessage overload reads Message
        /// in it, so that text stays the same whatever language the user has.
        /// </summary>
        private static CultureInfo _invariantCultureInfo = new CultureInfo(127);
        /// <summary>
        /// Gets the invariant culture info.
        /// </summary>
        public static CultureInfo InvariantCultureInfo
        {
            get { return LocalizedMessageHelper._invariantCultureInfo; }
        }


        public static LocalizedServerMessage GetMessage(Usersessions activeUserSession, string methodName, string resourceName)
        {
            LocalizedServerMessage ret = new LocalizedServerMessage()
            {
                Message = _msgResourceManager.GetString(resourceName, _invariantCultureInfo),
                LocalizedMessage = _msgResourceManager.GetString(resourceName, activeUserSession.CurrentUICultureInfo),
                Method = methodName
            };
            return ret;
        }

        public static LocalizedServerMessage GetMessage(string uiCulture, string methodName, string resourceName)
        {
            CultureInfo clInfo = null;
            // An empty culture name, or one .NET cannot resolve, falls back to English instead of
            // throwing.
            if(string.IsNullOrEmpty(uiCulture)) clInfo = new CultureInfo("en");
            else
            {
                try
                {
                    clInfo = new CultureInfo(uiCulture);
                }
                catch
                {
                    clInfo = new CultureInfo("en");
                }
            }
            LocalizedServerMessage ret = new LocalizedServerMessage()
            {
                Message = _msgResourceManager.GetString(resourceName, _invariantCultureInfo),
                LocalizedMessage = _msgResourceManager.GetString(resourceName, clInfo),
                Method = methodName
            };
            return ret;
        }

        public static LocalizedServerMessage GetMessage(Usersessions activeUserSession, string methodName, string resourceName, params Object[] args)
        {
            LocalizedServerMessage ret = new LocalizedServerMessage
            {
                Message = string.Format(_msgResourceManager.GetString(resourceName, _invariantCultureInfo), args),
                LocalizedMessage = string.Format(_msgResourceManager.GetString(resourceName, activeUserSession.CurrentUICultureInfo), args),
                Method = methodName
            };

            return ret;
        }

        public static string GetFixedFieldPrompt(Usersessions activeUserSession, string fieldName)
        {
            string fieldPrompt = _fieldResourceManager.GetString(fieldName, activeUserSession.CurrentUICultureInfo);
            if (string.IsNullOrEmpty(fieldPrompt))
            {
                // A missing or empty prompt returns the field name itself.
                return fieldName;
            }
            else
                return fieldPrompt;
        }

        public static string GetFixedFieldHelpText(Usersessions activeUserSession, string fieldName)
        {
            // Help text is stored under the field name plus "_Description", e.g.
            // "Title_Description" for "Title". Without such an entry, the plain field name is
            // returned rather than a description.
            string fieldDescription = _fieldResourceManager.GetString(fieldName + "_Description", activeUserSession.CurrentUICultureInfo);
            if (string.IsNullOrEmpty(fieldDescription))
            {
                return fieldName;
            }
            else
                return fieldDescription;
        }
    }
}
