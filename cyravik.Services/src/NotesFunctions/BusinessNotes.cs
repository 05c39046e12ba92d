/*
 * Enforces the rules for notes attached to objects: reading, creating, editing, deleting and
 * changing a note's state. It also converts RTF note text to HTML for output. Each operation looks
 * up the rule-based access rights of the owning object and throws a localized access-rights
 * exception when ShowNotes or EditNotes is false. Saving or deleting a note takes a write lock on
 * the object through ObjectBackgroundTask. It then recounts the object's notes, sets Updateabspath
 * to 2 and updates the object. The calling services release that lock afterwards.
 */
using AutoMapper;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Data.Dal;
using cyravik.Services.BackgroundTasks;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using Itenso.Rtf;
using Itenso.Rtf.Converter.Html;
using Itenso.Rtf.Converter.Image;
using Itenso.Rtf.Interpreter;
using Itenso.Rtf.Parser;
using Itenso.Rtf.Support;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace cyravik.Services.NotesFunctions
{
    internal class BusinessNotes : BusinessBase
    {

        internal BusinessNotes(BusinessContext context)
            : base(context)
        {
        }

        internal IList<Notes> GetNotes(Contract.Operations.NotesFunctions.GetNotes request)
        {
            // A positive FilterByNoteId takes precedence. Otherwise the notes of FilterByObjectId
            // are returned.
            if (request.FilterByNoteId > 0)
                return this.GetNote(request.FilterByNoteId);
            else
                return this.GetNotesForObject(request.FilterByObjectId);
        }

        private IList<Notes> GetNotesForObject(int objectId)
        {
            Objects obj;
            // Read rights are checked before any note is queried, so a caller without ShowNotes
            // learns nothing about the notes.
            AccessRights accessRights = this.Business.RuleBasedSecurity.GetAccessRightsForObject(objectId, out obj);
            if (accessRights.ShowNotes == false)
            {
               LocalizedServerMessage serverMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetNotes", "GetNotes_InsufficientAccessRightsException");
               throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, serverMsg);
            }

            ICriteria crit = base.Session.CreateCriteria(typeof(Notes));
            crit.Add(Restrictions.Eq("Object", objectId));
            // The newest notes come first, ordered by Noteid descending.
            crit.AddOrder(Order.Desc("Noteid"));
            return crit.List<Notes>();
        }

        private IList<Notes> GetNote(int noteId)
        {
            // An unknown note id returns null rather than throwing. The service treats null as no
            // result.
            Notes n = base.Session.Get<Notes>(noteId);
            if (n == null)
                return null;

            Objects obj;
            AccessRights accessRights = this.Business.RuleBasedSecurity.GetAccessRightsForObject(n.Object, out obj);
            if (accessRights.ShowNotes == false)
            {
               LocalizedServerMessage serverMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetNotes", "GetNotes_InsufficientAccessRightsException");
               throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, serverMsg);
            }

            // The single note is wrapped in a list so both lookup paths return the same shape.
            List<Notes> notes = new List<Notes>(1);
            notes.Add(n);
            return notes;
        }

        /// <summary>
        /// Changes the DTOs in place. Only text beginning with {\rtf is converted to HTML, and all
        /// other text is left as is.
        /// </summary>
        internal void CheckAndFixRtfNotes(IList<dtoNotes> notesList)
        {
            if (notesList != null)
            {
                foreach (dtoNotes noteDto in notesList)
                {
                    if (string.IsNullOrEmpty(noteDto.Notetext) == false && noteDto.Notetext.StartsWith(@"{\rtf"))
                    {
                        noteDto.Notetext = this.ConvertRtf2Html(noteDto.Notetext);
                    }
                }
            }
        }

        public string ConvertRtf2Html(string rtfText)
        {
            IRtfGroup rtfText2 = this.ParseRtf(rtfText);
            // When parsing yields no root group, the result is an empty string instead of HTML.
            if(rtfText2 == null)
            {
                return string.Empty;
            }

            RtfInterpreterListenerFileLogger logger = null;
            // Embedded images are converted through a JPEG adapter with scaling switched on.
            RtfVisualImageAdapter adapter = new RtfVisualImageAdapter(ImageFormat.Jpeg);
            RtfImageConvertSettings imageConvertSettings = new RtfImageConvertSettings(adapter);
            imageConvertSettings.ScaleImage = true;
            RtfImageConverter imageConverter = new RtfImageConverter(imageConvertSettings);

            var rtfInterpreterSettings = new RtfInterpreterSettings();
            IRtfDocument rtfDocument = RtfInterpreterTool.BuildDoc(rtfText2, rtfInterpreterSettings, new IRtfInterpreterListener[] { logger, imageConverter });

            var rtfHtmlConvertSettings = new RtfHtmlConvertSettings();
            // The Content scope emits only the converted content, not a full HTML page.
            rtfHtmlConvertSettings.ConvertScope = RtfHtmlConvertScope.Content;
            RtfHtmlConverter rtfHtmlConverter = new RtfHtmlConverter(rtfDocument, rtfHtmlConvertSettings);
            var result = rtfHtmlConverter.Convert();
            return result;
        }

        private IRtfGroup ParseRtf(string rtfText)
        {
            // The text is encoded as UTF-8 bytes for the parser. A null input becomes an empty
            // stream.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(rtfText ?? "")))
            {
                RtfParserListenerStructureBuilder structureBuilder = new RtfParserListenerStructureBuilder();
                RtfParser rtfParser = new RtfParser(new IRtfParserListener[] { structureBuilder });
                // Anything after the closing brace of the root group is ignored rather than
                // parsed.
                rtfParser.IgnoreContentAfterRootGroup = true;
                rtfParser.Parse(new RtfSource(stream));
                return structureBuilder.StructureRoot;
            }
        }



        /// <summary>
        /// Creates a note when Noteid is 0 or less, and edits the existing note otherwise. The
        /// caller must have EditNotes on the note's object.
        /// </summary>
        public Notes SetNote(Notes n)
        {
            Objects obj;
            AccessRights accessRights = this.Business.RuleBasedSecurity.GetAccessRightsForObject(n.Object, out obj);
            if (accessRights.EditNotes == false)
            {
                LocalizedServerMessage serverMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetNote", "SetNote_InsufficientAccessRightsException");
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, serverMsg);
            }

            try
            {
                if (n.Noteid > 0)
                {
                    return this.EditNote(n);
                }
                else
                {
                    return this.SaveNewNote(n);
                }
            }
            finally
            {
                // The finally block runs after an edit or save, including one that throws. It
                // locks the object, refreshes its note count and updates it. The calling service
                // releases the lock.
                BackgroundTasks.ObjectBackgroundTask.AddWriteLock(this, obj.Objectid);
                obj.Notecount = this.GetNoteCount(obj);
                obj.Updateabspath = 2;
                base.Session.Update(obj);
            }
        }

        private int GetNoteCount(Objects o)
        {
            // Counts the Noteid values of the notes whose Object equals the object's id.
            ICriteria crit = base.Session.CreateCriteria<Notes>()
                .SetProjection(Projections.Count("Noteid"))
                .Add(Restrictions.Eq("Object", o.Objectid));
            int count = crit.UniqueResult<int>();
            return count;
        }

        private Notes SaveNewNote(Notes n)
        {
            // Creation fields are set on the server, and the edit fields are cleared. Any such
            // values sent by the client are therefore discarded.
            string userName = cyravik.Services.Helper.clsHelper.GetUserDisplayName(this.ActiveUserSession.User, base.Session);

            n.Datecreated = DateTime.Now;
            n.Dateedited = null;
            n.Usercreated = this.ActiveUserSession.User;
            n.Useredited = null;
            n.Createdusername = userName;
            n.Editedusername = null;
            base.Session.Save(n);
            return n;
        }

        private Notes EditNote(Notes n)
        {
            // The stored note is loaded so that only the allowed fields change.
            Notes dbNote = base.Session.Get<Notes>(n.Noteid);

            string userName = cyravik.Services.Helper.clsHelper.GetUserDisplayName(this.ActiveUserSession.User, base.Session);

            // The stored note must belong to the object named in the request. That is the object
            // whose EditNotes right SetNote checked, so a note on another object cannot be edited
            // this way.
            if (dbNote == null || dbNote.Object != n.Object)
            {
                LocalizedServerMessage serverMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "EditNote", "EditNote_InvalidOperationOnNoteException_NoteNotFound", new object[] { n.Noteid });
                throw new InvalidOperationOnNoteException(userName, serverMsg);
            }
            else if (dbNote.Notestate > 0)
            {
                LocalizedServerMessage serverMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "EditNote", "EditNote_InvalidOperationOnNoteException_NoteLocked", new object[] { n.Noteid, n.Notestate });
                throw new InvalidOperationOnNoteException(userName, serverMsg);
            }

            // Update-Version
            dbNote.Dateedited = DateTime.Now;
            dbNote.Editedusername = userName;
            dbNote.Useredited = this.ActiveUserSession.User;
            // Only Importance and Notetext are copied from the request. All other fields keep
            // their stored values.
            dbNote.Importance = n.Importance;
            dbNote.Notetext = n.Notetext;

            base.Session.Update(dbNote);
            return dbNote;
        }

        public void DeleteNote(int noteId, out int objectId)
        {
            Notes dbNote = base.Session.Get<Notes>(noteId);
            if (dbNote == null)
            {
                LocalizedServerMessage serverMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteNote", "DeleteNote_InvalidOperationOnNoteException_NoteNotFound", new object[] { noteId });
                throw new InvalidOperationOnNoteException(ActiveUserSession.Userloginname, serverMsg);
            }

            Objects obj = null;
            AccessRights accessRights = this.Business.RuleBasedSecurity.GetAccessRightsForObject(dbNote.Object, out obj);
            if (accessRights.EditNotes == false)
            {
                LocalizedServerMessage serverMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteNote", "DeleteNote_InsufficientAccessRightsException", new object[] { dbNote.Noteid });
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, serverMsg);
            }

            // A note with Notestate above 0 can still be deleted, but only by the user who created
            // it.
            if (dbNote.Notestate > 0 && dbNote.Usercreated != this.ActiveUserSession.User)
            {
                LocalizedServerMessage serverMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteNote", "DeleteNote_InvalidOperationOnNoteException_NoteLocked", new object[] { dbNote.Noteid });
                throw new InvalidOperationOnNoteException(ActiveUserSession.Userloginname, serverMsg);
            }

            base.Session.Delete(dbNote);
            // The flush puts the delete into effect before the recount below, so the deleted note
            // is not counted.
            base.Session.Flush();
            // The object id is returned so the service can release the write lock taken below.
            objectId = obj.Objectid;

            BackgroundTasks.ObjectBackgroundTask.AddWriteLock(this, obj.Objectid);
            obj.Notecount = this.GetNoteCount(obj);
            obj.Updateabspath = 2;
            base.Session.Update(obj);
        }

        /// <summary>
        /// Changes the state of a note. Only the note's creator may do this, and only with
        /// EditNotes on its object. The new state must lie between 0 and 2.
        /// </summary>
        public void SetNoteState(int noteId, int newNoteState)
        {
            Notes dbNote = base.Session.Get<Notes>(noteId);
            string displayName = clsHelper.GetUserDisplayName(ActiveUserSession.User, Session);

            Objects obj = null;
            AccessRights accessRights = this.Business.RuleBasedSecurity.GetAccessRightsForObject(dbNote.Object, out obj);
            if (accessRights.EditNotes == false)
            {
                LocalizedServerMessage serverMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetNoteState", "EditNote_InsufficientAccessRightsException", new object[] { dbNote.Noteid });
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, serverMsg);
            }

            // 1. only the owning user can change the state
            if (dbNote.Usercreated != this.ActiveUserSession.User)
            {
                LocalizedServerMessage serverMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetNoteState", "SetNoteState_InvalidOperationOnNoteException_WrongUser", new object[] { noteId, dbNote.Createdusername, ActiveUserSession.Userloginname });
                throw new InvalidOperationOnNoteException(ActiveUserSession.Userloginname, serverMsg);
            }

            // 2. new state must be in range
            if (newNoteState < 0 || newNoteState > 2)
            {
                LocalizedServerMessage serverMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetNoteState", "SetNoteState_InvalidOperationOnNoteException_InvalidNoteState", new object[] { newNoteState, noteId });
                throw new InvalidOperationOnNoteException(ActiveUserSession.Userloginname, serverMsg);
            }

            dbNote.Notestate = newNoteState;
            dbNote.Editedusername = displayName;
            dbNote.Useredited = this.ActiveUserSession.User;
            dbNote.Dateedited = DateTime.Now;
            base.Session.Update(dbNote);
        }
    }
}
