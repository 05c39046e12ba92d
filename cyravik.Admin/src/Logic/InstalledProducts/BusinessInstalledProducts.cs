/*
 * Manages every installed product held in one static concurrent map. It looks products up by
 * folder name; installs, reconfigures, starts, stops, restarts and removes their Windows services;
 * writes product configurations with port, HTTPS alias and log4net handling; upgrades the
 * PostgreSQL Database product; serves log files; and stores, backs up, checks and activates
 * licenses. Instance methods use the caller's session only to localize exceptions. Long operations
 * set product.State first and put it back to Normal when they end or fail. The Database install
 * and upgrade run as chains of cold tasks that pass a bool from stage to stage, and
 * ConfigureProduct reserves ports before it can call itself for other products.
 */
using cyravik.AdminContract.Common;
using cyravik.Admin.Common;
using cyravik.Admin.Data;
using cyravik.Admin.Events;
using cyravik.Admin.Exceptions;
using cyravik.Admin.Helpers;
using cyravik.Admin.Licensing;
using cyravik.Admin.Licensing.LicenseContract;
using cyravik.Admin.Logic.Packages;
using cyravik.Licensing;
using ServiceStack;
using ServiceStack.Text;
using ServiceStack.Web;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Service = cyravik.Admin.Helpers.Service;
using LicenseException = cyravik.Admin.Exceptions.LicenseException;

namespace cyravik.Admin.Logic.InstalledProducts
{
    /// <summary>
    /// Instances hold nothing but the caller's session. All product data lives in the static map,
    /// so any number of instances work on the same shared InstalledProduct objects, including the
    /// nested ones created by SetHttpInfoPortForAllRelevantProducts and AutoActivateLicense. The
    /// static members need no instance and serve lookups, DTO mapping and the info-port repair.
    /// </summary>
    public class BusinessInstalledProducts : IDisposable
    {
        /// <summary>
        /// Read only for its UiCulture when an exception is built. It is handed on unchanged to the
        /// nested instance in AutoActivateLicense and to the LicenseManager in CheckLicenses.
        /// </summary>
        private AdminUserSession _userSession;

        /// <summary>
        /// The static map is shared by every instance and every session, so all members read the
        /// same product set.
        /// </summary>
        public static ConcurrentDictionary<string, InstalledProduct> CurrentInstalledProducts = new ConcurrentDictionary<string, InstalledProduct>();
        /// <summary>
        /// Static, so the task lambdas in InstallService and UpgradeProduct keep logging through it
        /// after the calling method has returned.
        /// </summary>
        private static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Admin");
        /// <summary>
        /// The session is stored as given, without a null check. Every exception thrown later reads
        /// its UiCulture.
        /// </summary>
        public BusinessInstalledProducts(AdminUserSession session)
        {
            _userSession = session;
        }

        public void Dispose()
        {
          
        }

        /// <summary>
        /// Each read builds a new List from the map's values: a snapshot that callers can iterate
        /// or filter while other threads add or remove entries. The list is separate from the map,
        /// but the InstalledProduct objects in it are the shared ones, so state or configuration
        /// changes made through them are seen everywhere. The null branch only matters if the
        /// public field is reassigned to null.
        /// </summary>
        public static IList<InstalledProduct> CurrentInstalledProductList
        {
            get
            {
                if (CurrentInstalledProducts == null)
                    return null;
                else
                    return CurrentInstalledProducts.Values.ToList();
            }
        }

        /// <summary>
        /// Counts products with InstalledAsService set, not all entries. For example, three
        /// products of which two run as services give 2.
        /// </summary>
        public static int CountInstalledProducts()
        {
            int i = 0;

            foreach (var item in CurrentInstalledProductList)
            {
                if (item.InstalledAsService)
                {
                    i++;
                }
            }

            return i;
        }

        /// <summary>
        /// Several methods read AdminProduct.CurrentConfiguration.LogBaseDirectory through this
        /// property, so they need an Admin product to be found. FirstOrDefault yields null when
        /// none matches. Each read scans a fresh snapshot; the result is not cached.
        /// </summary>
        public static InstalledProduct AdminProduct
        {
            get
            {
                // Path.GetDirectoryName returns the folder of the running assembly without a
                // trailing separator. The folder comparison below therefore only matches a
                // FullFolderName written in the same form.
                string asmFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                if (CurrentInstalledProducts == null)
                    return null;
                else if (Program.CurrentSettings.UsingDebugFolder)
                {
                    // From a debug folder the executable is not in a product folder, so Admin is
                    // found by its product type instead.
                    return CurrentInstalledProducts.Values.ToList().FirstOrDefault(p =>
                        {
                            return p.InstalledProductType == AdminContract.Common.dvProductType.Admin;
                        });
                }
                else
                {
                    return CurrentInstalledProducts.Values.ToList().FirstOrDefault(p =>
                    {
                        // Otherwise Admin is the product whose folder equals the running
                        // assembly's folder, compared ignoring case.
                        return p.FullFolderName.Equals(asmFolder, StringComparison.InvariantCultureIgnoreCase);                                              
                    });
                }
            }
        }

        /// <summary>
        /// Returns the first product of type Database, or null when there is none. Unlike
        /// AdminProduct, it does not test the map for null first.
        /// </summary>
        public static InstalledProduct DatabaseProduct
        {
            get
            {
                return CurrentInstalledProducts.Values.ToList().FirstOrDefault(p => p.InstalledProductType == AdminContract.Common.dvProductType.Database);
            }
        }

        /// <summary>
        /// Default progress sink for InstallService. The event goes to the server events singleton
        /// as it is, without the field defaults or the one-second pause that UpgradeProduct's
        /// default sender adds.
        /// </summary>
        private void StandardInformationAction(AdminContract.Common.AdminInformationEventArgs info) 
        {
            ServerEventsManager.Instance.SendInformation(info);
        }

        /// <summary>
        /// Registers a product as a Windows service. A Database product takes an asynchronous path:
        /// a cold task deploys the product package, then its continuation writes the configuration
        /// and installs the PostgreSQL service through PostgresHelper. Every other product is
        /// registered synchronously through Service.Create, after the service account has been
        /// resolved, optionally created, and granted the logon-as-service right. The product stays
        /// in AdminOperation while the work runs. On the Database path with wait false, the method
        /// returns while the tasks still run, and the continuation puts the state back.
        /// </summary>
        public void InstallService(InstalledProduct product, AdminContract.Operations.InstalledProducts.InstallService request, bool wait = false,
            Action<AdminContract.Common.AdminInformationEventArgs> informationAction = null,
            bool createUserIfNotExists=false)
        {
            try
            {
                // The state is set before the platform check and inside the try. That way the
                // outer catch puts it back to Normal for every failure, the Linux rejection
                // included.
                product.State = AdminContract.Common.dvProductState.AdminOperation;
                // A caller that passes no callback gets StandardInformationAction, so the
                // PostgreSQL install always has a sink for its progress events.
                if (informationAction == null)
                {
                    informationAction = StandardInformationAction;
                }

                if (PlatformHelper.IsLinux)
                {
                    throw new OperationNotSupportedException(_userSession.UiCulture, "Install Service", MessagesResources.OperationNotSupportedException_Linux);
                }

                if (product.InstalledProductType == AdminContract.Common.dvProductType.Database)
                {
                    // The requested display name is compared against the ServiceName of each
                    // installed Windows service. ServiceController.GetServices is queried again on
                    // every loop pass, so each candidate name is checked against the current list
                    // of services.
                    string serviceName = request.Product.ServiceDisplayName;
                    ServiceController serviceController = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName.Equals(serviceName, StringComparison.CurrentCultureIgnoreCase));
                    int i = 0;
                    // A clash is resolved by appending a counter to the already extended name. So
                    // "Pg" becomes "Pg(1)" and then "Pg(1)(2)". The loop repeats until no existing
                    // service matches, ignoring case.
                    while (serviceController != null)
                    {
                        i++;
                        serviceName = serviceName + "(" + i.ToString() + ")";
                        serviceController = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName.Equals(serviceName, StringComparison.CurrentCultureIgnoreCase));
                    }
                    // The chosen name is written back into the request, so the later install call
                    // and the log lines use the de-duplicated name.
                    request.Product.ServiceDisplayName = serviceName;

                    // Created with new Task rather than Task.Run, so it stays cold until Start is
                    // called below. This lets the install continuation be attached before any work
                    // begins.
                    Task<bool> taskDeployPackage = new Task<bool>(() =>
                    {
                        // The package is fetched with a null version argument, the same call
                        // UpgradeProduct makes for its old package.
                        ProductPackage newPackage = product.GetProductPackage(null);
                        _log.Info("PRODUCT INSTALL: " + product.FolderName + ": DEPLOY PACKAGE: START");
                        bool allTasksFine = true;
                        if (allTasksFine)
                        {
                            try
                            {
                                if (newPackage.Deployed) {
                                    _log.Info(string.Format("Package {0} already deployed.", newPackage));
                                }
                                // A package that is already deployed counts as success and is not
                                // deployed again.
                                allTasksFine = allTasksFine && ((newPackage.Deployed)||(PackageManager.DeployPackage(product, newPackage)));
                                // product.Update also runs after a deploy that returned false. It
                                // is skipped only when DeployPackage threw, because the catch then
                                // takes over.
                                product.Update();
                            }
                            catch (Exception e)
                            {
                                _log.Error("Error while deploying packages for product upgrade. Details:", e);
                                allTasksFine = false;
                            }
                        }
                        else
                        {
                            _log.Warn("PRODUCT INSTALL: " + product.FolderName + ": DEPLOY PACKAGE: SKIP");
                        }
                        _log.Info("PRODUCT INSTALL: " + product.FolderName + ": DEPLOY PACKAGE: FINISEHD");

                        return allTasksFine;
                    });

                    // This continuation runs even if deployment failed, because tBefore.Result is
                    // false and not an exception. The install is skipped, but the state is still
                    // reset below.
                    Task productTask = taskDeployPackage.ContinueWith((tBefore) =>
                    {
                        bool allTasksFine = tBefore.Result;
                        if (allTasksFine)
                        {
                            try
                            {
                                // The request's DTO configuration is mapped to a new data object
                                // and passed to ConfigureProduct, which fills in a free
                                // DatabasePort when it is 0 and writes the configuration. The
                                // install call below reads DatabaseDirectory and DatabasePort from
                                // that same object, so it uses the port just chosen. For example,
                                // a request with port 0 installs the service on whichever port
                                // ConfigureProduct picked.
                                cyravik.Admin.Data.ProductConfiguration config = Admin.Common.MappingHelper.AutoMapperInstance.Map<AdminContract.Dto.dtoProductConfiguration, cyravik.Admin.Data.ProductConfiguration>(request.Product.CurrentConfiguration);
                                ConfigureProduct(product, config);

                                // The PostgreSQL binaries are taken from the folder of the
                                // product's executable. The service is created under the
                                // de-duplicated display name, with the requested user and
                                // password, and the session is passed on for localized errors.
                                Task serviceInstallTask = PostgresHelper.InstallDatabaseService(Path.GetDirectoryName(product.FullExePathName), 
                                    request.Product.ServiceDisplayName,
                                    request.Product.ServiceUser, request.Password, 
                                    config.DatabaseDirectory, 
                                    config.DatabasePort, 
                                    informationAction, 
                                    _userSession);
                                // Wait() raises task faults as an AggregateException, which the
                                // handler below unwraps to log each inner exception.
                                serviceInstallTask.Wait();
                                if (serviceInstallTask.Exception != null)
                                {
                                    throw serviceInstallTask.Exception;
                                }
                            }
                            catch (AggregateException e)
                            {
                                _log.Error("Nested exception while installing database service. Details for one or more exceptions:");
                                foreach (var ie in e.InnerExceptions)
                                {
                                    _log.Error("NestedException:", ie);
                                }
                                allTasksFine = false;
                            }
                            catch (Exception e)
                            {
                                allTasksFine = false;
                                _log.Error("Error while installing database service.Details:", e);                               
                            }
                        }

                        if (!allTasksFine)
                        {
                            _log.Error("Service '" + request.Product.ServiceDisplayName + "' for product " + product.FolderName + " could not be installed.");                            
                        }
                        else
                        {
                            _log.Info("Service '" + request.Product.ServiceDisplayName + "' for product " + product.FolderName + " installed.");
                        }

                        // Reached on success and on failure alike, so the state goes back to
                        // Normal whenever the continuation gets this far.
                        product.State = AdminContract.Common.dvProductState.Normal;
                        return allTasksFine;
                    });


                    // Only the deploy task is started here; the install continuation follows it
                    // automatically.
                    taskDeployPackage.Start();

                    // With wait set, the caller blocks until the install continuation has
                    // finished. Without it the method returns at once, and the outcome is visible
                    // only in the log and the product state.
                    if (wait)
                    {
                        productTask.Wait();
                        product.State = AdminContract.Common.dvProductState.Normal;
                    }
                }
                else
                {

                    // Path for every product type except Database. The account is resolved,
                    // created if allowed, and granted the logon right; then the service is created
                    // on the calling thread, so any failure reaches the caller as an exception.
                    string serviceUserName = null;

                    // The configured user is resolved to an NT account string. A null or empty
                    // result means the name could not be resolved.
                    serviceUserName = SecurityHelper.GetNTAccountStringFromName(request.Product.ServiceUser);

                    // Without account creation, an unresolved name is passed through unchanged,
                    // leaving it to the service manager to accept or reject.
                    if (!createUserIfNotExists && string.IsNullOrEmpty(serviceUserName))
                    {
                        serviceUserName = request.Product.ServiceUser;
                    }

                    // Without createUserIfNotExists, an unresolved name was already replaced by
                    // the raw ServiceUser, so this branch is reached only when ServiceUser itself
                    // is empty, and it then throws NoUserFound. With createUserIfNotExists, an
                    // unresolved name lands here and the account is created with the request's
                    // password.
                    if (string.IsNullOrEmpty(serviceUserName))
                    {
                        if (createUserIfNotExists)
                        {
                            // A newly created local account is resolved again afterwards, so the
                            // service is registered under its NT account form.
                            if (!AccountManagementHelper.CreateLocalWindowsAccount(request.Product.ServiceUser, request.Password, request.Product.ServiceUser, "Service account for cyravik products", false, true))
                            {
                                throw new ServiceInstallationException(_userSession.UiCulture,
                                    "Install Service", MessagesResources.ServiceInstallationException_CreateUser, request.Product.ServiceUser, request.Product.FolderName);
                            }
                        }
                        else
                        {
                            throw new ServiceInstallationException(_userSession.UiCulture,
                                    "Install Service", MessagesResources.ServiceInstallationException_NoUserFound, request.Product.ServiceUser, request.Product.FolderName);
                        }
                        // Resolved again, so serviceUserName holds the NT account form of the
                        // account just created.
                        serviceUserName = SecurityHelper.GetNTAccountStringFromName(request.Product.ServiceUser);
                    }
                    else
                    {
                        try
                        {
                            // LocalSystem already has the logon-as-service right. Failing to grant
                            // the right to other accounts is only logged, and the install carries
                            // on.
                            if (!serviceUserName.EndsWithIgnoreCase("LocalSystem"))
                            {
                                try
                                {
                                    AccountManagementHelper.GrantLogonAsServiceRight(serviceUserName);
                                }
                                catch (Exception)
                                {
                                    _log.WarnFormat("Could not GrantLogonAsServiceRight for [{0}].Trying to resume", serviceUserName);
                                }
                            }
                            else
                            {
                                _log.Info("No logon as service right need for user 'LocalSystem.");
                            }
                        }
                        catch (Exception)
                        {
                            throw new ServiceInstallationException(_userSession.UiCulture,
                                "Install Service", MessagesResources.ServiceInstallationException_StartAsService, request.Product.ServiceUser);
                        }
                    }

                    string exePathWithPotentialQuotes = request.Product.FullExePathName;
                    // The executable path is quoted so that a path containing spaces is not split
                    // by the service manager. Either a leading or a trailing quote counts as
                    // already quoted.
                    if (!exePathWithPotentialQuotes.StartsWith("\"") && !exePathWithPotentialQuotes.EndsWith("\""))
                    {
                        // For example, a path such as C:\My Apps\x.exe is passed on as "C:\My
                        // Apps\x.exe" in quotes.
                        exePathWithPotentialQuotes = "\"" + exePathWithPotentialQuotes + "\"";
                    }

                    // The untyped result of Service.Create is cast through int to
                    // ServiceErrorCodes. The call receives the request's display name and service
                    // name, the quoted path, the start type as its enum name, and the resolved
                    // account with the password.
                    ServiceErrorCodes returnCode = (ServiceErrorCodes)(int)Service.Create(false, request.Product.ServiceDisplayName, 0,
                        null,
                        null,
                        request.Product.ServiceName,
                        exePathWithPotentialQuotes,
                        null,
                        16,
                        request.Product.ServiceStartType.ToString(),
                        serviceUserName,
                        request.Password);

                    // Any code other than Success aborts before the restart flag and the recovery
                    // options are set. The message carries both the number and the name of the
                    // code.
                    if (returnCode != ServiceErrorCodes.Success)
                    {
                        throw new ServiceInstallationException(_userSession.UiCulture,
                            "Install Service", MessagesResources.ServiceInstallationException_ConfigureService, (int)returnCode, returnCode.ToString());
                    }

                    // Installing a Server service marks the Admin product as needing a restart.
                    if (product.InstalledProductType == AdminContract.Common.dvProductType.Server)
                    {
                        // SetRestartForProductType calls ChallengeRestart on every product of type
                        // Admin in the map.
                        SetRestartForProductType(AdminContract.Common.dvProductType.Admin);
                    }

                    //Restart the service if it fails
                    ServiceHelper.ChangeRevoveryOption(
                        request.Product.ServiceDisplayName,
                        ServiceHelper.RecoverAction.Restart,
                        ServiceHelper.RecoverAction.Restart,
                        ServiceHelper.RecoverAction.None);
                }
            }
            catch (Exception)
            {
                // Any failure puts the product back into Normal, so it is not left stuck in
                // AdminOperation.
                product.State = AdminContract.Common.dvProductState.Normal;
                // throw without an argument rethrows the original exception, with its stack trace,
                // after the state reset.
                throw;
            }
        }

        /// <summary>
        /// Applies a changed name, account or start type to an existing service. A name or account
        /// change goes through a full service.Change call, because only that call takes the
        /// password; a change of start type alone uses ChangeStartMode. When nothing differs, no
        /// service call is made. The product's state is not touched here, and GetProduct rejects an
        /// unknown folder before the platform check.
        /// </summary>
        public void ConfigureService(AdminContract.Operations.InstalledProducts.SetService request)
        {
            InstalledProduct product = GetProduct(request.Product.FolderName);

            if (PlatformHelper.IsLinux)
            {
                throw new OperationNotSupportedException(_userSession.UiCulture, "Configure Service", MessagesResources.OperationNotSupportedException_Linux);
            }

            // The Service handle is opened by the product's current ServiceName, so a rename
            // addresses the existing service under its old name.
            Service service = new Service(product.ServiceName);
            // Stays Success when neither branch runs, so an unchanged request passes without an
            // exception. The branch test below uses string !=, which is ordinal and
            // case-sensitive, so changing only the case of the account name still counts as a
            // change. Because service.Change also passes the requested start type, a start-type
            // change made together with a rename or account change is applied in the first branch.
            ServiceErrorCodes returnCode = ServiceErrorCodes.Success;

            //Service Umbenennen oder User ändern --> Zusätzlicher Aufruf für Übergabe des Passwortes
            if (request.Product.ServiceName != product.ServiceName || request.Product.ServiceUser != product.ServiceUser)
            {
                string exePathWithPotentialQuotes = product.FullExePathName;
                if (!exePathWithPotentialQuotes.StartsWith("\"") && !exePathWithPotentialQuotes.EndsWith("\""))
                {
                    exePathWithPotentialQuotes = "\"" + exePathWithPotentialQuotes + "\"";
                }

                returnCode = (ServiceErrorCodes)(int)service.Change(false, request.Product.ServiceDisplayName, 0,
                    null, null, exePathWithPotentialQuotes, null,
                    16,
                    request.Product.ServiceStartType.ToString(),
                    request.Product.ServiceUser, request.Password);
            }
            //Service starttyp ändern
            else if (request.Product.ServiceStartType != product.ServiceStartType)
            {
                returnCode = (ServiceErrorCodes)(int)service.ChangeStartMode(request.Product.ServiceStartType.ToString());
            }

            if (returnCode != ServiceErrorCodes.Success)
            {
                throw new ServiceInstallationException(_userSession.UiCulture,
                    "Configure Service", MessagesResources.ServiceInstallationException_ConfigureService, (int)returnCode, returnCode.ToString());
            }
        }

        /// <summary>
        /// Works on a snapshot and touches only products of the given type. If none exists, the
        /// call does nothing.
        /// </summary>
        public void SetRestartForProductType(AdminContract.Common.dvProductType type)
        {
            foreach (InstalledProduct product in CurrentInstalledProductList)
            {
                if (product.InstalledProductType == type)
                {
                    product.ChallengeRestart();
                }
            }
        }

        /// <summary>
        /// GetProduct throws ProductNotFoundException for an unknown folder, so calls through this
        /// overload never reach the other overload with null.
        /// </summary>
        public void UninstallService(AdminContract.Operations.InstalledProducts.UninstallService request)
        {
            InstalledProduct product = GetProduct(request.ProductFolderName);
            UninstallService(product);            
        }

        /// <summary>
        /// A null product returns without doing anything. Uninstalling is set before the platform
        /// check so the catch below covers that check too. After a successful delete the state
        /// stays Uninstalling; only a failure puts it back to Normal before the rethrow.
        /// </summary>
        public void UninstallService(InstalledProduct prod)
        {
            if (prod != null)
            {
                try
                {
                    prod.State = AdminContract.Common.dvProductState.Uninstalling;

                    if (PlatformHelper.IsLinux)
                    {
                        throw new OperationNotSupportedException(_userSession.UiCulture, "Uninstall Service", MessagesResources.OperationNotSupportedException_Linux);
                    }

                    ServiceErrorCodes returnCode;

                    // The using block disposes the Service as soon as Delete0 returns, before the
                    // result is checked.
                    using (Service service = new Service(prod.ServiceName))
                    {
                        returnCode = (ServiceErrorCodes)(int)service.Delete0();
                    }

                    if (returnCode != ServiceErrorCodes.Success)
                    {
                        throw new ServiceControlException(
                            "UninstallService", MessagesResources.ServiceControlException_StartService, (int)returnCode, returnCode.ToString());
                    }
                    _log.Info("Service for product " + prod.FolderName + " was uninstalled successfully.");
                }
                catch (Exception)
                {
                    prod.State = AdminContract.Common.dvProductState.Normal;
                    throw;
                }
            }
        }

        /// <summary>
        /// Starts a product's service and returns as soon as the start call succeeds; a background
        /// task then watches for the service to come up. A failed start code resets the state to
        /// Normal before throwing. GetProduct has already rejected an unknown folder before the
        /// state is touched.
        /// </summary>
        public void StartService(AdminContract.Operations.InstalledProducts.StartService request)
        {
            InstalledProduct prod = GetProduct(request.ProductFolderName);

            try
            {
                prod.State = AdminContract.Common.dvProductState.Starting;

                if (PlatformHelper.IsLinux)
                {
                    throw new OperationNotSupportedException(_userSession.UiCulture, "Start Service", MessagesResources.OperationNotSupportedException_Linux);
                }

                // The service is addressed by the product's ServiceName, not by its display name.
                Service s = new Service(prod.ServiceName);
                ServiceErrorCodes returnCode = (ServiceErrorCodes)(int)s.StartService();

                if (returnCode != ServiceErrorCodes.Success)
                {
                    prod.State = AdminContract.Common.dvProductState.Normal;
                    throw new ServiceControlException("StartService", MessagesResources.ServiceControlException_StartService, (int)returnCode, returnCode.ToString());
                }

                // The start call returns before the service is up. This background loop polls once
                // a second and gives the service 30 seconds to report running.
                Task.Run(() =>
                   {
                       // The start time is taken inside the task, so the 30 seconds count from
                       // when the task begins running.
                       DateTime time = DateTime.Now;

                       // The loop also ends as soon as something else changes the state away from
                       // Starting.
                       while (prod.State == AdminContract.Common.dvProductState.Starting && !prod.ServiceRunning)
                       {
                           // On timeout the state is set to Normal, which ends the loop at its
                           // next check after the one-second sleep. The timeout error is therefore
                           // logged once.
                           if (DateTime.Now > time.AddSeconds(30))
                           {
                               prod.State = AdminContract.Common.dvProductState.Normal;
                               _log.Error("'" + prod.FolderName + "' with its service '" + prod.ServiceDisplayName +
                                   "' could not be started. (Timeout 30 seconds) For further information, have a look into to the application event log of the system.");
                           }
                           Thread.Sleep(1000);
                       }
                   });
            }
            finally
            {

            }

        }

        /// <summary>
        /// Restarts a product's service. For the Admin product, the whole Admin process is
        /// restarted through Program.Restart and the client gets redirect URLs. For any other
        /// product, the service is stopped, its old process is waited for, and the service is
        /// started again, all on the calling thread. The state moves through Stopping and Starting,
        /// and the finally block puts it back to Normal in every case.
        /// </summary>
        public AdminContract.Operations.InstalledProducts.RestartServiceResponse RestartService(AdminContract.Operations.InstalledProducts.RestartService request)
        {
            AdminContract.Operations.InstalledProducts.RestartServiceResponse response = new AdminContract.Operations.InstalledProducts.RestartServiceResponse();

            InstalledProduct prod = GetProduct(request.ProductFolderName);

            // The platform check runs before the try, so a rejected request leaves the product
            // state unchanged.
            if (PlatformHelper.IsLinux)
            {
                throw new OperationNotSupportedException(_userSession.UiCulture, "Restart Service", MessagesResources.OperationNotSupportedException_Linux);
            }

            try
            {
                prod.State = AdminContract.Common.dvProductState.Stopping;

                // For Admin, Program.Restart is called before the response is built. The finally
                // block still resets the state when the method returns the response.
                if (prod.InstalledProductType == AdminContract.Common.dvProductType.Admin)
                {
                    // Restarting Admin ends this process, so the redirect URLs tell the client
                    // where to reconnect. Both URLs use the HTTPS alias name.
                    Program.Restart();
                    // Both URLs are built from the Admin product's own configured HTTPS and HTTP
                    // ports.
                    response.RedirectSecureUrl = string.Format("https://<host>:{0}/{1}/services/", prod.CurrentConfiguration.HttpsPort, prod.CurrentConfiguration.HttpsAliasName);
                    response.RedirectUrl = string.Format("http://<host>:{0}/{1}/services/", prod.CurrentConfiguration.HttpPort, prod.CurrentConfiguration.HttpsAliasName);
                    return response;
                }
                else
                {
                    if (PlatformHelper.IsLinux)
                    {
                        throw new OperationNotSupportedException(_userSession.UiCulture, "Start Service", MessagesResources.OperationNotSupportedException_Linux);
                    }

                    // The service is addressed by ServiceName. Its ProcessId is read below before
                    // stopping, because it identifies the process that must exit.
                    Service s = new Service(prod.ServiceName);
                    Process p = null;
                    try
                    {
                        // The process is captured before stopping, so the code can wait for that
                        // exact process to exit. A service with no live process fails here as
                        // "Process does not exist".
                        p = Process.GetProcessById(Convert.ToInt32(s.ProcessId));
                    }
                    catch (Exception e)
                    {
                        throw new ServiceControlException("StopService", MessagesResources.ServiceControlException_StartService, "Process does not exist", e.Message);
                    }

                    // A failed stop code throws, and the finally block then resets the state to
                    // Normal.
                    ServiceErrorCodes returnCodeStop = (ServiceErrorCodes)(int)s.StopService();

                    if (returnCodeStop != ServiceErrorCodes.Success)
                    {
                        throw new ServiceControlException("StopService", MessagesResources.ServiceControlException_StartService, (int)returnCodeStop, returnCodeStop.ToString());
                    }

                    // A fixed three-second pause comes before the process is first refreshed,
                    // giving the stop request time to take effect.
                    DateTime waitingSince = DateTime.Now;
                    Thread.Sleep(3000);
                    p.Refresh();
                    while (p != null && !p.HasExited && waitingSince.AddSeconds(10) < DateTime.Now)
                    {
                        Thread.Sleep(1000);
                        p.Refresh();
                    }
                    // The service is only started again after its old process has fully exited.
                    // This avoids starting while the old instance still holds ports or files.
                    p.WaitForExit();
                    Thread.Sleep(1000);

                    if (p != null && p.HasExited)
                    {
                        // Starting is set just before the start call, but the finally block sets
                        // Normal right after. Starting is therefore visible only while the call
                        // itself runs.
                        prod.State = AdminContract.Common.dvProductState.Starting;
                        ServiceErrorCodes returnCodeStart = (ServiceErrorCodes)(int)s.StartService();
                        if (returnCodeStart != ServiceErrorCodes.Success)
                        {
                            throw new ServiceControlException("StartService", MessagesResources.ServiceControlException_StartService, (int)returnCodeStart, returnCodeStart.ToString());
                        }
                    }
                }
            }
            finally
            {
                // The state goes back to Normal whether the restart succeeds or throws.
                prod.State = AdminContract.Common.dvProductState.Normal;
            }

            return null;
        }

        /// <summary>
        /// Stops a product's service synchronously. A failed stop code resets the state to Normal
        /// before throwing. After a successful stop the state stays Stopping, and unlike
        /// StartService no background task watches the service.
        /// </summary>
        public void StopService(AdminContract.Operations.InstalledProducts.StopService request)
        {
            InstalledProduct prod = GetProduct(request.ProductFolderName);

            try
            {
                prod.State = AdminContract.Common.dvProductState.Stopping;

                if (PlatformHelper.IsLinux)
                {
                    throw new OperationNotSupportedException(_userSession.UiCulture, "Stop Service", MessagesResources.OperationNotSupportedException_Linux);
                }

                Service s = new Service(prod.ServiceName);
                ServiceErrorCodes returnCode = (ServiceErrorCodes)(int)s.StopService();

                if (returnCode != ServiceErrorCodes.Success)
                {
                    prod.State = AdminContract.Common.dvProductState.Normal;
                    throw new ServiceControlException("StopService", MessagesResources.ServiceControlException_StopService, (int)returnCode, returnCode.ToString());
                }
            }
            finally
            {

            }

        }

        /// <summary>
        /// Every instance method that takes a request with a folder name resolves its product here
        /// first. An unknown folder therefore fails before any product state is changed.
        /// </summary>
        public InstalledProduct GetProduct(string folderName)
        {
            var result = CurrentInstalledProductList;
            if (result != null && result.Count > 0)
            {
                // Folder names are compared ordinally and case-sensitively. Both "no products" and
                // "no match" raise ProductNotFoundException.
                var first = result.Where(x => x.FolderName == @folderName).FirstOrDefault();
                if (first != null)
                    return first;
                else
                    throw new ProductNotFoundException(_userSession.UiCulture, "GetProduct");
            }
            else
            {
                throw new ProductNotFoundException(_userSession.UiCulture, "GetProduct");
            }
        }

        /// <summary>
        /// Maps all products to DTOs and flattens their Licenses lists into one list. A product
        /// without licenses contributes nothing.
        /// </summary>
        public static List<AdminContract.Dto.dtoLicenseContainer> GetAllLicenses()
        {
            return GetProductList().SelectMany(p => p.Licenses).ToList();
        }

        /// <summary>
        /// AutoMapper maps the whole snapshot list in one call, using the mapping configured in
        /// MappingHelper.
        /// </summary>
        public static IList<AdminContract.Dto.dtoInstalledProduct> GetProductList()
        {
            return Admin.Common.MappingHelper.AutoMapperInstance.Map<IList<InstalledProduct>, IList<AdminContract.Dto.dtoInstalledProduct>>(CurrentInstalledProductList);
        }

        /// <summary>
        /// Repairs Server and Admin products whose configuration has no info port. Each one goes
        /// through ConfigureProduct with its own CurrentConfiguration object, so the free port is
        /// written into that object directly and the log line below reads the new value from it.
        /// Products without a configuration are skipped.
        /// </summary>
        public static void SetHttpInfoPortForAllRelevantProducts()
        {
            foreach (var product in CurrentInstalledProductList)
            {
                if (product.InstalledProductType == AdminContract.Common.dvProductType.Server || product.InstalledProductType == AdminContract.Common.dvProductType.Admin)
                {
                    if (product.CurrentConfiguration != null)
                    {
                        //Repair missing info port by selecting a port automatically
                        if (product.CurrentConfiguration.HttpInfoPort == 0)
                        {
                            // The nested instance uses a fresh empty session because this static
                            // repair has no caller session.
                            using (BusinessInstalledProducts logic = new BusinessInstalledProducts(new AdminUserSession()))
                            {
                                logic.ConfigureProduct(product, product.CurrentConfiguration);
                                _log.WarnFormat("No info port specified for product {0}. Port [{1}] has been choosen automatically.", product.FolderName, product.CurrentConfiguration.HttpInfoPort);
                            }

                            // Admin reads its own ports only at startup, so it has to restart to
                            // use the new info port.
                            if (product.InstalledProductType == AdminContract.Common.dvProductType.Admin)
                            {
                                _log.WarnFormat("Product {0} got a new info port and will be restarted now.", product.FolderName);
                                Program.Restart();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-applies a changed database connection to every product whose configuration references
        /// its GUID. Only the Server, Logging and CyraVikServices branches of ConfigureProduct read
        /// the reference, so for these types the connection name, string and engine are refreshed
        /// from the connection list.
        /// </summary>
        public void UpdateDatabaseConnection(Guid connectionGuid)
        {
            foreach (var product in CurrentInstalledProductList)
            {
                if (product.CurrentConfiguration != null && product.CurrentConfiguration.DatabaseConnectionReference == connectionGuid)
                {
                        // Mapping to the DTO and back gives a separate configuration object.
                        // ConfigureProduct can then compare it with CurrentConfiguration and pick
                        // up the changed connection data.
                        var dto = Admin.Common.MappingHelper.AutoMapperInstance.Map<cyravik.Admin.Data.ProductConfiguration, AdminContract.Dto.dtoProductConfiguration>(product.CurrentConfiguration);
                        var pc = Admin.Common.MappingHelper.AutoMapperInstance.Map<AdminContract.Dto.dtoProductConfiguration, cyravik.Admin.Data.ProductConfiguration>(dto);
                        ConfigureProduct(product, pc);                    
                }
            }
        }

        /// <summary>
        /// Validates and completes a configuration for one product, then writes it. Ports are
        /// reserved first, so every free port chosen later avoids the ports of other products and
        /// this product's own kept ports. A type-specific branch then fills in connection data,
        /// missing ports, the HTTPS alias and the log level. pc is changed in place, and the Admin
        /// branch can call this method again for other products, directly or through SetColors. At
        /// the end NeedsRestart is stamped when pc differs from the stored configuration, and the
        /// result is written.
        /// </summary>
        public void ConfigureProduct(InstalledProduct product, ProductConfiguration pc)
        {
            // Port validation runs before any type branch. A DoublePortUsageException therefore
            // aborts before pc, the log configs or the stored configuration change. The reserved
            // set it returns is what every FreeTcpPort call below avoids.
            _log.InfoFormat("Configure product {0}",product.FolderName);
            //Validate if provided ports are not the same as from other products
            HashSet<int> reservedPortNumbers = GetReservedPortsAndValidate(product, pc);

            //Setting DatabaseConnectionReferences if needed
            DatabaseConnection dbc;
            if (product.InstalledProductType == AdminContract.Common.dvProductType.Server)
            {
                // The connection is looked up by the reference GUID in the connection list.
                // FirstOrDefault leaves dbc null when the reference matches nothing, and then the
                // values carried over below stay in place.
                dbc = Logic.DatabaseConnections.BusinessDatabaseConnections.GetDatabaseConnections().Where(x => x.ConnectionGuid == pc.DatabaseConnectionReference).FirstOrDefault();

                //Keep old connection data or set new connection data from database reference
                if (product.CurrentConfiguration != null)
                {
                    // Connection data is first carried over from the current configuration, so it
                    // survives a request that omits it. A referenced connection found below
                    // overrides it.
                    pc.ConnectionName = product.CurrentConfiguration.ConnectionName;
                    pc.ConnectionString = product.CurrentConfiguration.ConnectionString;
                    pc.ConnectionDatabaseEngine = product.CurrentConfiguration.ConnectionDatabaseEngine;
                    // IsChanged and NeedsRestart are carried over from the stored configuration,
                    // so the incoming request cannot reset them. NeedsRestart may still be stamped
                    // again at the end of the method.
                    pc.IsChanged = product.CurrentConfiguration.IsChanged;
                    pc.NeedsRestart = product.CurrentConfiguration.NeedsRestart;
                }
                //If a database connectionguid is supplied the linked database connection is used across all configurations
                if (dbc != null)
                {
                    pc.ConnectionName = dbc.ConnectionName;
                    pc.ConnectionString = dbc.ConnectionString;
                    pc.ConnectionDatabaseEngine = dbc.ConnectionDatabaseEngine;
                }

                // The chosen HTTP port is added to the reserved set before the info port is
                // chosen. Otherwise both would get the same first free port at or above 36280.
                if (pc.HttpPort == 0) { pc.HttpPort = PortHelper.FreeTcpPort(36280, reservedPortNumbers); reservedPortNumbers.Add(pc.HttpPort); }
                // The info port is not added to the reserved set, because no further port is
                // chosen in this branch.
                if (pc.HttpInfoPort == 0) { pc.HttpInfoPort = PortHelper.FreeTcpPort(36280, reservedPortNumbers); }
                // For a Server, the alias must be non-empty, made of letters and digits, and
                // unique among other products. A bad alias aborts the whole configuration before
                // anything is written. The stored alias is the lower-cased form.
                pc.HttpsAliasName = GetValidHttpsAliasName(product, pc.HttpsAliasName);

                // newLogLevel holds the level of the stored configuration, or null when there is
                // none. For example, a stored WARN and a requested WARN rewrite nothing, while a
                // requested DEBUG rewrites the config. The config goes to the folder given by
                // AdminProduct's LogBaseDirectory, so configuring a Server needs an Admin product
                // in the map.
                string newLogLevel = product.CurrentConfiguration == null ? null : product.CurrentConfiguration.LogLevel;

                if (!string.IsNullOrEmpty(pc.LogLevel))
                {
                    // The log4net file is rewritten only when the level actually changes. An empty
                    // level defaults to INFO and always rewrites.
                    if (!pc.LogLevel.Equals(newLogLevel))
                        RewriteLog4NetConfig(product, AdminProduct.CurrentConfiguration.LogBaseDirectory,pc.LogLevel);
                }
                else
                {
                    pc.LogLevel = "INFO";
                    RewriteLog4NetConfig(product, AdminProduct.CurrentConfiguration.LogBaseDirectory, pc.LogLevel);
                }
            }

            // Admin chooses its ports in the order HTTPS, HTTP, info, and adds each to the
            // reserved set before the next is chosen. The three automatic ports therefore differ
            // from one another and from every reserved port.
            if (product.InstalledProductType == AdminContract.Common.dvProductType.Admin)
            {
                if (pc.HttpsPort == 0) { pc.HttpsPort = PortHelper.FreeTcpPort(36280, reservedPortNumbers); reservedPortNumbers.Add(pc.HttpsPort); }
                if (pc.HttpPort == 0) { pc.HttpPort = PortHelper.FreeTcpPort(36280, reservedPortNumbers); reservedPortNumbers.Add(pc.HttpPort); }
                if (pc.HttpInfoPort == 0) { pc.HttpInfoPort = PortHelper.FreeTcpPort(36280, reservedPortNumbers); }
                pc.HttpsAliasName = GetValidHttpsAliasName(product, pc.HttpsAliasName);

                // The Admin branch reads the stored configuration without a null check, so an
                // Admin product must already have one. currentLogBaseDirectory starts as the
                // stored folder and switches to the new one when it changes, so the level rewrite
                // below targets the folder in effect.
                string currentLogBaseDirectory = product.CurrentConfiguration.LogBaseDirectory;
                // RewriteLog4NetConfigs writes every product's config with that product's stored
                // level. If this Admin request also changes Admin's own level, the rewrite further
                // down overwrites Admin's file again with the new level.
                if (product.CurrentConfiguration.LogBaseDirectory != pc.LogBaseDirectory)
                {
                    // A new log base directory rewrites the log4net files of every product, not
                    // only this one. Later level changes then target the new directory.
                    RewriteLog4NetConfigs(product, pc.LogBaseDirectory);
                    currentLogBaseDirectory = pc.LogBaseDirectory;
                }                                

                // Colors are pushed only when at least one of them is set. SetColors then
                // reconfigures each Server product with both values, so an empty second color is
                // copied as well.
                if (!string.IsNullOrEmpty(pc.Color1) || !string.IsNullOrEmpty(pc.Color2))
                {
                    SetColors(pc.Color1, pc.Color2);
                }

                string newLogLevel = product.CurrentConfiguration == null ? null : product.CurrentConfiguration.LogLevel;

                if (!string.IsNullOrEmpty(pc.LogLevel))
                {
                    if (!pc.LogLevel.Equals(newLogLevel))
                        RewriteLog4NetConfig(product, currentLogBaseDirectory, pc.LogLevel);
                }
                else
                {
                    pc.LogLevel = "INFO";
                    RewriteLog4NetConfig(product, currentLogBaseDirectory, pc.LogLevel);
                }

                // The Azure flag is stored in the global settings before the comparison below, so
                // products reconfigured in the loop pick up the new value.
                Program.CurrentSettings.CurrentBaseSettings.RunningInAzure = pc.RunningInAzure;

                // RunningInAzure is a nullable bool, so going from unset to false counts as a
                // change: null != false is true and triggers the reconfiguration loop.
                if (pc.RunningInAzure != product.CurrentConfiguration.RunningInAzure)
                {
                    _log.DebugFormat("Running in azure: {0} Configuring all products.", Program.CurrentSettings.CurrentBaseSettings.RunningInAzure);
                    // Every product except Database, Installer and Admin is reconfigured with the
                    // new Azure flag. Admin is excluded so the recursion does not come back to
                    // itself.
                    foreach (var p in BusinessInstalledProducts.CurrentInstalledProductList)
                    {
                        if (p.InstalledProductType == AdminContract.Common.dvProductType.Database ||
                            p.InstalledProductType == AdminContract.Common.dvProductType.Installer ||
                            p.InstalledProductType == AdminContract.Common.dvProductType.Admin)
                        {
                            //Skip updating this products
                        }
                        else
                        {
                            // The flag is written into each product's stored configuration object,
                            // and that same object is passed to ConfigureProduct. For a Server,
                            // this re-runs the port, alias and log steps on it.
                            p.CurrentConfiguration.RunningInAzure = Program.CurrentSettings.CurrentBaseSettings.RunningInAzure;
                            if (p.CurrentConfiguration.RunningInAzure!=null && p.CurrentConfiguration.RunningInAzure.Value == true)
                            {
                                _log.Info("Product " + p.FolderName + " is assuming it is running in azure.");
                            }
                            else
                            {
                                _log.Info("Product " + p.FolderName + " is assuming it is not running in azure.");
                            }
                            ConfigureProduct(p, p.CurrentConfiguration);
                        }
                    }
                }

                // ForceDatabaseVersion reaches the global settings only when it differs from the
                // stored value. An unchanged value leaves the global setting as it is.
                if (pc.ForceDatabaseVersion!= product.CurrentConfiguration.ForceDatabaseVersion)
                {
                    Program.CurrentSettings.CurrentBaseSettings.ForceDatabaseVersion = pc.ForceDatabaseVersion;
                }
            }

            // Logging products get connection data and a log level only. No ports or alias are
            // assigned in this branch.
            if (product.InstalledProductType == AdminContract.Common.dvProductType.Logging)
            {
                // First() throws if a Logging product references no existing connection. A Logging
                // product must always have a valid connection reference.
                dbc = Logic.DatabaseConnections.BusinessDatabaseConnections.GetDatabaseConnections().Where(x => x.ConnectionGuid == pc.DatabaseConnectionReference).First();
                //Keep old connection data or set new connection data from database reference
                if (product.CurrentConfiguration != null)
                {
                    pc.ConnectionName = product.CurrentConfiguration.ConnectionName;
                    pc.ConnectionString = product.CurrentConfiguration.ConnectionString;
                    pc.ConnectionDatabaseEngine = product.CurrentConfiguration.ConnectionDatabaseEngine;
                    pc.IsChanged = product.CurrentConfiguration.IsChanged;
                    pc.NeedsRestart = product.CurrentConfiguration.NeedsRestart;
                }

                // For Logging the referenced connection always overrides the values carried over
                // just above.
                pc.ConnectionName = dbc.ConnectionName;
                pc.ConnectionString = dbc.ConnectionString;
                pc.ConnectionDatabaseEngine = dbc.ConnectionDatabaseEngine;

                // Same log-level rule as the Server branch, again writing under AdminProduct's log
                // base directory.
                string newLogLevel = product.CurrentConfiguration == null ? null : product.CurrentConfiguration.LogLevel;

                if (!string.IsNullOrEmpty(pc.LogLevel))
                {
                    if (!pc.LogLevel.Equals(newLogLevel))
                        RewriteLog4NetConfig(product, AdminProduct.CurrentConfiguration.LogBaseDirectory, pc.LogLevel);
                }
                else
                {
                    pc.LogLevel = "INFO";
                    RewriteLog4NetConfig(product, AdminProduct.CurrentConfiguration.LogBaseDirectory, pc.LogLevel);
                }
            }

            // Unlike the Server and Logging branches, nothing is carried over from the stored
            // configuration here. Without a matching connection, pc keeps the connection values it
            // arrived with.
            if (product.InstalledProductType == AdminContract.Common.dvProductType.CyraVikServices)
            {
                // The document services read the connection their reference names, as the server does.
                dbc = Logic.DatabaseConnections.BusinessDatabaseConnections.GetDatabaseConnections().Where(x => x.ConnectionGuid == pc.DatabaseConnectionReference).FirstOrDefault();
                if (dbc != null)
                {
                    pc.ConnectionName = dbc.ConnectionName;
                    pc.ConnectionString = dbc.ConnectionString;
                    pc.ConnectionDatabaseEngine = dbc.ConnectionDatabaseEngine;
                }
            }

            // RewriteLog4NetConfig writes no config for Installer products. This branch therefore
            // only makes sure the log base folder exists and sets an empty level to INFO.
            if (product.InstalledProductType == AdminContract.Common.dvProductType.Installer)
            {
                string newLogLevel = product.CurrentConfiguration == null ? null : product.CurrentConfiguration.LogLevel;

                if (!string.IsNullOrEmpty(pc.LogLevel))
                {
                    if (!pc.LogLevel.Equals(newLogLevel))
                        RewriteLog4NetConfig(product, AdminProduct.CurrentConfiguration.LogBaseDirectory, pc.LogLevel);
                }
                else
                {
                    pc.LogLevel = "INFO";
                    RewriteLog4NetConfig(product, AdminProduct.CurrentConfiguration.LogBaseDirectory, pc.LogLevel);
                }
            }

            // A Database product takes part only in port selection. Its log configuration is never
            // rewritten by this method.
            if (product.InstalledProductType == AdminContract.Common.dvProductType.Database)
            {
                // A Database product gets a free port starting at 36280 only when none is set.
                if (pc.DatabasePort == 0) { pc.DatabasePort = PortHelper.FreeTcpPort(36280, reservedPortNumbers); }
            }

            
            // Any difference from the stored configuration stamps NeedsRestart with the current
            // time before writing.
            if (!pc.Equals(product.CurrentConfiguration))
            {
                pc.NeedsRestart = DateTime.Now;
            }

            // The configuration is written for every product type, including types that matched
            // none of the branches above.
            ProductConfiguration.WriteProductConfiguration(product, pc);
        }

        /// <summary>
        /// Upgrades a PostgreSQL Windows Service
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        /// <exception cref="MessagesResources.OperationNotSupportedException"></exception>
        /// <exception cref="MessagesResources.AnotherOperationInProgressException"></exception>
        /// <exception cref="MessagesResources.DatabaseUpgradeValidationException"></exception>
        public void UpgradeProduct(InstalledProduct product, bool wait = false, Action<AdminContract.Common.AdminInformationEventArgs> informationAction = null)
        {
            // A missing callback is replaced by a default sender defined inline, which captures
            // this product to supply its defaults.
            if (informationAction == null)
            {
                // The default sender fills in any product, type and operation fields left empty.
                // It then sleeps one second after each message, which throttles the progress
                // events but also delays every stage that reports.
                informationAction = delegate (AdminContract.Common.AdminInformationEventArgs info)
                {
                    if (string.IsNullOrEmpty(info.ProductFolder))
                        info.ProductFolder = product.FolderName;
                    if (!info.ProductType.HasValue)
                        info.ProductType = product.InstalledProductType;
                    if (!info.MessageType.HasValue)
                        info.MessageType = cyravik.Contract.Common.GlobalInformationEventMessageType.INFO;
                    if (!info.OperationType.HasValue)
                        info.OperationType = cyravik.Contract.Common.GlobalInformationEventOperationType.UPGRADE;

                    ServerEventsManager.Instance.SendInformation(info);
                    
                    //will be tuned: some limitation
                    Thread.Sleep(1000);
                };
            }
            
            // Every stage sends its progress through _aSEND. The PostgresHelper calls get
            // informationAction, which is the same delegate.
            var _aSEND = informationAction;
            // The background tasks raise their exceptions with a fixed en-US culture rather than
            // the session's UI culture.
            CultureInfo defaultCulture = new CultureInfo("en-US");

            try
            {
                if (PlatformHelper.IsLinux)
                {
                    throw new OperationNotSupportedException(_userSession.UiCulture, "Upgrade Product", MessagesResources.OperationNotSupportedException_Linux);
                }

                // Only one administrative operation may run across all products at a time. Any
                // product already in such an operation blocks the upgrade.
                if (CurrentInstalledProductList.ToList().Exists(p => p.IsAdministrativeOperationInProgress()))
                {
                    throw new AnotherOperationInProgressException(_userSession.UiCulture,
                            "Upgrade Product", MessagesResources.AnotherOperationInProgressException);
                }

                // From here on, the product goes back to Normal through the catch, through the
                // finally when wait is set, or through the final clean-up stage.
                product.State = AdminContract.Common.dvProductState.Upgrading;

                //Only do work in postgres. No database transactions needed in other cyravik products.
                if (product.InstalledProductType == AdminContract.Common.dvProductType.Database)
                {
                    _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": STARTED");
                    // The progress values sent along the way rise through 1, 3, 5, 12, 17, 25, 75,
                    // 92 and 100. The helper calls may report their own messages in between.
                    _aSEND(new AdminContract.Common.AdminInformationEventArgs { Message = "PGSQL_UPGRADE_STARTED", Progress = 1 });

                    //VALIDATE PRECONDITIONS ##########################################
                    _aSEND(new AdminContract.Common.AdminInformationEventArgs { Message = "PGSQL_UPGRADE_STEP_VALIDATION", Progress = 3 });

                    _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": PREVALIDATION: STARTED");
                    // A data version that has already reached the installed version leaves nothing
                    // to upgrade, so this is rejected instead of re-running the cluster steps.
                    if (product.DataVersion >= product.InstalledVersion)
                    {
                        throw new DatabaseUpgradeValidationException(_userSession.UiCulture,
                            "UpgradeProduct", MessagesResources.DatabaseUpgradeValidationException_ProductAlreadyUptodate, product.FolderName);
                    }

                    // The cluster may only be upgraded while every product service except Admin is
                    // stopped. Admin is exempt because it is the process doing the upgrade.
                    if (CurrentInstalledProductList.ToList().Exists(p => p.ServiceRunning && p.InstalledProductType != AdminContract.Common.dvProductType.Admin))
                    {
                        throw new DatabaseUpgradeValidationException(_userSession.UiCulture,
                            "UpgradeProduct", MessagesResources.DatabaseUpgradeValidationException_ServiceIsRunning);
                    }

                    // Only Server products installed as services are counted. Server products
                    // without a service are ignored.
                    int serverServicesInstalled = CurrentInstalledProductList.ToList()
                        .Count(p => p.InstalledProductType == AdminContract.Common.dvProductType.Server
                                    && p.InstalledAsService);

                    // The database credentials come from the one Server service's connection
                    // string. More than one such service makes the choice of credentials
                    // ambiguous.
                    if (serverServicesInstalled > 1)
                    {
                        throw new DatabaseUpgradeValidationException(_userSession.UiCulture,
                           "UpgradeProduct", MessagesResources.DatabaseUpgradeValidationException_MultipleServerServices);
                    }
                    if (serverServicesInstalled < 0)
                    {
                        throw new DatabaseUpgradeValidationException(_userSession.UiCulture,
                            "UpgradeProduct", MessagesResources.DatabaseUpgradeValidationException_ServerServiceNotFound);
                    }

                    // With zero Server services, the count checks above pass, FirstOrDefault
                    // returns null here, and the ServerServiceNotFound error below is raised.
                    InstalledProduct server = CurrentInstalledProductList.ToList()
                        .FirstOrDefault(p => p.InstalledProductType == AdminContract.Common.dvProductType.Server
                                             && p.InstalledAsService);

                    if (server == null)
                    {
                        throw new DatabaseUpgradeValidationException(_userSession.UiCulture,
                            "UpgradeProduct", MessagesResources.DatabaseUpgradeValidationException_ServerServiceNotFound);
                    }

                    // Only a PostgreSQL connection can supply the cluster credentials, so any
                    // other engine stops the upgrade before any task exists.
                    if (server.CurrentConfiguration.ConnectionDatabaseEngine != AdminContract.Common.dvDatabaseEngine.PostgreSQL)
                    {
                        throw new DatabaseUpgradeValidationException(_userSession.UiCulture,
                            "UpgradeProduct", MessagesResources.DatabaseUpgradeValidationException_NoPgSQLConnectionFound);
                    }

                    // The PostgreSQL user and password are taken from the Server's connection
                    // string. They are used both for the Windows logon and for every cluster step.
                    string connectionstring = server.CurrentConfiguration.ConnectionString;
                    // The password is read from the builder as bytes and decoded as UTF-8 into a
                    // string. That string is used for the logon calls and for every helper call.
                    var cb = new PostGreConnectionStringBuilder(connectionstring);
                    string dbServiceUsername = cb.UserName;
                    string dbServicePassword = System.Text.Encoding.UTF8.GetString(
                        cb.PasswordAsByteArray);

                    // Whitespace-only names and passwords count as missing.
                    if (string.IsNullOrWhiteSpace(dbServiceUsername))
                    {
                        throw new DatabaseUpgradeValidationException(_userSession.UiCulture,
                            "UpgradeProduct", MessagesResources.DatabaseUpgradeValidationException_NoServiceUser);
                    }

                    if (string.IsNullOrWhiteSpace(dbServicePassword))
                    {
                        throw new DatabaseUpgradeValidationException(_userSession.UiCulture,
                            "UpgradeProduct", MessagesResources.DatabaseUpgradeValidationException_NoServiceUserPassword);
                    }

                    // The handle filled here is also captured by the validation task, which
                    // impersonates with it while measuring the data directory.
                    SafeTokenHandle safeTokenHandle = null;
                    try
                    {
                        // Logon type 2 (interactive) against the local machine "." is attempted
                        // first. This way bad credentials fail the request synchronously, before
                        // any background work starts.
                        ImpersonationHelper.LogonUser(dbServiceUsername, ".", dbServicePassword,
                            2, 0, out safeTokenHandle);
                    }
                    catch (Exception)
                    {
                        throw new DatabaseUpgradeValidationException(_userSession.UiCulture,
                            "UpgradeProduct", MessagesResources.DatabaseUpgradeValidationException_InvalidServiceUser, dbServiceUsername);
                    }
                    
                    // The service name defaults to the display name, or to the folder name if
                    // there is none. The old product information file below, when present,
                    // overrides it.
                    string serviceName = (product.ServiceDisplayName ?? product.FolderName);

                    // The old package is fetched with a null version argument and the new one for
                    // the product's InstalledVersion. Their major version numbers decide which
                    // stages do real work.
                    ProductPackage oldPackage = product.GetProductPackage(null);
                    ProductPackage newPackage = product.GetProductPackage(product.InstalledVersion);

                    // Only a higher major version triggers the dump/restore migration. A higher
                    // minor version within the same major skips the backup, migration and optimize
                    // steps.
                    bool isMajorUpgrade = oldPackage.Version.Major < newPackage.Version.Major;
                    if (isMajorUpgrade) _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": PREVALIDATION: MIGRATION (due to major version upgrade)");
                    else _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": PREVALIDATION: NO MIGRATION (due to minor version upgrade)");
                    
                    // Path.GetFileName on a constant only yields that same file name, so the file
                    // is always looked up directly inside the old package folder.
                    string oldProductInformationFile = Path.Combine(oldPackage.Path, Path.GetFileName("oldProductInformation.json"));

                    // ser holds the raw JSON text of the old product information file.
                    string ser = null;
                    // When the old package left this file, its recorded service name wins. An
                    // empty name there falls back to the folder name.
                    if (File.Exists(oldProductInformationFile)) {
                        ser = File.ReadAllText(oldProductInformationFile);
                        // The file is parsed with the ServiceStack.Text serializer into the
                        // product DTO, and only its ServiceName is used.
                        AdminContract.Dto.dtoInstalledProduct oldProductInformationDeserialized = JsonSerializer.DeserializeFromString<AdminContract.Dto.dtoInstalledProduct>(ser);
                        serviceName = oldProductInformationDeserialized.ServiceName;
                        if(string.IsNullOrEmpty(serviceName)) serviceName = product.FolderName;
                    }


                    _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": PREVALIDATION: FINISHED");

                    // The whole chain is built from cold tasks and continuations. Nothing runs
                    // until taskValidation.Start further down, so every stage sees the values
                    // prepared synchronously above.
                    Task<bool> taskValidation = new Task<bool>(() =>
                    {
                        _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": VALIDATION: START");
                        SafeTokenHandle safeTokenHandle1 = null;
                        bool allTasksFine = true;
                        try
                        {
                            // The steps inside this try throw on failure, and the catch at the end
                            // turns any of them into a false result for the next stage.
                            _aSEND(new AdminContract.Common.AdminInformationEventArgs { Message = "PGSQL_UPGRADE_STEP_CALCULATION", Progress = 5 });

                            try
                            {
                                ImpersonationHelper.LogonUser(dbServiceUsername, ".", dbServicePassword,
                                    2, 0, out safeTokenHandle1);
                            }
                            catch (Exception)
                            {
                                throw new DatabaseUpgradeValidationException(defaultCulture,
                                    "UpgradeProduct", MessagesResources.DatabaseUpgradeValidationException_InvalidServiceUser, dbServiceUsername);
                            }

                            _log.Info("Calculating directory size of data directory with impersonating user:" + dbServiceUsername);
                            // Disposing the context returned by WindowsIdentity.Impersonate
                            // reverts the impersonation. Only the size and free-space checks run
                            // under the database service account.
                            using (WindowsIdentity.Impersonate(safeTokenHandle.DangerousGetHandle()))
                            {
                                // Get the files in the directory and calculate the directory size.https://docs.microsoft.com/en-us/dotnet/standard/io/how-to-get-it-dirctory-data
                                DirectoryInfo databaseDirectoryInfo = new DirectoryInfo(product.CurrentConfiguration.DatabaseDirectory);
                                Int64 freeSpace = 0;
                                Int64 neccessarySpace = 0;

                                //In case of a major update we need double net-size of old database due to dump/restore of database dump with
                                //one tempDatabase created (parallel). +2 GB for buffer. Additional 33 bytes for comparison hashes
                                //In case of an minor update we need only free space for the update process of 2 GB + small buffer
                                try
                                {
                                    // Free space is measured on the root of the drive that holds
                                    // the data directory.
                                    freeSpace = clsHelper.GetTotalFreeSpace(Path.GetPathRoot(product.CurrentConfiguration.DatabaseDirectory));

                                    if (isMajorUpgrade)
                                    {
                                        // For a major upgrade the free space must cover twice the
                                        // current data directory, because a dump and a parallel
                                        // temporary database exist at once, plus 2 GiB of buffer
                                        // and 33 bytes for the comparison hashes. For example, a
                                        // 10 GiB directory needs 2 × 10 GiB + 2 GiB + 33 =
                                        // 23622320161 bytes.
                                        neccessarySpace = 2 * clsHelper.DirectorySize(databaseDirectoryInfo) +
                                                                      2 * Convert.ToInt64(Math.Pow(2, 30)) + 33;
                                    }
                                    else
                                    {
                                        // A minor upgrade does not depend on the data size. It
                                        // needs a flat 2 GiB plus 6 bytes, which is 2147483654
                                        // bytes.
                                        neccessarySpace = 2 * Convert.ToInt64(Math.Pow(2, 30)) + 6;
                                    }
                                }
                                catch (Exception)
                                {
                                    // Each failure sends an ERROR message first and then throws,
                                    // so the user sees the reason before the chain turns to false.
                                    _aSEND(new AdminContract.Common.AdminInformationEventArgs { Message = "PGSQL_UPGRADE_STEP_CALCULATION_ERROR", MessageType = cyravik.Contract.Common.GlobalInformationEventMessageType.ERROR });
                                    throw new DatabaseUpgradeValidationException(defaultCulture,
                                        "UpgradeProduct", MessagesResources.DatabaseUpgradeValidationException_CalculatingFreeSpace);
                                }

                                // The size check runs inside the validation task, so a shortfall
                                // makes that task return false. Every later stage then skips, and
                                // only the final stage resets the state and reports
                                // PGSQL_UPGRADE_STEP_ERROR.
                                if (freeSpace < neccessarySpace)
                                {
                                    _aSEND(new AdminContract.Common.AdminInformationEventArgs { Message = "PGSQL_UPGRADE_STEP_CALCULATION_NOT_ENOUGH_SPACE_ERROR", MessageType = cyravik.Contract.Common.GlobalInformationEventMessageType.ERROR });

                                    throw new DatabaseUpgradeValidationException(defaultCulture,
                                        "UpgradeProduct", MessagesResources.DatabaseUpgradeValidationException_NotEnoughFreeSpace, clsHelper.FormatBytes(neccessarySpace));
                                }
                                // Reached only when the free space covers the requirement.
                                _log.Info("Calculating directory size of data directory successful. Needed:" + clsHelper.FormatBytes(neccessarySpace) + " Avaiable:" + clsHelper.FormatBytes(freeSpace));
                            }

                        }
                        catch (Exception e)
                        {
                            // The catch also covers a failed logon inside the task and a failed
                            // impersonation. Every validation failure therefore reaches the next
                            // stage as a false result, not as an exception from tBefore.Result.
                            _log.Error("Error while validating product upgrade. Details:", e);
                            allTasksFine = false;
                        }

                        _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": VALIDATION: FINISHED");
                        return allTasksFine;
                    });

                    // The deployment stage sends its progress message even when validation failed.
                    // It then skips its work and passes false on.
                    Task<bool> taskPackageDeployment = taskValidation.ContinueWith((tBefore) =>
                    {
                        _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": DEPLOY PACKAGES: START");
                        bool allTasksFine = tBefore.Result;

                        _aSEND(new AdminContract.Common.AdminInformationEventArgs { Message = "PGSQL_UPGRADE_STEP_PACKAGES", Progress = 12 });

                        if (allTasksFine)
                        {
                            try
                            {
                                // The old package is deployed only for a major upgrade, where the
                                // backup stage runs the old binaries. A package already marked
                                // Deployed short-circuits the || and is not deployed again.
                                if (isMajorUpgrade)
                                {
                                    if (oldPackage.Deployed)
                                    {
                                        _log.Info(string.Format("Package {0} already deployed.", oldPackage));
                                    }
                                }
                                if (newPackage.Deployed)
                                {
                                    _log.Info(string.Format("Package {0} already deployed.", newPackage));
                                }

                                if (isMajorUpgrade)
                                {
                                    allTasksFine = allTasksFine && ((oldPackage.Deployed) || (PackageManager.DeployPackage(product, oldPackage)));
                                }

                                allTasksFine = allTasksFine && ((newPackage.Deployed) || (PackageManager.DeployPackage(product, newPackage)));
                            }
                            catch (Exception e)
                            {
                                _log.Error("Error while deploying packages for product upgrade. Details:", e);
                                allTasksFine = false;
                            }
                        }
                        else
                        {
                            _log.Warn("PRODUCT UPGRADE: " + product.FolderName + ": DEPLOY PACKAGES: SKIP");
                        }
                        _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": DEPLOY PACKAGES: FINISEHD");

                        return allTasksFine;
                    });

                    // The backup stage runs only for a major upgrade, using the binaries in the
                    // old package's executable folder. A minor upgrade just passes true on.
                    Task<bool> taskPostgreSqlBackup = taskPackageDeployment.ContinueWith((tBefore) =>
                    {
                        _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": BACKUP DATABASE CLUSTER: START");                       
                        // The flag starts false, so an exception in the backup leaves the stage
                        // failed and blocks the upgrade step.
                        bool allTasksFine = false;


                        if (tBefore.Result)
                        {
                            try
                            {                              
                                if (isMajorUpgrade)
                                {
                                    _aSEND(new AdminContract.Common.AdminInformationEventArgs { Message = "PGSQL_UPGRADE_STEP_BACKUP_OLD_DATABASE_CLUSTER", Progress = 17 });
                                    allTasksFine =
                                        PostgresHelper.BackupOldDatabaseCluster(serviceName,
                                                                                                                  dbServiceUsername, dbServicePassword,
                                                                                                                  Path.GetDirectoryName(oldPackage.ExeFile),
                                                                                                                  product.CurrentConfiguration.DatabaseDirectory,
                                                                                                                  product.CurrentConfiguration.DatabasePort,
                                                                                                                  informationAction);
                                }
                                else
                                {
                                    _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": BACKUP DATABASE CLUSTER: SKIP (minor upgrade)");
                                    allTasksFine = true;
                                }

                            }
                            catch (Exception e)
                            {
                                // allTasksFine is still false here, so the upgrade stage that
                                // follows skips its work.
                                _log.Error("Unhandled error while creating backup of old database service. Please see error above or the following stacktrace for more details:", e);
                            }
                        }
                        else
                        {
                            _log.Warn("PRODUCT UPGRADE: " + product.FolderName + ": BACKUP DATABASE CLUSTER: SKIP");
                            _log.Warn(
                                "Can not upgrade database service because something went wrong with backing up the old database cluster. Please see errors above for more details.");
                        }

                        _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": BACKUP DATABASE CLUSTER: FINISHED");
                        return allTasksFine;
                    });

                    Task<bool> taskPostgreSqlUpgrade = taskPostgreSqlBackup.ContinueWith((tBefore) =>
                    {
                        _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": UPGRADE DATABASE CLUSTER: START");

                        // The flag starts false for the same reason as the backup stage: a thrown
                        // exception must count as failure.
                        bool allTasksFine = false;
                        if (tBefore.Result)
                        {
                            try
                            {
                                // Both major and minor upgrades reach the helper call below. It
                                // gets isMajorUpgrade, both package folders and versions, and a
                                // log folder named after the service under Admin's log base
                                // directory.
                                _aSEND(new AdminContract.Common.AdminInformationEventArgs { Message = "PGSQL_UPGRADE_STEP_UPGRADE", Progress = 25 });

                                if (!isMajorUpgrade)
                                {
                                    _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": UPGRADE DATABASE CLUSTER: SKIP (minor upgrade)");
                                }

                                //Steop3: Run update process in Postgres with pg_upgrade - in major upgrade mode this only runs dumpall with globals at this stage
                                allTasksFine = PostgresHelper.UpgradeDatabaseService(serviceName,
                                                                                     dbServiceUsername, dbServicePassword,
                                                                                     Path.GetDirectoryName(oldPackage.ExeFile),
                                                                                     Path.GetDirectoryName(newPackage.ExeFile),
                                                                                     oldPackage.Version?.ToString(),
                                                                                     newPackage.Version?.ToString(),
                                                                                     product.CurrentConfiguration.DatabaseDirectory,
                                                                                     Path.Combine(AdminProduct.CurrentConfiguration.LogBaseDirectory, serviceName),
                                                                                     product.CurrentConfiguration.DatabasePort,
                                                                                     isMajorUpgrade,
                                                                                     informationAction);

                            }
                            catch (Exception e)
                            {
                                _log.Error("Unhandled error while upgrading database service. Please see error above or the following stacktrace for more details:", e);
                            }
                        }
                        else
                        {
                            _log.Warn("PRODUCT UPGRADE: " + product.FolderName + ": UPGRADE DATABASE CLUSTER: SKIP BECAUSE ERROR");
                            _log.Debug(
                                "Can not upgrade database service because something went wrong with backingup database or deploying the packages. Please see errors above for more details.");
                        }

                        _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": UPGRADE DATABASE CLUSTER: FINISHED");
                        return allTasksFine;
                    });

                    // The optimize stage uses the new package's binaries and runs only for a major
                    // upgrade. A minor upgrade passes true on.
                    Task<bool> taskPostgreSqlUpgradeFinish = taskPostgreSqlUpgrade.ContinueWith((tBefore) =>
                    {
                        _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": OPTIMIZE CLUSTER: START");

                        bool allTasksFine = false;
                        if (tBefore.Result)
                        {
                            try
                            {
                                _aSEND(new AdminContract.Common.AdminInformationEventArgs { Message = "PGSQL_UPGRADE_STEP_OPTIMIZE_CLUSTER", Progress = 75 });

                                if (isMajorUpgrade)
                                {
                                    allTasksFine = PostgresHelper.OptimizeCluster(serviceName,
                                                                                  dbServiceUsername, dbServicePassword,
                                                                                  Path.GetDirectoryName(newPackage.ExeFile),
                                                                                  product.CurrentConfiguration.DatabaseDirectory,
                                                                                  product.CurrentConfiguration.DatabasePort,
                                                                                  informationAction);
                                }
                                else
                                {
                                    _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": OPTIMIZE CLUSTER: SKIP (minor upgrade)");
                                    allTasksFine = true;
                                }
                            }
                            catch (Exception e)
                            {
                                _log.Error("Unhandled error while optimizing databases. Please see error above or the following stacktrace for more details:", e);
                            }
                        }
                        else
                        {
                            _log.Warn("PRODUCT UPGRADE: " + product.FolderName + ": OPTIMIZE CLUSTER: SKIP (error in one of the previous tasks)");
                        }

                        _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": OPTIMIZE CLUSTER: FINISHED");
                        return allTasksFine;
                    });

                    // Its bool result is not read by any further stage. taskPostCleanUp.Wait below
                    // only waits for it to complete.
                    Task taskPostCleanUp = taskPostgreSqlUpgradeFinish.ContinueWith((tBefore) =>
                    {
                        _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": CLEAN UP: START");
                        bool allTasksFine = false;
                        // Clean-up only runs after every earlier stage succeeded. The old
                        // information file is removed only then, so a failed upgrade can be
                        // retried with the same service name.
                        if (tBefore.Result)
                        {
                            try
                            {
                                _aSEND(new AdminContract.Common.AdminInformationEventArgs { Message = "PGSQL_UPGRADE_STEP_UNDEPLOY", Progress = 92 });

                                product.Update(); //Update after Upgrade is necessary! Otherwise product corruption.
                                if (File.Exists(oldProductInformationFile))
                                {
                                    File.Delete(oldProductInformationFile);
                                }

                                // An exception in Update, the file delete or the package clean-up
                                // leaves allTasksFine false, so the final message becomes
                                // PGSQL_UPGRADE_STEP_ERROR instead of FINISHED.
                                PackageManager.CleanUpProductPackages(product);
                                _log.Info("Upgrade successful: " + product.FolderName);
                                allTasksFine = true;
                            }
                            catch (Exception e)
                            {
                                _log.Error("Error in cleanup task for product upgrade " + product.FolderName, e);
                            }
                        }
                        else
                        {
                            _log.Warn("PRODUCT UPGRADE: " + product.FolderName + ": CLEAN UP: SKIP");
                            _log.Warn("Skipping cleanup because something went wrong with the product upgrade for " + product.FolderName);
                        }

                        // The state is reset here on both success and failure. This is the only
                        // reset on the non-waiting path.
                        product.State = AdminContract.Common.dvProductState.Normal;

                        _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": CLEAN UP: FINISHED");
                        // Only this stage decides the final message: FINISHED with progress 100 on
                        // success, otherwise the ERROR message.
                        if (allTasksFine)
                        {
                            _aSEND(new AdminContract.Common.AdminInformationEventArgs { Message = "PGSQL_UPGRADE_STEP_FINISHED", Progress = 100 });
                            _log.Info("PRODUCT UPGRADE: " + product.FolderName + ": FINISHED: successful");
                        }
                        else
                        {
                            _aSEND(new AdminContract.Common.AdminInformationEventArgs { MessageType = cyravik.Contract.Common.GlobalInformationEventMessageType.ERROR, Message = "PGSQL_UPGRADE_STEP_ERROR" });
                            _log.Error("PRODUCT UPGRADE: " + product.FolderName + ": FINISHED: with errors");
                        }
                        return allTasksFine;
                    });

                    // None of the upgrade stages runs until this call. Each continuation reads the
                    // previous stage's bool, so one false result cascades: every later stage skips
                    // its work and also returns false.
                    taskValidation.Start();
                    // Without wait, the method returns while the chain is still running. The state
                    // then goes back to Normal only in the clean-up stage.
                    if (wait)
                    {
                        // Wait returns once the clean-up stage has finished. The outcome is not
                        // returned to the caller; it is only logged and sent as a message.
                        taskPostCleanUp.Wait();
                    }
                }
                else
                {
                    // Any product other than Database is rejected inside the try, so the catch
                    // still sends the error message and resets the state.
                    throw new OperationNotSupportedException(_userSession.UiCulture,
                        "Upgrade Product", MessagesResources.OperationNotSupportedException);
                }
            }
            catch (Exception)
            {
                // This handler only sees failures raised before the chain started, such as the
                // Linux check, a concurrent operation or a failed prevalidation. Failures inside
                // the tasks are logged and turned into false instead of being thrown.
                _aSEND(new AdminContract.Common.AdminInformationEventArgs { MessageType = cyravik.Contract.Common.GlobalInformationEventMessageType.ERROR, Message = "PGSQL_UPGRADE_STEP_ERROR" });
                product.State = AdminContract.Common.dvProductState.Normal;
                throw;
            }
            finally
            {
                // With wait the chain has already finished here, so the state is forced back to
                // Normal even if the clean-up stage never reached its own reset.
                if (wait)
                    product.State = AdminContract.Common.dvProductState.Normal;
            }
        }

        /// <summary>
        /// Serves one product log file for incremental download. ValidateLogFile checks the name
        /// before any file access. The returned stream comes from File.OpenRead, so the caller must
        /// dispose it.
        /// </summary>
        internal Stream GetLog(InstalledProduct product, string logName,
            long lastSynced, out long lastModifed, out string fileName)
        {
            string logFile = ValidateLogFile(product, logName);

            // Times are compared in UTC ticks. For example, a client that last synced at ticks T
            // gets the file again only after a write later than T. A request that passes back the
            // returned lastModifed gets null until the next write.
            lastModifed = File.GetLastWriteTimeUtc(logFile).Ticks;

            // A lastSynced of 0 always returns the file. Otherwise the file is returned only when
            // it was written after lastSynced, using UTC ticks; when it is unchanged both the
            // stream and the file name are null.
            if (lastSynced == 0 || lastSynced < lastModifed)
            {
                fileName = Path.GetFileName(logFile);
                return File.OpenRead(logFile);
            }
            else
            {
                fileName = null;
                return null;
            }
        }

        /// <summary>
        /// Lists the log files of one product from its folder under Admin's log base directory. The
        /// LogName in each dtoLog is the file name without .log, which is the form GetLog and
        /// ValidateLogFile expect because they append .log again.
        /// </summary>
        internal List<AdminContract.Dto.dtoLog> GetLogs(InstalledProduct product)
        {
            List<AdminContract.Dto.dtoLog> logs = new List<AdminContract.Dto.dtoLog>();
            var exeName = Path.GetFileName(product.FullExePathName);
            var logFolder = Path.Combine(AdminProduct.CurrentConfiguration.LogBaseDirectory, product.FolderName);
            DirectoryInfo di = new DirectoryInfo(logFolder);

            // Only files whose names start with the executable's file name and end in .log are
            // listed.
            var fileInfos = di.GetFiles(exeName + "*.log");

            foreach (var fileInfo in fileInfos)
            {
                // The file's local last-write time is kept as the date when the name yields no
                // date.
                var logDate = fileInfo.LastWriteTime;
                var match = Regex.Match(Path.GetFileNameWithoutExtension(fileInfo.FullName), @".*(/d{8}).*");

                if (!string.IsNullOrEmpty(match.Value))
                {
                    logDate = DateTime.ParseExact(match.Value, "yyMMdd", CultureInfo.InvariantCulture);
                }

                logs.Add(new AdminContract.Dto.dtoLog { LogDate = logDate, LogFile = Path.GetFileName(fileInfo.FullName), LogName = Path.GetFileNameWithoutExtension(fileInfo.FullName) });
            }

            // The list is returned newest first.
            return logs.OrderByDescending(l => l.LogDate).ToList();
        }

        /// <summary>
        /// Builds the path from the product's log folder and the given name plus .log. It returns
        /// the path only when it resolves inside that folder and the file exists. The returned path
        /// is the combined one, not the full path computed for the check.
        /// </summary>
        private string ValidateLogFile(InstalledProduct product, string logName)
        {
            string logFile = null;

            string lName = logName + ".log";

            if (string.IsNullOrEmpty(lName))
            {
                lName = Path.GetFileName(product.FullExePathName) + ".log";
            }

            // The product log folder is the product's folder name under Admin's log base
            // directory, the same place GetLogs lists.
            string productLogFolder = Path.Combine(AdminProduct.CurrentConfiguration.LogBaseDirectory, product.FolderName);
            string potentialLogFile = Path.Combine(productLogFolder, lName);

            // A trailing separator is appended so that a folder such as "logs\A" cannot match a
            // file under "logs\AB".
            string fullProductLogFolder = Path.GetFullPath(productLogFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPotentialLogFile = Path.GetFullPath(potentialLogFile);

            // After resolving the full path, the file must lie inside the product's log folder and
            // must exist. A name containing ".." that escapes the folder is rejected with the same
            // error as a missing file.
            if (!fullPotentialLogFile.StartsWith(fullProductLogFolder, StringComparison.OrdinalIgnoreCase) || !File.Exists(potentialLogFile))
            {
                throw new LogException(_userSession.UiCulture, "GetLog", MessagesResources.LogException_NoLogFileFound, logName);
            }
            else
            {
                logFile = string.Copy(potentialLogFile);
            }
            return logFile;
        }

        /// <summary>
        /// Opens a license file for download. The content type comes from the file extension
        /// through ServiceStack's ContentType helper. The stream is returned open, and the caller
        /// must dispose it.
        /// </summary>
        public Stream GetLicenseDocument(InstalledProduct prod, Guid licenseGuid, out string contentType, out string fileName)
        {
            string licenseFile;

            var license = prod.GetLicense(licenseGuid);
            if (license == null)
            {
                throw new LicenseNotFoundException(_userSession.UiCulture, "GetLicenseDocument", MessagesResources.LicenseNotFoundException);
            }

            licenseFile = string.Copy(license.LicenseFile);
            contentType = ContentType.GetContentTypeForFileExtension(Path.GetExtension(licenseFile));
            fileName = Path.GetFileName(licenseFile);
            return File.OpenRead(licenseFile);
        }

        /// <summary>
        /// Path.GetTempFileName creates an empty temp file, and File.Create truncates it before the
        /// upload is written. The path-based overload then takes over the temp file, moving it on
        /// success and deleting it otherwise.
        /// </summary>
        public void SaveLicense(InstalledProduct product, IHttpFile licenseUpload)
        {
            // The upload goes to a temp file first, because the license reader and validator work
            // on a file path.
            string tmpLicenseFile = Path.GetTempFileName();
            using (FileStream fileL = File.Create(tmpLicenseFile))
            {
                licenseUpload.WriteTo(fileL);
                fileL.Close();
            }

            SaveLicense(product, tmpLicenseFile);
        }

        /// <summary>
        /// Same as the upload overload, but copies from a stream through ServiceStack's WriteTo
        /// extension.
        /// </summary>
        public void SaveLicense(InstalledProduct product, Stream licenseStream)
        {
            string tmpLicenseFile = Path.GetTempFileName();
            using (FileStream fileL = File.Create(tmpLicenseFile))
            {
                licenseStream.WriteTo(fileL);
                fileL.Close();
            }

            SaveLicense(product, tmpLicenseFile);
        }
        /// <summary>
        /// Validates a license file and moves it into the product's license folder. The file must
        /// parse, match the product type, and not share its GUID with an installed license. The
        /// temp file is consumed in every case: moved on success, otherwise deleted by the finally
        /// block. CheckLicenses also calls this with a replacement license it received from the
        /// service.
        /// </summary>
        public void SaveLicense(InstalledProduct product, string tmpLicenseFile)
        {
            try
            {
                // The reader gets the product executable's path along with the license file. A
                // null result means the file could not be read as a license.
                var licensEEle = LicenseReader.ReadLicense(product.FullExePathName, tmpLicenseFile);

                if (licensEEle == null)
                {
                    throw new LicenseInvalidException(_userSession.UiCulture, "SaveLicense", MessagesResources.LicenseInvalidException_WrongFormat);
                }

                // Old-format licenses are matched to the product type by a separate rule.
                if (licensEEle.IsOldLicense == false)
                {
                    if (!LicenseChecker.CheckIfLicenseIsMatchingProductCode(product.InstalledProductType.ToString(), licensEEle))
                    {
                        throw new LicenseInvalidException(_userSession.UiCulture, "SaveLicense", MessagesResources.LicenseInvalidException_WrongProduct);
                    }
                }
                else
                {
                    if (!LicenseChecker.CheckIfOldLicenseIsMatchingProductCode(product.InstalledProductType.ToString(), licensEEle))
                    {
                        throw new LicenseInvalidException(_userSession.UiCulture, "SaveLicense", MessagesResources.LicenseInvalidException_WrongProduct);
                    }
                }

                // A license whose GUID is already installed for this product is rejected as a
                // duplicate.
                if (product.GetLicense(licensEEle.ProductLicense.LicenseGuid) != null)
                {
                    throw new LicenseDuplicateException(_userSession.UiCulture, "SaveLicense", MessagesResources.LicenseDuplicateException_Duplicate);
                }

                // Any failure in logging, folder creation, moving or removing the explicit access
                // rules is reported as one LicenseUploadException, and the original exception is
                // dropped.
                try
                {
                    if (licensEEle.IsOldLicense == false)
                    {
                        _log.Info(string.Format("Saving new license for product {0} with license id {1}", product.FolderName, licensEEle.ProductLicense.LicenseGuid));
                    }
                    else
                    {
                        _log.Info(string.Format("Saving old 2.0 license for product {0} with license id {1}", product.FolderName, licensEEle.ProductLicense.LicenseGuid));
                    }

                    string licenseFolderTarget = Path.Combine(product.FullFolderName, "license");
                    if (!Directory.Exists(licenseFolderTarget)) { Directory.CreateDirectory(licenseFolderTarget); }
                    // Target name: base name, upper-cased product type and license GUID, joined by
                    // "_", with a .pdf extension. For example "Base_RENT_<guid>.pdf".
                    string targetFileName = licensEEle.ProductLicense.ProductBaseName + "_" + licensEEle.ProductLicense.ProductType.ToUpper() + "_" + licensEEle.ProductLicense.LicenseGuid.ToString() + ".pdf";
                    string target = Path.Combine(licenseFolderTarget, targetFileName);
                    // File.Move fails when a file with the same target name already exists, and
                    // that failure also surfaces as LicenseUploadException.
                    File.Move(tmpLicenseFile, target);

                    // The moved file keeps its temp-folder ACL. Explicit rules are removed so it
                    // falls back to the rules inherited from the license folder.
                    SecurityHelper.RemoveAnyExplicitAccessRules(target);
                }
                catch (Exception)
                {
                    throw new LicenseUploadException(_userSession.UiCulture, "SaveLicense", MessagesResources.LicenseUploadException_Save);
                }
            }
            finally
            {
                // After a successful move the temp file no longer exists. It is only deleted here
                // when validation or the move failed.
                if (File.Exists(tmpLicenseFile))
                {
                    File.Delete(tmpLicenseFile);
                }
            }
        }

        /// <summary>
        /// Each product's licenses are removed in turn. Failures on single licenses are logged
        /// inside DeleteAllLicensesForProduct and do not stop the loop.
        /// </summary>
        public void DeleteAllLicenses()
        {
            foreach (var product in CurrentInstalledProductList)
            {
                DeleteAllLicensesForProduct(product);
            }
        }

        public void DeleteAllLicensesForProduct(InstalledProduct product)
        {

            DirectoryInfo licenseFolder = new DirectoryInfo(Path.Combine(product.FullFolderName, "license"));
            // Only licenses whose file still exists are passed on. An exception for one license is
            // logged as a warning, and the next one is tried.
            foreach (var lic in product.Licenses)
            {
                try
                {
                    if (File.Exists(lic.LicenseFile))
                    {
                        DeleteLicense(product, lic.ProductLicense.LicenseGuid);
                    }
                }
                catch (Exception ex)
                {
                    _log.Warn(string.Format("Error while removing licenses for product {0}", product.ServiceDisplayName), ex);
                }
            }            
        }

        /// <summary>
        /// Every license with a matching GUID and an existing file is backed up. A GUID with no
        /// match does nothing and throws nothing.
        /// </summary>
        public void DeleteLicense(InstalledProduct product, Guid licenseGuid)
        {
            DirectoryInfo licenseFolder = new DirectoryInfo(Path.Combine(product.FullFolderName, "license"));
            foreach (var lic in product.Licenses)
            {
                if (lic.ProductLicense.LicenseGuid.Equals(licenseGuid))
                {
                    if (File.Exists(lic.LicenseFile))
                    {
                        // Deleting a license never erases it: the file is moved into a backup
                        // folder.
                        BackupLicense(product, licenseGuid);
                    }
                }
            }
        }

        /// <summary>
        /// Moves a license file into a dated backup folder, together with the .txt activation file
        /// when the license is activated. The source path is rebuilt from the license folder and
        /// the file's name, so the license file is expected directly in the product's license
        /// folder.
        /// </summary>
        public void BackupLicense(InstalledProduct product, Guid licenseGuid)
        {
            DirectoryInfo licenseFolder = new DirectoryInfo(Path.Combine(product.FullFolderName, "license"));
            string activationFile = "";

            foreach (var lic in product.Licenses)
            {
                if (lic.ProductLicense.LicenseGuid.Equals(licenseGuid))
                {
                    if (File.Exists(lic.LicenseFile))
                    {
                        // The backup folder is named yyyyMMdd_<licenseGuid> under the license
                        // folder, so backups of the same license on the same day share one folder.
                        string licenseBkFolder = Path.Combine(licenseFolder.FullName, DateTime.Now.ToString("yyyyMMdd") + "_" + licenseGuid.ToString());
                        // Failures while creating the backup folder reach the outer catch and
                        // become a LicenseException. Failures of the move itself are retried
                        // inside the loop.
                        try
                        {
                            if (!Directory.Exists(licenseBkFolder)) { Directory.CreateDirectory(licenseBkFolder); }
                            string filename = Path.GetFileName(lic.LicenseFile);

                            string source = Path.Combine(licenseFolder.FullName, filename);
                            string target = Path.Combine(licenseBkFolder, filename);

                            bool isMoved = false;
                            int retries = 5;
                            // Starting at 5, the counter allows up to six move attempts, each
                            // preceded by a 100 ms pause, for a file that is briefly locked.
                            while (retries >= 0 && !isMoved)
                            {
                                Thread.Sleep(100);
                                try
                                {
                                    if (!File.Exists(target))
                                    {
                                        File.Move(source, target);
                                        isMoved = true;
                                        _log.InfoFormat("Backup of licensefile {0} successful.", source);
                                    }
                                    else
                                    {
                                        // If a backup with this name already exists, the source is
                                        // just deleted rather than overwritten.
                                        File.Delete(source);
                                        _log.InfoFormat("Backup of license file {0} already exists", source);
                                        break;
                                    }
                                }
                                catch (Exception)
                                {
                                    retries--;
                                    _log.WarnFormat("Could not backup licensefile {0}. Retries left: {1}", source, retries);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _log.Error(string.Format("Could not backup licensefile {0}", lic.LicenseFile), ex);
                            throw new LicenseException(_userSession.UiCulture, "BackupLicense", MessagesResources.LicenseException_Backup, lic.LicenseFile);
                        }
                        // An activated license must have its .txt activation file next to it. If
                        // that file is missing, the backup throws after the license file has
                        // already been moved.
                        if (lic.IsActivated)
                        {
                            // Path.ChangeExtension with "txt" yields the same name that
                            // SetLicenseActivationKey writes with ".txt". For example,
                            // Base_RENT_x.pdf becomes Base_RENT_x.txt.
                            activationFile = Path.ChangeExtension(lic.LicenseFile, "txt");
                            if (File.Exists(activationFile))
                            {
                                try
                                {
                                    string target = Path.Combine(licenseBkFolder, Path.GetFileName(activationFile));
                                    File.Move(activationFile, target);
                                }
                                catch (Exception ex)
                                {
                                    _log.Error(string.Format("Could not backup licenseactivationfile {0}", activationFile), ex);
                                    throw new LicenseActivationException(_userSession.UiCulture, "BackupLicense", MessagesResources.LicenseActivationException_BackupActivationFile, activationFile);
                                }
                            }
                            else
                            {
                                throw new LicenseActivationException(_userSession.UiCulture, "BackupLicense", MessagesResources.LicenseActivationException_BackupActivationFile, activationFile);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the activation request text from the product executable, the license GUID as a
        /// string, and the Azure flag. AutoActivateLicense sends this text to the license service.
        /// </summary>
        public string GetLicenseActivationKey(InstalledProduct product, string licenseGuid)
        {
            string fullExePathName = product.FullExePathName;
            // A RunningInAzure flag that is unset is treated as false.
            bool isRunninginAzure = Program.CurrentSettings.CurrentBaseSettings.RunningInAzure.HasValue?Program.CurrentSettings.CurrentBaseSettings.RunningInAzure.Value:false;

            ActivationDetails activationDetails = new ActivationDetails(new FileInfo(fullExePathName), licenseGuid, isRunninginAzure);
            return activationDetails.GetActivationRequest();
        }

        /// <summary>
        /// Stores an activation acknowledgement for an installed license. An unknown GUID throws
        /// LicenseNotFoundException before any file is touched.
        /// </summary>
        public void SetLicenseActivationKey(InstalledProduct product, Guid licenseGuid, string activationKey)
        {
            var lic = product.GetLicense(licenseGuid);
            if (lic == null)
            {
                throw new LicenseNotFoundException(_userSession.UiCulture, "SetLicenseActivationKey", MessagesResources.LicenseNotFoundException);
            }

            string licenseFile = string.Copy(lic.LicenseFile);
            // The activation acknowledgement is stored next to the license file with the same name
            // and a .txt extension. CreateText overwrites an existing one.
            string activationFile = Path.ChangeExtension(licenseFile, ".txt");

            StreamWriter tw;
            // Creation and writing sit in separate try blocks, so each maps its own failure to
            // LicenseActivationException. The finally block closes the writer only once it exists.
            try
            {
                tw = File.CreateText(activationFile);
            }
            catch
            {
                throw new LicenseActivationException(_userSession.UiCulture, "SetLicenseActivationKey", MessagesResources.LicenseActivationException_FileAccess);
            }

            try
            {
                try
                {
                    // WriteLine stores the key followed by a line break.
                    tw.WriteLine(activationKey);
                }
                catch
                {
                    throw new LicenseActivationException(_userSession.UiCulture, "SetLicenseActivationKey", MessagesResources.LicenseActivationException_FileAccess);
                }
            }
            finally
            {
                tw.Close();
            }
        }

        /// <summary>
        /// Checks every license of a product and renews it where needed. ip.CheckLicenses refreshes
        /// the license state first. A handled old-format license is checked with the license
        /// service; any other handled license is reactivated through AutoActivateLicense, and a
        /// NeedsNewLicense answer falls back to CheckLicenses. recheckLicense tells the caller that
        /// a replacement was installed and another check round is needed.
        /// </summary>
        public bool CheckProduct(InstalledProduct ip, out bool recheckLicense)
        {
            bool fine = true;
            recheckLicense = false;

            //License avaible, valid, but not activated
            ip.CheckLicenses();
            if (ip.GetLicenses() != null)
            {
                foreach (var l in ip.GetLicenses())
                {
                    if (l.IsValid == true)
                    {
                        // A license is handled when it is not activated, or when it is an NFR,
                        // RENT or DEVELOPER license with under 30 days until reactivation. Other
                        // activated licenses are only logged.
                        if (l.IsActivated == false || (l.NeedsReactivationInDays < 30 && new string[] { "NFR", "RENT", "DEVELOPER" }.Contains(l.License.ProductType, StringComparer.CurrentCultureIgnoreCase)))
                        {
                            bool reactivate = false;
                            // For example, an activated RENT license with 10 days left is
                            // reactivated. An activated STANDARD license with 10 days left is not
                            // handled, because STANDARD is not in the list above. An unactivated
                            // STANDARD license is reactivated.
                            switch (l.License.ProductType.ToUpper())
                            {
                                case "NFR":
                                case "RENT":
                                case "DEVELOPER":
                                case "STANDARD":
                                    reactivate = true;
                                    break;
                                // An activated DEMO license is never reactivated; only its
                                // remaining days are logged.
                                case "DEMO":
                                    if (l.IsActivated == false)
                                    {
                                        reactivate = true;
                                    }
                                    else
                                    {
                                        _log.InfoFormat("Demo license for product {0} expires in {1} days.", ip.InstalledProductType.ToString(), l.NeedsReactivationInDays);
                                    }
                                    break;
                            }

                            // For an old-format license the reactivate flag is not used; the
                            // license service check decides the outcome.
                            if (l.IsOldLicense == true)
                            {
                                try
                                {
                                    CheckLicenseResponse res = CheckLicenses(ip, l.License.LicenseGuid);
                                    // For old-format licenses an Invalid status from the service
                                    // means a replacement license was installed by CheckLicenses.
                                    // That counts as fine and requests another check round. A
                                    // Valid status backs up the old license.
                                    fine = res.LicenseStatus == dvLicenseStatus.Invalid;
                                    if (res.LicenseStatus == dvLicenseStatus.Valid)
                                    {
                                        BackupLicense(ip, l.License.LicenseGuid);
                                    }
                                    recheckLicense = fine; //to force another check round
                                }
                                catch (Exception)
                                {
                                    fine = false;
                                    recheckLicense = false;
                                }
                            }
                            else
                            {
                                if (reactivate)
                                {
                                    try
                                    {
                                        _log.InfoFormat("License for product {0} expires in {1} days and needs reactivation", ip.InstalledProductType.ToString(), l.NeedsReactivationInDays);
                                        AutoActivateLicense(ip, l.License.LicenseGuid);
                                        _log.InfoFormat("Successfully reactivated license for product {0}", ip.InstalledProductType.ToString());

                                    }
                                    catch (LicenseActivationNeedsNewLicenseException)
                                    {
                                        // AutoActivateLicense throws this type when the final
                                        // service answer was NEEDS_NEW_LICENSE. CheckLicenses then
                                        // fetches and installs the replacement and backs up the
                                        // old license.
                                        _log.InfoFormat("A new license was found and will be applied for license {0}.", l.License.LicenseGuid);
                                        try
                                        {
                                            var res = CheckLicenses(ip, l.License.LicenseGuid);
                                            fine = res.LicenseStatus == dvLicenseStatus.Invalid;
                                            recheckLicense = fine; //Force to recheck
                                        }
                                        catch (Exception)
                                        {
                                            fine = false;
                                            recheckLicense = false;
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        _log.ErrorFormat("Could not reactivate license for {0}. Details:{1}", ip.InstalledProductType.ToString(), ex.ToString());
                                        fine = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            _log.InfoFormat("License for product {0} valid and activated. {1} Days till expiration.", ip.InstalledProductType.ToString(), l.NeedsReactivationInDays);
                        }

                    }
                    else
                    {
                        fine = false;
                        _log.ErrorFormat("License for product {0} not valid.", ip.InstalledProductType.ToString());
                    }
                }
            }
            else
            {
                // With no licenses, fine stays true. Database and Admin products are not warned
                // about.
                if (ip.InstalledProductType != AdminContract.Common.dvProductType.Database && ip.InstalledProductType != AdminContract.Common.dvProductType.Admin)
                {
                    _log.WarnFormat("Could not find License for product {0}.", ip.InstalledProductType.ToString());
                }
            }

            return fine;
        }

        /// <summary>
        /// Manual activation is known issue.
        /// Automatic activation is the best is works more reliable.
        /// Use or ensure manual activation for huge license deployments.
        /// Manual activation is a feature like auto activation and uses
        /// auto activation webservice so nothing needs to be changed there.
        /// </summary>
        /// <param name="prod"></param>
        /// <param name="licenseGuid"></param>
        /// <returns></returns>
        /// <exception cref="MessagesResources.ProductNotFoundException"></exception>
        /// <exception cref="MessagesResources.LicenseNotFoundException"></exception>
        /// <exception cref="MessagesResources.LicenseActivationException_ActivationKey"></exception>
        /// <exception cref="MessagesResources.LicenseActivationException_ActivationLimitExceeded"></exception>
        /// <exception cref="MessagesResources.LicenseActivationException_ActivationError"></exception>
        /// <exception cref="MessagesResources.LicenseActivationException_MaintenanceExpired"></exception>
        /// <exception cref="MessagesResources.LicenseActivationException_Timeout"></exception>
        /// <exception cref="MessagesResources.LicenseActivationException_ConnectionError"></exception>
        /// <exception cref="MessagesResources.LicenseActivationException_ContractNotFound"></exception>
        /// <exception cref="MessagesResources.LicenseActivationNeedsNewLicenseException_NeedsNewLicense"></exception>
        /// <exception cref="MessagesResources.LicenseActivationException_InvalidLicenseStatus"></exception>
        /// <exception cref="MessagesResources.LicenseActivationException_Error"></exception>
        public void AutoActivateLicense(InstalledProduct prod, Guid licenseGuid)
        {
            // Requests an activation from the license service and stores the acknowledgement. The
            // activation key is built first. The service is then called up to three times while it
            // returns no acknowledgement or a retryable error. The last response decides between
            // storing the acknowledgement and throwing a specific exception.
            _log.DebugFormat("Start of auto activation for {0}", prod.FolderName);
            string activationKey = null;
            string ackText = null;
            ActivationResponse res = ActivationResponse.ERROR;

            // A second instance with the same session performs the key and acknowledgement file
            // calls.
            using (BusinessInstalledProducts instance = new BusinessInstalledProducts(_userSession))
            {
                if (prod == null)
                {
                    throw new ProductNotFoundException(_userSession.UiCulture,
                        "AutoActivateProduct", MessagesResources.ProductNotFoundException);
                }

                _log.DebugFormat("start of get license for {0}", prod.FolderName);
                var license = prod.GetLicense(licenseGuid);
                _log.DebugFormat("end of get license for {0}", prod.FolderName);

                if (license == null)
                {
                    throw new LicenseNotFoundException(_userSession.UiCulture,
                        "AutoActivateProduct", MessagesResources.LicenseNotFoundException);
                }

                //Get Activation Key
                try
                {
                    _log.DebugFormat("start of get activation key for {0}", prod.FolderName);
                    // Any error while building the key is replaced by the ActivationKey exception.
                    activationKey = instance.GetLicenseActivationKey(prod, licenseGuid.ToString());
                    _log.DebugFormat("end of get activation key for {0}", prod.FolderName);

                }
                catch (Exception)
                {
                    throw new LicenseActivationException(_userSession.UiCulture,
                        "AutoActivateProduct", MessagesResources.LicenseActivationException_ActivationKey);
                }
                if (!string.IsNullOrEmpty(activationKey))
                {
                    //Max three retries if service could not be reached to not flood service in gobal fails
                    int retries = 2;
                    bool success = false;
                    // The loop condition retries-- > 0 is tested with 2, then 1, then 0, so the
                    // body runs at most three times.
                    do
                    {
                        try
                        {
                            cyravik.Contract.Common.ProductVersion pv;
                            // The running version is reported when known, otherwise the installed
                            // one.
                            pv = prod.RunningVersion ?? prod.InstalledVersion;
                            try
                            {
                                _log.InfoFormat("Try to get activation key for product {0} and license {1}.", prod.FolderName, license.License.ProductBaseName);
                            }
                            catch (Exception ex)
                            {
                                _log.Warn("Error logging activation details. Details:", ex);
                            }
                            _log.DebugFormat("start of activation call for {0}", prod.FolderName);

                            // The activation service URL comes from the license itself, so each
                            // license names the service it is activated against.
                            res = LicenseServiceClient.Activate(activationKey, pv.ToString(), out ackText, license.License.ActivationServiceUrl);
                            _log.DebugFormat("end of activation call for {0}", prod.FolderName);
                            switch (res)
                            {
                                case ActivationResponse.ACTIVATION_LIMIT_EXCEEDED:
                                    throw new LicenseActivationException(_userSession.UiCulture,
                                        "AutoActivateProduct", MessagesResources.LicenseActivationException_ActivationLimitExceeded);
                                case ActivationResponse.ERROR:
                                    throw new LicenseActivationException(_userSession.UiCulture, "AutoActivateProduct", MessagesResources.LicenseActivationException_ActivationError);
                                case ActivationResponse.MAINTENANCE_EXPIRED:
                                    throw new LicenseActivationException(_userSession.UiCulture,
                                        "AutoActivateProduct", MessagesResources.LicenseActivationException_MaintenanceExpired);
                                case ActivationResponse.TIMEOUT:
                                    throw new LicenseActivationException(_userSession.UiCulture, "AutoActivateProduct", MessagesResources.LicenseActivationException_Timeout);
                                case ActivationResponse.CONNECTION_ERROR:
                                    throw new LicenseActivationException(_userSession.UiCulture, "AutoActivateProduct", MessagesResources.LicenseActivationException_ConnectionError);
                                case ActivationResponse.CONTRACT_NOT_FOUND:
                                    throw new LicenseActivationException(_userSession.UiCulture, "AutoActivateProduct", MessagesResources.LicenseActivationException_ContractNotFound,
                                        license.License.ContractNumber);
                                case ActivationResponse.NEEDS_NEW_LICENSE:
                                    throw new LicenseActivationException(_userSession.UiCulture,
                                        "AutoActivateProduct", MessagesResources.LicenseActivationException_NeedsNewLicense,
                                        license.License.LicenseGuid, license.License.ContractNumber);
                                case ActivationResponse.INVALID_LICENSE_STATUS:
                                    throw new LicenseActivationException(_userSession.UiCulture,
                                        "AutoActivateProduct", MessagesResources.LicenseActivationException_InvalidLicenseStatus,
                                        license.License.LicenseGuid, license.License.ContractNumber);
                                // SUCCESS has no case of its own and lands here. success is set
                                // only when an acknowledgement text came back, so a SUCCESS with
                                // empty text is tried again.
                                default:
                                    //no retry needed if ack is set
                                    success = !string.IsNullOrEmpty(ackText);
                                    if (!success)
                                    {
                                        try
                                        {
                                            _log.WarnFormat("Could not get activation key for product {0} and license {1}. Retries left {2}", prod.FolderName, license.License.ProductBaseName, retries);
                                        }
                                        catch (Exception ex)
                                        {
                                            _log.Warn("Error logging activation failure details. Details:", ex);
                                        }
                                    }
                                    break;
                            }
                        }
                        catch (LicenseActivationException ex1)
                        {
                            // Limit-exceeded and maintenance-expired end the retries at once. The
                            // other cases fall through and retry; once retries run out, the check
                            // below throws based on the last response.
                            switch (res)
                            {
                                case ActivationResponse.ACTIVATION_LIMIT_EXCEEDED:
                                case ActivationResponse.MAINTENANCE_EXPIRED:
                                    {
                                        try
                                        {
                                            _log.ErrorFormat("Activation denied for product {0} and license {1}.Details:", prod.FolderName, license.License.ProductBaseName, retries, ex1);
                                        }
                                        catch (Exception ex)
                                        {
                                            _log.Warn("Error logging activation failure details.[ACTIVATION_LIMIT_EXCEEDED,MAINTENANCE_EXPIRED] Details:", ex);
                                        }
                                    }
                                    throw ex1;
                                case ActivationResponse.CONNECTION_ERROR:
                                    break;
                                case ActivationResponse.CONTRACT_NOT_FOUND:
                                    {
                                        try
                                        {
                                            _log.ErrorFormat("Could not activate license {0} for contract {1}", license.License.LicenseGuid, license.License.ContractNumber);
                                        }
                                        catch (Exception ex)
                                        {
                                            _log.Warn("Error logging activation failure details.[CONTRACT_NOT_FOUND] Details:", ex);
                                        }
                                    }
                                    break;
                                case ActivationResponse.NEEDS_NEW_LICENSE:
                                    {
                                        try
                                        {
                                            _log.WarnFormat("New License is available for contract {0}. ",  license.License.ContractNumber);
                                        }
                                        catch (Exception ex)
                                        {
                                            _log.Warn("Error logging activation failure details.[NEEDS_NEW_LICENSE] Details:", ex);
                                        }
                                    }
                                    break;
                                case ActivationResponse.INVALID_LICENSE_STATUS:
                                    {
                                        try
                                        {
                                            _log.ErrorFormat("Invalid license status for license {0} with contract {1}. ", license.License.LicenseGuid, license.License.ContractNumber);
                                        }
                                        catch (Exception ex)
                                        {
                                            _log.Warn("Error logging activation failure details.[INVALID_LICENSE_STATUS] Details:", ex);
                                        }
                                    }
                                    break;
                                default:
                                    try
                                    {
                                        _log.WarnFormat("Could not get activation key for product {0} and license {1}. Retries left {2}. Details:", prod.FolderName, license.License.ProductBaseName, retries, ex1);
                                    }
                                    catch (Exception ex)
                                    {
                                        _log.Warn("Error logging activation failure details. Details:", ex);
                                    }
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                _log.WarnFormat("Could not get activation key for product {0} and license {1}. Retries left {2}. Details:", prod.FolderName, license.License.ProductBaseName, retries, ex);
                            }
                            catch (Exception ex1)
                            {
                                _log.Warn("Error logging activation failure details. Details:", ex1);
                            }
                        }
                    } while (retries-- > 0 && !success);
                }
                else
                {
                    throw new LicenseActivationException(_userSession.UiCulture,
                        "AutoActivateProduct", MessagesResources.LicenseActivationException_ActivationKey);
                }

                //Store Ack at license document
                if (res == ActivationResponse.SUCCESS)
                {
                    // Reached only when the last response was SUCCESS. The acknowledgement is
                    // written through the nested instance into a .txt file next to the license.
                    _log.DebugFormat("start of set license activation key for {0}", prod.FolderName);
                    instance.SetLicenseActivationKey(prod, licenseGuid, ackText);
                    _log.DebugFormat("end of set license activation key for {0}", prod.FolderName);
                }
                else
                {
                    // After the retries run out, the last response picks the exception thrown
                    // here. NEEDS_NEW_LICENSE gets its own exception type, so CheckProduct can
                    // catch it and fetch a replacement license.
                    if (res == ActivationResponse.CONTRACT_NOT_FOUND)
                    {
                        throw new LicenseActivationException(_userSession.UiCulture,
                        "AutoActivateProduct", MessagesResources.LicenseActivationException_ContractNotFound,
                        license.License.ContractNumber);
                    }
                    else if (res == ActivationResponse.NEEDS_NEW_LICENSE)
                    {
                        throw new LicenseActivationNeedsNewLicenseException(_userSession.UiCulture,
                        "AutoActivateProduct", MessagesResources.LicenseActivationNeedsNewLicenseException_NeedsNewLicense,
                        license.License.LicenseGuid, license.License.ContractNumber);
                    }
                    else if (res == ActivationResponse.INVALID_LICENSE_STATUS)
                    {
                        throw new LicenseActivationException(_userSession.UiCulture,
                        "AutoActivateProduct", MessagesResources.LicenseActivationException_InvalidLicenseStatus,
                        license.License.ContractNumber);
                    }
                    else if (res == ActivationResponse.ERROR)
                    {
                        throw new LicenseActivationException(_userSession.UiCulture,
                        "AutoActivateProduct", MessagesResources.LicenseActivationException_Error,
                        license.License.ContractNumber);
                    }
                    else if (res == ActivationResponse.TIMEOUT)
                    {
                        throw new LicenseActivationException(_userSession.UiCulture,
                        "AutoActivateProduct", MessagesResources.LicenseActivationException_Timeout,
                        license.License.ContractNumber);
                    }
                    else if (res == ActivationResponse.CONNECTION_ERROR)
                    {
                        throw new LicenseActivationException(_userSession.UiCulture,
                        "AutoActivateProduct", MessagesResources.LicenseActivationException_ConnectionError,
                        license.License.ContractNumber);
                    }
                    else
                    {
                        throw new LicenseActivationException(_userSession.UiCulture, "AutoActivateProduct", MessagesResources.LicenseActivationException_ActivationKey);
                    }
                }
            }
            _log.DebugFormat("End of auto activation for {0}", prod.FolderName);
        }

        /// <summary>
        /// Asks the license service for the status of one installed license and returns the
        /// response. When the service reports Invalid, the replacement license it sent is saved,
        /// the old one is backed up, and any additional product licenses in the response are
        /// acquired too.
        /// </summary>
        public CheckLicenseResponse CheckLicenses(InstalledProduct prod, Guid licenseGuid)
        {
            CheckLicenseResponse res = null;
            if (prod == null)
            {
                throw new ProductNotFoundException(_userSession.UiCulture,
                    "CheckLicenses", MessagesResources.ProductNotFoundException);
            }

            var license = prod.GetLicense(licenseGuid);

            if (license == null)
            {
                throw new LicenseNotFoundException(_userSession.UiCulture,
                    "CheckLicenses", MessagesResources.LicenseNotFoundException);
            }
            int retries = 2;
            bool success;
            do
            {
                try
                {
                    try
                    {
                        _log.InfoFormat("Checking license for product {0} and license {1}.", prod.FolderName, license.License.LicenseGuid);
                    }
                    catch (Exception ex)
                    {
                        _log.Warn("Error logging activation details. Details:", ex);
                    }
                    // An exception from the client leaves res as it was before this pass, which is
                    // null on the first pass.
                    res = LicenseServiceClient.CheckLicense(license.License.LicenseGuid, license.License.ActivationServiceUrl);
                }
                catch (Exception ex)
                {
                    try
                    {
                        _log.WarnFormat("Could not get activation key for product {0} and license {1}. Retries left {2}. Details:", prod.FolderName, license.License.ProductBaseName, retries, ex);

                    }
                    catch (Exception ex1)
                    {
                        _log.Warn("Error logging activation failure details. Details:", ex1);
                    }
                }
                // The check is repeated only for a null result, TIMEOUT or CONNECTION_ERROR.
                // Starting at 2, that is at most three calls.
                success = retries-- > 0 && (res == null || res.ErrorMessage == "TIMEOUT" || res.ErrorMessage == "CONNECTION_ERROR");
            } while (success);

            // Invalid means the service has replaced this license. The new license must come with
            // both file content and a GUID.
            if (res.LicenseStatus == dvLicenseStatus.Invalid)
            {
                if (!string.IsNullOrEmpty(res.NewLicenseFile) && res.NewLicenseGuid != Guid.Empty)
                {
                    //Save new license and backup old
                    string newLicensePathAndFile = Path.GetTempFileName();
                    // The new license arrives Base64-encoded. It is written to a temp file, and
                    // SaveLicense moves that file into the license folder.
                    File.WriteAllBytes(newLicensePathAndFile, Convert.FromBase64String(res.NewLicenseFile));
                    try
                    {
                        SaveLicense(prod, newLicensePathAndFile);
                        // The new license is saved before the old one is backed up, so a failure
                        // to save leaves the old license in place.
                        BackupLicense(prod, licenseGuid);

                        // Each additional license is requested through LicenseManager with the
                        // same activation service URL. A failure for one is logged, and the others
                        // are still tried.
                        if (res.AdditionalProductLicenses != null)
                        {
                            var lm = new LicenseManager(_userSession);
                            foreach (var apl in res.AdditionalProductLicenses)
                            {
                                try
                                {
                                    lm.AquireNewLicense(apl, license.License.ActivationServiceUrl);
                                }
                                catch (Exception ex)
                                {
                                    _log.ErrorFormat("Could not aquire new license {0}.Details:{1}", apl.NewLicenseGuid, ex);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // A failure while saving the new license or backing up the old one
                        // surfaces as CheckLicenseException with a processing error.
                        _log.ErrorFormat("Error saving or backing up license {0}.", licenseGuid);
                        throw new CheckLicenseException(_userSession.UiCulture,
                    "CheckLicenses", MessagesResources.CheckLicenseException_ProcessingError);
                    }
                }
                else
                {
                    _log.ErrorFormat("New license file ord guid missing for obsolete license {0}", licenseGuid);
                    throw new CheckLicenseException(_userSession.UiCulture,
                    "CheckLicenses", MessagesResources.CheckLicenseException_NewLicenseMissing);
                }
            }
            return res;
        }

        /// <summary>
        /// Stores an uploaded certificate or key. File.Create does not create the cert folder, so
        /// that folder must already exist. An existing custom file of the same type is overwritten.
        /// </summary>
        public void SaveCrtOrKeyFile(InstalledProduct product, IHttpFile crtOrKeyFileUpload)
        {
            string certDir = Path.Combine(product.FullFolderName, "cert");
            // Path.GetExtension keeps the dot, so "site.CRT" gives ".crt" after ToLower.
            string crtOrKeyFileExtension = Path.GetExtension(crtOrKeyFileUpload.FileName).ToLower();
            // The upload is always stored as custom.key or custom.crt in the cert folder,
            // replacing any earlier file of that type.
            string certTarget = Path.Combine(certDir, "custom" + crtOrKeyFileExtension);

            // The extension is compared in lower case, so ".CRT" is also accepted.
            if (crtOrKeyFileExtension == ".key" || crtOrKeyFileExtension == ".crt")
            {
                using (FileStream fileL = File.Create(certTarget))
                {
                    crtOrKeyFileUpload.WriteTo(fileL);
                    fileL.Close();
                }
            }
            else
            {
                throw new InvalidCertificateFileException(_userSession.UiCulture, "SaveCrtOrKeyFile", MessagesResources.InvalidCertificateFileException_WrongFileType);
            }
        }

        /// <summary>
        /// Deletes only the two custom files; other files in the cert folder stay.
        /// </summary>
        public void ResetCertificate(InstalledProduct product)
        {
            string certDir = Path.Combine(product.FullFolderName, "cert");
            string keyTarget = Path.Combine(certDir, "custom.key");
            string crtTarget = Path.Combine(certDir, "custom.crt");

            // Removing both custom files restores the default certificate setup.
            if (File.Exists(keyTarget)) { File.Delete(keyTarget); }
            if (File.Exists(crtTarget)) { File.Delete(crtTarget); }
        }

        /// <summary>
        /// Builds the set of ports that must not be chosen again and rejects clashes. The first
        /// test throws only when all four ports are non-zero and equal, for example 6000 each. The
        /// set then takes every port of every other product, and each of this product's four ports
        /// is added; a changed non-zero port already in the set throws. For example, with no old
        /// config, HTTP 5000 and info 5000 add 5000 for HTTP, and the info check then finds 5000
        /// and throws.
        /// </summary>
        public HashSet<int> GetReservedPortsAndValidate(InstalledProduct product, ProductConfiguration newConfig)
        {
            HashSet<int> portNumbers = new HashSet<int>();

            //Validate if provided ports are not the same as from other products
            if (newConfig.HttpPort != 0 &&
                newConfig.HttpInfoPort != 0 &&
                newConfig.HttpsPort != 0 &&
                newConfig.DatabasePort != 0 &&
                (newConfig.HttpPort == newConfig.HttpInfoPort &&
                 newConfig.HttpPort == newConfig.HttpsPort &&
                 newConfig.HttpPort == newConfig.DatabasePort &&
                 newConfig.HttpInfoPort == newConfig.HttpsPort &&
                 newConfig.HttpInfoPort == newConfig.DatabasePort &&
                 newConfig.HttpsPort == newConfig.DatabasePort
                 ))
            {
                throw new DoublePortUsageException();
            }

            //reserve current ports from all other product configurations
            foreach (var p in CurrentInstalledProductList)
            {
                // Ports of other products are reserved, including zeros from unset fields.
                if (p.FolderName != product.FolderName)
                {
                    var config = p.CurrentConfiguration;
                    if (config != null)
                    {
                        portNumbers.Add(config.HttpPort);
                        portNumbers.Add(config.HttpsPort);
                        portNumbers.Add(config.HttpInfoPort);
                        portNumbers.Add(config.DatabasePort);
                    }
                }
            }

            // Ports are checked in the order HTTP, info, HTTPS, database, so each one is also
            // compared against this product's ports added before it.
            var oldConfig = product.CurrentConfiguration;

            // A port is only checked against other products when it changed or there is no old
            // configuration. An unchanged port is kept, and zero is never rejected because it
            // means "choose automatically".
            if (oldConfig == null || newConfig.HttpPort != oldConfig.HttpPort)
            {
                if (newConfig.HttpPort != 0 && portNumbers.Contains(newConfig.HttpPort))
                {
                    throw new DoublePortUsageException();
                }
                portNumbers.Add(newConfig.HttpPort);
            }
            else
            {
                // An unchanged port is reserved again without a check, even if another product
                // lists it too.
                portNumbers.Add(oldConfig.HttpPort);
            }

            if (oldConfig == null || newConfig.HttpInfoPort != oldConfig.HttpInfoPort)
            {
                if (newConfig.HttpInfoPort != 0 && portNumbers.Contains(newConfig.HttpInfoPort))
                {
                    throw new DoublePortUsageException();
                }
                portNumbers.Add(newConfig.HttpInfoPort);
            }
            else
            {
                portNumbers.Add(oldConfig.HttpInfoPort);
            }

            if (oldConfig == null || newConfig.HttpsPort != oldConfig.HttpsPort)
            {
                if (newConfig.HttpsPort != 0 && portNumbers.Contains(newConfig.HttpsPort))
                {
                    throw new DoublePortUsageException();
                }
                portNumbers.Add(newConfig.HttpsPort);
            }
            else
            {
                portNumbers.Add(oldConfig.HttpsPort);
            }

            if (oldConfig == null || newConfig.DatabasePort != oldConfig.DatabasePort)
            {
                if (newConfig.DatabasePort != 0 && portNumbers.Contains(newConfig.DatabasePort))
                {
                    throw new DoublePortUsageException();
                }
                portNumbers.Add(newConfig.DatabasePort);
            }
            else
            {
                portNumbers.Add(oldConfig.DatabasePort);
            }

            return portNumbers;
        }

        /// <summary>
        /// Validates an HTTPS alias for Admin and Server products and returns it lower-cased. For
        /// example, "Main1" passes the character test, is compared as "Main1" against the other
        /// products' stored aliases, and is returned as "main1"; "main-1" fails the character test.
        /// </summary>
        private string GetValidHttpsAliasName(InstalledProduct product, string alias)
        {
            if (product.InstalledProductType == AdminContract.Common.dvProductType.Admin || product.InstalledProductType == AdminContract.Common.dvProductType.Server)
            {
                // The alias may contain only ASCII letters and digits. The duplicate check against
                // other products is case-sensitive, and the stored value is lower-cased.
                Regex rgx = new Regex("[^a-zA-Z0-9]");
                if (rgx.IsMatch(alias))
                {
                    throw new HttpAliasException(_userSession.UiCulture, "SetHttpsAliasName", MessagesResources.HttpAliasException_InvalidChars);
                }

                if (string.IsNullOrWhiteSpace(alias))
                {
                    throw new HttpAliasException(_userSession.UiCulture, "SetHttpsAliasName", MessagesResources.HttpAliasException_EmptyString);
                }

                foreach (InstalledProduct p in CurrentInstalledProductList)
                {
                    if (product.FolderName != p.FolderName && p.CurrentConfiguration != null &&
                        alias == p.CurrentConfiguration.HttpsAliasName)
                    {
                        throw new HttpAliasException(_userSession.UiCulture, "SetHttpsAliasName", MessagesResources.HttpAliasException_Duplicate);
                    }
                }

                return alias.ToLower();
            }
            else
            {
                // Only Admin and Server products have an HTTPS alias. Any other product type is
                // rejected.
                throw new HttpAliasException(_userSession.UiCulture, "SetHttpsAliasName", MessagesResources.HttpAliasException_WrongProduct);
            }
        }

        /// <summary>
        /// Rewrites the log4net config of every product except Installer and Database for a new
        /// base folder, each with its stored level or INFO. Folders are created as needed. The
        /// first failure stops the loop with a LogException, so products later in the snapshot keep
        /// their old config.
        /// </summary>
        private void RewriteLog4NetConfigs(InstalledProduct product, string logBaseFolder = @"c:\cyravik\logs")
        {
            try
            {
                if (!Directory.Exists(logBaseFolder))
                {
                    Directory.CreateDirectory(logBaseFolder);
                }
            }
            catch (Exception)
            {
                throw new LogException(_userSession.UiCulture, "RewriteLog4NetConfigs", MessagesResources.LogException_InstallBaseFolder, logBaseFolder);
            }

            foreach (var p in CurrentInstalledProductList)
            {
                if (p.InstalledProductType != AdminContract.Common.dvProductType.Installer && p.InstalledProductType != AdminContract.Common.dvProductType.Database)
                {

                    // The second path passed to the helper joins the base folder, the product's
                    // folder name and the executable's file name. The first path is the executable
                    // path with .log4net appended.
                    string pathToLog4Net = Path.Combine(logBaseFolder, p.FolderName, Path.GetFileName(p.FullExePathName));
                    string pathToProductLogDir = Path.Combine(logBaseFolder, p.FolderName);
                    try
                    {
                        if (!Directory.Exists(pathToProductLogDir))
                        {
                            Directory.CreateDirectory(pathToProductLogDir);
                        }
                    }
                    catch (Exception)
                    {
                        throw new LogException(_userSession.UiCulture, "RewriteLog4NetConfigs", MessagesResources.LogException_InstallProductFolder, pathToProductLogDir, p.FolderName);
                    }
                    try
                    {
                        string loglevel = "INFO";
                        if (p.CurrentConfiguration != null && string.IsNullOrEmpty(p.CurrentConfiguration.LogLevel) == false)
                        {
                            loglevel = p.CurrentConfiguration.LogLevel;
                        }

                        Log4NetConfigHelper.WriteLog4NetConfig(p.FullExePathName + ".log4net", pathToLog4Net, p.InstalledProductType, loglevel);
                    }
                    catch (Exception)
                    {
                        throw new LogException(_userSession.UiCulture, "RewriteLog4NetConfigs", MessagesResources.LogException, pathToProductLogDir, p.FolderName);
                    }
                }
            }
        }

        /// <summary>
        /// Single-product form of RewriteLog4NetConfigs with an explicit level. An empty level
        /// becomes INFO, Installer and Database products are skipped after the base folder check,
        /// and any folder or write failure becomes a LogException naming the product folder.
        /// </summary>
        private void RewriteLog4NetConfig(InstalledProduct product, string logBaseFolder = @"c:\cyravik\logs", string logLevel="INFO")
        {
            try
            {
                // A null base folder is only logged; no config is written.
                if (logBaseFolder == null) { _log.Error("No log base folder defined."); return; }
                if (!Directory.Exists(logBaseFolder))
                {
                    Directory.CreateDirectory(logBaseFolder);
                }
            }
            catch (Exception)
            {
                throw new LogException(_userSession.UiCulture, "RewriteLog4NetConfigs", MessagesResources.LogException_InstallBaseFolder, logBaseFolder);
            }

            // Installer and Database products never get a log4net config.
            if (product.InstalledProductType != AdminContract.Common.dvProductType.Installer && product.InstalledProductType != AdminContract.Common.dvProductType.Database)
            {

                string pathToLog4Net = Path.Combine(logBaseFolder, product.FolderName, Path.GetFileName(product.FullExePathName));
                string pathToProductLogDir = Path.Combine(logBaseFolder, product.FolderName);
                try
                {
                    if (!Directory.Exists(pathToProductLogDir))
                    {
                        Directory.CreateDirectory(pathToProductLogDir);
                    }
                }
                catch (Exception)
                {
                    throw new LogException(_userSession.UiCulture, "RewriteLog4NetConfigs", MessagesResources.LogException_InstallProductFolder, pathToProductLogDir, product.FolderName);
                }
                try
                {
                    if (string.IsNullOrEmpty(logLevel))
                    {
                        logLevel = "INFO";
                    }

                    Log4NetConfigHelper.WriteLog4NetConfig(product.FullExePathName + ".log4net", pathToLog4Net, product.InstalledProductType, logLevel);
                }
                catch (Exception)
                {
                    throw new LogException(_userSession.UiCulture, "RewriteLog4NetConfigs", MessagesResources.LogException, pathToProductLogDir, product.FolderName);
                }
            }
        }

        /// <summary>
        /// Reconfigures every Server product that has a configuration with the given colors, each
        /// through a cloned configuration.
        /// </summary>
        private void SetColors(string color1, string color2)
        {
            ProductConfiguration pc = null;
            foreach (var product in CurrentInstalledProductList)
            {
                if (product.InstalledProductType == AdminContract.Common.dvProductType.Server)
                {
                    if (product.CurrentConfiguration != null)
                    {
                        // The clone leaves CurrentConfiguration untouched, so ConfigureProduct can
                        // detect the color change and stamp NeedsRestart.
                        pc = product.CurrentConfiguration.Clone();
                        pc.Color1 = color1;
                        pc.Color2 = color2;
                        ConfigureProduct(product, pc);
                    }
                }
            }
        }

    }

}
