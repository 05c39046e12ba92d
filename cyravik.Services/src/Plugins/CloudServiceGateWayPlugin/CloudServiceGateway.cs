/*
 * Exposes gateway operations for one registered system, set by the system reference given to the
 * constructor. One method reads the active plugin configurations inside its own unit of work and
 * keeps only those for that system. The other passes a transaction request to the loaded plugin
 * instance found by configuration id in StaticObjects.CloudServiceGatewayPluginInstances. Failures
 * are logged and turned into localized exceptions attributed to "SYSTEM".
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Plugins.CloudServiceGatewayPlugin;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using cyravik.Services.Common;

namespace cyravik.Services.Plugins.CloudServiceGatewayPlugin
{
    public class CloudServiceGateway : ICloudServiceGateway
    {
        #region private fields

        /// <summary>
        /// Filter value: only configurations with this Systemreference are returned by
        /// GetActiveCloudServiceGatewayPluginConfigurations.
        /// </summary>
        private int _systemreference = 0;

        protected static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Services.CloudServiceGateway");

        #endregion

        #region Constructor

        public CloudServiceGateway(int systemreference)
        {
            _systemreference = systemreference;
        }

        #endregion

        #region ICloudServiceGateway

        public List<dtoCloudservicegatewaypluginconfiguration> GetActiveCloudServiceGatewayPluginConfigurations()
        {
            List<dtoCloudservicegatewaypluginconfiguration> res = new List<dtoCloudservicegatewaypluginconfiguration>();

            #region Prepare UnitOfWork
            var uow = new UnitOfWork(null);
            #endregion

            #region Run UnitOfWork
            // Runs in a new unit of work with ReadUncommitted isolation, so rows from transactions
            // that have not yet committed can be included.
            UnitOfWorkHelpers.Run(uow, session =>
            {
                #region Prepare BusinessClasses
                var businesscontexts = new BusinessConnector(session);
                #endregion

                #region Perform action

                // All active rows are loaded and then filtered in memory by _systemreference
                // before AutoMapper converts them to DTOs.
                res = StaticObjects.AutoMapperInstance.Map<List<dtoCloudservicegatewaypluginconfiguration>>(businesscontexts.CloudServiceGatewayPluginManagement.ActiveCloudServiceGatewayPluginConfigurations.Where(p => p.Systemreference == _systemreference).ToList());

                #endregion
            }, IsolationLevel.ReadUncommitted);
            #endregion

            return res;
        }

        public string InitiateTransaction(int cloudServicePluginConfigurationid, string cloudServiceInformation)
        {
            ICloudServiceGatewayPlugin plugin = null;
            string transactionID = null;

            // Only configurations whose plugin instance was added by a load are found here; an
            // inactive configuration, or one whose plugin could not be created, leads to the
            // not-found exception below.
            if (StaticObjects.CloudServiceGatewayPluginInstances.ContainsKey(cloudServicePluginConfigurationid))
            {
                plugin = StaticObjects.CloudServiceGatewayPluginInstances[cloudServicePluginConfigurationid];
            }
            else
            {
                _log.ErrorFormat($"Could not find active cloud service gateway with id {cloudServicePluginConfigurationid}");
                Contract.Common.LocalizedServerMessage localizedServerMessage = Helper.LocalizedMessageHelper.GetMessage(string.Empty, "InitiateTransaction", "CloudServiceGatewayPluginConfigurationNotFoundException");
                throw new Contract.Exceptions.CloudServiceGatewayPluginConfigurationNotFoundException("SYSTEM", localizedServerMessage);
            }

            try
            {
                // Any exception from the plugin is logged with its message only and replaced by a
                // localized exception; the caught exception is not attached to it.
                transactionID = plugin.InitiateTransaction(cloudServiceInformation);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat($"Could not initiate transaction for cloud service gateway with id {cloudServicePluginConfigurationid}. Details: {ex.Message}");
                Contract.Common.LocalizedServerMessage localizedServerMessage = Helper.LocalizedMessageHelper.GetMessage(string.Empty, "InitiateTransaction", "CloudServiceGatewayPluginTransactionException");
                throw new Contract.Exceptions.CloudServiceGatewayPluginConfigurationNotFoundException("SYSTEM", localizedServerMessage);
            }

            // Returns whatever identifier the plugin produced, without checking it.
            return transactionID;
        }

        #endregion
    }
}
