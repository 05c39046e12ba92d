/*
 * Provides the Syvoza brand profile, which returns an empty, case-insensitive restriction map and
 * lets startup and initialisation succeed without any checks or setup.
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



namespace cyravik.Services.Branding.Syvoza
{
    public class SyvozaServerBrandProfile : IServerBrandProfile
    {
        public Dictionary<string, dvRestriction> GetRestrictions()
        {
            // A new empty dictionary is returned on each call, so entries a caller adds do not
            // affect any later call.
            Dictionary<string, dvRestriction> dHash = new Dictionary<string, dvRestriction>(StringComparer.InvariantCultureIgnoreCase);
            return dHash;
        }

        public bool StartupCheck(out string message)
        {

            message = null;
            return true;
        }

        public bool Initialisation()
        {
            return true;
        }
        protected ILog _log = LogManager.GetLogger("cyravik.Server");
    }
}
