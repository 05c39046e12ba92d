/*
 * Declares the /getlicensedocument request (POST or GET), which names a license by product folder
 * and license GUID, and a response that streams the license file's bytes straight into the HTTP
 * body. ServiceStack calls WriteTo with the response stream. Options is an initially empty
 * dictionary whose entries ServiceStack sends as response headers. The wrapped file stream is
 * closed after writing, and Dispose disposes it again.
 */
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using ServiceStack.Web;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Retrieves the specified license document (by foldername and licensekey)")]
    [Route("/getlicensedocument", "POST,GET")]
    public class GetLicenseDocument : IRequiresAdminSession
    {
        public string ProductFolderName { get; set; }
        public Guid LicenseGuid { get; set; }
        public bool DownloadAsAttachment { get; set; }
        public Guid SessionGuid { get; set; }
    }

    public class GetLicenseDocumentResponse : IDisposable, IStreamWriter, IHasOptions
    {
        Stream _fileContentStream = null;

        /// <summary>
        /// The stream is stored without a null check, so callers must pass a readable stream; Read
        /// and Close would fail on null.
        /// </summary>
        public GetLicenseDocumentResponse(Stream fileContentStream)
        {
            _fileContentStream = fileContentStream;
            Options = new Dictionary<string, string>();
        }

        public void WriteTo(Stream responseStream)
        {
            try
            {
                // Copies in 64 KB chunks until Read returns 0. For example, a 150,000-byte file
                // goes out as writes of 65536, 65536 and 18928 bytes.
                var buffer = new byte[65536];
                int length;
                using (BinaryWriter w = new BinaryWriter(responseStream))
                {
                    try
                    {
                        while ((length = _fileContentStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            w.Write(buffer, 0, length);
                        }
                    }
                    catch (HttpListenerException)
                    {
                        //ignore exceptions during file download
                    }
                    finally
                    {
                        // Closing the BinaryWriter also closes the response stream, which ends the
                        // body.
                        w.Close();
                    }
                }
            }
            finally
            {
                // Runs even when an exception other than HttpListenerException escapes the copy,
                // so the source file is closed on every path.
                _fileContentStream.Close();
            }
        }
        public void Dispose()
        {
            _fileContentStream.Dispose();
        }

        public IDictionary<string, string> Options { get; set; }
    }
}
