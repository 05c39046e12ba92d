/*
 * Saves one stamp sent as a DTO and returns the stored stamp mapped back to a DTO. The
 * NeedsLocalAdminRights attribute marks the operation for local administrators.
 */
using AutoMapper;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Stamp;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.RequestFilters;
using NHibernate;
using System.Data;

namespace cyravik.Services.Stamp
{
    [NeedsLocalAdminRights]
    public class SetStampService : dvBaseSessionSecuredService
    {
        public object Post(SetStamp request)
        {
            var response = new SetStampResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                Stamps stampToSave = null;
                try
                {
                    // Any exception thrown while mapping is replaced by a localized
                    // NoMetadataException, so the caller never sees the original exception's
                    // detail.
                    stampToSave = StaticObjects.AutoMapperInstance.Map<cyravik.Contract.Dto.dtoStamps, cyravik.Data.Dal.Stamps>(request.StampToSave);
                }
                catch
                {
                    throw new NoMetadataException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetStamp", "SetStamp_NoMetadataException"));
                }
                // The response is mapped from what SetStamp returns, not from the mapped input.
                var resultStamp = _business.Stamps.SetStamp(stampToSave);
                response.ResultStamp = StaticObjects.AutoMapperInstance.Map<cyravik.Data.Dal.Stamps, cyravik.Contract.Dto.dtoStamps>(resultStamp);
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
