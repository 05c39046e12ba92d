/*
 * Returns either one note by id or all the notes of an object, mapped to DTOs inside a
 * read-uncommitted unit of work. RTF text is converted to HTML on the mapped copies. GET requests
 * are routed to the POST handler.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.NotesFunctions;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using NHibernate;
using System.Collections.Generic;
using System.Data;

namespace cyravik.Services.NotesFunctions
{
    public class GetNotesService : dvBaseSessionSecuredService
    {

        public object Get(GetNotes request)
        {
            return this.Post(request);
        }
        
        public object Post(GetNotes request)
        {
            GetNotesResponse response = new GetNotesResponse();
            UnitOfWorkHelpers.RunBusiness(
                this.UnitOfWork,
                (_session, _business) =>
                {
                    IList<Notes> notes = _business.Notes.GetNotes(request);

                    // GetNotes returns null for an unknown note id, and ResultNotes then stays
                    // unset.
                    if (notes != null)
                    {
                        response.ResultNotes = StaticObjects.AutoMapperInstance.Map<IList<Notes>, IList<dtoNotes>>(notes);
                        // The conversion works on the DTOs after mapping, so the loaded note
                        // entities keep their RTF text.
                        _business.Notes.CheckAndFixRtfNotes(response.ResultNotes);
                    }
                    
                },
                IsolationLevel.ReadUncommitted);
            return response;
        }
    }
}
