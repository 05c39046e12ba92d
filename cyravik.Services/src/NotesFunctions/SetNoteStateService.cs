/*
 * Changes a note's state in a read-uncommitted unit of work and returns an empty response.
 */
using cyravik.Contract.Operations.NotesFunctions;
using cyravik.Services.Common;
using System.Data;

namespace cyravik.Services.NotesFunctions
{
    public class SetNoteStateService : dvBaseSessionSecuredService
    {
        public object Post(SetNoteState request)
        {
            SetNoteStateResponse response = new SetNoteStateResponse();
            UnitOfWorkHelpers.RunBusiness(
                this.UnitOfWork,
                (_session, _business) =>
                {
                    // The creator, EditNotes and the 0 to 2 range are all checked in SetNoteState.
                    _business.Notes.SetNoteState(request.NoteId, request.NewNoteState);
                },
                IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
