/*
 * Creates, initialises, queries and uninitialises service extension plugin instances held in a
 * process-wide concurrent dictionary. Loading walks the loaded plugin types, activates one
 * instance per type, gives it a new host and registers it under its class name, and only then
 * calls Init. Activation and Init errors are caught per plugin, so one bad plugin does not stop
 * the rest. GetUploadRoutes asks each registered instance for routes for the active user session,
 * and unloading calls UnInit on the instances found by type class name. A private helper stores
 * upload cache objects under their upload GUID in the file upload cache region.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Plugins.ServiceExtensionPlugin;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace cyravik.Services.Plugins.ServiceExtensionPlugin
{
    /// <summary>
    /// Manages one instance per loaded service extension type, keyed by class name.
    /// </summary>
    internal class BusinessServiceExtensionPluginManagement : BusinessBase
    {
        public BusinessServiceExtensionPluginManagement(NHibernate.ISession session) : base(session)
        {
        }

        public BusinessServiceExtensionPluginManagement(BusinessContext context) : base(context)
        {
        }

        public void LoadAndInitAllServiceExtensionPlugins()
        {
            // A null type dictionary means no types were loaded, so the method does nothing and
            // the instance dictionary is not created.
            if (StaticObjects.ServiceExtensionPluginTypes != null)
            {
                foreach (LoadedServiceExtensionPlugin sep in StaticObjects.ServiceExtensionPluginTypes.Values)
                {
                    LoadAndInitServiceExtensionPlugin(sep);
                }
            }
        }

        /// <summary>
        /// Registration comes before Init, so an instance whose Init throws stays in the dictionary
        /// and is still asked for upload routes later.
        /// </summary>
        private void LoadAndInitServiceExtensionPlugin(LoadedServiceExtensionPlugin sep)
        {
            if (StaticObjects.ServiceExtensionPluginInstances == null)
            {
                // Keys compare case-insensitively, so two class names that differ only in case
                // share one slot.
                StaticObjects.ServiceExtensionPluginInstances = new ConcurrentDictionary<string, IServiceExtensionPlugin>(StringComparer.InvariantCultureIgnoreCase);
            }

            try
            {
                // Activation needs a public parameterless constructor. A type that does not
                // implement IServiceExtensionPlugin makes the cast throw, and the outer catch
                // handles it like any other creation error.
                var instance = (IServiceExtensionPlugin)Activator.CreateInstance(sep.ServiceExtensionPluginType);

                // Each instance gets its own host object, unlike the shared type list.
                instance.ServiceExtensionPluginHost = new ServiceExtensionPluginHost();

                // On a duplicate key the new instance is dropped without Init.
                bool taken = StaticObjects.ServiceExtensionPluginInstances.TryAdd(sep.ServiceExtensionPluginClassName, instance);

                if (taken)
                {
                    aku.InfoFormat("Successfully instantiated service extension [{0}]", sep.ServiceExtensionPluginClassName);
                    // Init errors are caught here so the success message is skipped but the
                    // instance keeps its slot.
                    try
                    {
                        instance.Init();

                        aku.InfoFormat("Successfully initialized service extension [{0}]", sep.ServiceExtensionPluginClassName);
                    }
                    catch (Exception ex)
                    {
                        aku.Error(string.Format("Error while initialising service extension [{0}]", sep.ServiceExtensionPluginClassName), ex);
                    }
                }
                else
                {
                    aku.Debug(string.Format("Error while adding instance of service extension [{0}] to instance list", sep.ServiceExtensionPluginClassName));
                }
            }
            catch (Exception ex)
            {
                aku.Error(string.Format("Could not create instance of service extension [{0}]", sep.ServiceExtensionPluginClassName), ex);
            }
        }

        /// <summary>
        /// Collects routes from every running extension for the current user; a null result from a
        /// plugin is skipped.
        /// </summary>
        public IList<dtoServiceextensionuploadroute> GetUploadRoutes()
        {
            List<dtoServiceextensionuploadroute> routes = new List<dtoServiceextensionuploadroute>();
            // The active session is mapped once, and the same DTO is handed to every plugin in
            // turn.
            dtoUsersessions userSession = StaticObjects.AutoMapperInstance.Map<dtoUsersessions>(ActiveUserSession);

            if (StaticObjects.ServiceExtensionPluginInstances != null)
            {
                IList<dtoServiceextensionuploadroute> pluginRoutes;
                // No catch surrounds the plugin call, so a plugin that throws ends the loop and
                // the exception reaches the caller with no routes returned.
                foreach (KeyValuePair<string, IServiceExtensionPlugin> kvp in StaticObjects.ServiceExtensionPluginInstances)
                {
                    pluginRoutes = kvp.Value.GetUploadRoutesForSession(userSession);
                    // Example: plugins returning two routes, null and one route give a combined
                    // list of three.
                    if (pluginRoutes != null)
                    {
                        routes.AddRange(pluginRoutes);
                    }
                }
            }

            return routes;
        }

        /// <summary>
        /// Calls UnInit but leaves instances in the dictionary, so a later load finds the keys
        /// taken and skips Init.
        /// </summary>
        public void UnInitAndUnloadAllServiceExtensionPlugins()
        {
            // The loop runs over types, not instances, so only instances whose key matches a
            // loaded type's class name get UnInit.
            if (StaticObjects.ServiceExtensionPluginTypes != null)
            {
                foreach (LoadedServiceExtensionPlugin sep in StaticObjects.ServiceExtensionPluginTypes.Values)
                {
                    UnInitAndUnloadServiceExtensionPlugin(sep);
                }
            }
        }

        private void UnInitAndUnloadServiceExtensionPlugin(LoadedServiceExtensionPlugin sep)
        {
            if (StaticObjects.ServiceExtensionPluginInstances != null)
            {
                IServiceExtensionPlugin instance = null;

                // A missing instance is skipped without any message.
                if (StaticObjects.ServiceExtensionPluginInstances.TryGetValue(sep.ServiceExtensionPluginClassName, out instance))
                {
                    try
                    {
                        instance.UnInit();

                        aku.InfoFormat("Successfully unloaded service extension [{0}]", sep.ServiceExtensionPluginClassName);
                    }
                    catch (Exception ex)
                    {
                        aku.Error(string.Format("Error during UnInit of service extension plugin [{0}].", sep.ServiceExtensionPluginClassName), ex);
                    }
                }
            }
        }

        /// <summary>
        /// Removes first so an existing entry for the same upload GUID is replaced and gets a fresh
        /// expiry policy.
        /// </summary>
        private void CreateUploadCacheObjectForServiceExtensionUpload(ServiceExtensionUploadCacheObject cacheObject)
        {
            // A null object is reported and the method returns without touching the cache.
            if (cacheObject == null)
            {
                aku.Error("CreateUploadCacheObjectForServiceExtensionUpload: no cache object specified");
            }
            else
            {
                string cacheKey = ConstValues.CACHEITEM_FILEUPLOAD_BY_GUID(cacheObject.UploadGuid);

                // Set alone could keep the old entry's expiry, so removing first makes the new
                // policy apply from now.
                CacheHelper.Remove(cacheKey, "CACHEREGION_FILEUPLOAD");
                CacheHelper.Set(cacheKey, cacheObject, ConstValues.FileUploadCacheItemPolicy, "CACHEREGION_FILEUPLOAD");

                aku.DebugFormat("DocumentUpload: Created document upload object for GUID {0}", cacheObject.UploadGuid);
            }
        }
    }
}
