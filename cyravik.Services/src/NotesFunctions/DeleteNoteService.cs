/*
 * Deletes one note inside a read-uncommitted unit of work. A finally block then releases the write
 * lock that the delete took on the note's object.
 */
using cyravik.Services.Common;
using System.Data;
using cyravik.Contract.Operations.NotesFunctions;

namespace cyravik.Services.NotesFunctions
{
    public class DeleteNoteService : dvBaseSessionSecuredService
    {

        public object Post(DeleteNote request)
        {
            DeleteNoteResponse response = new DeleteNoteResponse();
            // objectId stays 0 if DeleteNote throws before setting it, and RemoveWriteLock is then
            // called with 0.
            int objectId = 0;
            try
            { 
                UnitOfWorkHelpers.RunBusiness(
                    this.UnitOfWork,
                    (_session, _business) =>
                    {
                        _business.Notes.DeleteNote(request.NoteId, out objectId);
                    },
                    IsolationLevel.ReadUncommitted);
            }
            finally
            { 
                // This runs whether or not the delete succeeded.
                BackgroundTasks.ObjectBackgroundTask.RemoveWriteLock(objectId);
            }

            return response;
        }

    }
}
