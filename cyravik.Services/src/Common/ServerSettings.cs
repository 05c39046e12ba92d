/*
 * Holds the run-as-service flag and the current product configuration for the server.
 */
using cyravik.AdminContract.Dto;

namespace cyravik.Services.Common
{
    public class ServerSettings
    {
        public bool StartAsService { get; set; }

        public dtoProductConfiguration CurrentBaseSettings { get; set; }
    }
}
