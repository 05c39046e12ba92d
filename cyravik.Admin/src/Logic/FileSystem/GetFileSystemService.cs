/*
 * Lists entries for a file-browse request. An empty or whitespace path, or "root" in any case,
 * returns the machine's drives. Any other path must name an existing folder, or a file whose
 * parent folder is used; the result holds that folder's subfolders and, in file-browse mode, its
 * *.dvBackup files. GET and POST run the same code. Every name and path in the result is
 * lowercased. A subfolder is listed only if its own files can be read.
 */
using AutoMapper;
using cyravik.Admin.Branding;
using cyravik.Admin.Common;
using cyravik.Admin.Data;
using cyravik.Admin.Exceptions;
using cyravik.Admin.Helpers;
using cyravik.Admin.RequestFilters;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Operations.FileSystem;
using cyravik.AdminContract.Operations.InstalledProducts;
using cyravik.AdminContract.Operations.Common;
using System;
using System.Collections.Generic;
using System.IO;
using ServiceStack;
using System.ServiceModel;
using System.ServiceProcess;
using log4net; 
using System.Security.Principal;

namespace cyravik.Admin.Logic.FileSystem
{
    public class GetFileSystemService : dvAdminBaseSessionSecuredService
    {

        /// <summary>
        /// Delegates to Post, so both verbs give the same result.
        /// </summary>
        public object Get(GetFileSystem request)
        {
            return this.Post(request);
        }

        public object Post(GetFileSystem request)
        {
            GetFileSystemResponse response = new GetFileSystemResponse();
            // The "root" keyword is compared ignoring case, so "ROOT" or "Root" also lists the
            // drives.
            if (string.IsNullOrWhiteSpace(request.FullPath) || request.FullPath.Equals("root", StringComparison.InvariantCultureIgnoreCase))
            {
                response.ResultList = new List<dvFileSystemEntry>();
                foreach (var drive in DriveInfo.GetDrives())
                {
                    // The drive name loses its last character. For example, drive "C:\" gives the
                    // name "c:" and the full path "c:\".
                    response.ResultList.Add(new dvFileSystemEntry() { Name = drive.Name.ToLower().Substring(0, drive.Name.Length - 1), Fullpath = drive.RootDirectory.FullName.ToLower(), IsFolder = true });
                }
            }
            else
            {
                response.ResultList = new List<dvFileSystemEntry>();
                DirectoryInfo dirInfo = null;
                if (Directory.Exists(request.FullPath))
                {
                    dirInfo = new DirectoryInfo(request.FullPath);
                }
                else if (File.Exists(request.FullPath))
                {
                    // A path naming a file is browsed as its containing folder, so the listing
                    // shows the file's siblings rather than the file alone.
                    dirInfo = (new FileInfo(request.FullPath)).Directory;
                }
                else
                {
                    // A path that is neither an existing folder nor an existing file ends the
                    // request with a generic exception carrying a fixed message.
                    throw new Exception("Kein Zugriff auf diese/n Datei/Ordner möglich.");
                }
                if (dirInfo != null)
                {
                    foreach (var item in dirInfo.GetDirectories())
                    {
                        try
                        {
                            // Probe call whose result is discarded. If reading the folder's files
                            // throws, for example on access denied, the empty catch drops only
                            // that folder instead of failing the whole listing.
                            item.GetFiles();
                            response.ResultList.Add(new dvFileSystemEntry() { Name = item.Name.ToLower(), Fullpath = item.FullName.ToLower(), IsFolder = true });
                        }
                        catch 
                        {						
                        }
                    }
                    if (request.BrowseMode == dvFileSystemBrowseMode.BrowseFiles)
                    {
                        // Only files matching this pattern are returned, even in file-browse mode.
                        // Folders are listed in both modes.
                        var filterString = "*.dvBackup";
                        foreach (var item in dirInfo.GetFiles(filterString))
                        {
                            // Only file entries carry Created, which is taken from CreationTime in
                            // local time.
                            response.ResultList.Add(new dvFileSystemEntry() { Name = item.Name.ToLower(), Fullpath = item.FullName.ToLower(), IsFolder = false, Created=item.CreationTime });
                        }
                    }

                }
            }


            return response;
        }
    }
}
