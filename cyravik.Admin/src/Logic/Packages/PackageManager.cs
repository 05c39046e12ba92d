/*
 * Finds database package folders under a product directory and turns each into a ProductPackage
 * record, then deploys or removes those packages. GetAvailablePostgreSQLPackages does the scan: it
 * matches folder names, reads each folder's version, moves a misplaced pg_ctl settings file,
 * checks for pg_ctl.exe and the package zip, and drops versions above the ForceDatabaseVersion
 * setting. GetAllPackagesForProduct adds the path of any registered service for each package, and
 * CleanUpProductPackages uses that list to undeploy older versions. DeployPackage and
 * UndeployPackage check the platform and product type before handing the zip work to ZipHelper.
 */
using ProductVersion = cyravik.Contract.Common.ProductVersion;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using cyravik.Admin.Data;
using cyravik.Admin.Exceptions;
using cyravik.Admin.Helpers;
using cyravik.AdminContract.Common;
using log4net;
using ServiceStack;

namespace cyravik.Admin.Logic.Packages {
    internal static class PackageManager {
        private static ILog _log = LogManager.GetLogger("cyravik.Admin.Logic.Packages.PackageManager");

        /// <summary>
        /// Holds the package file paths already reported as omitted by ForceDatabaseVersion, so
        /// each path is warned about only once per process. The shown code only adds to it and
        /// never clears it.
        /// </summary>
        private static List<string> _omittedPackages = new List<string>();

        /// <summary>
        /// Returns null for any product that is not of Database type. Otherwise it returns the
        /// scanned list, with ExistingServiceExeFile filled from a service looked up by each
        /// package's pg_ctl path.
        /// </summary>
        internal static List<ProductPackage> GetAllPackagesForProduct(InstalledProduct prod) {
            List<ProductPackage> packages = null;

            if (prod.InstalledProductType == dvProductType.Database || prod.InstalledProductType == dvProductType.Database) {
                packages = GetAvailablePostgreSQLPackages(prod.FullFolderName);
                if (packages != null && packages.Count() > 0) {
                    foreach (var p in packages) {
                        if (!string.IsNullOrEmpty(p.ExeFile)) {
                            using (var regKeySvcList = ServiceHelper.GetService(p.ExeFile)) {
                                if (regKeySvcList != null) {
                                    // The service path may be stored in quotes. Trimming them
                                    // gives a plain path, so "\"X\\pg_ctl.exe\"" becomes
                                    // X\pg_ctl.exe.
                                    p.ExistingServiceExeFile = regKeySvcList.PathName.Trim('\"');
                                } else {
                                    p.ExistingServiceExeFile = null;
                                }
                            }
                        }
                    }
                }
            }
            return packages;
        }

        internal static List<ProductPackage> GetAllPackagesInDirectory(string fullName) {
            return GetAvailablePostgreSQLPackages(fullName);
        }

        /// <summary>
        /// Runs only when the product reports a current package. Each deployed package with a lower
        /// version is undeployed, and each undeployed deprecated folder is removed if it is empty.
        /// </summary>
        internal static void CleanUpProductPackages(InstalledProduct prod) {
            var packages = GetAllPackagesForProduct(prod);
            var current = prod.GetProductPackage(null);
            if (current != null) {
                foreach (var p in packages) {
                    if (p.Version < current.Version && p.Deployed) {
                        // This call throws if the running service uses this package's exe, which
                        // ends the loop. It also leaves p.Deployed true, so the check below skips
                        // this package until the next scan.
                        UndeployPackage(prod, p);
                    }
                    if (!p.Deployed && p.Deprecated) {
                        clsHelper.ClearDirectoryIfEmpty(p.Path);
                    }
                }
            }
        }

        /// <summary>
        /// Never returns null. A missing directory or any failure gives an empty or partial list,
        /// sorted ascending by version.
        /// </summary>
        private static List<ProductPackage> GetAvailablePostgreSQLPackages(string productPath) {
            List<ProductPackage> packages = new List<ProductPackage>();
            try {
                //get setting in case that only specific version of postgresql installation should be deployed
                ProductVersion versionRestriction = null;
                // An unparsable setting only logs a warning and leaves the restriction null, so
                // every version is accepted.
                if (!string.IsNullOrEmpty(Program.CurrentSettings.CurrentBaseSettings.ForceDatabaseVersion)) {
                    try {
                        versionRestriction = new ProductVersion(Program.CurrentSettings.CurrentBaseSettings.ForceDatabaseVersion);
                    } catch (Exception e) {
                        versionRestriction = null;
                        _log.Warn("Invalid configuration value 'ForceDatabaseVersion'. Value will have no effect.");
                    }
                }

                var dirmain = new DirectoryInfo(productPath);
                if (dirmain.Exists) {
                    // The "*-*" filter only narrows the folders to test. The regex accepts win-x64
                    // or win-x32, optionally followed by -major.minor or -major.minor.patch.
                    // "win-x64-10.4" and "win-x32" match, but "win-x64-10" and "linux-x64-10.4" do
                    // not.
                    foreach (var dir in dirmain.GetDirectories("*-*")) {
                        try {
                            var m = Regex.IsMatch(dir.Name, @"^win-(x64|x32)(-\d+\.\d+(\.\d+)?)?$");
                            if (m) {
                                var p = new ProductPackage();
                                p.ProductType = dvProductType.Database;
                                p.IsX64 = dir.Name.StartsWithIgnoreCase("win-x64");
                                p.Path = dir.FullName;
                                p.ProductPath = productPath;
                                p.Deployed = false;
                                p.Deprecated = false;

                                // Splitting "win-x64-10.4" gives [win, x64, 10.4], so parts[2] is
                                // the version. A bare "win-x64" gives only two parts, so it gets
                                // the fixed version 9.3 and is marked deprecated.
                                var parts = dir.Name.Split('-');
                                if (parts.Length < 3) {
                                    p.Version = new ProductVersion("9.3");//because this is an old shrtpath version
                                    p.Deprecated = true;
                                } else
                                    p.Version = new ProductVersion(parts[2]);

                                //handling for pgctl config file
                                var cfgFileOld = Path.Combine(dir.FullName, "pg_ctl.exe.dvsettings");
                                var cfgFileWrong = Path.Combine(dir.FullName, "bin", "pg_ctl.exe.dvsettings");
                                // The settings file belongs at the package root. A copy found in
                                // bin is moved up, or deleted if the root already has one, so the
                                // root copy always wins.
                                if (File.Exists(cfgFileWrong)) {
                                    //handling - file in bin folder is moved to root level unless one already exists there
                                    if (!File.Exists(cfgFileOld)) {
                                        File.Move(cfgFileWrong, cfgFileOld);
                                    } else {
                                        File.Delete(cfgFileWrong);
                                    }
                                }

                                if (File.Exists(cfgFileOld)) {
                                    p.ConfigurationFile = cfgFileOld;
                                }

                                // ExeFile is set whether or not the file exists, so the service
                                // lookup and the running-service check can still compare paths.
                                // Only the existence of pg_ctl.exe marks the package as deployed,
                                // and its file version then replaces the version taken from the
                                // folder name.
                                var exeFile = Path.Combine(dir.FullName, "bin", "pg_ctl.exe");
                                if (File.Exists(exeFile)) {
                                    p.ExeFile = exeFile;
                                    p.Version = new ProductVersion(FileVersionInfo.GetVersionInfo(exeFile).FileVersion);
                                    p.Deployed = true;
                                } else {
                                    p.ExeFile = exeFile;
                                }
                                var osstring = p.IsX64 ? "win-x64" : "win-x32";
                                // The zip name comes from the version's major and minor parts and
                                // the OS. Version 10.4 on x64 gives package-pg-10.4-win-x64.zip
                                // inside the package folder.
                                var pkg = Path.Combine(dir.FullName, string.Format("package-pg-{0}.{1}-{2}.zip", p.Version.Major, p.Version.Minor, osstring));
                                p.PackageFile = pkg;
                                p.PackageFileAvailable = File.Exists(pkg);
                                // A version equal to the forced one is kept and only higher ones
                                // are dropped. With ForceDatabaseVersion=10.4, version 10.4 is
                                // kept and 11.2 is omitted.
                                if (versionRestriction == null || p.Version <= versionRestriction) {
                                    packages.Add(p);
                                } else {
                                    if (!_omittedPackages.Contains(p.PackageFile)) {
                                        _log.Warn("Package will be omitted because of 'ForceDatabaseVersion=" + versionRestriction + "':" + p.ToString());
                                        _omittedPackages.Add(p.PackageFile);
                                    }
                                }
                            }
                        } catch (Exception exp) {
                            // A failure in one folder is logged and the scan goes on with the next
                            // folder.
                            _log.Error("Error while determining produt sub directory " + dir.FullName + ". Details:", exp);
                        }
                    }
                }
            } catch (Exception e) {
                _log.Error("Error while determining product main directory " + productPath + ". Details:", e);
            }
            //sort acending
            var list = packages.OrderBy(e => e.Version).ToList();
            return list;
        }

        /// <summary>
        /// Deploys the package.
        /// </summary>
        /// <param name="product">The product.</param>
        /// <param name="package">The package.</param>
        /// <returns></returns>
        /// <exception cref="OperationNotSupportedException"></exception>
        /// <exception cref="IncompatiblePackageException"></exception>
        /// <exception cref="WrongProductException"></exception>
        /// <exception cref="PackageNotAvailableException"></exception>
        public static bool DeployPackage(InstalledProduct product, ProductPackage package = null) {
            // Checks run in this order: Linux, matching product type, Database product, package
            // zip present. Each failed check throws rather than returning false.
            var fSuccess = false;
            if (PlatformHelper.IsLinux) {
                throw new OperationNotSupportedException("Deploy Product", MessagesResources.OperationNotSupportedException_Linux);
            }

            if (!(product.InstalledProductType == package.ProductType)) {
                throw new IncompatiblePackageException("Deploy Product", MessagesResources.IncompatiblePackageException, package.ProductType, product.InstalledProductType);
            }

            if (!(product.InstalledProductType == dvProductType.Database)) {
                throw new WrongProductException("Deploy Product", MessagesResources.WrongProductException);
            }
            if (!package.PackageFileAvailable) {
                throw new PackageNotAvailableException("Deploy Product", MessagesResources.PackageNotAvailableException, package.PackageFile);
            }
            _log.Info(string.Format("Deploying package {0}.", package));
            // Extracts the zip into the package's own folder, which is where the next scan looks
            // for bin\pg_ctl.exe to mark the package as deployed.
            var z = ZipHelper.UnzipPackage(package.PackageFile, package.Path);
            // The success flag is the Result of whatever UnzipPackage returns.
            fSuccess = z.Result;
            if (fSuccess) {
                _log.Info(string.Format("Sucessfully deployed package {0}.", package));
            } else {
                _log.Error(string.Format("Error while deploying package {0}.For details see previous errors.", package));
            }
            return fSuccess;
        }

        public static bool UndeployPackage(InstalledProduct product, ProductPackage package) {
            var fSuccess = false;
            _log.Info(string.Format("Validation: Undeploying package {0}.", package));
            if (PlatformHelper.IsLinux) {
                throw new OperationNotSupportedException("Undeploy Product", MessagesResources.OperationNotSupportedException_Linux);
            }

            if (!(product.InstalledProductType == package.ProductType)) {
                throw new IncompatiblePackageException("Undeploy Product", MessagesResources.IncompatiblePackageException, package.ProductType, product.InstalledProductType);
            }

            if (!(product.InstalledProductType == dvProductType.Database)) {
                throw new WrongProductException("Undeploy Product", MessagesResources.WrongProductException);
            }
            // Blocks removal only when the service is running and the product's exe path equals
            // this package's ExeFile, as compared by string.Equals.
            if (product.ServiceRunning && product.FullExePathName.Equals(package.ExeFile)) {
                throw new DatabaseUpgradeValidationException("Undeploy Product", MessagesResources.DatabaseUpgradeValidationException_ServiceIsRunning);
            }
            _log.Info(string.Format("Execution: Undeploying package {0}.", package));
            try {
                // Unlike the validation checks above, a failure during removal is logged and
                // reported as false instead of being thrown.
                fSuccess = ZipHelper.RemovePackagePhysical(package.PackageFile, package.Path);
                _log.Info(string.Format("Result: Undeploying package {0} successful.", package));
            } catch (Exception exp) {
                _log.Error(string.Format("Could not remove deployed package {0}. Details:", package), exp);
            }
            return fSuccess;
        }

    }

    /// <summary>
    /// Describes one version folder. Deployed means pg_ctl.exe was found in bin, and Deprecated
    /// means the folder name carried no version.
    /// </summary>
    public class ProductPackage {
        public string Path { get; set; }
        public string ConfigurationFile { get; set; }
        public string ExeFile { get; set; }
        public ProductVersion Version { get; set; }
        public bool IsX64 { get; set; }
        public string PackageFile { get; internal set; }
        public string ExistingServiceExeFile { get; set; }
        public dvProductType ProductType { get; set; }
        public string ProductPath { get; internal set; }
        public bool Deprecated { get; internal set; }
        public bool Deployed { get; internal set; }
        public bool PackageFileAvailable { get; internal set; }

        /// <summary>
        /// Builds a log label such as "DEPRECATED-Database-x64-9.3-undeployed". The version part is
        /// whatever ProductVersion's ToString gives, and the package variable plays no part in the
        /// result.
        /// </summary>
        public override string ToString() {
            var package = System.IO.Path.GetFileNameWithoutExtension(this.PackageFile);
            var os = this.IsX64 ? "x64" : "x32";
            var state = this.Deployed ? "deployed" : "undeployed";
            var deprecatedString = this.Deprecated ? "DEPRECATED-" : "";
            return string.Format("{0}{1}-{2}-{3}-{4}", deprecatedString, this.ProductType, os, Version, state);
        }
    }
}
