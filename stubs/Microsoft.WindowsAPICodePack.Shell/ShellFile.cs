// Stand-in for Microsoft.WindowsAPICodePack.Shell (Windows API Code Pack): the Windows shell is a
// host that is not here. ShellFile opens an existing file; its shell thumbnail, which only a
// Windows shell thumbnail handler can draw, throws PlatformNotSupportedException.
using System;
using System.Drawing;
using System.IO;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellFile : IDisposable
    {
        private ShellFile(string path)
        {
            Path = path;
            Thumbnail = new ShellThumbnail();
        }

        public string Path { get; private set; }

        public ShellThumbnail Thumbnail { get; private set; }

        public static ShellFile FromFilePath(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("File not found.", path);
            return new ShellFile(path);
        }

        public void Dispose()
        {
        }
    }

    public class ShellThumbnail
    {
        public Bitmap ExtraLargeBitmap
        {
            get { throw new PlatformNotSupportedException("The Windows shell draws thumbnails; there is none here."); }
        }
    }
}
