using ServiceStack;

namespace cyravik.Contract.Operations.CloudServiceGatewayPlugin
{
    /// <summary>
    /// Request object to obtain bearer token for other operations.
    /// </summary>
    public class GetServiceToken : IReturn<GetServiceTokenResponse>
    {
        /// <summary>
        /// The user login name which should be used to authenticate with Cyravik Gateway. User has to start DVServer user.
        /// You havae to have the DVGatewayPrivilegedAccess in order to use the OnlineService.
        /// </summary>
        public string UserLoginName { get; set; }
        /// <summary>
        /// The user password which should be used to authenticate with Cyravik Gateway.
        /// </summary>
        public string UserPassword { get; set; }

    }
    /// <summary>
    /// Holds only the token; it has no ResponseStatus, so failures reach the client as a thrown
    /// exception.
    /// </summary>
    public class GetServiceTokenResponse
    {
        /// <summary>
        /// Passed as BearerToken on SendBatch, GetCollectableBatches and CollectBatch.
        /// </summary>
        public string BearerToken { get; set; }
    }
}
