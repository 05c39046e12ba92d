// Stand-in for ServiceStack's virtual files (ServiceStack.IO, ServiceStack.VirtualPath): the host's directory plus
// FileSystemMapping aliases ("mobile" → a folder), searched in order for static files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ServiceStack.IO
{
    public interface IVirtualFile
    {
        string Name { get; }
        string VirtualPath { get; }
        string RealPath { get; }
        long Length { get; }
        DateTime LastModified { get; }
        Stream OpenRead();
    }

    public interface IVirtualPathProvider
    {
        IVirtualFile GetFile(string virtualPath);
        bool FileExists(string virtualPath);
    }
}

namespace ServiceStack.VirtualPath
{
    using ServiceStack.IO;

    public class FileSystemVirtualFile : IVirtualFile
    {
        private readonly FileInfo _file;

        public FileSystemVirtualFile(string virtualPath, FileInfo file)
        {
            VirtualPath = virtualPath;
            _file = file;
        }

        public string Name => _file.Name;
        public string VirtualPath { get; }
        public string RealPath => _file.FullName;
        public long Length => _file.Length;
        public DateTime LastModified => _file.LastWriteTimeUtc;
        public Stream OpenRead() => _file.OpenRead();
    }

    /// <summary>Files below a root directory; paths that leave the root are not served.</summary>
    public class FileSystemVirtualFiles : IVirtualPathProvider
    {
        public FileSystemVirtualFiles(string rootDirectoryPath)
        {
            RootPath = Path.GetFullPath(rootDirectoryPath ?? ".");
        }

        public string RootPath { get; }

        public virtual IVirtualFile GetFile(string virtualPath)
        {
            var full = ResolvePath(virtualPath);
            if (full == null || !File.Exists(full)) return null;
            return new FileSystemVirtualFile(virtualPath, new FileInfo(full));
        }

        public bool FileExists(string virtualPath) => GetFile(virtualPath) != null;

        protected string ResolvePath(string relative)
        {
            if (relative == null) return null;
            var clean = relative.Replace('\\', '/').TrimStart('/');
            var full = Path.GetFullPath(Path.Combine(RootPath, clean));
            var root = RootPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return full.StartsWith(root, StringComparison.Ordinal) ? full : null;
        }
    }

    /// <summary>A folder reachable under an alias: "alias/x.js" is the folder's "x.js".</summary>
    public class FileSystemMapping : FileSystemVirtualFiles
    {
        public FileSystemMapping(string alias, string rootDirectoryPath)
            : base(rootDirectoryPath)
        {
            Alias = alias.Trim('/');
        }

        public string Alias { get; }

        public override IVirtualFile GetFile(string virtualPath)
        {
            if (virtualPath == null) return null;
            var clean = virtualPath.Replace('\\', '/').TrimStart('/');
            if (clean.Equals(Alias, StringComparison.OrdinalIgnoreCase)) return null;
            if (!clean.StartsWith(Alias + "/", StringComparison.OrdinalIgnoreCase)) return null;
            return base.GetFile(clean.Substring(Alias.Length + 1));
        }
    }

    public class MultiVirtualFiles : IVirtualPathProvider
    {
        public MultiVirtualFiles(IEnumerable<IVirtualPathProvider> sources)
        {
            Sources = sources.ToList();
        }

        public List<IVirtualPathProvider> Sources { get; }

        public IVirtualFile GetFile(string virtualPath)
        {
            foreach (var source in Sources)
            {
                var file = source.GetFile(virtualPath);
                if (file != null) return file;
            }
            return null;
        }

        public bool FileExists(string virtualPath) => GetFile(virtualPath) != null;
    }
}
