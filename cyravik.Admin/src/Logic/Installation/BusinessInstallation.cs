/*
 * Runs the account and database checks used during installation for one admin session.
 * CheckServiceAccount resolves a name to a Windows account, creating a local account on request.
 * It grants existing accounts the logon-as-service right, checks the password through LoginWindows
 * and splits the account into user and domain. CheckDatabaseSource uses those outputs: for Windows
 * authentication it logs on as that account and impersonates it while BusinessDatabase checks the
 * source; other authentication is checked directly. The installation step list comes from the
 * shared InstallManager singleton.
 */
using AutoMapper;
using cyravik.Admin.Branding;
using cyravik.Admin.Common;
using cyravik.Admin.Data;
using cyravik.Admin.Exceptions;
using cyravik.Admin.Helpers;
using cyravik.AdminContract.Common;
using cyravik.Admin.Logic.Database;
using log4net;
using Npgsql;
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Resources;
using System.Security.Principal;
using System.Xml.Serialization;
using ServiceStack;

namespace cyravik.Admin.Logic.Installation
{
    public class BusinessInstallation : IDisposable
    {
        #region members...

        /// <summary>
        /// Used only for its UiCulture when localized exceptions are built.
        /// </summary>
        private AdminUserSession _userSession;
        /// <summary>
        /// Static logger shared by every instance of this class.
        /// </summary>
        static ILog _log = LogManager.GetLogger("cyravik.Admin.Logic.Installation");


        #endregion

        #region constructor/destructor..
        public BusinessInstallation(AdminUserSession session)
        {
            _userSession = session;
        }
        #endregion

        #region properties..
        /// <summary>
        /// Properties for installing..
        /// </summary>
        public static IList<ProcessingStep> InstallationSteps { get { return InstallManager.Instance.InstallationSteps; } }


        #endregion

        /// <summary>
        /// Nothing to release; Dispose lets callers wrap the object in a using block, as the
        /// services do.
        /// </summary>
        public void Dispose() { }


        /// <summary>
        /// Checks the given databaase connection and set properties
        /// </summary>
        /// <param name="updateOrCreationPossible">True if given database is valid to install. We check version</param>
        public DatabaseSource CheckDatabaseSource(DatabaseSource source, out bool updateOrCreationPossible)
        {

            string validatedUsername = null;
            string validatedDomain = null;
            DatabaseSource newSource = null;
            updateOrCreationPossible = false;

            if (source.Authentication == dvDatabaseAuthentication.Windows)
            {

                // The arguments false and true mean the account must already exist and may be
                // reused. Exceptions from the check leave this method unchanged. A false result
                // leaves newSource null.
                bool checkAccount = this.CheckServiceAccount(source.Username, source.Password, false, true, out validatedUsername, out validatedDomain);
                if (checkAccount)
                {
                    try
                    {
                        // The domain comes from the split in CheckServiceAccount. A name with no
                        // backslash or '@' leaves validatedDomain null.
                        WindowsIdentity windowsIdentity = LogonHelper.IsValidWindowsLogin(validatedUsername,source.Password, validatedDomain);
                        WindowsImpersonationContext windowsImpersonationContext = null;
                        try
                        {
                            // The database check runs under the service account's identity, so a
                            // Windows-authenticated connection is tested with that account's
                            // rights.
                            windowsImpersonationContext = windowsIdentity.Impersonate();
                            if (windowsImpersonationContext != null)
                            {
                                newSource = BusinessDatabase.CheckDatabaseSource(source, out updateOrCreationPossible);
                            }
                        }
                        catch (Exception)
                        {
                            // Any failure inside the impersonated check makes the method return
                            // null rather than throw.
                            newSource = null;
                        }
                        finally
                        {
                            // Undo runs in finally so the thread returns to its own identity even
                            // when the check throws. Without it, the thread would keep acting as
                            // the service account.
                            if (windowsImpersonationContext != null)
                                windowsImpersonationContext.Undo();
                        }

                    }
                    catch (Exception)
                    {
                        // Failures of the logon itself also end in a null result instead of an
                        // exception.
                        newSource = null;
                    }


                }
            }
            else
            {
                // For non-Windows authentication there is no account check, and the source is
                // checked under the current identity.
                newSource = BusinessDatabase.CheckDatabaseSource(source, out updateOrCreationPossible);
            }



            // Null means the account or database check failed. A non-null source comes from
            // BusinessDatabase.CheckDatabaseSource.
            return newSource;
        }

        /// <summary>
        /// Returns whether the password logs on to the resolved account, and fills
        /// validatedUsername and validatedDomain. createIfNotExits true creates a missing local
        /// account; combined with allowExisting false, an account that already exists is rejected.
        /// Localized exceptions cover a failed creation, a missing account, a failed service-right
        /// step and login errors. A false return happens only when the login fails and the account
        /// was new or may be reused.
        /// </summary>
        public bool CheckServiceAccount(string username, string password, bool createIfNotExits, bool allowExisting,out string validatedUsername,out string validatedDomain)
        {
            bool success = false;
            validatedUsername = null;
            validatedDomain = null;

            bool userExists = false;


            // An empty or null result is treated as "no such account".
            string accountName = SecurityHelper.GetNTAccountStringFromName(username);
            if (!string.IsNullOrEmpty(accountName))
            {
                userExists = true;
                // Creation was asked for, the account exists and reuse is not allowed, so the
                // method throws before changing anything.
                if (createIfNotExits && !allowExisting)
                    throw new ServiceAccountAlreadyExistsException(_userSession.UiCulture, "Check service account", MessagesResources.ServiceAccountAlreadyExistsException, username);
            }

            // Without creation, an unresolved name is kept as typed and the login attempt decides.
            // As a result, the "no user found" exception below is reached only for an empty
            // username.
            if (!createIfNotExits && string.IsNullOrEmpty(accountName))
                accountName = username;

            if (string.IsNullOrEmpty(accountName))
            {
                if (createIfNotExits)
                {
                    // A false return from account creation aborts with a creation error.
                    if (!AccountManagementHelper.CreateLocalWindowsAccount(username, password, username, "Service account for cyravik products", false, true))
                    {
                        throw new CheckServiceAccountException(_userSession.UiCulture, "Check service account", MessagesResources.CheckServiceAccountException_CreateUser, username);
                    }
                }
                else
                {
                    throw new CheckServiceAccountException(_userSession.UiCulture, "Check service account", MessagesResources.CheckServiceAccountException_NoUserFound, username);
                }

                // The new account is resolved again so later steps use its qualified name. Newly
                // created accounts take this branch, so the logon-as-service grant in the else
                // branch is not attempted for them.
                accountName = SecurityHelper.GetNTAccountStringFromName(username);
            }
            else
            {
                try
                {
                    // Skip grant right for local system
                    if (!accountName.EndsWithIgnoreCase("LocalSystem"))
                    {
                        try
                        {
                            // A failed grant is only logged as a warning, and the check continues
                            // to the login step.
                            AccountManagementHelper.GrantLogonAsServiceRight(accountName);
                        }
                        catch (Exception)
                        {
                            _log.WarnFormat("Could not GrantLogonAsServiceRight for [{0}].Trying to resume", accountName);
                        }
                    }
                    else
                    {
                        _log.Info("No logon as service right need for user 'LocalSystem.");
                    }

                }
                catch (Exception)
                {
                    // Reached only if something outside the inner try throws, such as the name
                    // test or the logging call.
                    throw new CheckServiceAccountException(_userSession.UiCulture, "Check service account", MessagesResources.CheckServiceAccountException_StartAsService, username);
                }

            }



            if (!string.IsNullOrEmpty(accountName))
            {
                try
                {
                    // LoginWindows returns false for rejected credentials. An exception escaping
                    // it is mapped by whether the account existed before this call.
                    success = this.LoginWindows(accountName, password);
                }
                catch (Exception ex)
                {
                    _log.Error("Invalid credentials for user " + accountName + ". Details:", ex);
                    if (userExists)
                        throw new ServiceAccountAlreadyExistsException(_userSession.UiCulture, "Check service account", MessagesResources.ServiceAccountAlreadyExistsException, username);
                    else
                        throw new CheckServiceAccountException(_userSession.UiCulture, "Check service account", MessagesResources.CheckServiceAccountException_InvalidCredentials, username);
                }
            }
            // For an existing account that may not be reused, a rejected password is reported as
            // "already exists". With allowExisting true, the method returns false instead.
            if (!success && (userExists && !allowExisting))
            {
                throw new ServiceAccountAlreadyExistsException(_userSession.UiCulture, "Check service account", MessagesResources.ServiceAccountAlreadyExistsException, username);
            }


            validatedUsername = accountName;
            string[] splittedName = accountName.Split(new[] { '\\', '@' });
            if (splittedName.Count() == 2)
            {

                if (accountName.Contains('@'))
                {
                    validatedUsername = splittedName[0];
                    validatedDomain = splittedName[1];
                }
                else
                {
                    validatedUsername = splittedName[1];
                    validatedDomain = splittedName[0];
                }
            }

            // Normalizes the case of a machine-local domain. On host "MYHOST", the input
            // "myhost\svc" yields the domain "MYHOST".
            if (string.Equals(validatedDomain, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
            {
                validatedDomain = Environment.MachineName;
            }


            return success;

        }


        #region credential helper...
        /// <summary>
        /// Login and validate credentials
        /// </summary>
        private bool LoginWindows(string fullusername, string password)
        {
            char[] invalidCharacters = { '\\', '@' };
            bool result = false;
            string domain = "";
            string username = "";
            // Credentials are checked against the domain by default. The context switches to the
            // local machine when the domain part equals this computer's name.
            ContextType ctx = ContextType.Domain;

            // A null or empty name returns false without any attempt.
            if (!String.IsNullOrEmpty(fullusername))
            {
                string[] splittedname = fullusername.Split(new[] { '\\', '@' });
                // The name is split as in CheckServiceAccount. If the split does not give exactly
                // two parts, user and domain both stay empty and validation runs with those empty
                // values.
                if (splittedname.Count() == 2)
                {
                    if (fullusername.Contains('@'))
                    {
                        username = splittedname[0];
                        domain = splittedname[1];
                    }
                    else
                    {
                        username = splittedname[1];
                        domain = splittedname[0];
                    }
                }
                if (string.Equals(domain, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                {
                    domain = Environment.MachineName;
                    ctx = ContextType.Machine;
                }

                try
                {
                    // The using block disposes the principal context after validation.
                    using (PrincipalContext pc = new PrincipalContext(ctx, domain))
                    {
                        result = pc.ValidateCredentials(username, password);
                        if (result)
                        {
                            try
                            {
                                // A second check requires an actual logon to succeed as well. Any
                                // exception turns the result to false, and the identity is not
                                // used further.
                                WindowsIdentity wi = LogonHelper.IsValidWindowsLogin(username, password, domain);
                            }
                            catch (Exception)
                            {
                                result = false;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors from creating the context or validating are logged at debug level and
                    // give false, so callers see a failed login rather than an exception.
                    _log.Debug("Windows-Anmeldung für Benutzer " + username + " gescheitert.", ex);
                }
            }
            return result;
        }
        #endregion
    }
}
