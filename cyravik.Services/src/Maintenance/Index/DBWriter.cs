/*
 * Takes full-text entries from a process-wide static queue that other threads fill, and writes
 * each entry's text to a file in the folder of the matching version, as plain text or
 * AES-encrypted, then records that file name on the version row. Run loops over batches of at most
 * 1000 entries per unit of work and raises DBWriterInformationEvent with progress and an estimated
 * remaining time after every full thousand. It stops when the producer has set ReaderFinished and
 * the queue is empty, and clears the flag again on the way out. Failures on one entry are logged
 * and skipped.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using cyravik.Contract.Common;
using cyravik.Data.Crypt;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Licensing;
using cyravik.Services.Maintenance.Database;
using NHibernate;
using NHibernate.Criterion;
using log4net;

namespace cyravik.Services.Maintenance.Index
{
    internal class DbWriter
    {
        /// <summary>
        /// Shared by the producers that enqueue entries and by Run, which dequeues them; the
        /// concurrent queue lets both sides work at the same time without locks.
        /// </summary>
        internal static ConcurrentQueue<FulltextDataElement> WorkerQueue = new ConcurrentQueue<FulltextDataElement>();
        /// <summary>
        /// Set by the producer side once every entry is queued; volatile so the writer thread sees
        /// a change made by another thread. Run clears it before returning.
        /// </summary>
        internal static volatile bool ReaderFinished = false;

        private static ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public IUnitOfWork UnitOfWork { get; set; }

        public event DatabaseInformationEventHandler DBWriterInformationEvent;

        private void RaiseDBWriterInformation(GlobalInformationEventArgs e)
        {
            if (DBWriterInformationEvent != null)
            {
                DBWriterInformationEvent(this, e);
            }

        }

        /// <summary>
        /// countDocuments is the expected total and is used only for the progress percentage and
        /// the time estimate; IndexManager starts this method only when that total is non-zero.
        /// </summary>
        public void Run(int countDocuments)
        {
            DateTime startTime = DateTime.Now;

            try
            {
                int counter = 0;
                while (true)
                {
                    bool hasElement = false;

                    // Each pass opens one unit of work and dequeues until the counter reaches a
                    // multiple of 1000 or the queue is empty, so no session handles more than 1000
                    // entries.
                    UnitOfWorkHelpers.Run(new UnitOfWork(null), session =>
                    {
                        do
                        {
                            FulltextDataElement ftde = null;

                            hasElement = DbWriter.WorkerQueue.TryDequeue(out ftde);
                            if (hasElement)
                            {
                                counter++;
                                // Placeholder entries (NOOP text, object 0 or version -1) still
                                // count toward progress but write nothing.
                                if (ftde.Fulltext != "~~NOOP~~" && ftde.ObjectId != 0 && ftde.VersionId != -1)
                                {
                                    try
                                    {
                                        Versions v = session.Get<Versions>(ftde.VersionId);
                                        if (v == null)
                                        {
                                            _log.WarnFormat("Version ID {0} not found!", ftde.VersionId);
                                        }
                                        else
                                        {
                                            if (v.Storedindb == true)
                                            {
                                                _log.WarnFormat("Fulltext conversion is not supported for documents stored in the database.");
                                            }
                                            else
                                            {
                                                // An entry whose object ID does not match the
                                                // version's owner is logged and not written.
                                                if (v.Object != ftde.ObjectId)
                                                {
                                                    _log.ErrorFormat("Version ID {0} belongs to object {1}. Index carries wrong object ID {2}", v.Versionid, v.Object, ftde.ObjectId);
                                                }
                                                else
                                                {
                                                    // The text file goes into the version's own folder,
                                                    // built from its server and path, which is created
                                                    // if it does not exist.
                                                    string fullPath = Path.Combine(v.Server, v.Path);
                                                    if (!Directory.Exists(fullPath))
                                                        Directory.CreateDirectory(fullPath);

                                                    // Crypttype 0 writes plain UTF-8; 1 writes a
                                                    // temporary file, encrypts it into the target and
                                                    // deletes the temporary file in every case. Other
                                                    // values write no file, though the version is still
                                                    // passed to Update below.
                                                    if (v.Crypttype == 0)
                                                    {
                                                        string fileName = string.Format("{0}_ft.txt", v.Versionid);
                                                        File.WriteAllText(Path.Combine(fullPath, fileName), ftde.Fulltext, Encoding.UTF8);
                                                        v.Fulltextfilename = fileName;
                                                    }
                                                    else if (v.Crypttype == 1)
                                                    {
                                                        string fileName = string.Format("{0}_ft.aes", v.Versionid);
                                                        string tempFile = Path.GetTempFileName();
                                                        try
                                                        {
                                                            File.WriteAllText(tempFile, ftde.Fulltext, Encoding.UTF8);
                                                            AesFileEncryption.AesEncryptFile(v, tempFile, Path.Combine(fullPath, fileName));
                                                            v.Fulltextfilename = fileName;
                                                        }
                                                        finally
                                                        {
                                                            File.Delete(tempFile);
                                                        }
                                                    }


                                                    session.Update(v);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure on one entry is logged with its IDs and the
                                        // loop moves on to the next entry.
                                        _log.Error(string.Format("Error processing index entry for object {0} and version {1}", ftde.ObjectId, ftde.VersionId), ex);
                                    }
                                }
                            }
                        }
                        while (counter % 1000 != 0 && hasElement);
                    }, IsolationLevel.ReadUncommitted);

                    // Progress is reported only when a batch ended on an exact multiple of 1000.
                    // Example: 2000 of 10000 entries after 40 s gives 40000 / 2000 * 8000 ms = 160
                    // s remaining and 2000 * 100 / 10000 = 20 %.
                    if (counter % 1000 == 0 && counter > 0)
                    {
                        TimeSpan timeElapsed = DateTime.Now - startTime;

                        RaiseDBWriterInformation(new GlobalInformationEventArgs()
                        {
                            MessageType = GlobalInformationEventMessageType.INFO,
                            Message = string.Format("Transferring index {0:dd\\:hh\\:mm\\:ss}", new TimeSpan(0, 0, 0, 0, (int)Math.Round(timeElapsed.TotalMilliseconds / counter * (countDocuments - counter)))),
                            OperationType = GlobalInformationEventOperationType.TRANSFER_INDEX,
                            Progress = counter * 100 / countDocuments
                        });
                    }
                    else
                    {
                        // Otherwise the batch ended on an empty queue (or nothing has been counted
                        // yet), so the thread waits 200 ms before polling again instead of
                        // spinning.
                        Thread.Sleep(200);
                    }

                    // Both conditions are needed: entries queued just before the flag was set are
                    // still written. Resetting the flag lets a later transfer reuse the static
                    // state.
                    if (DbWriter.ReaderFinished == true && DbWriter.WorkerQueue.Count == 0)
                    {
                        DbWriter.ReaderFinished = false;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // An error outside the per-entry handler ends the loop; it is logged and not
                // rethrown to the thread.
                _log.Error("Critical error while importing index.", ex);
            }
        }

    }
}
