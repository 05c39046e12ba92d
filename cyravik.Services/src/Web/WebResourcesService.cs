/*
 * Returns a flat dictionary of localized UI strings for a language. It merges the branding
 * profile, either the web or the mobile resource file, and the logging event names. English values
 * are loaded first as a base, and the requested language's values then overwrite matching keys, so
 * a key missing from the translation still has an English text. Finished dictionaries are cached
 * per uppercase language name in two static maps, one for web and one for mobile, guarded by a
 * shared lock.
 */
using ServiceStack;
using System.Collections.Generic;
using System.Globalization;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations;
using cyravik.Contract.Operations.Configuration;
using cyravik.Services.Common;
using cyravik.Contract.Operations.Web;
using cyravik.Branding;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.Web
{
    /// <summary>
    /// The Class WebResourcesService.
    /// </summary>
    public class WebResourcesService : dvBaseService
    {
        /// <summary>
        /// Keyed by the uppercased language name, so "de" and "DE" share one entry. The cached
        /// dictionary object itself is handed to every later response for that key.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> _webResourceDictionariesDict = new Dictionary<string, Dictionary<string, string>>();
        private static Dictionary<string, Dictionary<string, string>> _mobileResourceDictionariesDict = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Taken around each read and each write of both caches in Post.
        /// </summary>
        internal static object _lockObject = new object();

        /// <summary>
        /// Gets the specified request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>System.Object.</returns>
        public new object Get(Web_GetResources request)
        {
            return this.Post(request);
        }

        public new object Post(Web_GetResources request)
        {
            var response = new Web_GetResourcesResponse();

            var key = request.Language.ToUpper();

            // make caching of localization
            lock (_lockObject)
            {
                // A cache hit returns at once. IsMobile selects which cache is consulted, so the
                // same language can hold different dictionaries for web and mobile.
                if (!request.IsMobile && _webResourceDictionariesDict.ContainsKey(key))
                {
                    response.ResourceDictionary = _webResourceDictionariesDict[key];
                    return response;
                }

                if (request.IsMobile && _mobileResourceDictionariesDict.ContainsKey(key))
                {
                    response.ResourceDictionary = _mobileResourceDictionariesDict[key];
                    return response;
                }
            }

            // Two requests that miss at the same time both build the dictionary in turn. The later
            // one replaces the cache entry written by the earlier one.
            lock (_lockObject)
            {
                // The original, non-uppercased language string names the culture. An unknown name
                // makes the CultureInfo constructor throw before anything is cached.
                var language = new CultureInfo(request.Language);
                var eng = new CultureInfo("en");

                response.ResourceDictionary = new Dictionary<string, string>();

                // With tryParents set, each ResourceSet falls back to the parent culture and
                // finally to the neutral resources. For example, a request for "de-AT" without its
                // own file gets the "de" strings.
                System.Resources.ResourceSet set = cyravik.Services.Resources.Web.ResourceManager.GetResourceSet(language, true, true);
                System.Resources.ResourceSet mobileSet = cyravik.Services.Resources.Mobile.ResourceManager.GetResourceSet(language, true, true);

                System.Resources.ResourceSet brandingSet =
                    BrandManager.CurrentProfile.ResManager.GetResourceSet(language, true, true);

                System.Resources.ResourceSet events =
                    cyravik.Services.Resources.LoggingEvents.ResourceManager.GetResourceSet(language, true, true);

                System.Resources.ResourceSet set2 = cyravik.Services.Resources.Web.ResourceManager.GetResourceSet(eng, true, true);
                System.Resources.ResourceSet mobileSet2 = cyravik.Services.Resources.Mobile.ResourceManager.GetResourceSet(eng, true, true);

                System.Resources.ResourceSet brandingSet2 =
                    BrandManager.CurrentProfile.ResManager.GetResourceSet(eng, true, true);

                System.Resources.ResourceSet events2 =
                    cyravik.Services.Resources.LoggingEvents.ResourceManager.GetResourceSet(eng, true, true);

                // The English base uses Add, so a key present in both the branding set and the web
                // or mobile set throws ArgumentException instead of one value replacing the other.
                foreach (System.Collections.DictionaryEntry obj in brandingSet2)
                {
                    response.ResourceDictionary.Add(obj.Key.ToString(), obj.Value.ToString());
                }

                if (!request.IsMobile)
                {
                    foreach (System.Collections.DictionaryEntry obj in set2)
                    {
                        response.ResourceDictionary.Add(obj.Key.ToString(), obj.Value.ToString());
                    }
                }
                else
                {
                    foreach (System.Collections.DictionaryEntry obj in mobileSet2)
                    {
                        response.ResourceDictionary.Add(obj.Key.ToString(), obj.Value.ToString());
                    }
                }

                foreach (System.Collections.DictionaryEntry obj in events2)
                {
                    // Event entries are keyed by the numeric value of the dvEvent member named by
                    // the resource key, so a member with value 5 becomes "event5". A resource name
                    // that is not a dvEvent member makes Enum.Parse throw.
                    response.ResourceDictionary.Add("event" + ((int)System.Enum.Parse(typeof(cyravik.Contract.Common.dvEvent), obj.Key.ToString())).ToString(), obj.Value.ToString());
                }

                // From here on the indexer is used. Translated branding, web or mobile, and event
                // texts overwrite the English values and add keys English lacks, in that order.
                foreach (System.Collections.DictionaryEntry obj in brandingSet)
                {
                    response.ResourceDictionary[obj.Key.ToString()] = obj.Value.ToString();
                }

                if (!request.IsMobile)
                {
                    foreach (System.Collections.DictionaryEntry obj in set)
                    {
                        response.ResourceDictionary[obj.Key.ToString()] = obj.Value.ToString();
                    }
                }
                else
                {
                    foreach (System.Collections.DictionaryEntry obj in mobileSet)
                    {
                        response.ResourceDictionary[obj.Key.ToString()] = obj.Value.ToString();
                    }
                }

                foreach (System.Collections.DictionaryEntry obj in events)
                {
                    response.ResourceDictionary["event" + ((int)System.Enum.Parse(typeof(cyravik.Contract.Common.dvEvent), obj.Key.ToString())).ToString()] = obj.Value.ToString();
                }
            
                // save to cache
                if (!request.IsMobile) _webResourceDictionariesDict[key] = response.ResourceDictionary;
                else _mobileResourceDictionariesDict[key] = response.ResourceDictionary;
            }           

            return response;          
        }
    }
}
