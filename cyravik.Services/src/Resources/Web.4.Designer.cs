namespace cyravik.Services.Resources {
    internal partial class Web {
        
        internal static string view_administration_stamp_StampList_Delete {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampList.Delete", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampList_Edit {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampList.Edit", resourceCulture);
            }
        }

        internal static string view_administration_stamp_StampList_Refresh {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampList.Refresh", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_ActiveUserSessionsCount {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.ActiveUserSessionsCount", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_ActiveWorkflowUserSessionsCount {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.ActiveWorkflowUserSessionsCount", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_BackgroundTaskInfo {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.BackgroundTaskInfo", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_CurrentlyActiveUploads {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.CurrentlyActiveUploads", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_FulltextPropertyWriterQueueCount {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.FulltextPropertyWriterQueueCount", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_IndexMaintenanceQueueCount {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.IndexMaintenanceQueueCount", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_LastUpdated {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.LastUpdated", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_MaxConcurrentUsersCount {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.MaxConcurrentUsersCount", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_MaxConcurrentWorkflowUsersCount {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.MaxConcurrentWorkflowUsersCount", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_MaxLicenses {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.MaxLicenses", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_MaxSystems {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.MaxSystems", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_NeedsFulltextIndexingQueueCount {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.NeedsFulltextIndexingQueueCount", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_ObjectMaintenanceQueueCount {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.ObjectMaintenanceQueueCount", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_Reload {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.Reload", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_SecurityMaintenanceQueueCount {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.SecurityMaintenanceQueueCount", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_TotalDocsCount {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.TotalDocsCount", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_TotalDocumentSpace {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.TotalDocumentSpace", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_TotalObjectsCount {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.TotalObjectsCount", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_TotalRunningWorkflows {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.TotalRunningWorkflows", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_TotalVersionsCount {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.TotalVersionsCount", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_TotalWorkflowsInProcessingQueue {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.TotalWorkflowsInProcessingQueue", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_TotalWorkflowsInProcessingState {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.TotalWorkflowsInProcessingState", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_TotalWorkflowsWaitingForUserCompletion {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.TotalWorkflowsWaitingForUserCompletion", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_UsedLicenses {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.UsedLicenses", resourceCulture);
            }
        }

        internal static string view_administration_statistics_ServerStatistics_WriteLockedObjectsCount {
            get {
                return ResourceManager.GetString("view.administration.statistics.ServerStatistics.WriteLockedObjectsCount", resourceCulture);
            }
        }

        internal static string view_administration_system_SystemConfigurationUpload_Error_FileError {
            get {
                return ResourceManager.GetString("view.administration.system.SystemConfigurationUpload.Error.FileError", resourceCulture);
            }
        }

        internal static string view_administration_system_SystemConfigurationUpload_Error_title {
            get {
                return ResourceManager.GetString("view.administration.system.SystemConfigurationUpload.Error.title", resourceCulture);
            }
        }

        internal static string view_administration_system_SystemConfigurationUpload_Finished_message {
            get {
                return ResourceManager.GetString("view.administration.system.SystemConfigurationUpload.Finished.message", resourceCulture);
            }
        }

        internal static string view_administration_systems_DigitalSignatureConfigurationWindow_Abort {
            get {
                return ResourceManager.GetString("view.administration.systems.DigitalSignatureConfigurationWindow.Abort", resourceCulture);
            }
        }

        internal static string view_administration_systems_DigitalSignatureConfigurationWindow_Ok {
            get {
                return ResourceManager.GetString("view.administration.systems.DigitalSignatureConfigurationWindow.Ok", resourceCulture);
            }
        }

        internal static string view_administration_systems_DigitalSignatureConfigurationWindow_title {
            get {
                return ResourceManager.GetString("view.administration.systems.DigitalSignatureConfigurationWindow.title", resourceCulture);
            }
        }

        internal static string view_administration_systems_EqmsConfigurationWindow_Abort {
            get {
                return ResourceManager.GetString("view.administration.systems.EqmsConfigurationWindow.Abort", resourceCulture);
            }
        }

        internal static string view_administration_systems_EqmsConfigurationWindow_btnLoadLogo {
            get {
                return ResourceManager.GetString("view.administration.systems.EqmsConfigurationWindow.btnLoadLogo", resourceCulture);
            }
        }

        internal static string view_administration_systems_EqmsConfigurationWindow_btnResetLogo {
            get {
                return ResourceManager.GetString("view.administration.systems.EqmsConfigurationWindow.btnResetLogo", resourceCulture);
            }
        }

        internal static string view_administration_systems_EqmsConfigurationWindow_fldPraxisAnschrift {
            get {
                return ResourceManager.GetString("view.administration.systems.EqmsConfigurationWindow.fldPraxisAnschrift", resourceCulture);
            }
        }

        internal static string view_administration_systems_EqmsConfigurationWindow_fldPraxisEmail {
            get {
                return ResourceManager.GetString("view.administration.systems.EqmsConfigurationWindow.fldPraxisEmail", resourceCulture);
            }
        }

        internal static string view_administration_systems_EqmsConfigurationWindow_fldPraxisFax {
            get {
                return ResourceManager.GetString("view.administration.systems.EqmsConfigurationWindow.fldPraxisFax", resourceCulture);
            }
        }

        internal static string view_administration_systems_EqmsConfigurationWindow_fldPraxisLand {
            get {
                return ResourceManager.GetString("view.administration.systems.EqmsConfigurationWindow.fldPraxisLand", resourceCulture);
            }
        }

        internal static string view_administration_systems_EqmsConfigurationWindow_fldPraxisName {
            get {
                return ResourceManager.GetString("view.administration.systems.EqmsConfigurationWindow.fldPraxisName", resourceCulture);
            }
        }

        internal static string view_administration_systems_EqmsConfigurationWindow_fldPraxisOrt {
            get {
                return ResourceManager.GetString("view.administration.systems.EqmsConfigurationWindow.fldPraxisOrt", resourceCulture);
            }
        }

        internal static string view_administration_systems_EqmsConfigurationWindow_fldPraxisPlz {
            get {
                return ResourceManager.GetString("view.administration.systems.EqmsConfigurationWindow.fldPraxisPlz", resourceCulture);
            }
        }

        internal static string view_administration_systems_EqmsConfigurationWindow_fldPraxisTelefon {
            get {
                return ResourceManager.GetString("view.administration.systems.EqmsConfigurationWindow.fldPraxisTelefon", resourceCulture);
            }
        }

        internal static string view_administration_systems_EqmsConfigurationWindow_fldPraxisTyp {
            get {
                return ResourceManager.GetString("view.administration.systems.EqmsConfigurationWindow.fldPraxisTyp", resourceCulture);
            }
        }

        internal static string view_administration_systems_EqmsConfigurationWindow_grpPraxisStammdaten {
            get {
                return ResourceManager.GetString("view.administration.systems.EqmsConfigurationWindow.grpPraxisStammdaten", resourceCulture);
            }
        }

        internal static string view_administration_systems_EqmsConfigurationWindow_Ok {
            get {
                return ResourceManager.GetString("view.administration.systems.EqmsConfigurationWindow.Ok", resourceCulture);
            }
        }

        internal static string view_administration_systems_EqmsConfigurationWindow_title {
            get {
                return ResourceManager.GetString("view.administration.systems.EqmsConfigurationWindow.title", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_Abort {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.Abort", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldDeprecatedDisplay {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldDeprecatedDisplay", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldDeprecatedText {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldDeprecatedText", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldFixedBccAddress {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldFixedBccAddress", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldFixedCcAddress {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldFixedCcAddress", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldFromAddress {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldFromAddress", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldMailProvider {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldMailProvider", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldMailProvider_Microsoft {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldMailProvider_Microsoft", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldMailProvider_None {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldMailProvider_None", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldMailProvider_SMTP {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldMailProvider_SMTP", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldOAuthClientId {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldOAuthClientId", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldOAuthClientSecret {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldOAuthClientSecret", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldOAuthProviderUri {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldOAuthProviderUri", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldOAuthTenantId {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldOAuthTenantId", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldReplyToAddress {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldReplyToAddress", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldSignBadFolder {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldSignBadFolder", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldSignedDocSuffix {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldSignedDocSuffix", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldSignInputFolder {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldSignInputFolder", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldSignOutputFolder {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldSignOutputFolder", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldSmtpAuthentication {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldSmtpAuthentication", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldSmtpAuthentication_Default {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldSmtpAuthentication_Default", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldSmtpAuthentication_NTLM {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldSmtpAuthentication_NTLM", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldSmtpAuthentication_OAuth_2 {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldSmtpAuthentication_OAuth_2", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldSmtpAuthPassword {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldSmtpAuthPassword", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldSmtpAuthUsername {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldSmtpAuthUsername", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldSmtpHost {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldSmtpHost", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldSmtpIgnoreInvalidCertificates {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldSmtpIgnoreInvalidCertificates", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldSmtpPort {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldSmtpPort", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldSmtpSecurity {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldSmtpSecurity", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldSmtpSecurity_Auto {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldSmtpSecurity_Auto", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldSmtpSecurity_None {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldSmtpSecurity_None", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_fldSmtpSecurity_Tls12 {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.fldSmtpSecurity_Tls12", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_grpMailProvider {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.grpMailProvider", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_grpMailSender {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.grpMailSender", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_grpMailSmtpBasicAuthentication {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.grpMailSmtpBasicAuthentication", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_grpMailSmtpOpenAuthentication {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.grpMailSmtpOpenAuthentication", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_grpMailSmtpSecurity {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.grpMailSmtpSecurity", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_grpMailSmtpServer {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.grpMailSmtpServer", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_grpSignSettings {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.grpSignSettings", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_Ok {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.Ok", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_Test {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.Test", resourceCulture);
            }
        }

        internal static string view_administration_systems_MailConfigurationWindow_title {
            get {
                return ResourceManager.GetString("view.administration.systems.MailConfigurationWindow.title", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_Abort {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.Abort", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_Export {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.Export", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_FilterAuthenticationModuleIds {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.FilterAuthenticationModuleIds", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_FilterAuthenticationModuleIds_description {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.FilterAuthenticationModuleIds.description", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_FilterByObjectTypeIds {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.FilterByObjectTypeIds", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_FilterByObjectTypeIds_description {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.FilterByObjectTypeIds.description", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_FilterByWorkflowIds {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.FilterByWorkflowIds", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_FilterByWorkflowIds_description {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.FilterByWorkflowIds.description", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_FilterCloudServiceGatewayIds {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.FilterCloudServiceGatewayIds", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_FilterCloudServiceGatewayIds_description {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.FilterCloudServiceGatewayIds.description", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_FilterLookupPluginIds {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.FilterLookupPluginIds", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_FilterLookupPluginIds_description {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.FilterLookupPluginIds.description", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_FilterStampIds {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.FilterStampIds", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_FilterStampIds_description {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.FilterStampIds.description", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_FilterTwoFactorAuthenticationPluginIds {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.FilterTwoFactorAuthenticationPluginIds", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_FilterTwoFactorAuthenticationPluginIds_description {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.FilterTwoFactorAuthenticationPluginIds.description", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_IncludeExtendedAccessRules {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.IncludeExtendedAccessRules", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_IncludeExtendedAccessRules_description {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.IncludeExtendedAccessRules.description", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_IncludeRegisteredSystems {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.IncludeRegisteredSystems", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_IncludeRegisteredSystems_description {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.IncludeRegisteredSystems.description", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_IncludeStandardAccessRules {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.IncludeStandardAccessRules", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_IncludeStandardAccessRules_description {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.IncludeStandardAccessRules.description", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_IncludeWorkflowRols {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.IncludeWorkflowRols", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_IncludeWorkflowRols_description {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.IncludeWorkflowRols.description", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_NoExport {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.NoExport", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_SystemConfigurationFilter {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.SystemConfigurationFilter", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationExport_title {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationExport.title", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationUpload_Cancel {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationUpload.Cancel", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationUpload_ExperimentalWarning {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationUpload.ExperimentalWarning", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationUpload_File {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationUpload.File", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationUpload_Finished_title {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationUpload.Finished.title", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationUpload_Import {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationUpload.Import", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationUpload_SelectFile {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationUpload.SelectFile", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemConfigurationUpload_title {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemConfigurationUpload.title", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_Abort {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.Abort", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_AccessConfiguration {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.AccessConfiguration", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_AdminGroup {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.AdminGroup", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_AdminGroupName {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.AdminGroupName", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_AdminUserName {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.AdminUserName", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_ConfigureDigitalSignatureSettings {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.ConfigureDigitalSignatureSettings", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_ConfigureEqmsSettings {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.ConfigureEqmsSettings", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_ConfigureMailSendingsettings {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.ConfigureMailSendingsettings", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_ConstraintsAdminGroup {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.ConstraintsAdminGroup", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_CreateAccessRules {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.CreateAccessRules", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_Defaultculture {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.Defaultculture", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_DefaultPassword {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.DefaultPassword", resourceCulture);
            }
        }
    }
}
