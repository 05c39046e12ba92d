/*
 * Supplies the Zenrerex brand profile with no restrictions, no startup check and no initialisation
 * work; both boolean methods always return true, and StartupCheck sets message to null.
 */
using System;
using System.Collections.Generic;
using cyravik.Contract.Common;
using cyravik.Services.Licensing;
using log4net;



namespace cyravik.Services.Branding.Zenrerex
{
    public class ZenrerexServerBrandProfile: IServerBrandProfile
    {
        public Dictionary<string, dvRestriction> GetRestrictions()
        {
            // Empty on every call, but case-insensitive like every other profile's map.
            Dictionary<string, dvRestriction> dHash = new Dictionary<string, dvRestriction>(StringComparer.InvariantCultureIgnoreCase);
            return dHash;
        }

        public bool Initialisation()
        {
            return true;
        }

        public bool StartupCheck(out string message)
        {
            message = null;
            return true;
        }
        protected ILog _log = LogManager.GetLogger("cyravik.Server");
    }
}
