using System.IO;

namespace cyravik.Services.Helper
{
    /// <summary>
    /// In-process Saxon transform of an e-invoice (XRechnung/ZUGFeRD XML) into HTML. Without an
    /// in-process Java runtime it hands on to the Saxon Java process of SaxonJavaHelper.
    /// </summary>
    internal class IKVMHelper
    {
        private static readonly IKVMHelper _instance = new IKVMHelper();

        internal static IKVMHelper Instance => _instance;

        internal string executeSaxon(FileInfo invoiceFile)
        {
            return SaxonJavaHelper.Enqueue(invoiceFile).Result;
        }
    }
}
