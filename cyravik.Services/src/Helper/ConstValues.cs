/*
 * Holds the string keys, cache key builders and MemoryCache expiry policies that the services
 * share. Plain ITEM_ constants name per-request items. Each cache area pairs a CACHEREGION_ name
 * with a policy property and static methods that compose item keys with String.Format. Every
 * policy property builds a fresh CacheItemPolicy on each read and attaches a
 * CacheSignaledChangeMonitor created from a region name. A caller should read the matching policy
 * property at insert time and use the same key builder for both insert and lookup, so both sides
 * produce the same string. Because these strings are const, their values are copied into calling
 * assemblies at compile time, so changing one means rebuilding its callers.
 */
using System;
using System.Runtime.Caching;

namespace cyravik.Services.Helper
{
    public class ConstValues
    {
        public const String ITEM_USERSESSION = "ITEM_USERSESSION";
        /// <summary>
        /// The value lacks the ITEM_ prefix that the name carries, so code must look the item up
        /// through this constant rather than by retyping the name.
        /// </summary>
        public const String ITEM_DTOUSERSESSION = "DTOUSERSESSION";
        public const String ITEM_2FAVALIDATION = "ITEM_2FAVALIDATION";
        public const String ITEM_REQUESTDTO = "ITEM_REQUESTDTO";
        
        
        public const String ITEM_IMPORTUSER = "ITEM_IMPORTUSER";
        public const String ITEM_ISGLOBALADMIN = "ITEM_ISGLOBALADMIN";
        public const String ITEM_ISAPIUSER = "ITEM_ISAPIUSER";
        public const String ITEM_ISLOCALADMIN = "ITEM_ISLOCALADMIN";
        public const String ITEM_REQUESTCONTEXT = "ITEM_REQUESTCONTEXT"; // RequestContext, not to be confused with ServiceStack's IRequest
        public const String ITEM_IS_OAUTH_REQUEST = "ITEM_IS_OAUTH_REQUEST";
        public const String HTTPRESPONSEHEADER_DETAILS = "HTTPRESPONSEHEADER_DETAILS";
        /// <summary>
        /// 64 KiB (65536 = 2^16 bytes).
        /// </summary>
        public const int IOBUFFERSIZE = 65536;

        public const String CACHEREGION_CONFIGURATION = "CACHEREGION_CONFIGURATION";
        /// <summary>
        /// Each read returns a new policy whose ten-minute absolute expiry is counted from that
        /// moment, so a read at time T expires at T + 10 min. Read it when inserting rather than
        /// keeping it. Under standard MemoryCache ChangeMonitor handling, the entry also leaves the
        /// cache early once its monitor reports a change.
        /// </summary>
        public static CacheItemPolicy ConfigurationCacheItemPolicy
        {
            get
            {
                CacheItemPolicy cacheItemPolicy = new CacheItemPolicy();
                cacheItemPolicy.AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(10);
                cacheItemPolicy.ChangeMonitors.Add(new CacheSignaledChangeMonitor(CACHEREGION_CONFIGURATION));
                return cacheItemPolicy;
            }
        }

        public const String CACHEITEM_CONFIGURATION = "CACHEITEM_CONFIGURATION";
        
        public const String CACHEITEM_OBJECTTYPEDICTIONARY = "CACHEITEM_OBJECTTYPEDICTIONARY";
        public const String CACHEITEM_REGISTEREDSYSTEMDICTIONARY = "CACHEITEM_REGISTEREDSYSTEMDICTIONARY";
        public const String CACHEITEM_DIGITALSIGNATURECONFIGDICTIONARY = "CACHEITEM_DIGITALSIGNATURECONFIGDICTIONARY";
        public const String CACHEITEM_OBJECTTYPEDOCTYPELIST = "CACHEITEM_OBJECTTYPEDOCTYPELIST";
        public const String CACHEITEM_OBJECTTYPEDEFINITIONBYTYPEDICTIONARY = "CACHEITEM_OBJECTTYPEDEFINITIONBYTYPEDICTIONARY";

        public const String CACHEITEM_CONFIGURATION_SETTING = "CACHEITEM_CONFIGURATION_SETTING";

        /// <summary>
        /// Builds the key from three parts with the prefix CACHEITEM_SERVERSETTING_KEY-, not the
        /// CACHEITEM_CONFIGURATION_SETTING text. For example, ("app", "db", "timeout") gives
        /// "CACHEITEM_SERVERSETTING_KEY-app-db-timeout", and a null part formats as an empty
        /// segment.
        /// </summary>
        public static string CACHEITEM_CONFIGURATION_SETTING_KEY(string application, string section, string key)
        {
            return String.Format("CACHEITEM_SERVERSETTING_KEY-{0}-{1}-{2}", application, section, key);
        }

        public const String CACHEREGION_SECURITY = "CACHEREGION_SECURITY";
        /// <summary>
        /// Same shape as the configuration policy: the expiry is ten minutes from the read, and the
        /// monitor is built from CACHEREGION_SECURITY.
        /// </summary>
        public static CacheItemPolicy SecurityCacheItemPolicy
        {
            get
            {
                CacheItemPolicy cacheItemPolicy = new CacheItemPolicy();
                cacheItemPolicy.AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(10);
                cacheItemPolicy.ChangeMonitors.Add(new CacheSignaledChangeMonitor(CACHEREGION_SECURITY));
                return cacheItemPolicy;
            }
        }

        /// <summary>
        /// Session entries expire after two minutes, much sooner than security data. Their monitor
        /// is still built from CACHEREGION_SECURITY, so they share that region name with
        /// SecurityCacheItemPolicy entries instead of having a region of their own.
        /// </summary>
        public static CacheItemPolicy UsersessionCacheItemPolicy
        {
            get
            {
                CacheItemPolicy cacheItemPolicy = new CacheItemPolicy();
                cacheItemPolicy.AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(2);
                cacheItemPolicy.ChangeMonitors.Add(new CacheSignaledChangeMonitor(CACHEREGION_SECURITY));
                return cacheItemPolicy;
            }
        }

        public const string CACHEITEM_COMPLETERULESET = "CACHEITEM_COMPLETERULESET";

        /// <summary>
        /// Gives one entry per user id, e.g. 17 gives "CACHEITEM_ACCESSCRITERIONS_FOR_USER-17".
        /// </summary>
        public static string CACHEITEM_ACCESSCRITERIONS_FOR_USER(int userId)
        { 
            return String.Format("CACHEITEM_ACCESSCRITERIONS_FOR_USER-{0}", userId);
        }
        /// <summary>
        /// The Guid is formatted in its default form, 36 lowercase hex digits and hyphens, after
        /// the prefix. A lookup must pass the same Guid value to hit the entry.
        /// </summary>
        public static string CACHEITEM_USERSESSION(Guid sessionGuid)
        {
            return String.Format("CACHEITEM_USERSESSION-{0}", sessionGuid);
        }


        public const String CACHEREGION_OBJECTRIGHTS = "CACHEREGION_OBJECTRIGHTS";
        /// <summary>
        /// Object rights are held for only 30 seconds, the shortest window in this class, and are
        /// tied to the CACHEREGION_OBJECTRIGHTS monitor.
        /// </summary>
        public static CacheItemPolicy ObjectRightsCacheItemPolicy
        {
            get
            {
                CacheItemPolicy cacheItemPolicy = new CacheItemPolicy();
                cacheItemPolicy.AbsoluteExpiration = DateTimeOffset.Now.AddSeconds(30);
                cacheItemPolicy.ChangeMonitors.Add(new CacheSignaledChangeMonitor(CACHEREGION_OBJECTRIGHTS));
                return cacheItemPolicy;
            }
        }
        /// <summary>
        /// Keyed by both user and object, so each user's rights on each object are cached
        /// separately: (12, 345) gives "CACHEITEM_OBJECTRIGHTS-12-345".
        /// </summary>
        public static string CACHEITEM_OBJECTRIGHTS(int userId, int objectId)
        {
            return String.Format("CACHEITEM_OBJECTRIGHTS-{0}-{1}", userId, objectId);
        }

        

        public const String CACHEREGION_FILEUPLOAD = "CACHEREGION_FILEUPLOAD";
        public static CacheItemPolicy FileUploadCacheItemPolicy
        {
            get
            {
                // we cache uploaded files for six hours
                CacheItemPolicy cacheItemPolicy = new CacheItemPolicy();
                cacheItemPolicy.AbsoluteExpiration = DateTimeOffset.Now.AddHours(6);
                cacheItemPolicy.ChangeMonitors.Add(new CacheSignaledChangeMonitor(CACHEREGION_FILEUPLOAD));
                return cacheItemPolicy;
            }
        }

        /// <summary>
        /// The guid arrives as a string and is inserted verbatim, so a different casing or
        /// formatting of the same GUID gives a different key.
        /// </summary>
        public static string CACHEITEM_FILEUPLOAD_BY_GUID(string guid)
        {
            return String.Format("CACHEITEM_FILEUPLOAD_BY_GUID-{0}", guid);
        }

        public const String CACHEREGION_WORKFLOW = "CACHEREGION_WORKFLOW";
        /// <summary>
        /// This private prefix is used by the key builder below. It already ends in a hyphen, so
        /// the builder appends the model id directly.
        /// </summary>
        private const String CACHEITEM_WORKFLOWTEMPLATE_FOR_MODEL_PREFIX = "CACHEITEM_WORKFLOWTEMPLATE_FOR_MODEL-";

        /// <summary>
        /// Each system workflow has a GUID-format identifier string, plus a display-name constant
        /// and a description constant whose values equal their own names.
        /// </summary>
        public const string WF_SYS_FOLLOWUP = "99B0C83A-7ADA-40F1-A789-3E7296F35E51";
        public const string WF_SYS_FOLLOWUP_Displayname = "WF_SYS_FOLLOWUP_Displayname";
        public const string WF_SYS_FOLLOWUP_Description = "WF_SYS_FOLLOWUP_Description";
        public const string WF_SYS_INFORMATION = "9DD2DBC0-CCCF-472C-B39B-910B0E082C5F";
        public const string WF_SYS_INFORMATION_Displayname = "WF_SYS_INFORMATION_Displayname";
        public const string WF_SYS_INFORMATION_Description = "WF_SYS_INFORMATION_Description";
        public const string WF_SYS_APPROVAL = "44E3AC8C-C252-42E9-985F-8291E55275D4";
        public const string WF_SYS_APPROVAL_Displayname = "WF_SYS_APPROVAL_Displayname";
        public const string WF_SYS_APPROVAL_Description = "WF_SYS_APPROVAL_Description";
        public const string WF_SYS_EQMS = "6D837809-A30B-489B-8C93-0DA2289B42DB";
        public const string WF_SYS_EQMS_DisplayName = "WF_SYS_EQMS_DisplayName";
        public const string WF_SYS_EQMS_Description = "WF_SYS_EQMS_Description";
        public const string WF_SYS_CLOUDRECOGNITION = "EF39C0F7-D50F-4808-9FEB-8BB837CFB1E3";
        public const string WF_SYS_CLOUDRECOGNITION_Displayname = "WF_SYS_CLOUDRECOGNITION_Displayname";
        public const string WF_SYS_CLOUDRECOGNITION_Description = "WF_SYS_CLOUDRECOGNITION_Description";
        public const string WF_SYS_CLOUDVALIDATION = "415E389E-B22A-47FD-81B7-7DC0BBF1F791";
        public const string WF_SYS_CLOUDVALIDATION_Displayname = "WF_SYS_CLOUDVALIDATION_Displayname";
        public const string WF_SYS_CLOUDVALIDATION_Description = "WF_SYS_CLOUDVALIDATION_Description";
        public const string WF_SYS_SIGN = "5B209E01-2119-4F01-80E5-95CD2D198441";
        public const string WF_SYS_SIGN_DisplayName = "WF_SYS_SIGN_DisplayName";
        public const string WF_SYS_SIGN_Description = "WF_SYS_SIGN_Description";


        public static CacheItemPolicy WorkflowModelCachePolicy
        {
            get
            {
                // we cache the model for six hours
                CacheItemPolicy cacheItemPolicy = new CacheItemPolicy();
                cacheItemPolicy.AbsoluteExpiration = DateTimeOffset.Now.AddHours(6);
                cacheItemPolicy.ChangeMonitors.Add(new CacheSignaledChangeMonitor(CACHEREGION_WORKFLOW));
                return cacheItemPolicy;
            }
        }

        /// <summary>
        /// For example, model id 42 gives "CACHEITEM_WORKFLOWTEMPLATE_FOR_MODEL-42".
        /// </summary>
        public static string CACHEITEM_WORKFLOWTEMPLATE_FOR_MODEL(int workflowModelId)
        {
            return String.Format("{0}{1}", CACHEITEM_WORKFLOWTEMPLATE_FOR_MODEL_PREFIX, workflowModelId);
        }

        public const String CACHEREGION_DOWNLOADDOC = "CACHEREGION_DOWNLOADDOC";
        public static CacheItemPolicy DownloadDocCacheItemPolicy
        {
            get
            {
                // we cache copied files for 6 hours
                CacheItemPolicy cacheItemPolicy = new CacheItemPolicy();
                cacheItemPolicy.AbsoluteExpiration = DateTimeOffset.Now.AddHours(6);
                cacheItemPolicy.ChangeMonitors.Add(new CacheSignaledChangeMonitor(CACHEREGION_DOWNLOADDOC));
                return cacheItemPolicy;
            }
        }

        /// <summary>
        /// The same rule as the upload key applies: the guid text is used exactly as passed.
        /// </summary>
        public static string CACHEITEM_DOWNLOADDOC_BY_GUID(string guid)
        {
            return String.Format("CACHEITEM_DOWNLOADDOC_BY_GUID-{0}", guid);
        }

        public const String CACHEREGION_EXTLOGDB = "CACHEREGION_EXTLOGDB";
        /// <summary>
        /// This is the only sliding window here: each access restarts the five minutes, so an entry
        /// in steady use stays cached. MemoryCache calls the RemovedCallback whenever the entry
        /// leaves the cache for any reason (expiry, monitor change or explicit removal), which
        /// hands the entry to ExtlogdbHelper.DisposeExtDb.
        /// </summary>
        public static CacheItemPolicy ExtLogDbCacheItemPolicy
        {
            get
            {
                CacheItemPolicy cacheItemPolicy = new CacheItemPolicy();
                cacheItemPolicy.SlidingExpiration = new TimeSpan(0, 5, 0);
                cacheItemPolicy.RemovedCallback = ExtlogdbHelper.DisposeExtDb;
                cacheItemPolicy.ChangeMonitors.Add(new CacheSignaledChangeMonitor(CACHEREGION_EXTLOGDB));
                return cacheItemPolicy;
            }
        }

        /// <summary>
        /// Only the month is zero-padded to two digits. For example, (5, 1, 100, 3) gives
        /// "CACHEITEM_EXTLOGDB-5-1-100_03", while month 11 stays "11". Year and month are joined by
        /// an underscore, and the other parts by hyphens.
        /// </summary>
        public static string CACHEITEM_EXTLOGDB(int systemReferenceId, int logContentType, int logYear, int logMonth)
        {
            return String.Format("CACHEITEM_EXTLOGDB-{0}-{1}-{2}_{3}", systemReferenceId, logContentType, logYear, logMonth.ToString("d2"));
        }

        public const string CACHEREGION_2FA = "CACHEREGION_2FA";
        public static CacheItemPolicy TwoFactorCacheItemPolicy
        {
            get
            {
                // we cache for six hours
                CacheItemPolicy cacheItemPolicy = new CacheItemPolicy();
                cacheItemPolicy.AbsoluteExpiration = DateTimeOffset.Now.AddHours(6);
                cacheItemPolicy.ChangeMonitors.Add(new CacheSignaledChangeMonitor(CACHEREGION_2FA));
                return cacheItemPolicy;
            }
        }

        /// <summary>
        /// The guid text is used as passed, e.g. "abc" gives "CACHEITEM_2FA_BY_GUID-abc".
        /// </summary>
        public static string CACHEITEM_2FA_BY_GUID(string guid)
        {
            return String.Format("CACHEITEM_2FA_BY_GUID-{0}", guid);
        }

        public const string CACHEREGION_SERVERSETTINGS = "CACHEREGION_SERVERSETTINGS";
        public static CacheItemPolicy SeverSettingsItemPolicy
        {
            get
            {
                // six hours
                CacheItemPolicy cacheItemPolicy = new CacheItemPolicy();
                cacheItemPolicy.AbsoluteExpiration = DateTimeOffset.Now.AddHours(6);
                cacheItemPolicy.ChangeMonitors.Add(new CacheSignaledChangeMonitor(CACHEREGION_SERVERSETTINGS));
                return cacheItemPolicy;
            }
        }

        /// <summary>
        /// Keyed per system reference and setting key, e.g. (3, "Mail") gives
        /// "CACHEITEM_SERVERSETTING_BY_SYSTEM_AND_KEY-3-Mail". After the shared
        /// "CACHEITEM_SERVERSETTING_" text this prefix continues with "BY" and the one from
        /// CACHEITEM_CONFIGURATION_SETTING_KEY with "KEY", so the two kinds of key can never be
        /// equal.
        /// </summary>
        public static string CACHEITEM_SERVERSETTING_BY_SYSTEM_AND_KEY(int systemreference, string key)
        {
            return String.Format("CACHEITEM_SERVERSETTING_BY_SYSTEM_AND_KEY-{0}-{1}", systemreference, key);
        }



        /// <summary>
        /// This class defines no policy property for this region. The two builders below give
        /// separate keys for each system and user name, one for blocking and one for attempts, so
        /// the two entries never overwrite each other. The user name is inserted as given, so "Bob"
        /// and "bob" map to different keys.
        /// </summary>
        public const string CACHEREGION_INVALIDUSERLOGIN = "CACHEREGION_INVALIDUSERLOGIN";
        public static string GetCacheKeyForBlockUserLogin(int systemReference, string userName)
        {
            return String.Format("CACHEITEM_BLOCKUSERLOGIN_KEY-{0}-{1}", systemReference, userName);
        }
        public static string GetCacheKeyForAttemptedUserLogin(int systemReference, string userName)
        {
            return String.Format("CACHEITEM_ATTEMPTEDUSERLOGIN_KEY-{0}-{1}", systemReference, userName);
        }



        public const string CACHEREGION_TASK = "CACHEREGION_TASK";
        /// <summary>
        /// Task entries last 15 minutes, and their monitor is built from CACHEREGION_CONFIGURATION,
        /// so they are tied to the configuration region name and not to CACHEREGION_TASK.
        /// </summary>
        public static CacheItemPolicy TaskCacheItemPolicy
        {
            get
            {
                // 15 minutes
                CacheItemPolicy cacheItemPolicy = new CacheItemPolicy();
                cacheItemPolicy.AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(15);
                cacheItemPolicy.ChangeMonitors.Add(new CacheSignaledChangeMonitor(CACHEREGION_CONFIGURATION));
                return cacheItemPolicy;
            }
        }

        public static string GetCacheKeyForTaskRetrieval(int taskId)
        {
            return String.Format("CACHEITEM_TASKRETRIEVAL_KEY-{0}", taskId);
        }

        public const string CACHEREGION_SECUREDCONTENT = "CACHEREGION_SECUREDCONTENT";
        /// <summary>
        /// Entries are held for 12 hours, the longest window in this class, under the
        /// CACHEREGION_SECUREDCONTENT monitor.
        /// </summary>
        public static CacheItemPolicy SecuredContentCacheItemPolicy
        {
            get
            {
                // 12 hours
                CacheItemPolicy cacheItemPolicy = new CacheItemPolicy();
                cacheItemPolicy.AbsoluteExpiration = DateTimeOffset.Now.AddHours(12);
                cacheItemPolicy.ChangeMonitors.Add(new CacheSignaledChangeMonitor(CACHEREGION_SECUREDCONTENT));
                return cacheItemPolicy;
            }
        }

        /// <summary>
        /// Gives one entry per user id, e.g. 17 gives "CACHEITEM_SECUREDCONTENT_KEY-17".
        /// </summary>
        public static string GetCacheKeyForSecuredContentPrivateKey(int userId)
        {
            return String.Format("CACHEITEM_SECUREDCONTENT_KEY-{0}", userId);
        }
    }
}
