/*
 * Packs target, error-backup and log files into one zip archive under the folders "target",
 * "backup" and "log", with each entry path taken relative to its base folder. Backup files are
 * added, and later deleted, only when KeepErrorBackupLocal is false. Once the archive is closed
 * the zipped files are deleted with retries. If adding a file throws, the archive is still
 * finished and closed, but the exception propagates and nothing is deleted.
 */
using System;
using System.Collections.Generic;
using System.Text;

using log4net;
using System.Threading;

using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using cyravik.Contract.Configuration.AutoProfiler;

namespace cyravik.AutoProfiler.Logic
{
    class ZipHelper
    {
        private AutoProfilerSettings _apSettings;

        public ZipHelper(AutoProfilerSettings apSettings)
        {
            _apSettings = apSettings;
        }

        internal void CreateZipFile(string zipFile, List<FileInfo> targetFileList, List<FileInfo> backupFileList, List<FileInfo> logFileList)
        {
            // Sets the zip library's static default code page, so this value applies process-wide
            // and is also the encoding used for the name check in AddFilesToZip.
            ZipConstants.DefaultCodePage = 850;

            // Create truncates an existing file, so no stale bytes remain after the new archive.
            using (FileStream fsWriter = new FileStream(zipFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                using (ZipOutputStream z = new ZipOutputStream(fsWriter))
                {
                    // Level 9 is the strongest compression the zip library offers.
                    z.SetLevel(9);
                    try
                    {
                        if (targetFileList != null && targetFileList.Count > 0)
                        {
                            AddFilesToZip(z, targetFileList, _apSettings.TargetFolder, "target");
                        }

                        if (!_apSettings.KeepErrorBackupLocal && backupFileList != null && backupFileList.Count > 0)
                        {
                            AddFilesToZip(z, backupFileList, _apSettings.ErrorBackupFolder, "backup");
                        }

                        if (logFileList != null && logFileList.Count > 0)
                        {
                            // Log files are made relative to TargetFolder, so their paths are
                            // expected to begin with it.
                            AddFilesToZip(z, logFileList, _apSettings.TargetFolder, "log");
                        }
                    }
                    finally
                    {
                        z.Finish();
                        z.Close();

                        fsWriter.Close();
                    }
                }
            }

            //Remove zipped files as they are in the finished zip file now
            DeleteZippedFiles(targetFileList);
            if (!_apSettings.KeepErrorBackupLocal)
            {
                DeleteZippedFiles(backupFileList);
            }
            DeleteZippedFiles(logFileList);
        }

        private void DeleteZippedFiles(List<FileInfo> fileList)
        {
            if (fileList == null)
            {
                return;
            }

            foreach (FileInfo currFile in fileList)
            {
                TryFileDelete(currFile);
            }
        }

        private void AddFilesToZip(ZipOutputStream z, List<FileInfo> fileList, string baseFolder, string zipBaseFolderName)
        {
            foreach (FileInfo currFile in fileList)
            {
                // The base folder is cut off by its length and the separators are trimmed; for
                // example, base "C:\out" and file "C:\out\sub\a.pdf" give "sub\a.pdf", which is
                // stored as "target\sub\a.pdf".
                string zipCleanUpFilenameBase = currFile.FullName.Substring(baseFolder.Length).Trim(Path.DirectorySeparatorChar);
                string zipCleanUpZipName = Path.Combine(zipBaseFolderName, zipCleanUpFilenameBase);
                ZipEntry cleanUpZipEntry = new ZipEntry(zipCleanUpZipName);

                // Use this encoding.
                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(ZipConstants.DefaultCodePage);
                
                // Now get the bytes which represent this name in the original encoding.
                byte[] rawBytes = encoding.GetBytes(cleanUpZipEntry.Name);

                // Now get a string which most closely maps to those bytes.
                // This string cannot now be mangled by the library.
                string roundtripped = encoding.GetString(rawBytes);

                // A name that does not survive the round trip through the code page is flagged as
                // Unicode text, so the library stores it as UTF-8 instead of mangling the
                // characters.
                if (roundtripped != cleanUpZipEntry.Name)
                {
                    cleanUpZipEntry.IsUnicodeText = true;
                }


                z.PutNextEntry(cleanUpZipEntry);

                byte[] buffer = new byte[4096];
                // The file is opened with FileShare.ReadWrite, so it can be read even while
                // another process holds it open for writing, and it is copied in 4096-byte chunks.
                using (FileStream fsReader = new FileStream(currFile.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    int readChars;
                    while ((readChars = fsReader.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        z.Write(buffer, 0, readChars);
                    }

                    fsReader.Close();
                }
            }
        }

        private void TryFileDelete(FileInfo file)
        {
            // Makes up to ten attempts, 250 ms apart, after any exception; after the tenth failure
            // it gives up without an error, and the file stays in place.
            int delDelay = 250;
            
            int iLoopCounter = 0;
            while (iLoopCounter < 10)
            {
                try
                {
                    file.Delete();
                }
                catch
                {
                    Thread.Sleep(delDelay);
                    iLoopCounter++;
                    continue;
                }

                break;
            }
        }
    }
}
