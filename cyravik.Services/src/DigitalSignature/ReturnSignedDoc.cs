/*
 * Takes back one signed file and puts it in place of the original version file. ReturnDoc checks
 * that the file can be opened exclusively, reads the version id from the start of the file name,
 * and loads the Signeddocs record with that id, accepting it only while Taskpending is "RET" as
 * QueueOriginalDoc leaves it. Files with no record or another status go to the bad folder. On
 * success the original is overwritten, the record is cleared and dated, and a Logging row is
 * saved. Locked files and unparsable names are skipped and stay where they are.
 */
using System.IO;
using System;
using cyravik.Contract.Common;

using cyravik.Data.Dal;

using NHibernate;

using log4net;

namespace cyravik.Services.DigitalSignature
{
    public class ReturnSignedDoc
    {

        private Registeredsystems _sys;
        private ISession _session;
        private dvDigitalSignatureConfiguration _settings;
        private ILog _log = LogManager.GetLogger("cyravik.Server");

        public ReturnSignedDoc(Registeredsystems sys, dvDigitalSignatureConfiguration settings, ISession session)
        {
            _sys = sys;
            _settings = settings;
            _session = session;
        }

        public void ReturnDoc(FileInfo signedFile)
        {

            #region exklusiven Zugriff testen

            try
            {
                _log.Debug("Teste exklusiven Zugriff auf die Datei");
                // Opening with FileShare.None fails while any other process still has the file
                // open, for example while it is still being written; the file is then left for a
                // later call.
                using (FileStream fs = new FileStream(signedFile.FullName, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                }
            }
            catch (Exception)
            {
                _log.Debug("Kein exklusiver Zugriff möglich. Datei überspringen");
                return;
            }

            #endregion

            #region Versionsnummer ermitteln

            int versionId = 0;
            try
            {
                // Example: with SignedDocSuffix "_signed" and the file "1234_SIGNED.pdf", the
                // case-insensitive search finds the suffix at index 4, and the prefix "1234"
                // becomes version id 1234. A name without the suffix gives -1, so Substring
                // throws. A name starting with the suffix gives "", so the conversion throws. Both
                // cases land in the catch below.
                int blubb = signedFile.Name.ToUpper().IndexOf(_settings.SignedDocSuffix.ToUpper());
                string vId = signedFile.Name.Substring(0, blubb);
                versionId = Convert.ToInt32(vId);
                _log.DebugFormat("VersionID {0} ermittelt.", versionId);
            }
            catch
            {
                // The file stays in place and no log entry names it.
                return;
            }

            #endregion

            #region lese RET - Element aus DB

            _log.Debug("Lese RET-Element aus Datenbank");
            // Signeddocs is looked up by the same id as Versions below, so a sign record shares
            // its key with its version.
            Signeddocs doc = _session.Get<Signeddocs>(versionId);

            if (doc == null)
            {
                // nicht mehr vorhanden; Datensicherung, sonst weg
                _log.ErrorFormat("RET-Element {0} nicht gefunden. SOLRIFEN-Dokument wurde verschoben oder gelöscht. Sichere Dokument in Bad-Ordner.", versionId);
                string backupFile = System.IO.Path.Combine(_settings.SignBadFolder, "return-error_" + signedFile.Name);
                signedFile.MoveTo(backupFile);
                return;
            }

            // Any status other than "RET" (case ignored), including none, sends the file to the
            // bad folder without the "return-error_" prefix and marks the record.
            if (string.IsNullOrEmpty(doc.Taskpending) || doc.Taskpending.ToUpper() != "RET")
            {
                // falscher Status!
                string backupFile = System.IO.Path.Combine(_settings.SignBadFolder, signedFile.Name);
                signedFile.CopyTo(backupFile, true);
                signedFile.Delete();
                _log.ErrorFormat("Error returning signed document. Versionid: {0}. Moved file {1} to backup file {2}", versionId, signedFile.FullName, backupFile);
                doc.Taskpending = "ERR";        // ERR setzen: die Verarbeitung ist fehlerhaft und soll nicht mehr versucht werden.
                _session.Update(doc);
                return;
            }

            _log.Debug("RET-Element gefunden. Lese Versions-Element aus Datenbank.");
            Versions v = _session.Get<Versions>(versionId);

            if (v == null)
            {
                _session.Delete(doc);     // ist nicht mehr relevant
                return;
            }

            Objects obj = _session.Get<Objects>(v.Object);

            #endregion

            _log.Debug("Replace document in SOLRIFEN with signed file");
            // Same path layout that QueueOriginalDoc copies from: server, then path, then file
            // name.
            string targetFile = System.IO.Path.Combine(System.IO.Path.Combine(v.Server, v.Path), v.Filename);
            _log.DebugFormat("Copying to destination file: {0}", targetFile);

            signedFile.CopyTo(targetFile, true);      // das signierte Dokument überschreibt die Originalversion
            signedFile.Delete();

            // Clearing Taskpending ends the "RET" state, so a second file for this version would
            // take the wrong-status branch above.
            doc.Taskpending = null;
            doc.Datesigned = DateTime.Now;
            _session.Update(doc);
            _log.Debug("Updated RET element in database");

            Logging log = new Logging();
            log.Actinguser = _sys.Admingroup;
            log.Actingusername = "SIGN";
            log.Eventraisedtimestamp = DateTime.Now;
            log.Loggingevent = 21;               // signiert zurückgeliefert
            log.Object = v.Object;
            log.Version = v.Versionid;
            _session.Save(log);

        }
    }
}
