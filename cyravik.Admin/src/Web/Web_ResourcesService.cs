/*
 * Returns the admin web UI's localized strings as a single key/value dictionary for the requested
 * language. English strings from the brand profile and from the admin resources are loaded first.
 * Strings for the requested culture then overwrite them key by key, so keys missing from that
 * culture keep their English text.
 */
using cyravik.Admin.Common;
using cyravik.AdminContract.Operations.Web;
using cyravik.Licensing;
using ServiceStack;
using ServiceStack.Text;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace cyravik.Admin.Web
{
    public class Web_ResourcesService : dvAdminBaseService
    {
        public object Get(Web_GetResources request)
        {
            return Post(request);
        }
        public object Post(Web_GetResources request)
        {
            var response = new Web_GetResourcesResponse();
            // CultureInfo throws on a null or unknown language name, so an invalid Language fails
            // the request.
            var cultureInfo = new CultureInfo(request.Language);
            response.ResourceDictionary = new Dictionary<string, string>();
            var cultureInfoEn = new CultureInfo("en");
            // The two true flags create the set if it is not loaded yet and let a missing culture
            // fall back to its parent cultures.
            var resourceSet = cyravik.Admin.Resources.Web.ResourceManager.GetResourceSet(cultureInfo, true, true);
            var brandResourceSet = cyravik.Branding.BrandManager.CurrentProfile.ResManager.GetResourceSet(cultureInfo, true, true);
            var resourceSetEnglish = cyravik.Admin.Resources.Web.ResourceManager.GetResourceSet(cultureInfoEn, true, true);
            var brandResourceSetEnglish = cyravik.Branding.BrandManager.CurrentProfile.ResManager.GetResourceSet(cultureInfoEn, true, true);

            // English contents from branding library
            foreach (DictionaryEntry dictionaryEntry in brandResourceSetEnglish)
            {
                // @@BRAND@@ is replaced with the global profile's product name in this loop and in
                // the requested-culture admin loop below.
                response.ResourceDictionary.Add(dictionaryEntry.Key.ToString(), dictionaryEntry.Value.ToString().Replace("@@BRAND@@", Branding.AdminBrandManager.GlobalProfile.ProductName));
            }
            foreach (DictionaryEntry dictionaryEntry in resourceSetEnglish)
            {
                // Add throws on a duplicate key, so the English admin set must not reuse a key
                // from the English brand set.
                response.ResourceDictionary.Add(dictionaryEntry.Key.ToString(), dictionaryEntry.Value.ToString());
            }

            // Custom language settings (e.g. Hindi, Serbian, Arabic...)
            foreach (DictionaryEntry dictionaryEntry in resourceSet)
            {
                // The indexer overwrites earlier values. If key "x" is "Save" in English and
                // "Speichern" in the German set, the result holds "Speichern".
                response.ResourceDictionary[dictionaryEntry.Key.ToString()] = dictionaryEntry.Value.ToString().Replace("@@BRAND@@", Branding.AdminBrandManager.GlobalProfile.ProductName);
            }

            foreach (DictionaryEntry dictionaryEntry in brandResourceSet)
            {
                // The brand set for the requested culture runs last, so its values win over every
                // earlier source.
                response.ResourceDictionary[dictionaryEntry.Key.ToString()] = dictionaryEntry.Value.ToString();
            }

            return response;
        }
    }
}
