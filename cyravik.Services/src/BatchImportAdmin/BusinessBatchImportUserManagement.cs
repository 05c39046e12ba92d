/*
 * Authenticates import API users: CheckImportUser finds the user by name within a system
 * reference, compares a salted SHA-256 hash of the supplied password with the stored hash, and
 * then checks the caller's IP address against the user's allowed and blocked network lists. Every
 * failed step returns null rather than throwing, so callers treat null as a rejected login.
 * GenerateHashWithSalt is static and is also called by
 * BusinessBatchImportAdministration.SetImportUser when a password is set, so stored hashes and
 * login checks are produced the same way.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using NHibernate;
using NHibernate.Criterion;
using log4net;
using System.Net;
using cyravik.Services.Helper;

namespace cyravik.Services.BatchImportAdmin
{
    /// <summary>
    /// This class encapsulates the business logic for checking import users
    /// </summary>
    internal class BusinessBatchImportUserManagement
    {
        private ISession _session;
        protected ILog _log = LogManager.GetLogger("cyravik.Server.ImportAPI");


        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="session">NHibernate session</param>
        internal BusinessBatchImportUserManagement(ISession session)
        {
            this._session = session;
        }

        public Batchimportusers CheckImportUser(string userName, string password, int systemReference, IPAddress remoteIpAddr)
        {
            // Disallow usernames with '\' (e.g.: 'ADIR\admin' => this is a backlink to internal application users)
            if (userName.IndexOf(@"\") >= 0)
                return null;

            // Matching on the username ignores case, so 'Importer' and 'importer' find the same
            // row, and UniqueResult expects at most one such row per system reference.
            ICriteria criteria = this._session.CreateCriteria<Batchimportusers>()
                .Add(Restrictions.Eq("Username", userName).IgnoreCase())
                .Add(Restrictions.Eq("Systemreference", systemReference));

            Batchimportusers result = criteria.UniqueResult<Batchimportusers>();

            if (result != null)
            {
                if (result.Allowlogin)
                {
                    // check if salted password fits expected
                    string hashedPassword = GenerateHashWithSalt(password, result.Salt);
                    // The hash is recomputed from the supplied password and the stored salt, so it
                    // equals the stored value only when the password matches the one last hashed
                    // with that salt.
                    if (hashedPassword == result.Hashedpassword)
                    {
                        // Check allowed and blocked networks

                        if (!IpAddressHelper.IsInSubnetList(remoteIpAddr, result.Allowednetworks, true)
                            || IpAddressHelper.IsInSubnetList(remoteIpAddr, result.Blockednetworks, false))
                        {
                            _log.ErrorFormat("Tried to access BatchImport API with user {0} from blocked remote IP address {1}", result.Username, remoteIpAddr);
                            return null;
                        }
                        return result;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Appends the salt to the password, encodes the text as UTF-8, hashes it with SHA-256 and
        /// returns Base64, so the 32-byte digest always becomes a 44-character string.
        /// </summary>
        internal static string GenerateHashWithSalt(string password, string salt)
        {
            string saltAndPwd = password + salt;
            byte[] bytes = Encoding.UTF8.GetBytes(saltAndPwd);
            HashAlgorithm hashAlgorithm = new SHA256Managed();
            byte[] hash = hashAlgorithm.ComputeHash(bytes);
            return Convert.ToBase64String(hash);

        }

        #endregion
    }
}
