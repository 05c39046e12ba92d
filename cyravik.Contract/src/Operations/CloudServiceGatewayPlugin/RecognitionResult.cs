using System;
using System.Linq;

namespace cyravik.Contract.Operations.CloudServiceGatewayPlugin
{
    /// <summary>
    /// Data holder for one recognition result
    /// </summary>
    public class RecognitionResult
    {
        /// <summary>
        /// Doc file name is the original filename derived from the set document for cloud services
        /// </summary>
        public string DocFileName { get; set; }
        /// <summary>
        ///  The recognition <strong>RecognitionBatchId</strong> which is used in this batch.
        /// </summary>
        public string RecognitionBatchId { get; set; }
        /// <summary>
        /// The recognition <strong>DocId</strong> which could be used for duplicate checks.
        /// </summary>
        public string RecognitionDocId { get; set; }
        /// <summary>
        /// The recognition documents <strong>DataSet</strong>. The recognition result.
        /// </summary>
        public string RecognitionDataSet { get; set; }
        /// <summary>
        /// The recognition documents <strong>OriginalDataSet</strong>. The correction strings.
        /// </summary>
        public string OriginalRecognitionDataSet { get; set; }
        /// <summary>
        /// The documents <strong>Recognitionclass</strong>. Document type after recognition.
        /// </summary>
        public string RecognitionClass { get; set; }

        /// <summary>
        /// Indicates if there is an <strong>ErrorMessage</strong>
        /// </summary>
        public bool HasError { get; set; } = false;

        /// <summary>
        /// Error message if an error occurs.
        /// Error occuring should happens on specific exceptions like NotImplementedException.
        /// </summary>
        public string ErrorMessage { get; set; } = null;
    }
}
