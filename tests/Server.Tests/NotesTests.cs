using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.NotesFunctions;
using cyravik.Contract.Operations.ObjectFunctions;
using ServiceStack;
using Xunit;

namespace Server.Tests
{
    [Collection("server")]
    public class NotesTests
    {
        private readonly ServerHost _host;

        public NotesTests(ServerHost host)
        {
            _host = host;
        }

        /// <summary>
        /// An RTF note is stored, listed as HTML (as GetNotes turns RTF notes into HTML), its state
        /// changed and deleted.
        /// </summary>
        [Fact]
        public void RtfNoteIsListedAsHtmlChangesStateAndIsDeleted()
        {
            Guid admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                int folder = client.Send<SetObjectResponse>(new SetObject { SessionGuid = admin, ObjectToSave = new dtoObjects { Objecttype = 4, Parentobject = 0, Systemreference = 1, Name = "Notes folder" } }).SavedObject.Objectid;
                // An RTF note with a bold group. As listed, the RTF header must be gone while the
                // word 'bold' stays.
                var note = client.Send<SetNoteResponse>(new SetNote { SessionGuid = admin, NoteToSave = new dtoNotes { Object = folder, Notetext = @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs20 Hello {\b bold} note\par}" } }).ResultNote;

                var listed = client.Send<GetNotesResponse>(new GetNotes { SessionGuid = admin, FilterByObjectId = folder }).ResultNotes.Single();
                Assert.Equal(note.Noteid, listed.Noteid);
                Assert.DoesNotContain(@"{\rtf", listed.Notetext);
                Assert.Contains("bold", listed.Notetext);
                // A '<' shows that markup was produced.
                Assert.Contains("<", listed.Notetext);

                client.Send<SetNoteStateResponse>(new SetNoteState { SessionGuid = admin, NoteId = note.Noteid, NewNoteState = 1 });
                // Read back by its note id to see the new state.
                Assert.Equal(1, client.Send<GetNotesResponse>(new GetNotes { SessionGuid = admin, FilterByNoteId = note.Noteid }).ResultNotes.Single().Notestate);

                client.Send<DeleteNoteResponse>(new DeleteNote { SessionGuid = admin, NoteId = note.Noteid });
                // ResultNotes may come back null; that counts as no notes.
                Assert.Empty(client.Send<GetNotesResponse>(new GetNotes { SessionGuid = admin, FilterByObjectId = folder }).ResultNotes ?? new List<dtoNotes>());
            }
        }

        /// <summary>A user without rights on an object may not read its notes.</summary>
        [Fact]
        public void UserWithoutRightsCannotReadTheNotes()
        {
            // The user is given no rights on the folder created below.
            var user = SearchUsers.Login(_host, SearchUsers.Create(_host, "notereader"));
            Guid admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                int folder = client.Send<SetObjectResponse>(new SetObject { SessionGuid = admin, ObjectToSave = new dtoObjects { Objecttype = 4, Parentobject = 0, Systemreference = 1, Name = "Private notes folder" } }).SavedObject.Objectid;
                client.Send<SetNoteResponse>(new SetNote { SessionGuid = admin, NoteToSave = new dtoNotes { Object = folder, Notetext = "Private" } });

                var refused = Assert.Throws<WebServiceException>(() => client.Send<GetNotesResponse>(new GetNotes { SessionGuid = Guid.Parse(user.Usersession.Sessionguid), FilterByObjectId = folder }));
                // Logged out before the error code is checked, so a wrong code still ends the
                // session.
                SearchUsers.Logout(_host, user);
                Assert.Equal("InsufficientAccessRightsException", refused.ErrorCode);
            }
        }
    }
}
