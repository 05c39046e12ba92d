/*
 * Declares the export request, which selects items through one of three source strings and sets
 * flags for what the export includes. It also declares a response that streams the export.
 * GetExportSetResponse holds no data of its own: ServiceStack calls WriteTo, which hands the
 * response stream to the wrapped IStreamWriter, while Options carries headers to send beside the
 * body.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;

using ServiceStack;

using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack.Web;

namespace cyravik.Contract.Operations.ExportFunctions
{
  /// <summary>
  /// Route takes the verbs as its second positional argument here, the same as writing Verbs =
  /// "GET,POST".
  /// </summary>
  [Description("Exports documents and/or objects into a ZIP file"), Route("/getexportset", "GET,POST")]
  [DataContract]
  public class GetExportSet : IRequiresDvSession
  {
    [DataMember(Order = 10)]
    public string SelectedItemsExportSource { get; set; }
    [DataMember(Order = 11)]
    public string ListExportSource { get; set; }
    [DataMember(Order = 12)]
    public string QueryExportSource { get; set; }
    [DataMember(Order = 20)]
    public bool ExportDocumentFiles { get; set; }
    [DataMember(Order = 21)]
    public bool ExportPreviewFiles { get; set; }
    [DataMember(Order = 22)]
    public dvExportMetadataFormat MetadataFormat { get; set; }
    [DataMember(Order = 23)]
    public bool Recursive { get; set; }
    [DataMember(Order = 24)]
    public bool PrintToPdf { get; set; }
    [DataMember(Order = 25)]
    public string ZipProtectionPassword { get; set; }
    [DataMember(Order = 26)]
    public bool SkipObjectId { get; set; }
    [DataMember(Order = 27)]
    public bool UseOriginalFilename { get; set; }
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }
  [DataContract]
  public class GetExportSetResponse : IStreamWriter, IHasOptions
  {
    /// <summary>
    /// Must be non-null before WriteTo is called; the constructor stores it as given and WriteTo
    /// forwards to it without a check.
    /// </summary>
    IStreamWriter _streamWriter = null;
    public GetExportSetResponse(IStreamWriter streamWriter)
    {
      _streamWriter = streamWriter;
      Options = new Dictionary<string, string>();
    }
    public void WriteTo(Stream responseStream)
    {
      _streamWriter.WriteTo(responseStream);
    }

    /// <summary>
    /// Starts empty; ServiceStack sends its entries as HTTP response headers, while the wrapped
    /// writer produces only the body.
    /// </summary>
    [DataMember(Order = 10)]
    public IDictionary<string, string> Options { get; set; }
  }
}
