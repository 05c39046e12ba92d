/*
 * Hands one document version over to digital signing: QueueDoc copies the version's stored file
 * into the sign input folder, sets the sign record to "RET" with no sign date, and saves a Logging
 * row for the version's object. ReturnSignedDoc later accepts a returned file only while the
 * record is still "RET". Changes wait in the caller's session; nothing here flushes or commits it.
 */
using System;

using cyravik.Contract.Common;
using cyravik.Data.Dal;

using cyravik.Services.Common;

using NHibernate;

using log4net;

namespace cyravik.Services.DigitalSignature
{
    public class QueueOriginalDoc
    {
        private Registeredsystems _sys;
        private ISession _session;
        private dvDigitalSignatureConfiguration _settings;
        private ILog _log = LogManager.GetLogger("cyravik.Server");

        public QueueOriginalDoc(Registeredsystems sys, dvDigitalSignatureConfiguration settings, ISession session)
        {
            _sys = sys;
            _settings = settings;
            _session = session;  // vom Aufrufer idealerweise bereits gewrapped.
        }

        public void QueueDoc(Signeddocs docToSign)
        {
            // A sign record whose version no longer exists is deleted instead of queued.
            Versions version = _session.Get<Versions>(docToSign.Version);

            if (version == null)
            {
                _session.Delete(docToSign);
                return;
            }

            string sourceFile = System.IO.Path.Combine(System.IO.Path.Combine(version.Server, version.Path), version.Filename);
            string targetFile = System.IO.Path.Combine(_settings.SignInputFolder, version.Filename);

            // The copy runs before any record change, so a missing source file throws and leaves
            // the record untouched; a file of the same name in the input folder is overwritten.
            System.IO.File.Copy(sourceFile, targetFile, true);

            docToSign.Taskpending = "RET";
            docToSign.Datesigned = null;
            _session.Update(docToSign);

            Logging log = new Logging();
            log.Actinguser = _sys.Admingroup;
            log.Actingusername = "SIGN";
            log.Eventraisedtimestamp = DateTime.Now;
            log.Loggingevent = 20;               // zur Signatur gesendet
            log.Object = version.Object;
            log.Version = version.Versionid;
            _session.Save(log);
        }
    }
}
