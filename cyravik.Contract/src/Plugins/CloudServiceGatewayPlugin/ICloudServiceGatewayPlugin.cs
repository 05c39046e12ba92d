/*
 * Cloud service gateway plugin: a settable host, Init with a config and definition, UnInit, and
 * InitiateTransaction taking and returning strings.
 */
using cyravik.Contract.Dto;

namespace cyravik.Contract.Plugins.CloudServiceGatewayPlugin
{
	public interface ICloudServiceGatewayPlugin
	{
		ICloudServiceGatewayPluginHost CloudServiceGatewayPluginHost { get; set; }

		string InitiateTransaction(string transactionInformation);

		void Init(CloudServiceGatewayPluginConfig config, dtoCloudservicegatewaypluginconfiguration definition);

		void UnInit();
	}
}
