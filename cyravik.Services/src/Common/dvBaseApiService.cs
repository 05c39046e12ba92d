/*
 * Supplies a base class for import API services that reads the import user from the request items.
 * Also holds a plain record of the system, user and session that a validated request belongs to.
 */
using cyravik.Services.RequestFilters;
using domain = cyravik.Data.Dal;

namespace cyravik.Services.Common
{
    [NeedsDvImportUser]
    public abstract class dvBaseImportAPIService : dvBaseService
    {
        protected domain.Batchimportusers ActiveImportUser
        {
            get
            {
                // The stored item must be a Batchimportusers, otherwise the cast throws.
                return (domain.Batchimportusers)base.Request.Items["ITEM_IMPORTUSER"];
            }
        }

    }

    public class dvValidatedRequestContext
    {
        public bool IsGlobal { get; set; }
        public bool IsApiUser { get; set; }

        public int SystemReferenceId { get; set; }
        public domain.Registeredsystems SystemReference { get; set; }

        public int UserId { get; set; }
        public domain.Objects User { get; set; }
        public domain.Usersessions UserSession { get; set; }
    }
}
