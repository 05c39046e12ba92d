/*
 * Reads and writes per-system key/value server settings through NHibernate and keeps a cache of
 * single values in step with the database. GetServerSettings builds the criteria query that both
 * other methods use, filtering by key pattern and system reference. SetServerSetting validates the
 * caller and the key, then inserts, updates or deletes the stored row through the current Session.
 * It refreshes the cache entry only if one is already present. GetCachedServerSetting is static:
 * it answers from the cache when it can, and otherwise runs its own unit of work to load the value
 * and cache it.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using NHibernate;
using NHibernate.Criterion;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;

namespace cyravik.Services.Configuration
{
    /// <summary>
    /// Instance methods use the Session and ActiveUserSession members that this class uses without
    /// declaring them, so they act for the session held in the BusinessContext passed to the
    /// constructor.
    /// </summary>
    class BusinessServerSettings : BusinessBase
    {
        internal BusinessServerSettings(BusinessContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Gets the server settings.
        /// </summary>
        /// <param name="settingKeyFilter">The desired settings key.</param>
        /// <returns>server settings for the desired setting key</returns>
        internal IList<Serversettings> GetServerSettings(string settingKeyFilter, int systemReference = 0)
        {
            // Both restrictions added below are combined with AND on this single criteria query.
            var crit = Session.CreateCriteria<Serversettings>();

            // Passing 0 always resolves to the active session's system, so 0 works as "not given"
            // and never selects a system whose reference is 0.
            if (systemReference == 0)
                systemReference = this.ActiveUserSession.Systemreference;


            // A null or empty filter adds no key restriction, so every setting of the system is
            // returned.
            if (!string.IsNullOrEmpty(settingKeyFilter))
            {
                // Asterisks become SQL LIKE wildcards and case is ignored, e.g. "Mail*" becomes
                // "Mail%" and matches both "mailhost" and "MAILPORT"; a filter without wildcards
                // works as a case-insensitive exact match.
                crit.Add(Restrictions.InsensitiveLike(ReflectedProperty<Serversettings>.GetFieldName(x => x.Settingkey), settingKeyFilter.Replace("*", "%")));
            }

            crit.Add(Restrictions.Eq(ReflectedProperty<Serversettings>.GetFieldName(x => x.Systemreference), systemReference));

            // The list is empty when nothing matches, and callers that expect a single setting
            // test for Count == 1.
            return crit.List<Serversettings>();
        }

        /// <summary>
        /// Sets server settings.
        /// </summary>
        /// <param name="setting">The desired server setting.</param>
        internal void SetServerSetting(Serversettings setting)
        {
            // A null setting is ignored without any error.
            if (setting == null)
                return;

            // Each check below throws InsufficientAccessRightsException with a localized message,
            // and they run in a fixed order, so the first rule that fails decides which message
            // the caller sees. Only global admins may write settings of a system other than their
            // session's.
            if (setting.Systemreference != ActiveUserSession.Systemreference && !ActiveUserSession.IsGlobalAdmin)
            {
                var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetServerSetting", "SetServerSetting_InvalidSystemReferenceException", setting.Systemreference, ActiveUserSession.Systemreference);
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, message);
            }

            if (string.IsNullOrEmpty(setting.Settingkey))
            {
                var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetServerSetting", "SetServerSetting_NoMetadataException");
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, message);
            }

            // Keys containing '*' or '%' are refused, because GetServerSettings would read them as
            // LIKE patterns and could match several rows. MaxConcurrentUsers is refused in any
            // letter case, so it cannot be changed here.
            if (setting.Settingkey.Contains("*") || setting.Settingkey.Contains("%") || setting.Settingkey.Equals("MaxConcurrentUsers", StringComparison.CurrentCultureIgnoreCase))
            {
                var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetUserSetting", "SetServerSetting_NoMetadataException_InvalidCharacters");
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, message);
            }

            // This is a case-insensitive key comparison, like the stored lookup. The text must be non-empty JSON
            // with a MasterPublicKeyPem.
            if (setting.Settingkey.Equals("CyravikSecuredContentBaseConfiguration", StringComparison.OrdinalIgnoreCase))
            {
                // Empty text would mean delete further down, so this key cannot be removed through
                // this method.
                if (string.IsNullOrEmpty(setting.Settingtext))
                {
                    var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetServerSetting", "SetServerSetting_NoMetadataException");
                    throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, message);
                }
                else
                {
                    Contract.Configuration.dvSecuredContentBaseConfiguration masterKeyConfig = null;
                    try
                    {
                        // The text is parsed with ServiceStack's JSON deserializer. A parse
                        // exception is logged with the session's system reference and replaced by
                        // the same access-rights exception.
                        masterKeyConfig = setting.Settingtext.FromJson<Contract.Configuration.dvSecuredContentBaseConfiguration>();
                    }
                    catch (Exception)
                    {
                        aku.ErrorFormat("System: {0} | Illegal CyravikSecuredContentBaseConfiguration settings found or no master public key specified!", ActiveUserSession.Systemreference);

                        var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetServerSetting", "SetServerSetting_NoMetadataException");
                        throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, message);
                    }
                    // JSON that parses but lacks MasterPublicKeyPem, or the literal null, is
                    // rejected the same way.
                    if (masterKeyConfig == null || string.IsNullOrEmpty(masterKeyConfig.MasterPublicKeyPem))
                    {
                        aku.ErrorFormat("System: {0} | Illegal CyravikSecuredContentBaseConfiguration settings found or no master public key specified!", ActiveUserSession.Systemreference);

                        var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetServerSetting", "SetServerSetting_NoMetadataException");
                        throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, message);
                    }
                }
            }

            // The existing row is looked up with the setting's own system reference, and the
            // session's system is used when that reference is 0.
            var serversettingsSetting = GetServerSettings(setting.Settingkey, setting.Systemreference);
            // Exactly one match is either updated in place or deleted when the new text is null or
            // empty, so writing empty text is how a setting is removed.
            if (serversettingsSetting.Count == 1)
            {
                if (string.IsNullOrEmpty(setting.Settingtext))
                {
                    Session.Delete(serversettingsSetting[0]);
                }
                else
                {
                    serversettingsSetting[0].Settingtext = setting.Settingtext;
                    Session.Update(serversettingsSetting[0]);
                }
            }
            else
            {
                // With zero or several matches, empty text changes nothing and leaves the cache
                // untouched. Otherwise the submitted object itself is saved as a new row.
                if (string.IsNullOrEmpty(setting.Settingtext))
                    return;
                else
                    Session.Save(setting);
            }

            // The cache is refreshed only when an entry already exists, and a missing entry is
            // filled later by GetCachedServerSetting. The submitted text is stored even after a
            // delete, so the cached value then becomes that empty or null text.
            var cacheItemName = ConstValues.CACHEITEM_SERVERSETTING_BY_SYSTEM_AND_KEY(setting.Systemreference, setting.Settingkey);

            if (CacheHelper.Exists(cacheItemName, "CACHEREGION_SERVERSETTINGS"))
            {
                CacheHelper.Set(cacheItemName, setting.Settingtext, ConstValues.SeverSettingsItemPolicy, "CACHEREGION_SERVERSETTINGS");
            }
        }

        /// <summary>
        /// Gets the server settings as a cached object.
        /// This method should be used if the serversetting itself is changed less often and read more often.
        /// </summary>
        /// <param name="activeUserSession">The active user session.</param>
        /// <param name="key">The desired settings key.</param>
        /// <returns>the serversetting as a string </returns>
        public static string GetCachedServerSetting(Data.Dal.Usersessions activeUserSession, string key)
        {
            // The value stays null when the cached object is not a string or when the database
            // lookup finds zero or several rows.
            string setting = null;
            var cacheItemName = ConstValues.CACHEITEM_SERVERSETTING_BY_SYSTEM_AND_KEY(activeUserSession.Systemreference, key);
            if (CacheHelper.Exists(cacheItemName, "CACHEREGION_SERVERSETTINGS"))
            {
                setting = CacheHelper.Get(cacheItemName, "CACHEREGION_SERVERSETTINGS") as string;
            }
            else
            {

                // On a cache miss, a new UnitOfWork and BusinessConnector are created because this
                // static method has no Session of its own. The read runs with ReadUncommitted
                // isolation.
                UnitOfWorkHelpers.Run(new UnitOfWork(), (_session) =>
                {
                    var _business = new BusinessConnector(_session, activeUserSession);

                    var serversettingsSetting = _business.ServerSettings.GetServerSettings(key, activeUserSession.Systemreference);
                    if (serversettingsSetting.Count == 1)
                    {
                        setting = serversettingsSetting[0].Settingtext;
                    }
                }, System.Data.IsolationLevel.ReadUncommitted);
                // The result is cached even when it is null, using the same item policy and region
                // that SetServerSetting checks and updates.
                CacheHelper.Set(cacheItemName, setting, ConstValues.SeverSettingsItemPolicy, "CACHEREGION_SERVERSETTINGS");
            }
            return setting;
        }
    }
}
