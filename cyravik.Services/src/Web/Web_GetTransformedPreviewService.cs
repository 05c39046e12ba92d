/*
 * Produces an HTML preview of a document. The source is either inline FileContent or a stored
 * version's content, copied into a temporary file and run through a Saxon transformation. The
 * current system's primary, secondary and hover colours are then substituted into placeholders in
 * the result. When only an object id is given, the version is resolved from the caller's preview
 * rights first. The temporary file is deleted in every outcome. Failures in the transformation or
 * colour step are logged, and the method returns null.
 */
using AutoMapper;
using cyravik.Contract.Common;
using cyravik.Contract.Operations.Web;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.RequestFilters;
using log4net;
using Npgsql;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace cyravik.Services.Web
{
    [SupportsRequestContext]
    public class Web_GetTransformedPreviewService : dvBaseSessionSecuredService
    {
        public object Get(Web_GetTransformedPreview request)
        {
            return Post(request);
        }

        public object Post(Web_GetTransformedPreview request)
        {
            Web_GetTransformedPreviewResponse response = null;
            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                String contenttype, filename;
                Int64 filelength;
                // Resolution only happens when VersionId is 0 and ObjectId is positive. Full
                // preview rights choose the latest version, approved-only rights choose the
                // approved version, and otherwise VersionId stays 0.
                if (request.VersionId == 0 && request.ObjectId > 0)
                {
                    Objects rights;
                    var accessRights = _business.RuleBasedSecurity.GetAccessRightsForObject(request.ObjectId, out rights);
                    if (accessRights.ShowDocumentPreview)
                    {
                        if (rights.Latestversion.HasValue)
                        {
                            request.VersionId = rights.Latestversion.GetValueOrDefault();
                        }
                    }
                    else if(accessRights.ShowApprovedDocumentPreview)
                    {
                        if (rights.Approvedversion.HasValue)
                        {
                            request.VersionId = rights.Approvedversion.GetValueOrDefault();
                        }
                    }
                }
                // GetTempFileName creates an empty file on disk, which the outer finally removes
                // whether or not the later steps succeed.
                var tempFile = Path.GetTempFileName();
                try
                {
                    if (request.FileContent != null)
                    {
                        File.WriteAllText(tempFile, request.FileContent);
                    }
                    else
                    {
                        using (var sourceFile = _business.Versions.GetDocument(request.VersionId, false, false, dvGetDocumentPurpose.Default, out contenttype, out filename, out filelength, null))
                        {
                            using (var destinationFile = new FileStream(tempFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
                            {
                                try
                                {
                                    // Copies the stored stream in 64 KiB chunks until Read returns
                                    // 0.
                                    byte[] rgData = new byte[65536];
                                    int count;
                                    using (BinaryWriter writer = new BinaryWriter(destinationFile))
                                    {
                                        while ((count = sourceFile.Read(rgData, 0, rgData.Length)) > 0)
                                        {
                                            writer.Write(rgData, 0, count);
                                        }
                                        writer.Close();
                                    }
                                }
                                finally
                                {
                                    sourceFile.Close();
                                    destinationFile.Close();
                                }
                            }
                        }
                    }
                    try
                    {
                        String transformedHtml = null;
                        // Off Linux the transformation runs in-process through the IKVM helper. On
                        // Linux it is queued to the Java helper, and Result blocks until that work
                        // completes.
                        if (!PlatformHelper.IsLinux)
                        {
                            transformedHtml = IKVMHelper.Instance.executeSaxon(new FileInfo(tempFile));
                        }
                        else
                        {
                            transformedHtml = SaxonJavaHelper.Enqueue(new FileInfo(tempFile)).Result;
                        }

                        var currentSystem = this.ActiveUserSession.Systemreference;
                        var primaryColor = _business.RegisteredSystemsManagement.RegisteredSystemsList[currentSystem].Primarycolor;
                        var secondaryColor = _business.RegisteredSystemsManagement.RegisteredSystemsList[currentSystem].Secondarycolor;
                        // Adds a missing leading hash, so a stored value "1A2B3C" becomes
                        // "#1A2B3C" before it is used as an HTML colour.
                        if (!primaryColor.StartsWith("#")) primaryColor = "#" + primaryColor;
                        if (!secondaryColor.StartsWith("#")) secondaryColor = "#" + secondaryColor;

                        // The hover colour is the primary colour lightened by a factor of 0.2.
                        var hoverColor = ColorHelper.LightenHtmlColor(primaryColor, 0.2F);

                        transformedHtml = transformedHtml.Replace("#PrimaryColor", primaryColor); 
                        transformedHtml = transformedHtml.Replace("#SecondaryColor", secondaryColor);
                        transformedHtml = transformedHtml.Replace("#HoverColor", hoverColor);

                        var ms = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(transformedHtml));
                        response = new Web_GetTransformedPreviewResponse(ms);
                    }
                    catch (Exception ex)
                    {
                        _log.Error(ex.ToString());
                    }

                }
                finally
                {
                    if (File.Exists(tempFile)) File.Delete(tempFile);
                }
            }, IsolationLevel.ReadUncommitted);
                          

            // Null if the transformation or colour step failed, otherwise a response wrapping the
            // UTF-8 bytes of the HTML.
            return response;
        }
    }
}
