using System;
using System.IO;
using System.Windows.Forms;
using cyravik.AdminContract;

namespace dratelor.fibudoc.Admin
{
    /// <summary>
    /// The program class.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Registered before frmMain is created so that types the form needs from the parent
            // folder can already be resolved.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }

        private static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Get the name of the app's assembly
            var appAssemblyFile = System.Reflection.Assembly.GetExecutingAssembly();
            // Location is the path the executable was loaded from; its parent folder is the
            // probing root.
            var appLocation = new FileInfo(appAssemblyFile.Location);

            // This is the directory containing your app's main assembly
            var execDir = appLocation.Directory;

            // This is the APPLICATION root directory
            var appRootDir = execDir.Parent;

            // Use the naming convention expected by the calling assembly to get the culture info
            string[] assemblyParts = args.Name.Split(new[] { ',' });
            string assemblyDisplayName = assemblyParts[0];
            // The third comma-separated part of a full name is "Culture=xx"; text after '=' is the
            // culture. Short names with fewer than three parts yield null.
            string culture = assemblyParts.Length >= 3 ? assemblyParts[2].Substring(assemblyParts[2].IndexOf('=') + 1) : null;
            string expectedDLLName = assemblyDisplayName + ".dll";

            // Determine whether or not the calling assembly is asking for a .resources (localized) assembly.
            // If so, ADD the culture name into the path to probe
            string assemblyPathName;
            if (assemblyDisplayName.EndsWith(".resources"))
            {
                // Satellite resources sit in a culture subfolder of the root, e.g.
                // "de\X.resources.dll"; a null culture here would make Path.Combine throw.
                string cultureSpecificDir = Path.Combine(appRootDir.FullName, culture);
                assemblyPathName = Path.Combine(cultureSpecificDir, expectedDLLName);
            }
            else
                assemblyPathName = Path.Combine(appRootDir.FullName, expectedDLLName);

            // Attempt to load the expected DLL
            if (File.Exists(assemblyPathName))
            {
                // Load the DLL and return the assembly (used to resolve the calling assembly request)
                System.Reflection.Assembly extensionAssembly = System.Reflection.Assembly.LoadFrom(assemblyPathName);
                return extensionAssembly;
            }
            // Returning null lets the runtime report the load failure normally instead of this
            // handler hiding it.
            return null;
        }
    }
}
