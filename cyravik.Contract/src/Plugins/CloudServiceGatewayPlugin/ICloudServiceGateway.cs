/*
 * Gateway entry point: it starts a transaction for a configuration id and lists the active gateway
 * configurations.
 */
using System.Collections.Generic;
using cyravik.Contract.Dto;

namespace cyravik.Contract.Plugins.CloudServiceGatewayPlugin
{
	public interface ICloudServiceGateway
	{
		string InitiateTransaction(int cloudServicePluginConfigurationId, string cloudServiceInformation);

		List<dtoCloudservicegatewaypluginconfiguration> GetActiveCloudServiceGatewayPluginConfigurations();
	}
}
