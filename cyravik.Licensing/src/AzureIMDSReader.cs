using System;
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace cyravik.Licensing
{
    /// <summary>
    /// Reads the VM identity from the Azure Instance Metadata Service (IMDS).
    /// </summary>
    internal class AzureIMDSReader
    {
        // The setting "ImdsServer" of the program's config points the queries at another host.
        private static readonly string ImdsServer       = System.Configuration.ConfigurationManager.AppSettings["ImdsServer"] ?? "http://169.254.169.254";
        private static readonly string InstanceEndpoint = ImdsServer + "/metadata/instance";
        private static readonly string AttestedEndpoint = ImdsServer + "/metadata/attested/document";

        /// <summary>
        /// The attested document must echo this exact value, or ValidateAttestedData rejects it.
        /// </summary>
        private const string NonceValue  = "123456";

        /// <summary>
        /// This method queries the IMDS endpoint for instance metadata.
        /// Validates the attested data, and returns an attested data string
        /// that is prepended by the Azure environment (i.e. AzurePublicCloud)
        /// and a dash.
        /// </summary>
        /// <returns></returns>
        internal static string GetVmID()
        {
            string attestedDataString = string.Empty;
            // Outside Azure this returns empty, and the rest is skipped so the result stays empty.
            string instanceData = QueryInstanceEndpoint();
            if( !string.IsNullOrEmpty( instanceData))
            {
                InstanceData instanceDataObj = SerializeObjectFromJsonString(typeof(InstanceData), instanceData) as InstanceData;
                string attestedDocument = QueryAttestedEndpoint();
                // If this query fails the empty string reaches the JSON deserializer, and the
                // resulting exception is not caught here.
                AttestedDocument signatureObj = SerializeObjectFromJsonString(typeof(AttestedDocument), attestedDocument) as AttestedDocument;
                
                string issuer;
                // The issuer is read but not used in the result.
                bool certIsValid = ValidateCertificate(signatureObj, out issuer);

                if (certIsValid)
                {
                    // Null when the signature check fails, the nonce differs, or parsing throws.
                    AttestedData attestedDataObj = ValidateAttestedData(signatureObj);

                    if (attestedDataObj != null && instanceDataObj != null && instanceDataObj.Compute != null)
                    {
                        // Prepend the Azure environment to the VM ID
                        attestedDataString = instanceDataObj.Compute.AzEnvironment + "-" + attestedDataObj.VmId;
                    }
                }
            }
            return attestedDataString;
        }

        /// <summary>
        /// Loads the signing certificate of the attested document, verifies its chain
        /// elements and determines its issuer. Returns <c>false</c> if the
        /// certificate cannot be read or an element of its chain does not verify.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="issuer"></param>
        /// <returns></returns>
        private static bool ValidateCertificate(AttestedDocument document, out string issuer)
        {
            bool isCertValid = true;
            issuer = "AZUREUNKNOWN";

            try
            {
                // The signature field is base64 text; its UTF-8 bytes are handed to the
                // certificate loader as is.
                X509Certificate2 certificate = new X509Certificate2(Encoding.UTF8.GetBytes(document.Signature));

                X509Chain chain = new X509Chain();
                chain.Build(certificate);

                var x = chain.ChainElements.GetEnumerator();
                while (x.MoveNext())
                {
                    X509ChainElement currentCertificateInChain = x.Current;
                    // Every element of the chain has to verify; one failure makes the whole result
                    // false.
                    isCertValid = isCertValid && currentCertificateInChain.Certificate.Verify();
                }

                if (!string.IsNullOrEmpty(certificate.Issuer))
                {
                    issuer = certificate.Issuer;
                }
            }
            catch (CryptographicException)
            {
                isCertValid = false;
            }
            return isCertValid;
        }

        /// <summary>
        /// This method uses the certificate to verify the authenticity of the attested data. 
        /// The attested data is returned only if the following conditions are honoured.
        /// 
        /// 1. the signature is valid, and 
        /// 
        /// 2. the attested data contains the same nonce value that was submitted with the request.
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        private static AttestedData ValidateAttestedData(AttestedDocument document)
        {
            AttestedData  attestedData = null;
            try
            {
                // Convert the attested data to a content info object
                var signedBytes = Convert.FromBase64String(document.Signature);
                SignedCms signedCms = new SignedCms();
                signedCms.Decode(signedBytes);
                // true verifies only the signature, not the signer certificate chain.
                signedCms.CheckSignature(true);
                var result = Encoding.UTF8.GetString(signedCms.ContentInfo.Content);
                var returnedAttestedData = SerializeObjectFromJsonString(typeof(AttestedData), result) as AttestedData;

                // A missing nonce throws here and ends up in the catch, giving null.
                if (returnedAttestedData.Nonce.Equals(NonceValue))
                {
                    attestedData = returnedAttestedData;
                }
            }
            catch (Exception)
            { }

            return attestedData;
        }


        private static string QueryInstanceEndpoint()
        {
            return QueryImds(InstanceEndpoint, "2019-06-01");
        }

        private static string QueryAttestedEndpoint()
        {
            string otherParams = $"nonce={NonceValue}";
            return QueryImds(AttestedEndpoint, "2019-06-01", otherParams);
        }

        private static string QueryImds(string path, string apiVersion)
        {
            return QueryImds(path, apiVersion, "");
        }

        private static string QueryImds(string path, string apiVersion, string otherParams)
        {
            string route = path + "?api-version=" + apiVersion;
            if (otherParams != null && !otherParams.Equals(string.Empty))
            {
                route += "&" + otherParams;
            }

            string response = string.Empty;

            // Only HTTP 429 leads to a retry, after one second and without limit; any other status
            // or a timeout returns an empty string.
            bool retry = true;
            while (retry)
            {
                using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
                {
                    // Five seconds per attempt bounds how long a machine outside Azure waits.
                    client.Timeout = new TimeSpan(0, 0, 0, 5, 0);
                    // The metadata service requires this header on every request.
                    client.DefaultRequestHeaders.Add("Metadata", "True");
                    try
                    {
                        retry = false;
                        HttpResponseMessage message = client.GetAsync(route).Result;
                        if (message.IsSuccessStatusCode)
                        {
                            response = message.Content.ReadAsStringAsync().Result;
                        }
                        else if((int)message.StatusCode == 429)
                        {
                            retry = true;
                            Thread.Sleep(1000);
                        }
                    }
                    catch (AggregateException)
                    {
                        // URI not valid. Not running in an Azure VM.
                    }
                }
            }
            
            return response;
        }

        private static object SerializeObjectFromJsonString(Type objectType, string json)
        {
            DataContractJsonSerializer deserializer = new DataContractJsonSerializer(objectType);

            using (MemoryStream memoryStream = new MemoryStream())
            {
                // The writer is not disposed, because that would close the stream before it is
                // read.
                StreamWriter writer = new StreamWriter(memoryStream);
                writer.Write(json);
                writer.Flush();
                // Rewinds the stream so the deserializer reads from the start.
                memoryStream.Position = 0;

                return deserializer.ReadObject(memoryStream);
            }
        }
    }



    /// <summary>
    /// Class that represents AttestedDocument call
    /// </summary>
    [DataContract]
    public class AttestedDocument
    {
        [DataMember(Name = "encoding")]
        public string Encoding { get; set; }

        [DataMember(Name = "signature")]
        public string Signature { get; set; }
    }
    /// <summary>
    /// Class that represents the AttestedData
    /// </summary> 
    [DataContract]
    public class AttestedData
    {
        [DataMember(Name = "plan")]
        public AttestedDataPlanInfo PlanInfo;

        [DataMember(Name = "timeStamp")]
        public AttestedDataTimeStamp TimeStamp;

        [DataMember(Name = "nonce")]
        public string Nonce { get; set; }

        [DataMember(Name = "vmId")]
        public string VmId { get; set; }

        [DataMember(Name = "subscriptionId")]
        public string SubscriptionId { get; set; }
    }

    /// <summary>
    /// Class that represents the PlanInfo
    /// </summary>
    [DataContract]
    public class AttestedDataPlanInfo
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "product")]
        public string Product { get; set; }

        [DataMember(Name = "publisher")]
        public string Publisher { get; set; }
    }

    /// <summary>
    /// Class that represents the AttestedDataTimeStamp
    /// </summary>
    [DataContract]
    public class AttestedDataTimeStamp
    {
        [DataMember(Name = "createdOn")]
        public string CreatedDate { get; set; }

        [DataMember(Name = "expiresOn")]
        public string ExpiryDate { get; set; }
    }

    /// <summary>
    /// Class that represents the ComputeData
    /// </summary>
    [DataContract]
    public class ComputeData
    {
        [DataMember(Name = "azEnvironment")]
        public string AzEnvironment { get; set; }

        [DataMember(Name = "provider")]
        public string Provider { get; set; }
    }

    /// <summary>
    /// Class that represents the InstanceData
    /// </summary>        
    [DataContract]
    public class InstanceData
    {
        [DataMember(Name = "compute")]
        public ComputeData Compute { get; set; }
    }
}
