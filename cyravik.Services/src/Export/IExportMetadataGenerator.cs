/*
 * Contract for writing an export metadata file. It is initialised with the user session, export
 * request and file path, filled row by row with depth, properties and document path, then finished
 * and disposed.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Operations.ExportFunctions;
using cyravik.Data.Dal;
using System;
using System.Collections.Generic;

namespace cyravik.Services.Export
{
    internal interface IExportMetadataGenerator : IDisposable
    {
        void InitMetadataFile(Usersessions activeUserSession, GetExportSet request, string metadataFile);
        void AddMetadataRow(int depth, IList<dvObjectProperty> propList, string docFilePath);
        void FinishMetadataRow();

        void FinishMetadataFile();
        string MetadataFileExtension { get; }
    }
}
