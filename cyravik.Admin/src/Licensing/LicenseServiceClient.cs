/*
 * Talks to the remote licensing service over HTTP POST with JSON bodies. Activate sends the
 * activation request key and version and turns the service's plain-text reply into an
 * ActivationResponse; any reply that is not a known status word is handed back as the activation
 * response key. CheckLicense wraps the license GUID in an encrypted request, posts it, and
 * deserializes the JSON reply into a CheckLicenseResponse. Both methods take an optional URL that
 * falls back to an app setting. Both report timeouts and other WebExceptions as result values,
 * while exceptions of other types reach the caller.
 */
using CheckLicenseRequest = cyravik.Licensing.LicensePortalModels.CheckLicenseRequest;
using cyravik.AdminContract.Common;
using CheckLicenseResponse = cyravik.Admin.Licensing.LicenseContract.CheckLicenseResponse;
using cyravik.Admin.Licensing.Helper;
using cyravik.Admin.Licensing.LicenseContract;
using cyravik.Licensing;
using cyravik.Licensing.LicensePortalModels;
using log4net;
using ServiceStack;
using System;
using System.IO;
using System.Net;
using System.Security.AccessControl;
using System.Web.Script.Serialization;

namespace cyravik.Admin.Licensing
{
    public static class LicenseServiceClient
    {
        /// <summary>
        /// One logger shared by both static calls; only non-timeout connection failures are logged
        /// as errors.
        /// </summary>
        private static ILog _log = LogManager.GetLogger("cyravik.Admin");

        /// <summary>
        /// Returns the mapped status and sets activationResponseKey only on SUCCESS, where it holds
        /// the untrimmed-case reply text; every other outcome leaves it null.
        /// </summary>
        public static ActivationResponse Activate(string activationRequestKey, string version, out string activationResponseKey, string activationServiceUrl = null)
        {
            ActivationResponse result = ActivationResponse.ERROR;
            // An empty URL falls back to the configured default as well as an omitted one.
            if (string.IsNullOrEmpty(activationServiceUrl))
                activationServiceUrl = System.Configuration.ConfigurationManager.AppSettings["ActivationServiceUrl"];

            // An out parameter must be assigned before any return, so it starts as null and is
            // overwritten only in the success branch.
            activationResponseKey = null;

            try
            {
                _log.DebugFormat("Activation call to server [{0}]", activationServiceUrl);

                // A null or malformed URL throws here with an exception that is not a
                // WebException, so it is not caught below and reaches the caller.
                var request = (HttpWebRequest)WebRequest.Create(activationServiceUrl);
                request.Method = "POST";
                request.ContentType = "application/json; charset=utf-8";
                // 30000 ms is 30 seconds; when it elapses, GetResponse throws a WebException with
                // Timeout status, which becomes ActivationResponse.TIMEOUT.
                request.Timeout = 30000;
                request.KeepAlive = false;

                using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    // The anonymous object's property names become the JSON keys exactly as
                    // written, so the service receives these field names verbatim.
                    string json = new JavaScriptSerializer().Serialize(new { ActivationRequetsKey = activationRequestKey, Version = version });
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                // GetResponse throws a WebException for HTTP error statuses such as 404 or 500, so
                // those replies end as CONNECTION_ERROR rather than being parsed.
                var httpResponse = (HttpWebResponse)request.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // The reply is a bare JSON string, so all leading and trailing double quotes
                    // are trimmed; for example "\"ERROR\"" becomes ERROR.
                    var rawResult = streamReader.ReadToEnd().Trim(new[] { '"' });
                    // Upper-casing is only for matching, so "contract_not_found" also maps to
                    // CONTRACT_NOT_FOUND, while rawResult keeps the original casing for the key.
                    var jsonResult = rawResult.ToUpper();
                    switch (jsonResult)
                    {
                        case "CONTRACT_NOT_FOUND":
                            result = ActivationResponse.CONTRACT_NOT_FOUND;
                            break;
                        case "ACTIVATION_LIMIT_EXCEEDED":
                            result = ActivationResponse.ACTIVATION_LIMIT_EXCEEDED;
                            break;
                        case "MAINTENANCE_EXPIRED":
                            result = ActivationResponse.MAINTENANCE_EXPIRED;
                            break;
                        case "ERROR":
                            result = ActivationResponse.ERROR;
                            break;
                        case "INVALID_LICENSE_STATUS":
                            result = ActivationResponse.INVALID_LICENSE_STATUS;
                            break;
                        case "NEEDS_NEW_LICENSE":
                            result = ActivationResponse.NEEDS_NEW_LICENSE;
                            break;
                        // Every reply that is not one of the six status words counts as SUCCESS,
                        // including an empty body, and the text is returned as the key.
                        default:
                            result = ActivationResponse.SUCCESS;
                            activationResponseKey = rawResult;
                            break;
                    }
                }

                _log.DebugFormat("Activation call finished", activationServiceUrl);
            }
            catch (WebException ex)
            {
                if (ex.Status == WebExceptionStatus.Timeout)
                {
                    result = ActivationResponse.TIMEOUT;
                }
                else
                {
                    _log.Error("Could not activate license", ex);
                    result = ActivationResponse.CONNECTION_ERROR;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the service's own CheckLicenseResponse on success; transport failures come back
        /// as LicenseStatus UNKNOWN with ErrorMessage "TIMEOUT" or "CONNECTION_ERROR".
        /// </summary>
        public static CheckLicenseResponse CheckLicense(Guid licenseGuid, string activationServiceUrl = null)
        {

            CheckLicenseResponse result = new CheckLicenseResponse() { LicenseStatus = dvLicenseStatus.UNKNOWN, ErrorMessage = "Unknown error while checking license." };

            if (string.IsNullOrEmpty(activationServiceUrl))
                activationServiceUrl = System.Configuration.ConfigurationManager.AppSettings["CheckLicenseServiceUrl"];

            activationServiceUrl = LicenseHelper.GetCheckLicenseUrl(activationServiceUrl);

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(activationServiceUrl);
                request.Method = "POST";
                request.ContentType = "application/json; charset=utf-8";
                request.Timeout = 30000;
                request.KeepAlive = false;

                CheckLicensePlainRequest plainrequest = new CheckLicensePlainRequest() { LicenseGuid = licenseGuid };
                // The plain request is serialized to JSON, encrypted, and placed in an outer
                // request, so only the encrypted string is visible in the posted body.
                CheckLicenseRequest encryptedrequest = new CheckLicenseRequest() { EncryptedCheckLicenseRequest = EncryptionHelper.Encrypt(plainrequest.ToJson()) };
                using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    streamWriter.Write(encryptedrequest.ToJson());
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                var httpResponse = (HttpWebResponse)request.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    string jsond = streamReader.ReadToEnd();
                    // The reply is read as plain, unencrypted JSON; a body that
                    // JavaScriptSerializer cannot parse throws an exception that is not caught
                    // here.
                    result = (CheckLicenseResponse)js.Deserialize(jsond, typeof(CheckLicenseResponse));
                }
            }
            catch (WebException ex)
            {
                if (ex.Status == WebExceptionStatus.Timeout)
                {
                    // A timeout is not logged, unlike other connection failures.
                    result = new CheckLicenseResponse() { LicenseStatus = dvLicenseStatus.UNKNOWN, ErrorMessage = "TIMEOUT" };
                }
                else
                {
                    _log.Error("Could not check license", ex);
                    result = new CheckLicenseResponse() { LicenseStatus = dvLicenseStatus.UNKNOWN, ErrorMessage = "CONNECTION_ERROR" }; ;
                }
            }

            return result;
        }
    }
}
