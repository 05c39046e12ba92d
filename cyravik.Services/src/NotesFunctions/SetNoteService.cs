/*
 * Creates or edits a note. It maps the request DTO to an entity, saves it through
 * BusinessNotes.SetNote and maps the saved note back into the response, all inside a
 * read-uncommitted unit of work. A finally block releases the write lock on the note's object.
 */
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.NotesFunctions;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using System;
using System.Data;

namespace cyravik.Services.NotesFunctions
{
    public class SetNoteService : dvBaseSessionSecuredService
    {

        public object Post(SetNote request)
        {
            SetNoteResponse response = new SetNoteResponse();
            try
            {
                UnitOfWorkHelpers.RunBusiness(
                    this.UnitOfWork,
                    (_session, _business) =>
                    {
                        Notes noteToSave = null;
                        try
                        {
                            // Any mapping failure is replaced with a localized
                            // NoMetadataException, and the original exception is dropped.
                            noteToSave = StaticObjects.AutoMapperInstance.Map<Contract.Dto.dtoNotes, Notes>(request.NoteToSave);
                        }
                        catch
                        {
                            Contract.Common.LocalizedServerMessage serverMsg = Helper.LocalizedMessageHelper.GetMessage(this.ActiveUserSession, "SetNote", "SetNote_NoMetadataException");
                            throw new NoMetadataException(this.ActiveUserSession.Userloginname, serverMsg);
                        };

                        Notes result = _business.Notes.SetNote(noteToSave);
                        // The result is mapped back, so the response shows the values set on the
                        // server, such as creation user, dates and a new Noteid.
                        if (result != null)
                            response.ResultNote = StaticObjects.AutoMapperInstance.Map<Notes, Contract.Dto.dtoNotes>(result);
                    },
                    IsolationLevel.ReadUncommitted);
            }
            finally
            {
                // The lock is released by the object id of the returned note. When no result note
                // was produced, nothing is released here.
                if(response.ResultNote != null)
                    BackgroundTasks.ObjectBackgroundTask.RemoveWriteLock(response.ResultNote.Object);
            }

            return response;
        }

    }
}
