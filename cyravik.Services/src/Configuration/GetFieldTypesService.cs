using cyravik.Contract.Operations.Configuration;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using System.Collections.Generic;
using System.Data;

namespace cyravik.Services.Configuration
{
    public class GetFieldTypesService : dvBaseSessionSecuredService
    {
        public object Get(GetFieldTypes request)
        {
            return Post(request);
        }

        /// <summary>
        /// Every field type (the Fieldtype of an object type definition).
        /// </summary>
        public object Post(GetFieldTypes request)
        {
            var response = new GetFieldTypesResponse();

            // Only the session is needed here, so the plain Run is used instead of RunBusiness.
            // Reads are at ReadUncommitted.
            UnitOfWorkHelpers.Run(UnitOfWork, session =>
            {
                // There is no filter or ordering. Every Fieldtypes row comes back in whatever
                // order the database gives.
                var fieldTypes = session.CreateCriteria<Fieldtypes>().List<Fieldtypes>();
                response.FieldTypesList = StaticObjects.AutoMapperInstance.Map<IList<Fieldtypes>, IList<cyravik.Contract.Dto.dtoFieldtypes>>(fieldTypes);
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
