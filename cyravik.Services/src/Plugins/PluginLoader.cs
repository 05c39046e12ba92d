/*
 * Finds plugin assemblies in a "plugins" folder next to the executing assembly, loads them with
 * Assembly.LoadFile and turns what they contain into dictionaries stored on StaticObjects. Each
 * plugin category has its own Load method and file-name glob. Most categories pick types by an
 * info attribute and key them by the attribute's class name in upper case, while system links and
 * batch import scripts pick one type by matching the file name and store a ready-made instance. A
 * file that fails to load or inspect is logged and skipped, and a StaticObjects property is
 * replaced only when its category found at least one plugin. The Load methods don't depend on each
 * other's results; since they are instance methods, the constructor's probing-path setup has
 * already run before any of them.
 */
using cyravik.Contract;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using cyravik.Contract.Plugins.CloudServiceGatewayPlugin;
using cyravik.Contract.Plugins.LookupPlugin;
using cyravik.Contract.Plugins.OperationPlugin;
using cyravik.Contract.Plugins.ServiceExtensionPlugin;
using cyravik.Contract.Plugins.SystemLinkPlugin;
using cyravik.Contract.Plugins.TwoFactorAuthenticationPlugin;
using cyravik.Contract.WorkflowModel;
using cyravik.Services.Common;
using cyravik.Services.Plugins.AuthenticationModulePlugin;
using cyravik.Services.Plugins.CloudServiceGatewayPlugin;
using cyravik.Services.Plugins.LookupPlugin;
using cyravik.Services.Plugins.OperationPlugin;
using cyravik.Services.Plugins.ServiceExtensionPlugin;
using cyravik.Services.Plugins.TwoFactorAuthenticationPlugin;
using cyravik.Services.Plugins.WorkflowActionPlugin;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ServiceExtensionPluginInfoAttribute = cyravik.Contract.Plugins.ServiceExtensionPlugin.ServiceExtensionPluginInfoAttribute;

namespace cyravik.Services.Plugins
{
    /// <summary>
    /// Keeps no instance state: every Load method reads the file system afresh and writes its
    /// result to a static StaticObjects property. Calling a method twice repeats the scan, and the
    /// new dictionary replaces the earlier one only when it is non-empty.
    /// </summary>
    public class PluginLoader
    {
        /// <summary>
        /// Static so the static helper iterators can log through it as well as the instance
        /// methods.
        /// </summary>
        protected static ILog _log = LogManager.GetLogger("cyravik.Server");

        /// <summary>
        /// Lets the runtime resolve assemblies that plugins depend on from a lib subfolder inside
        /// the plugins folder.
        /// </summary>
        public PluginLoader() {
            // add private path for plugins:
            FileInfo reflectionAssembly = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // For an executing assembly at C:\app\svc.dll the folder checked is
            // C:\app\plugins\lib.
            DirectoryInfo pluginDirectory = new DirectoryInfo(Path.Combine(Path.Combine(reflectionAssembly.Directory.FullName,PluginDirectory),"lib"));
            // If the lib folder is missing nothing is added, and plugin dependencies then resolve
            // only through the normal probing path.
            if (pluginDirectory.Exists)
            {
                // AppendPrivatePath changes probing for the whole current AppDomain, not just for
                // this loader, and the change stays after the instance is gone.
                AppDomain.CurrentDomain.AppendPrivatePath(pluginDirectory.FullName);
            }
        }
   
		/// <summary>
		/// Relative folder name; every loader and the constructor resolve it against the directory
		/// of the executing assembly, not the process's working directory.
		/// </summary>
		public static string PluginDirectory { get { return "plugins"; } }
		/// <summary>
		/// Loads System Link plugins from plugin directory
		/// </summary>
		public static string SystemLinkDLLPattern { get { return "*SystemLink.*.dll"; } }
		/// <summary>
		/// Supports standard plugins for authentication modules.
		/// </summary>
		public static string AuthenticationModuleDLLPattern { get { return "*AuthenticationModule*.dll"; } }
		/// <summary>
		/// Loads operation module plugins from plugin directory
		/// </summary>
		public static string OperationPluginDLLPattern { get { return "*OperationPlugin*.dll"; } }
		/// <summary>
		/// Glob for DirectoryInfo.GetFiles, where each * matches any run of characters, including
		/// none. "cyravik.Workflow.SendMailAction.dll" matches, while "cyravik.Workflow.dll" does
		/// not, because the name must end in "Action.dll" after "Workflow.".
		/// </summary>
		public static string WorkflowActionDLLPattern { get { return "*Workflow.*Action.dll"; } }
		/// <summary>
		/// Loads batch import script plugins from the plugins directory
		/// </summary>
		public static string BatchImportScriptDLLPattern { get { return "*BatchImportScript.*.dll"; } }

		/// <summary>
		/// Loads service extension plugins from the plugins directory
		/// </summary>
		public static string ServiceExtensionPluginDLLPattern { get { return "*ServiceExtension*.dll"; } }

		/// <summary>
		/// Loads lookup plugins from the plugins directory
		/// </summary>
		public static string LookupPluginDLLPattern { get { return "*LookupPlugin*.dll"; } }

		/// <summary>
		/// Loads two factor authentication plugins from the plugins directory
		/// </summary>
		public static string TwoFactorAuthenticationPluginDLLPattern { get { return "*TwoFactorAuthenticationPlugin*.dll"; } }

		/// <summary>
		/// Loads cloud service gateway plugins from the plugins directory
		/// </summary>
		public static string CloudServiceGatewayPluginDLLPattern { get { return "*CloudServiceGatewayPlugin*.dll"; } }

		/// <summary>
		/// A system link is found by naming convention, not by attribute. The file must be named
		/// "cyravik.SystemLink.&lt;X&gt;.dll", and a type whose simple name equals &lt;X&gt;
		/// (ignoring case) is created with its parameterless constructor.
		/// </summary>
		public void LoadSystemLinkPlugins()
        {
            // Holds created instances, not types, keyed by the type's simple name with the default
            // case-sensitive comparer. It is built fresh on each call and published only at the
            // end.
            Dictionary<String, ISystemLink> pluginTypes = new Dictionary<String, ISystemLink>();


            //File info of reflection assembly
            FileInfo reflectionAssembly = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);

            // reflection start directory
            DirectoryInfo pluginDirectory = new DirectoryInfo(Path.Combine(reflectionAssembly.Directory.FullName, PluginDirectory));

            // Without a plugins folder the method returns before touching StaticObjects, so
            // SystemLinkPluginTypes keeps whatever value it had.
            if (!pluginDirectory.Exists) return;

			_log.DebugFormat("Checking for system link plugins in folder '{0}'", pluginDirectory.FullName);
			//Gettings dll files
			FileInfo[] dllFiles = pluginDirectory.GetFiles(SystemLinkDLLPattern);
            // Alle DLLs einlesen
            foreach (FileInfo dllFile in dllFiles)
            {
                // This try covers loading, GetTypes and the regex. A file that is not a .NET
                // assembly, or whose types can't all be loaded, is therefore skipped as a whole
                // rather than stopping the scan.
                try
                {
					_log.DebugFormat("Found DLL: {0}", dllFile.FullName);
					// DLL-Assebmly laden
					Assembly systemLinkAssembly = Assembly.LoadFile(dllFile.FullName);

                    // Alle Typen getten
                    Type[] types = systemLinkAssembly.GetTypes();

                    // check if the typename contains the name of the assembly and then assume by convention
                    // that this is the dataprovider
                    Match match = Regex.Match(dllFile.FullName, @"cyravik\.SystemLink\.(.*)\.dll$", RegexOptions.IgnoreCase);

                    // A file that passes the glob but lacks the "cyravik.SystemLink." part, for
                    // example "Other.SystemLink.Mail.dll", gives no match. It is skipped with
                    // nothing logged beyond the "Found DLL" line.
                    if (match.Success)
                    {
                        // The group is the text between "cyravik.SystemLink." and ".dll". For
                        // "cyravik.SystemLink.Mail.Smtp.dll" it is "Mail.Smtp". No type's simple
                        // name contains a dot, so such a file never matches a type.
                        String typeName = match.Groups[1].Value;

                        //castable ?
                        foreach (Type type in types)
                        {
                            // The per-type try keeps one bad type from blocking the rest. A
                            // matching type that doesn't implement ISystemLink fails the cast, and
                            // one without a public parameterless constructor makes CreateInstance
                            // throw. Both cases are logged and the loop moves on.
                            try
                            {
                                // Compares names case-insensitively by upper-casing both. A file
                                // "cyravik.SystemLink.mail.dll" therefore matches a type named
                                // "Mail".
                                if (type.Name.ToUpper() == typeName.ToUpper())
                                {
                                    // The plugin's constructor runs here, during the scan, so its
                                    // side effects happen at load time. An exception it throws
                                    // arrives wrapped by reflection and is caught by the per-type
                                    // handler.
                                    ISystemLink dataProvider = (ISystemLink)
                                        Activator.CreateInstance(type);
                                    // Indexer assignment rather than Add, so no duplicate-key
                                    // exception is possible. Two matching types with the same
                                    // simple name in different namespaces of one assembly leave
                                    // only the instance created last.
                                    pluginTypes[type.Name] = dataProvider;
                                    _log.Info("Successfully loaded system link plugin: " + type.Name);
                                    continue;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logged at Error level, while whole-file failures below go to
                                // Debug, so a matching type that can't be created is more visible
                                // than a file that can't be read.
                                _log.Error("Type " + type.Name + " could not be loaded as dataprovider (Check configuration file). Details: " + ex.ToString());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The stack trace is written only at Debug level; with Debug logging off, a
                    // broken system link file leaves no entry at all.
                    _log.DebugFormat("File '{0}' is no valid system link plugin - file skipped. Stacktrace:\r\n{1}", dllFile.FullName, ex.ToString());
                    // Wenn irgendwas nicht klappt einfach weitermachen
                    continue;
                }
            }

            // An empty scan doesn't clear SystemLinkPluginTypes, so system links registered by an
            // earlier call stay registered.
            if (pluginTypes.Count == 0)
            {
                _log.Debug("No system link plugins found.");
            }
            else
            {
                // The new dictionary replaces the old one as a whole; links from an earlier call
                // that are not found now are no longer registered.
                StaticObjects.SystemLinkPluginTypes = pluginTypes;
            }
        }

        /// <summary>
        /// Registers workflow action types, not instances, found through
        /// WorkflowActionInfoAttribute. Keys are the attribute's WorkflowActionClass upper-cased
        /// with the culture-sensitive ToUpper, so a lookup has to normalise its key the same way.
        /// </summary>
        public void LoadWorkflowActionPlugins()
        {
            // Default comparer, so the dictionary is case-sensitive; case-insensitivity comes only
            // from the upper-cased keys.
            Dictionary<string, LoadedWorkflowActionPlugin> actionPluginTypes =
                new Dictionary<string, LoadedWorkflowActionPlugin>();

            //File info of reflection assembly
            FileInfo reflectionAssembly = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);

            // reflection start directory
            DirectoryInfo pluginDirectory = new DirectoryInfo(Path.Combine(reflectionAssembly.Directory.FullName, PluginDirectory));

            // Same early return as the other loaders: a missing folder leaves
            // WorkflowActionPluginTypes unchanged.
            if (!pluginDirectory.Exists) return;

            // Unlike the constructor, this step appends the plugins folder itself, not its lib
            // subfolder, to the probing path. It does so on every call and before any workflow DLL
            // is loaded, so dependencies placed beside the plugin files can resolve.
            _log.DebugFormat("Checking for workflow action plugins in folder '{0}'", pluginDirectory.FullName);
            // Set private path to plugin-folder to allow the plugin to find
            // nescessary assemblies without breaking the .net recommendations
            // of dll placement
            AppDomain.CurrentDomain.AppendPrivatePath(pluginDirectory.FullName);
            //Gettings dll files
            FileInfo[] dllFiles = pluginDirectory.GetFiles(WorkflowActionDLLPattern);
            // Alle DLLs einlesen
            foreach (FileInfo dllFile in dllFiles)
            {
                // The helper is a lazy iterator, so its GetTypes calls and attribute reads run
                // only when the foreach below starts. That is why they fall inside this try.
                try
                {
                    _log.DebugFormat("Found DLL: {0}", dllFile.FullName);
                    // DLL-Assebmly laden
                    Assembly actionAssembly = Assembly.LoadFile(dllFile.FullName);

                    // Entries are added one by one as the iterator yields them. If it throws
                    // partway, the actions already added from this file stay in the dictionary
                    // while the rest of the file is skipped.
                    foreach (var actionPlugin in GetTypesWithWorkflowActionInfoAttribute(actionAssembly))
                    {
                        // A null WorkflowActionClass makes ToUpper throw, which ends this file's
                        // loop through the catch below. Two actions sharing a class name, in one
                        // file or in several, leave the one loaded last, and GetFiles doesn't
                        // promise any file order.
                        actionPluginTypes[actionPlugin.WorkflowActionClassName.ToUpper()] = actionPlugin;
                        _log.Info("Successfully loaded workflow action plugin: " + actionPlugin.WorkflowActionType);

                    }
                }
                catch (Exception ex)
                {
                    // This loader also logs the full exception at Error level, so workflow action
                    // failures stay visible when Debug logging is off.
                    _log.DebugFormat("File '{0}' is no valid workflow action plugin - file skipped.", dllFile.FullName);
                    _log.Error("Exception", ex);
                    // Wenn irgendwas nicht klappt einfach weitermachen
                    continue;
                }
            }

            if (actionPluginTypes.Count == 0)
            {
                _log.Debug("No workflow action plugins found.");
            }
            else
            {
                StaticObjects.WorkflowActionPluginTypes = actionPluginTypes;
            }
        }

        /// <summary>
        /// The guarded GetTypes call logs each loader exception of a ReflectionTypeLoadException.
        /// The second GetTypes call below is unguarded, so a failure that repeats there propagates
        /// to the caller, which skips the file.
        /// </summary>
        private static IEnumerable<LoadedWorkflowActionPlugin> GetTypesWithWorkflowActionInfoAttribute(Assembly assembly)
        {
            // Only ReflectionTypeLoadException is caught here; any other exception from GetTypes
            // leaves the iterator and reaches the caller's catch.
            try
            {
                var nestedAssemblyTest = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException lex)
            {
                foreach (Exception ex in lex.LoaderExceptions){
                    // One log line per loader exception, each prefixed with the assembly's full
                    // name, so every missing dependency is listed separately.
                    _log.ErrorFormat("{0} could not load dependency. Details:{1}", assembly.FullName, ex);
                }
            }
            

            foreach (Type type in assembly.GetTypes())
            {
                // Passing true also searches base classes, so when the attribute is inheritable a
                // derived type is registered too, with the same WorkflowActionClass as its base,
                // and the two then compete for one key. If several such attributes are present,
                // only the first one returned is used.
                if (type.GetCustomAttributes(typeof(WorkflowActionInfoAttribute), true).FirstOrDefault() is WorkflowActionInfoAttribute wfActionInfoAttribute)
                {
                    // The attribute object is kept in ActionInfo, so its settings travel with the
                    // type without another reflection pass.
                    LoadedWorkflowActionPlugin actionPlugin = new LoadedWorkflowActionPlugin()
                    {
                        ActionInfo = wfActionInfoAttribute,
                        WorkflowActionType = type,
                        WorkflowActionClassName = wfActionInfoAttribute.WorkflowActionClass
                    };

                    // Yielding one entry at a time means each action is registered before the next
                    // type is inspected.
                    yield return actionPlugin;
                }
            }
        }



        /// <summary>
        /// A missing plugins folder only logs a warning here instead of returning. The method still
        /// scans its own assembly, so built-in authentication modules register even when no plugin
        /// files exist.
        /// </summary>
        public void LoadAuthenticationModulePlugins()
        {
            //The dictionary for module plugins
            Dictionary<string, LoadedAuthenticationModulePlugin> authenticationModulePluginTypes =
                new Dictionary<string, LoadedAuthenticationModulePlugin>();


            //File info of reflection assembly
            FileInfo reflectionAssembly = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // plugins directory
            DirectoryInfo pluginDirectory = new DirectoryInfo(Path.Combine(reflectionAssembly.Directory.FullName, PluginDirectory));


            if (pluginDirectory.Exists)
            {
                _log.DebugFormat("Checking for authentication module plugins in folder '{0}'", pluginDirectory.FullName);

                //Gettings dll files
                FileInfo[] dllFiles = pluginDirectory.GetFiles(AuthenticationModuleDLLPattern);

                //Iterate all dlls
                foreach (FileInfo dllFile in dllFiles)
                {
                    // The catch below has no variable, so the reason a file was skipped is never
                    // logged.
                    try
                    {
                        _log.DebugFormat("Found DLL: {0}", dllFile.FullName);
                        // DLL-Assebmly laden
                        Assembly moduleAssembly = Assembly.LoadFile(dllFile.FullName);

                        foreach (var authenticationModulePlugin in GetTypesWithAuthenticationModuleInfoAttribute(moduleAssembly))
                        {
                            // The same upper-cased class-name key as the other attribute loaders:
                            // a null class name skips the rest of the file, and a duplicate name
                            // overwrites the earlier entry.
                            authenticationModulePluginTypes[authenticationModulePlugin.AuthenticationModuleClassName.ToUpper()] = authenticationModulePlugin;
                            _log.Info("Successfully loaded authentication module plugin: " + authenticationModulePlugin.AuthenticationModuleType);
                        }
                    }
                    catch
                    {
                        _log.DebugFormat("File '{0}' is no valid authentication module plugin - file skipped.", dllFile.FullName);
                        // Continue, if there were a problem
                        continue;
                    }
                }
            }
            else
            {
                // Logged at Warn level, unlike the file-level messages, which go to Debug.
                _log.Warn("Plugin Verzeichnis konnte nicht gefunden werden.");
            }

            //Test, whether the internal assembly contains a type with the authentication module attribute
            try
            {
                // GetExecutingAssembly is the assembly that contains this loader. It is scanned
                // after the plugin files, so a built-in module whose upper-cased class name equals
                // a plugin's replaces that plugin's entry.
                Assembly internalAssembly = Assembly.GetExecutingAssembly();

                //Load plugin with attribute in internal assembly
                foreach (var authenticationModulePlugin in GetTypesWithAuthenticationModuleInfoAttribute(internalAssembly))
                {
                    authenticationModulePluginTypes[authenticationModulePlugin.AuthenticationModuleClassName.ToUpper()] = authenticationModulePlugin;
                    _log.Info("Successfully loaded authentication module plugin: " + authenticationModulePlugin.AuthenticationModuleType);
                }
            }
            catch (Exception ex)
            {
                // A failure here, such as a type in this assembly that can't be loaded, drops the
                // remaining built-in modules but keeps every file-based one.
                _log.Error("Could not load internal authentication module plugins", ex);
            }

            // Published only when non-empty; otherwise AuthenticationModulePluginTypes keeps its
            // previous value.
            if (authenticationModulePluginTypes.Count == 0)
                _log.Debug("No authentication module plugins found.");
            else
            {
                StaticObjects.AuthenticationModulePluginTypes = authenticationModulePluginTypes;
            }
        }

        /// <summary>
        /// Unlike the workflow helper, this one doesn't log loader exceptions; a
        /// ReflectionTypeLoadException from GetTypes goes straight to the caller's catch.
        /// </summary>
        private static IEnumerable<LoadedAuthenticationModulePlugin> GetTypesWithAuthenticationModuleInfoAttribute(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes())
            {
                //If the type contains a Authentication-Module Info Attribute
                if (type.GetCustomAttributes(typeof(AuthenticationModuleInfoAttribute), true)
                    .FirstOrDefault() is AuthenticationModuleInfoAttribute authenticationModulInfoAttribute)
                {
                    //Create AuthenticationModulePlugin-Info
                    LoadedAuthenticationModulePlugin authenticationModulPlugin = new LoadedAuthenticationModulePlugin()
                    {
                        AuthenticationModuleInfo = authenticationModulInfoAttribute,
                        AuthenticationModuleType = type,
                        AuthenticationModuleClassName = authenticationModulInfoAttribute.AuthenticationModuleClass
                    };

                    yield return authenticationModulPlugin;
                }
            }
        }


        /// <summary>
        /// Follows the attribute-based pattern of workflow actions, but with no probing-path change
        /// and no scan of the loader's own assembly; only DLLs in the plugins folder can register
        /// operations.
        /// </summary>
        public void LoadOperationPlugins()
        {
            //The dictionary for module plugins
            Dictionary<string, LoadedOperationPlugin> operationPluginTypes =
                new Dictionary<string, LoadedOperationPlugin>();

            //File info of reflection assembly
            FileInfo reflectionAssembly = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);

            // plugins directory
            DirectoryInfo pluginDirectory = new DirectoryInfo(Path.Combine(reflectionAssembly.Directory.FullName, PluginDirectory));

            if (!pluginDirectory.Exists) return;

			_log.DebugFormat("Checking for operation plugins in folder '{0}'", pluginDirectory.FullName);
			//Gettings dll files
			FileInfo[] dllFiles = pluginDirectory.GetFiles(OperationPluginDLLPattern);
            // Alle DLLs einlesen
            foreach (FileInfo dllFile in dllFiles)
            {
                try
                {
					_log.DebugFormat("Found DLL: {0}", dllFile.FullName);
					// DLL-Assebmly laden
					Assembly operationAssembly = Assembly.LoadFile(dllFile.FullName);

                    // The lazy helper runs inside this try, so an assembly whose types can't be
                    // read is skipped here.
                    foreach (var operationPlugin in GetTypesWithOperationPluginInfoAttribute(operationAssembly))
                    {
                        // A null OperationPluginClass ends this file's loop through the catch; a
                        // duplicate upper-cased name replaces the earlier entry.
                        operationPluginTypes[operationPlugin.OperationPluginClassName.ToUpper()] = operationPlugin;
                        _log.Info("Successfully loaded operation plugin: " + operationPlugin.OperationPluginType);
                    }
                }
                catch
                {
                    _log.DebugFormat("File '{0}' is no valid operation plugin - file skipped.", dllFile.FullName);
                    // Continue, if there were a problem
                    continue;
                }
            }


            // With nothing found, OperationPluginTypes stays as it was.
            if (operationPluginTypes.Count == 0)
                _log.Debug("No operation module plugins found.");
            else
            {
                StaticObjects.OperationPluginTypes = operationPluginTypes;
            }
        }

        private static IEnumerable<LoadedOperationPlugin> GetTypesWithOperationPluginInfoAttribute(Assembly plugin)
        {
            foreach (Type type in plugin.GetTypes())
            {
                // Base classes are searched as well, and only the first matching attribute is
                // used.
                if (type.GetCustomAttributes(typeof(OperationPluginInfoAttribute), true)
                    .FirstOrDefault() is OperationPluginInfoAttribute pluginAttr)
                {
                    LoadedOperationPlugin loadedPlugin = new LoadedOperationPlugin()
                    {
                        OperationPluginInfo = pluginAttr,
                        OperationPluginType = type,
                        OperationPluginClassName = pluginAttr.OperationPluginClass
                    };

                    yield return loadedPlugin;
                }
            }
        }

        /// <summary>
        /// Found by file-name convention like system links and stored as ready instances, but the
        /// regex needs no "cyravik." prefix and the dictionary ignores case.
        /// </summary>
        public void LoadBatchImportScriptPlugins()
        {
            // With InvariantCultureIgnoreCase, "Orders" and "ORDERS" share one key, so the type
            // loaded later wins; callers can look a script up in any casing.
            Dictionary<String, cyravik.Contract.Interfaces.IBatchImportScript> pluginTypes =
                new Dictionary<string, Contract.Interfaces.IBatchImportScript>(StringComparer.InvariantCultureIgnoreCase);


            //File info of reflection assembly
            FileInfo reflectionAssembly = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);

            // reflection start directory
            DirectoryInfo pluginDirectory = new DirectoryInfo(Path.Combine(reflectionAssembly.Directory.FullName, PluginDirectory));

            if (!pluginDirectory.Exists) return;

			_log.DebugFormat("Checking for batch import script plugins in folder '{0}'", pluginDirectory.FullName);
			//Gettings dll files
			FileInfo[] dllFiles = pluginDirectory.GetFiles(BatchImportScriptDLLPattern);
            // Alle DLLs einlesen
            foreach (FileInfo dllFile in dllFiles)
            {
                try
                {
					_log.DebugFormat("Found DLL: {0}", dllFile.FullName);
					// DLL-Assebmly laden
					Assembly bulkImportAssembly = Assembly.LoadFile(dllFile.FullName);

                    // Alle Typen getten
                    Type[] types = bulkImportAssembly.GetTypes();

                    // check if the typename contains the name of the assembly and then assume by convention
                    // that this is the dataprovider
                    Match match = Regex.Match(dllFile.FullName, @"\.BatchImportScript\.(.*)\.dll$", RegexOptions.IgnoreCase);

                    // For "C:\app\plugins\cyravik.BatchImportScript.Orders.dll" the group is
                    // "Orders". The greedy (.*) takes everything up to the final ".dll", so
                    // "X.BatchImportScript.A.B.dll" gives "A.B", which no simple type name equals.
                    if (match.Success)
                    {
                        String typeName = match.Groups[1].Value;
                        // Counts instances created from this file only; it drives the warning
                        // below, not what gets published.
                        Int32 successCnt = 0;

                        //castable ?
                        foreach (Type type in types)
                        {
                            // Only two exception kinds are swallowed per type: the cast failing
                            // because the type doesn't implement IBatchImportScript, and
                            // CreateInstance finding no public parameterless constructor. Anything
                            // else, such as an exception thrown by the script's constructor, is
                            // rethrown.
                            try
                            {
                                if (type.Name.ToUpper() == typeName.ToUpper())
                                {
                                    cyravik.Contract.Interfaces.IBatchImportScript dataProvider = (cyravik.Contract.Interfaces.IBatchImportScript)
                                        Activator.CreateInstance(type);
                                    // Keyed by the type's simple name rather than the file-name
                                    // group, though both match apart from case.
                                    pluginTypes[type.Name] = dataProvider;
                                    _log.Info("Successfully loaded BatchImportScript plugin: " + type.Name);
                                    successCnt++;
                                    continue;
                                }
                            }
                            catch (InvalidCastException)
                            {
                                // expected behaviour - not my type
                            }
                            catch (MissingMethodException)
                            {
                                // some bulk plugins don't have a default constructor
                            }
                            catch (Exception)
                            {
                                // The rethrow keeps the original stack trace and abandons the
                                // remaining types of this file through the outer catch; instances
                                // already added from the file stay in pluginTypes.
                                throw;
                            }
                        }

                        // Warns when the file name fits the convention but no type produced an
                        // instance, for example when no type has that name or when it failed the
                        // cast or constructor check.
                        if (successCnt == 0)
                            _log.Warn("Plugin " + typeName + " could not be loaded as BatchImportScript plugin.");
                    }
                }
                catch (Exception ex)
                {
                    // The stack trace is logged only at Debug level.
                    _log.DebugFormat("File '{0}' is no valid BatchImportScript plugin - file skipped. Stacktrace:\r\n{1}", dllFile.FullName, ex.ToString());
                    // Wenn irgendwas nicht klappt einfach weitermachen
                    continue;
                }
            }

            if (pluginTypes.Count == 0)
            {
                _log.Debug("No BatchImportScript plugins found.");
            }
            else
            {
                // The whole dictionary, with its ignore-case comparer, replaces the previous
                // BatchImportScriptPluginTypes.
                StaticObjects.BatchImportScriptPluginTypes = pluginTypes;
            }
        }

        /// <summary>
        /// Attribute-based and file-only: there is no scan of the loader's own assembly, and a
        /// missing plugins folder leaves ServiceExtensionPluginTypes unchanged.
        /// </summary>
        public void LoadServiceExtensionPlugins()
        {
            Dictionary<string, LoadedServiceExtensionPlugin> serviceExtensionPluginTypes =
                new Dictionary<string, LoadedServiceExtensionPlugin>();

            //File info of reflection assembly
            FileInfo reflectionAssembly = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);

            // reflection start directory
            DirectoryInfo pluginDirectory = new DirectoryInfo(Path.Combine(reflectionAssembly.Directory.FullName, PluginDirectory));

            if (!pluginDirectory.Exists) return;

            _log.DebugFormat("Checking for service extension plugins in folder '{0}'", pluginDirectory.FullName);
            //Gettings dll files
            FileInfo[] dllFiles = pluginDirectory.GetFiles(ServiceExtensionPluginDLLPattern);
            // Alle DLLs einlesen
            foreach (FileInfo dllFile in dllFiles)
            {
                try
                {
                    _log.DebugFormat("Found DLL: {0}", dllFile.FullName);
                    // DLL-Assembly laden
                    Assembly serviceExtensionAssembly = Assembly.LoadFile(dllFile.FullName);

                    // The lazy helper runs inside this try, so any reflection failure skips the
                    // file.
                    foreach (var serviceExtensionPlugin in GetTypesWithServiceExtensionPluginInfoAttribute(serviceExtensionAssembly))
                    {
                        // Keyed by the upper-cased ServiceExtensionPluginClass; a null value skips
                        // the rest of the file and a duplicate replaces the earlier entry.
                        serviceExtensionPluginTypes[serviceExtensionPlugin.ServiceExtensionPluginClassName.ToUpper()] = serviceExtensionPlugin;
                        // Logs the attribute's plugin name rather than the type or key, so the
                        // name in the log can differ from the dictionary key.
                        _log.Info("Successfully loaded service extension plugin: " + serviceExtensionPlugin.ServiceExtensionPluginInfo.ServiceExtensionPluginName);
                    }
                }
                catch
                {
                    _log.DebugFormat("File '{0}' is no valid service extension plugin - file skipped.", dllFile.FullName);
                    // Continue, if there were a problem
                    continue;
                }
            }


            if (serviceExtensionPluginTypes.Count == 0)
                _log.Debug("No ServiceExtension plugins found.");
            else
            {
                StaticObjects.ServiceExtensionPluginTypes = serviceExtensionPluginTypes;
            }
        }

        /// <summary>
        /// ServiceExtensionPluginInfoAttribute resolves through the alias at the top of the file to
        /// the type in cyravik.Contract.Plugins.ServiceExtensionPlugin, ahead of any same-named
        /// type in the imported namespaces.
        /// </summary>
        private static IEnumerable<LoadedServiceExtensionPlugin> GetTypesWithServiceExtensionPluginInfoAttribute(Assembly plugin)
        {
            foreach (Type type in plugin.GetTypes())
            {
                // Base classes are searched as well, and only the first matching attribute counts.
                if (type.GetCustomAttributes(typeof(ServiceExtensionPluginInfoAttribute), true)
                    .FirstOrDefault() is ServiceExtensionPluginInfoAttribute pluginAttr)
                {
                    LoadedServiceExtensionPlugin loadedPlugin = new LoadedServiceExtensionPlugin()
                    {
                        ServiceExtensionPluginType = type,
                        ServiceExtensionPluginInfo = pluginAttr,
                        ServiceExtensionPluginClassName = pluginAttr.ServiceExtensionPluginClass
                    };

                    yield return loadedPlugin;
                }
            }
        }

        /// <summary>
        /// Scans plugin files and then this assembly, like authentication modules, but returns
        /// early when the plugins folder is missing. In that case built-in lookup plugins are not
        /// registered either.
        /// </summary>
        public void LoadLookupPlugins()
        {
            //The dictionary for lookup plugins
            Dictionary<string, cyravik.Services.Plugins.LookupPlugin.LoadedLookupPlugin> loadedPlugins = new Dictionary<string, Services.Plugins.LookupPlugin.LoadedLookupPlugin>();
            //File info of reflection assembly
            FileInfo reflectionAssembly = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // plugins directory
            DirectoryInfo pluginDirectory = new DirectoryInfo(Path.Combine(reflectionAssembly.Directory.FullName, PluginDirectory));
            if (!pluginDirectory.Exists) return;

            _log.DebugFormat("Checking for lookup plugins in folder '{0}'", pluginDirectory.FullName);

            //Gettings dll files
            FileInfo[] dllFiles = pluginDirectory.GetFiles(LookupPluginDLLPattern);
            //Iterate all dlls
            foreach (FileInfo dllFile in dllFiles)
            {
                try
                {
                    _log.DebugFormat("Found DLL: {0}", dllFile.FullName);
                    // DLL-Assebmly laden
                    Assembly moduleAssembly = Assembly.LoadFile(dllFile.FullName);

                    foreach (var plugin in GetTypesWithLookupPluginInfoAttribute(moduleAssembly))
                    {
                        // Upper-cased class name as key; a later duplicate, from another file or
                        // from the built-in scan below, replaces this entry.
                        loadedPlugins[plugin.LookupPluginClassName.ToUpper()] = plugin;
                        _log.Info("Successfully loaded lookup plugin: " + plugin.LookupPluginType);
                    }
                }
                catch
                {
                    _log.DebugFormat("File '{0}' is no valid lookup plugin - file skipped.", dllFile.FullName);
                    // Continue, if there were a problem
                    continue;
                }
            }

            //Test, whether the internal assembly contains a type with the lookup attribute
            try
            {
                // Scanned after the plugin files, so a built-in lookup plugin with the same
                // upper-cased class name overrides the file-based one.
                Assembly internalAssembly = Assembly.GetExecutingAssembly();

                //Load plugin with attribute in internal assembly
                foreach (var plugin in GetTypesWithLookupPluginInfoAttribute(internalAssembly))
                {
                    loadedPlugins[plugin.LookupPluginClassName.ToUpper()] = plugin;
                    _log.Info("Successfully loaded lookup plugin: " + plugin.LookupPluginType);
                }
            }
            catch (Exception ex)
            {
                // Only built-in entries not yet added are lost; file-based plugins found earlier
                // stay in the dictionary.
                _log.Error("Could not load internal lookup  plugins", ex);
            }

            // An empty result leaves LookupPluginTypes unchanged.
            if (loadedPlugins.Count == 0)
                _log.Debug("No lookup plugins found.");
            else
            {
                StaticObjects.LookupPluginTypes = loadedPlugins;
            }
        }

        private static IEnumerable<cyravik.Services.Plugins.LookupPlugin.LoadedLookupPlugin> GetTypesWithLookupPluginInfoAttribute(Assembly plugin)
        {
            foreach (Type type in plugin.GetTypes())
            {
                //If the type contains a Lookup Plugin Info Attribute
                if (type.GetCustomAttributes(typeof(LookupPluginInfoAttribute), true)
                    .FirstOrDefault() is LookupPluginInfoAttribute pluginAttr)
                {
                    // Collects every extended field configuration attribute on the type, including
                    // inherited ones. The list is empty, never null, when there are none, and the
                    // as-cast never yields null because GetCustomAttributes already filtered by
                    // that attribute type.
                    List<LookupPluginExtendedFieldConfigurationValue> extFieldCfgList = type.GetCustomAttributes(typeof(LookupPluginExtendedFieldConfigurationValue), true).Select(x => x as LookupPluginExtendedFieldConfigurationValue).ToList();
                    //Create LookupPlugin-Info
                    LoadedLookupPlugin loadedPlugin = new LoadedLookupPlugin()
                    {
                        LookupPluginInfo = pluginAttr,
                        LookupPluginType = type,
                        LookupPluginClassName = pluginAttr.LookupPluginClass,
                        ExtendedFieldConfigurationValues = extFieldCfgList
                    };

                    yield return loadedPlugin;
                }
            }
        }

        /// <summary>
        /// Same shape as lookup plugins: plugin files first, then this assembly, with an early
        /// return that also skips the built-in scan when the plugins folder is missing.
        /// </summary>
        public void LoadTwoFactorAuthenticationPlugins()
        {
            //The dictionary for two factor authentication plugins
            Dictionary<string, LoadedTwoFactorAuthenticationPlugin> loadedPlugins = new Dictionary<string, LoadedTwoFactorAuthenticationPlugin>();
            //File info of reflection assembly
            FileInfo reflectionAssembly = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // plugins directory
            DirectoryInfo pluginDirectory = new DirectoryInfo(Path.Combine(reflectionAssembly.Directory.FullName, PluginDirectory));
            if (!pluginDirectory.Exists) return;

            _log.DebugFormat("Checking for two factor authentication plugins in folder '{0}'", pluginDirectory.FullName);

            //Gettings dll files
            FileInfo[] dllFiles = pluginDirectory.GetFiles(TwoFactorAuthenticationPluginDLLPattern);
            //Iterate all dlls
            foreach (FileInfo dllFile in dllFiles)
            {
                try
                {
                    _log.DebugFormat("Found DLL: {0}", dllFile.FullName);
                    // DLL-Assebmly laden
                    Assembly moduleAssembly = Assembly.LoadFile(dllFile.FullName);

                    // Lazy enumeration inside this try; a file whose types can't be read is
                    // skipped without the reason being logged.
                    foreach (var plugin in GetTypesWithTwoFactorAuthenticationPluginInfoAttribute(moduleAssembly))
                    {
                        // A null class name ends this file's loop; a duplicate upper-cased name
                        // keeps the entry loaded last.
                        loadedPlugins[plugin.TwoFactorAuthenticationPluginClassName.ToUpper()] = plugin;
                        _log.Info("Successfully loaded two factor authentication plugin: " + plugin.TwoFactorAuthenticationPluginType);
                    }
                }
                catch
                {
                    _log.DebugFormat("File '{0}' is no valid Ttwo factor authentication plugin - file skipped.", dllFile.FullName);
                    // Continue, if there were a problem
                    continue;
                }
            }

            //Test, whether the internal assembly contains a type with the two factor attribute
            try
            {
                // Scanned after the plugin files, so a built-in provider overrides a file-based
                // one with the same upper-cased class name.
                Assembly internalAssembly = Assembly.GetExecutingAssembly();

                //Load plugin with attribute in internal assembly
                foreach (var plugin in GetTypesWithTwoFactorAuthenticationPluginInfoAttribute(internalAssembly))
                {
                    loadedPlugins[plugin.TwoFactorAuthenticationPluginClassName.ToUpper()] = plugin;
                    _log.Info("Successfully loaded two factor authentication plugin: " + plugin.TwoFactorAuthenticationPluginType);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Could not load internal two factor authentication  plugins", ex);
            }

            // Published only when non-empty, replacing TwoFactorAuthenticationPluginTypes as a
            // whole.
            if (loadedPlugins.Count == 0)
                _log.Debug("No two factor authentication plugins found.");
            else
            {
                StaticObjects.TwoFactorAuthenticationPluginTypes = loadedPlugins;
            }
        }

        private static IEnumerable<LoadedTwoFactorAuthenticationPlugin> GetTypesWithTwoFactorAuthenticationPluginInfoAttribute(Assembly plugin)
        {
            foreach (Type type in plugin.GetTypes())
            {
                //If the type contains a Two Factor Authentication Plugin Info Attribute
                if (type.GetCustomAttributes(typeof(TwoFactorAuthenticationPluginInfoAttribute), true)
                    .FirstOrDefault() is TwoFactorAuthenticationPluginInfoAttribute pluginAttr)
                {
                    //Create TwoFactorAuthenticationPlugin-Info
                    LoadedTwoFactorAuthenticationPlugin loadedPlugin = new LoadedTwoFactorAuthenticationPlugin()
                    {
                        TwoFactorAuthenticationPluginInfo = pluginAttr,
                        TwoFactorAuthenticationPluginType = type,
                        TwoFactorAuthenticationPluginClassName = pluginAttr.TwoFactorAuthenticationPluginClass
                    };

                    yield return loadedPlugin;
                }
            }
        }

        /// <summary>
        /// Same shape as lookup plugins: plugin files first, then this assembly, whose entries
        /// override file-based gateways with the same upper-cased class name. A missing plugins
        /// folder returns early and skips both scans.
        /// </summary>
        public void LoadCloudServiceGatewayPlugins()
        {
            // The dictionary for cloud service gateway plugins
            Dictionary<string, LoadedCloudServiceGatewayPlugin> loadedPlugins = new Dictionary<string, LoadedCloudServiceGatewayPlugin>();
            // File info of reflection assembly
            FileInfo reflectionAssembly = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // plugins directory
            DirectoryInfo pluginDirectory = new DirectoryInfo(Path.Combine(reflectionAssembly.Directory.FullName, PluginDirectory));
            if (!pluginDirectory.Exists) return;

            _log.DebugFormat("Checking for cloud service gateway plugins in folder '{0}'", pluginDirectory.FullName);

            // Gattings dll files
            FileInfo[] dllFiles = pluginDirectory.GetFiles(CloudServiceGatewayPluginDLLPattern);
            // Iterate all dlls
            foreach (FileInfo dllFile in dllFiles)
            {
                try
                {
                    _log.DebugFormat("Found DLL: {0}", dllFile.FullName);
                    // DLL assebmly load
                    Assembly pluginAssembly = Assembly.LoadFile(dllFile.FullName);

                    // Lazy enumeration inside this try; a failing file is skipped and its reason
                    // is not logged.
                    foreach (var plugin in GetTypesWithCloudServiceGatewayPluginInfoAttribute(pluginAssembly))
                    {
                        // A null CloudServiceGatewayPluginClass skips the rest of this file;
                        // duplicates keep the entry loaded last.
                        loadedPlugins[plugin.CloudServiceGatewayPluginClassName.ToUpper()] = plugin;
                        _log.Info("Successfully loaded cloud service gateway plugin: " + plugin.CloudServiceGatewayPluginType);
                    }
                }
                catch
                {
                    _log.DebugFormat("File '{0}' is no valid cloud service gateway plugin - file skipped.", dllFile.FullName);
                    // Continue, if there were a problem
                    continue;
                }
            }

            // Test, whether the internal assembly contains a type with the cloud service gateway attribute
            try
            {
                Assembly internalAssembly = Assembly.GetExecutingAssembly();

                // Load plugin with attribute in internal assembly
                foreach (var plugin in GetTypesWithCloudServiceGatewayPluginInfoAttribute(internalAssembly))
                {
                    loadedPlugins[plugin.CloudServiceGatewayPluginClassName.ToUpper()] = plugin;
                    _log.Info("Successfully loaded lookup plugin: " + plugin.CloudServiceGatewayPluginType);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Could not load internal lookup  plugins", ex);
            }

            // An empty result leaves CloudServiceGatewayPluginTypes unchanged.
            if (loadedPlugins.Count == 0)
                _log.Debug("No lookup plugins found.");
            else
            {
                // add the loaded plug-ins to the static object
                StaticObjects.CloudServiceGatewayPluginTypes = loadedPlugins;
            }
        }

        private static IEnumerable<LoadedCloudServiceGatewayPlugin> GetTypesWithCloudServiceGatewayPluginInfoAttribute(Assembly plugin)
        {
            foreach (Type type in plugin.GetTypes())
            {
                // If the type contains a Cloud Service Gateway Plugin Info Attribute
                if (type.GetCustomAttributes(typeof(CloudServiceGatewayPluginInfoAttribute), true)
                    .FirstOrDefault() is CloudServiceGatewayPluginInfoAttribute pluginAttr)
                {
                    // Create CloudServiceGatewayPlugin-Info
                    LoadedCloudServiceGatewayPlugin loadedPlugin = new LoadedCloudServiceGatewayPlugin()
                    {
                        CloudServiceGatewayPluginInfo = pluginAttr,
                        CloudServiceGatewayPluginType = type,
                        CloudServiceGatewayPluginClassName = pluginAttr.CloudServiceGatewayPluginClass
                    };

                    // Yielding one gateway at a time lets the caller register it before the next
                    // type is inspected, so a failure on a later type keeps the earlier ones.
                    yield return loadedPlugin;
                }
            }
        }
    }
}
