using System;
using System.Text;
using Ionic.Zip;
using System.IO;
using log4net;

namespace cyravik.Services.Helper
{
    /// <summary>
    /// Diese Komponente wird verwendet um Zip Dateien zu entpacken bzw. zu erstellen.
    /// </summary>
    class ZipHelper
    {
        /// <summary>
        /// Reset on each call and incremented by the progress handler, so concurrent calls on one
        /// instance share this count.
        /// </summary>
        private int _extractedFileCount = 0;

        /// <summary>
        /// Entpackt ein Zip File in das Verzeichnis der Zip Datei.
        /// </summary>
        /// <param name="zipFile">Die Zip Datei.</param>
        /// <returns>Die Anzahl der entpackten Dateien.</returns>
        public int ExtractZipFile(string zipFile)
        {
            _extractedFileCount = 0;
            ReadOptions options = new ReadOptions
            {
                Encoding = Encoding.GetEncoding(850) //needed to read Umlaute
            };
            using (var unzip = ZipFile.Read(zipFile, options))
            {
                string targetDirectory = Path.GetDirectoryName(zipFile);
                // Every entry is checked before anything is written, so one escaping entry aborts
                // the whole archive with no files extracted.
                foreach (ZipEntry entry in unzip.Entries)
                {
                    if (!IsInsideDirectory(targetDirectory, entry.FileName))
                    {
                        throw new IOException(string.Format("Zip entry '{0}' would be extracted outside of the target directory.", entry.FileName));
                    }
                }
                unzip.ExtractProgress += new EventHandler<ExtractProgressEventArgs>(Zip_ExtractProgress);
                // Existing files in the target directory are overwritten without notice.
                unzip.ExtractAll(targetDirectory, ExtractExistingFileAction.OverwriteSilently);
                unzip.ExtractProgress -= new EventHandler<ExtractProgressEventArgs>(Zip_ExtractProgress);
            }
            return _extractedFileCount;
        }

        private static bool IsInsideDirectory(string baseDirectory, string entryName)
        {
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
            // The trailing separator stops a sibling with the same prefix from passing. With base
            // C:\data\, the entry ..\data2\a.txt resolves to C:\data2\a.txt and fails the prefix
            // test. A rooted entry name replaces the base in Path.Combine and is rejected the same
            // way.
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                fullBase += Path.DirectorySeparatorChar;
            string targetPath = Path.GetFullPath(Path.Combine(fullBase, entryName));
            return targetPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Handles the ExtractProgress event of the Zip control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Ionic.Zip.ExtractProgressEventArgs"/> instance containing the event data.</param>
        private void Zip_ExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            if (e.EventType == ZipProgressEventType.Extracting_AfterExtractEntry)
            {
                _extractedFileCount++;
            }
        }

        public void CreateZipFile(string zipFile, DirectoryInfo di)
        {
            using (ZipFile zip = new ZipFile(zipFile))
            {
                // The empty archive path puts the directory's contents at the archive root instead
                // of under its folder name.
                zip.AddDirectory(di.FullName, "");
                zip.Save();
            }
        }
    }
}
