/*
 * Holds what is needed to reach the service: endpoint addresses, API credentials, an
 * authentication configuration id and a system password.
 */
namespace cyravik.AdminContract.Configuration
{
    public class ConnectionSettings
    {
        public string[] ServiceEndpoints { get; set; }
        public string ApiUserName { get; set; }
        public string ApiUserPassword { get; set; }
        public int AuthenticationConfigurationId { get; set; }
        public string SystemPassword { get; set; }
    }
}
