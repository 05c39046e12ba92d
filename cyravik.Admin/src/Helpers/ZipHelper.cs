using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace cyravik.Admin.Helpers
{
	/// <summary>
	/// Helper class to work with compressed Zip archives
	/// </summary>
	internal static class ZipHelper
	{
		/// <summary>
		/// Gets the logger
		/// </summary>
		private static ILog _log = LogManager.GetLogger("cyravik.Admin");

		/// <summary>
		/// Unzips a package to the given destination path
		/// </summary>
		/// <param name="package">Package filename</param>
		/// <param name="destinationPath">Target path</param>
		/// <returns><c>true</c> if unzip operation was successful; otherwise <c>false</c></returns>
		internal static async Task<bool> UnzipPackage(string package, string destinationPath)
		{
			try
			{
				if (string.IsNullOrEmpty(destinationPath)) throw new ArgumentNullException("Please specify a valid target path.");
				if (string.IsNullOrEmpty(package)) throw new ArgumentNullException("Please specify a valid package.");
				if (!Directory.Exists(destinationPath)) throw new DirectoryNotFoundException("Please specify a valid target path.");
				// Every check throws inside the try, so callers only see false plus a log entry.
				if (!File.Exists(package)) throw new DirectoryNotFoundException("Please specify a valid package.");

				// Extraction is synchronous, so it is moved off the caller's thread.
				// ExtractToDirectory throws IOException if a target file already exists, and files
				// extracted before that point remain.
				await Task.Run(() => { System.IO.Compression.ZipFile.ExtractToDirectory(package, destinationPath); });
				return true;
			}
			catch (Exception ex)
			{
				_log.Error("Error unzipping package " + package + " to  " + destinationPath + ". Details:", ex);
				return false;
			}
		}

		/// <summary>
		/// Undeploys a deployed software package
		/// </summary>
		/// <param name="package">Package name</param>
		/// <param name="destinationPath">Path of deployment</param>
		/// <returns><c>true</c> if unzip operation was successful; otherwise <c>false</c></returns>
		internal static bool RemovePackagePhysical(string package, string destinationPath)
		{
			try
			{
				if (string.IsNullOrEmpty(destinationPath)) throw new ArgumentNullException("Please specify a valid target path.");
				if (string.IsNullOrEmpty(package)) throw new ArgumentNullException("Please specify a valid package.");

				string packageName = Path.GetFileNameWithoutExtension(package);
				// The uninstall list is keyed by the package file name without extension:
				// "C:\pkg\Viewer.zip" is looked up as "Viewer".
				if (!Resources.PackageContents.Packages.ContainsKey(packageName))
					throw new InvalidDataException("Please specify a valid package. Uninstall information not found.");

				List<string> fileList = Resources.PackageContents.Packages[packageName];
				if (!Directory.Exists(destinationPath)) throw new DirectoryNotFoundException("Please specify a valid target path.");

				List<string> directories = new List<string>();

				foreach (string fileInPackage in fileList)
				{
					// Entries are relative to destinationPath. A trailing "/" marks a directory,
					// which is removed later and only if empty.
					string targetPath = Path.Combine(destinationPath, fileInPackage);
					if (fileInPackage.EndsWith("/"))
					{
						//it's a folder for addition to be removed later
						string targetFolder = targetPath.Substring(0, targetPath.Length - 1);
						string[] entries = fileInPackage.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

						// Stripping the trailing slash lets duplicate folder entries compare
						// equal.
						if (!directories.Contains(targetFolder)) directories.Add(targetFolder);
					}
					else
					{
						//it's a file to be removed
						try
						{
							// Each deletion is isolated, so a missing or locked file is logged and
							// does not stop the rest.
							if (File.Exists(targetPath))
								File.Delete(targetPath);
							else
								_log.Warn("Undeloy package " + package + ": Could not find file " + targetPath + ".");
						}
						catch (Exception)
						{
							_log.Error("Undeloy package " + package + ": Unknow error while removing " + targetPath + ".");
						}
					}

				}


				//iterate recursively to root backwards
				foreach (string directory in directories.OrderByDescending(str => str.Length))
				{
					// Longest paths come first, so children are handled before their parents. The
					// non-recursive delete keeps folders that hold files not listed in the
					// package.
					if (Directory.Exists(directory))
					{
						if (Directory.GetFiles(directory).Length == 0 && Directory.GetDirectories(directory).Length == 0)
						{
							try
							{
								Directory.Delete(directory, false);
							}
							catch (Exception)
							{
								_log.Warn("Undeloy package " + package + ": Could not find delete directory " + directory + ".");
							}
						}
					}
				}

				//try to remove target folder as well. will result in an exception if something is still in there.
				if (Directory.Exists(destinationPath))
				{
					// The deployment folder is removed only when nothing is left in it.
					if (Directory.GetFiles(destinationPath).Length == 0 && Directory.GetDirectories(destinationPath).Length == 0)
					{
						try
						{
							Directory.Delete(destinationPath, false);
						}
						catch (Exception)
						{
							_log.Warn("Undeloy package " + package + ": Could not find delete directory " + destinationPath + ".");
						}
					}
				}
				// Returns true even when some files or folders could not be removed; those only
				// produce log entries.
				return true;
			}
			catch (Exception ex)
			{
				_log.Error("Error undeploying package " + package + " to  " + destinationPath + ". Details:", ex);
				return false;
			}
		}
	}
}
