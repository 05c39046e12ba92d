/*
 * Provides a debug brand profile that imposes no restrictions and lets startup and initialisation
 * pass unconditionally.
 */
using System;
using System.Collections.Generic;
using cyravik.Contract;
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services;
using cyravik.Services.Common;
using System.IO.Compression;

using System.Web;
using cyravik.Services.Licensing;
using log4net;



namespace cyravik.Services.Branding.Debug
{
    public class DebugServerBrandProfile : IServerBrandProfile
    {
        public Dictionary<string, dvRestriction> GetRestrictions()
        {
            // The empty map still uses the case-insensitive comparer, so lookups behave the same
            // way as on profiles that add entries.
            Dictionary<string, dvRestriction> dHash = new Dictionary<string, dvRestriction>(StringComparer.InvariantCultureIgnoreCase);
            return dHash;
        }

        /// <summary>
        /// Unlike the Dranovel and Develop profiles, no running-process check blocks startup here.
        /// </summary>
        public bool StartupCheck(out string message)
        {

            message = null;
            return true;
        }

        /// <summary>
        /// Returns true with no setup, so the caller never sees an initialisation failure from this
        /// profile.
        /// </summary>
        public bool Initialisation()
        {
            return true;
        }

        protected ILog _log = LogManager.GetLogger("cyravik.Server");
    }
}
