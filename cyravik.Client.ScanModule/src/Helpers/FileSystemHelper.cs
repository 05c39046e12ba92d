using System.IO;
using System.Threading;

namespace cyravik.Client.ScanModule.Helpers
{
    public static class FileSystemHelper
    {
        /// <summary>
        /// Deletes the file; a file still held by a preview is tried again up to three times, 200 ms apart, then the
        /// error is passed on to the caller.
        /// </summary>
        public static void TryFileDelete(FileInfo file)
        {
            TryFileDelete(file.FullName);
        }

        public static void TryFileDelete(string fileName)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    File.Delete(fileName);
                    return;
                }
                catch (IOException)
                {
                    if (attempt >= 3)
                        throw;
                    Thread.Sleep(200);
                }
            }
        }
    }
}
