/*
 * Builds a brand profile whose one restriction, stored under a case-insensitive key, lists the
 * allowed pairings of session type and client environment for a single session, while its startup
 * check and initialisation always succeed without doing any work.
 */
using System;
using System.Collections.Generic;
using cyravik.Contract.Common;
using cyravik.Services.Licensing;
using log4net;



namespace cyravik.Services.Branding.Cyravik
{
    public class CyravikServerBrandProfile: IServerBrandProfile
    {
        public Dictionary<string, dvRestriction> GetRestrictions()
        {
            Dictionary<string, dvRestriction> dHash = new Dictionary<string, dvRestriction>(StringComparer.InvariantCultureIgnoreCase);
            // The string has three semicolon-separated groups, one per session type (desktop, web,
            // mobile), each written as the type's integer, a hyphen, then the same three
            // comma-separated environment integers.
            string restriction = string.Format("{0}-{3},{4},{5};{1}-{3},{4},{5};{2}-{3},{4},{5}",
                (int)cyravik.Contract.Common.dvSessionType.Desktop,
                (int)cyravik.Contract.Common.dvSessionType.Web,
                (int)cyravik.Contract.Common.dvSessionType.Mobile,
                (int)cyravik.Data.Dal.ClientEnvironment.Notset,
                (int)cyravik.Data.Dal.ClientEnvironment.Server,
                (int)cyravik.Data.Dal.ClientEnvironment.Browser);
            dHash.Add("AllowedClientTypeCombinationsForSingleSession", new dvRestriction() { RestrictionType = dvRestrictionType.Never, RestrictionValue = restriction });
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
