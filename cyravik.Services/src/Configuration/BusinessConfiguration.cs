/*
 * Reads configuration entries, kept in a cache region, and answers typed lookups from them.
 * Admin_GetConfiguration loads the whole table into one cache item, and the lookup methods filter
 * it in memory, matching application, section and key case-insensitively. GetCachedConfiguration
 * instead caches single values per key and opens its own unit of work when a value is missing. The
 * class also flags all objects for absolute path updates and sends test mails with either a
 * supplied or the stored mail configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Operations.Configuration;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using NHibernate;

namespace cyravik.Services.Configuration
{
	using Configuration = cyravik.Data.Dal.Configuration;

	internal class BusinessConfiguration : BusinessBase
	{
		internal BusinessConfiguration(BusinessContext context) : base(context)
		{
		}

		internal IList<Configuration> GetClientConfiguration()
		{
			IList<Configuration> allItems = Admin_GetConfiguration();
			// Because && binds tighter than ||, this keeps every Client entry plus only the Server
			// entry with section Security and key AllowedSecurityProviders; other Server entries
			// are left out.
			IEnumerable<Configuration> items = from c in allItems.Cast<Configuration>()
				where c.Application.Equals("Client", StringComparison.InvariantCultureIgnoreCase) || c.Application.Equals("Server", StringComparison.InvariantCultureIgnoreCase) && c.Section.Equals("Security", StringComparison.InvariantCultureIgnoreCase) && c.Key.Equals("AllowedSecurityProviders", StringComparison.InvariantCultureIgnoreCase)
				select c;
			return items.ToList();
		}

		internal IList<Configuration> Admin_GetConfiguration(bool refresh = false)
		{
			// The whole table is cached as one item, so every lookup below reads it from memory
			// until refresh is passed or the cache item is gone.
			IList<Configuration> items = CacheHelper.Get<IList<Configuration>>("CACHEITEM_CONFIGURATION", "CACHEREGION_CONFIGURATION");
			if (items == null || refresh)
			{
				// Manual flush mode keeps this read from flushing pending session changes to the
				// database first; the session's own mode is restored afterwards, so those changes
				// are still written when the unit of work commits.
				FlushMode flushMode = base.Session.FlushMode;
				base.Session.FlushMode = FlushMode.Manual;
				ICriteria criteria = base.Session.CreateCriteria<Configuration>();
				items = criteria.List<Configuration>();
				base.Session.FlushMode = flushMode;
				// Every load, also a forced refresh, replaces the cached list under the
				// configuration cache policy.
				CacheHelper.Set("CACHEITEM_CONFIGURATION", items, ConstValues.ConfigurationCacheItemPolicy, "CACHEREGION_CONFIGURATION");
			}

			return items;
		}

		internal string GetPlainConfigurationValue(string application, string section, string key, bool refresh = false)
		{
			IList<Configuration> allItems = Admin_GetConfiguration(refresh);
			IEnumerable<Configuration> items = from c in allItems.Cast<Configuration>()
				where c.Application.Equals(application, StringComparison.InvariantCultureIgnoreCase) && c.Section.Equals(section, StringComparison.InvariantCultureIgnoreCase) && c.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase)
				select c;
			string result = null;
			try
			{
				// First throws on no match; any exception here is caught, so a missing key returns
				// null rather than failing.
				result = items.First().Value;
			}
			catch
			{
				aku.DebugFormat("Trying to retrieve configuration value from dwadmin.configuration - value not found. Application={0} / Section={1} / Key={2}", application, section, key);
			}

			return result;
		}

		internal bool ConfigurationValueExists(string application, string section, string key)
		{
			IList<Configuration> allItems = Admin_GetConfiguration();
			IEnumerable<Configuration> items = from c in allItems.Cast<Configuration>()
				where c.Application.Equals(application, StringComparison.InvariantCultureIgnoreCase) && c.Section.Equals(section, StringComparison.InvariantCultureIgnoreCase) && c.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase)
				select c;
			// True when at least one entry matches, so duplicates also count as existing.
			return items.Count() > 0;
		}

		internal string GetOptionalConfigurationValue(string application, string section, string key)
		{
			IList<Configuration> allItems = Admin_GetConfiguration();
			IEnumerable<Configuration> items = from c in allItems.Cast<Configuration>()
				where c.Application.Equals(application, StringComparison.InvariantCultureIgnoreCase) && c.Section.Equals(section, StringComparison.InvariantCultureIgnoreCase) && c.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase)
				select c;
			string result = null;
			try
			{
				// Only InvalidOperationException, which First throws when nothing matches, is
				// caught; any other exception still propagates.
				result = items.First().Value;
			}
			catch (InvalidOperationException)
			{
			}

			return result;
		}

		internal bool GetBooleanForYesNoConfigurationValue(string application, string section, string key)
		{
			string config = GetPlainConfigurationValue(application, section, key);
			if (!string.IsNullOrEmpty(config))
			{
				// Matching is case-insensitive for exactly Y: "y" gives true, but "yes" gives
				// false, as do missing or empty values.
				return config.ToUpper() == "Y";
			}

			return false;
		}

		internal string[] GetCommaSeparatedConfigurationList(string application, string section, string key)
		{
			string config = GetPlainConfigurationValue(application, section, key);
			if (!string.IsNullOrEmpty(config))
			{
				// For example "a, b;c" yields ["a", "b", "c"]; a missing or empty value returns
				// null rather than an empty array.
				return GetListFromCommaSeparatedString(config).ToArray();
			}

			return null;
		}

		private IEnumerable<string> GetListFromCommaSeparatedString(string commaSeparatedString)
		{
			char[] arrSeparators = new char[2] { ',', ';' };
			// Both comma and semicolon separate items; each item is trimmed, and "a,,b" keeps an
			// empty middle item.
			string[] list = (commaSeparatedString ?? "").Split(arrSeparators);
			foreach (string item in list)
			{
				yield return item.Trim();
			}
		}

		public static string GetCachedConfiguration(string application, string section, string key)
		{
			string result = null;
			// Parts are lowercased, so lookups that differ only in case share one cache entry.
			string cacheItemKey = ConstValues.CACHEITEM_CONFIGURATION_SETTING_KEY(application.ToLower(), section.ToLower(), key.ToLower());
			if (CacheHelper.Exists(cacheItemKey, "CACHEREGION_CONFIGURATION"))
			{
				result = CacheHelper.Get(cacheItemKey, "CACHEREGION_CONFIGURATION") as string;
			}
			else
			{
				// Being static, this method has no session of its own, so it runs a new unit of
				// work; any exception while reading leaves result null.
				UnitOfWorkHelpers.Run(new UnitOfWork(), delegate(ISession _session)
				{
					try
					{
						BusinessConnector uow = new BusinessConnector(_session);
						result = uow.Configuration.GetOptionalConfigurationValue(application, section, key);
					}
					catch (Exception)
					{
					}
				});
				// A missing value is cached as an empty string, so later lookups hit the cache
				// instead of reading again; callers cannot tell missing from empty.
				if (result == null)
				{
					result = string.Empty;
				}

				CacheHelper.Set(cacheItemKey, result, ConstValues.ConfigurationCacheItemPolicy, "CACHEREGION_CONFIGURATION");
			}

			return result;
		}

		internal int SetUpdateabspath()
		{
			int updatedObject = 0;
			// Raw SQL flags every row in one statement, with a 600-second timeout for large
			// tables; the number of updated rows is returned.
			ISQLQuery query = base.Session.CreateSQLQuery("update dwadmin.objects set updateabspath=1");
			query.SetTimeout(600);
			updatedObject = query.ExecuteUpdate();
			aku.InfoFormat("Setting updateabspath=1 for {0} objects.", updatedObject);
			return updatedObject;
		}

		internal void SendTestEMail(ISession session, Admin_SendTestEMail request)
		{
			// A recipient is required, plus either a supplied mail configuration or permission to
			// use the stored one.
			if (request == null || string.IsNullOrEmpty(request.ToAddress) || (request.MailConfigurationForTest == null && !request.UseStoredMailConfiguration))
			{
				cyravik.Contract.Common.LocalizedServerMessage msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SendTestEMail", "SendTestEMail_InvalidOperationException", "n/a", "Configuration or recipient address missing");
				throw new cyravik.Contract.Exceptions.InvalidOperationException(base.ActiveUserSession.Userloginname, msg);
			}

			try
			{
				cyravik.Contract.Common.LocalizedServerMessage msgSubject = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SendTestEMail", "SendTestEMail_Subject");
				cyravik.Contract.Common.LocalizedServerMessage msgBody = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SendTestEMail", "SendTestEMail_Body");
				// A supplied configuration takes precedence over the stored one when both are
				// available.
				if (request.MailConfigurationForTest != null)
				{
					MailHelper mh = new MailHelper(request.MailConfigurationForTest);
					mh.SendMail(null, new List<string> { request.ToAddress }, null, msgSubject.LocalizedMessage, msgBody.LocalizedMessage, isHtmlBody: false, null, throwError: true);
				}
				else if (request.UseStoredMailConfiguration)
				{
					MailHelper mh2 = new MailHelper(session, base.ActiveUserSession.Systemreference);
					mh2.SendMail(null, new List<string> { request.ToAddress }, null, msgSubject.LocalizedMessage, msgBody.LocalizedMessage, isHtmlBody: false, null, throwError: true);
				}
			}
			catch (Exception ex)
			{
				// Any send failure is rethrown as the contract InvalidOperationException carrying
				// the recipient and the original error message; the validation error above is
				// thrown outside this try, so it is not wrapped again.
				cyravik.Contract.Common.LocalizedServerMessage msg2 = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SendTestEMail", "SendTestEMail_InvalidOperationException", request.ToAddress, ex.Message);
				throw new cyravik.Contract.Exceptions.InvalidOperationException(base.ActiveUserSession.Userloginname, msg2);
			}
		}
	}
}
