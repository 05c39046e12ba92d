using System.IO;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Operations.FileSystem;
using Xunit;

namespace Admin.Tests
{
    [Collection("admin")]
    public class FileSystemTests
    {
        private readonly AdminHost _host;

        public FileSystemTests(AdminHost host)
        {
            _host = host;
        }

        [Fact]
        public void FoldersAndBackupFilesAreBrowsed()
        {
            var folder = Path.Combine(_host.BaseFolder, "browse");
            Directory.CreateDirectory(Path.Combine(folder, "nightly"));
            File.WriteAllText(Path.Combine(folder, "Full.dvBackup"), "{}");
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "");

            var session = _host.Login();
            using (var client = _host.Client())
            {
                var folders = client.Send<GetFileSystemResponse>(new GetFileSystem { SessionGuid = session, FullPath = folder, BrowseMode = dvFileSystemBrowseMode.BrowseFolders }).ResultList;
                // Folder mode lists only the subfolder, not the two files.
                var entry = Assert.Single(folders);
                Assert.Equal("nightly", entry.Name);
                Assert.True(entry.IsFolder);

                var files = client.Send<GetFileSystemResponse>(new GetFileSystem { SessionGuid = session, FullPath = folder, BrowseMode = dvFileSystemBrowseMode.BrowseFiles }).ResultList;
                // File mode lists both files, not only backup files, and the backup file's name
                // comes back lower-cased.
                Assert.Equal(2, files.Count);
                Assert.Contains(files, f => f.Name == "full.dvbackup" && !f.IsFolder);
            }
        }
    }
}
