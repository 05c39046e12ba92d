// Stand-in for CS-Script (CSScriptLibrary): CSScript.Load/LoadCode compile a C# script with the CodeDom C# compiler
// (Mono ships it) against the assemblies loaded in the process (plus those GlobalSettings.AddSearchDir lets it find);
// Assembly.CreateObject("*") makes the first public class.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CSScriptLibrary
{
    public static class CSScript
    {
        public static Settings GlobalSettings { get; } = new Settings();

        public static Assembly Load(string scriptFile)
        {
            // This stub compiles on every call. CS-Script keeps compiled script assemblies in a
            // cache and reuses them while the script file is unchanged.
            return Load(scriptFile, null, false);
        }

        public static Assembly Load(string scriptFile, string assemblyFile, bool debugBuild)
        {
            return Compile(File.ReadAllText(scriptFile), assemblyFile, debugBuild, scriptFile);
        }

        public static Assembly LoadCode(string scriptText, string assemblyFile = null, bool debugBuild = false)
        {
            return Compile(scriptText, assemblyFile, debugBuild, null);
        }

        private static Assembly Compile(string code, string assemblyFile, bool debugBuild, string sourceName)
        {
            var parameters = new CompilerParameters
            {
                GenerateInMemory = assemblyFile == null,
                GenerateExecutable = false,
                IncludeDebugInformation = debugBuild,
                TreatWarningsAsErrors = false,
            };
            if (assemblyFile != null)
                parameters.OutputAssembly = assemblyFile;
            // Search dirs: the compiler looks there for references, and a "using A.B;" whose A.B.dll lies there
            // is referenced (CS-Script's namespace-to-assembly resolution).
            foreach (var dir in GlobalSettings.SearchDirs)
                parameters.CompilerOptions += " -lib:\"" + dir + "\"";
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                string location;
                try { location = assembly.IsDynamic ? null : assembly.Location; }
                catch (NotSupportedException) { location = null; }
                if (string.IsNullOrEmpty(location)) continue;
                if (seen.Add(Path.GetFileName(location)))
                    parameters.ReferencedAssemblies.Add(location);
            }
            foreach (System.Text.RegularExpressions.Match u in System.Text.RegularExpressions.Regex.Matches(code, @"^\s*using\s+([\w\.]+)\s*;", System.Text.RegularExpressions.RegexOptions.Multiline))
            {
                var dll = GlobalSettings.SearchDirs.Select(d => Path.Combine(d, u.Groups[1].Value + ".dll")).FirstOrDefault(File.Exists);
                if (dll != null && seen.Add(Path.GetFileName(dll)))
                    parameters.ReferencedAssemblies.Add(dll);
            }
            using (var provider = new Microsoft.CSharp.CSharpCodeProvider())
            {
                var results = provider.CompileAssemblyFromSource(parameters, code);
                var errors = results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).ToList();
                if (errors.Count > 0)
                {
                    var message = new StringBuilder("Script compilation failed" + (sourceName != null ? " (" + sourceName + ")" : "") + ":");
                    foreach (var error in errors)
                        message.AppendLine().Append("(" + error.Line + "," + error.Column + "): " + error.ErrorNumber + " " + error.ErrorText);
                    throw new CompilerException(message.ToString());
                }
                return results.CompiledAssembly;
            }
        }
    }

    public class Settings
    {
        internal List<string> SearchDirs { get; } = new List<string>();

        public void AddSearchDir(string dir)
        {
            if (!string.IsNullOrEmpty(dir) && !SearchDirs.Contains(dir))
                SearchDirs.Add(dir);
        }
    }

}

/// <summary>Extension methods of the script assemblies, visible without a using directive.</summary>
public static class CSScriptLibraryExtensionMethods
{
        /// <summary>Creates an instance of the named type; "*" takes the first public non-abstract class of the script.</summary>
        public static object CreateObject(this Assembly assembly, string typeName, params object[] args)
        {
            Type type;
            if (typeName == "*")
                type = assembly.GetTypes().FirstOrDefault(t => t.IsClass && t.IsPublic && !t.IsAbstract);
            else
                type = assembly.GetType(typeName) ?? assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
            if (type == null)
                throw new ApplicationException("Type " + typeName + " cannot be found.");
            return Activator.CreateInstance(type, args);
        }
    }

namespace CSScriptLibrary
{
    public class CompilerException : ApplicationException
    {
        public CompilerException(string message) : base(message) { }
    }
}
