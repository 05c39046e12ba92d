/*
 * Wraps the cache helper for configuration data and workflow templates. ClearConfigurationCache
 * signals the configuration cache region, while the workflow template methods read and remove
 * single entries keyed by workflow model id in the workflow region. A template lookup checks the
 * cache first, then loads the model from the database. User-defined models have their stored JSON
 * parsed and cached, and system-defined models are matched to built-in templates by GUID. Callers
 * always receive a fresh copy rather than the cached instance.
 */
using cyravik.Services.Helper;
using NHibernate;
using cyravik.Data.Dal;
using cyravik.Contract.WorkflowModel;
using ServiceStack;

namespace cyravik.Services.Configuration
{

    internal static class ConfigurationCache
    {
        /// <summary>
        /// clears all configuration cache data
        /// </summary>
        public static void ClearConfigurationCache()
        {
            //all cache items from region
            CacheSignaledChangeMonitor.Signal("CACHEREGION_CONFIGURATION");
        }

        /// <summary>
        /// Returns null when the model does not exist, has another model type, or is system-defined
        /// with a GUID not listed below.
        /// </summary>
        public static WorkflowTemplate GetWorkflowTemplateByModelId(ISession session, int workflowModelId)
        {
            var cacheKey = ConstValues.CACHEITEM_WORKFLOWTEMPLATE_FOR_MODEL(workflowModelId);

            // A cache hit skips the database read completely.
            var templateDeserialized = CacheHelper.Get<WorkflowTemplate>(cacheKey, "CACHEREGION_WORKFLOW");
            if (templateDeserialized == null)
            {
                var workflowModelData = session.Get<Workflowmodelfull>(workflowModelId);
                if (workflowModelData != null)
                {
                    // Only user-defined templates are written to the cache, under the
                    // model-specific key and the workflow model cache policy.
                    if (workflowModelData.Workflowmodeltype == (int)cyravik.Contract.WorkflowModel.dvWorkflowModelType.UserDefinedWorkflow)
                    {
                        templateDeserialized = workflowModelData.Workflowdefinition.FromJson<WorkflowTemplate>();

                        CacheHelper.Set(cacheKey, templateDeserialized, ConstValues.WorkflowModelCachePolicy, "CACHEREGION_WORKFLOW");
                    }
                    else if (workflowModelData.Workflowmodeltype == (int)cyravik.Contract.WorkflowModel.dvWorkflowModelType.SystemDefinedWorkflow)
                    {

                        // System-defined templates come from built-in resources and are not cached
                        // here, so every call builds them again; the GUID is upper-cased so the
                        // match does not depend on how it was stored.
                        switch (workflowModelData.Workflowmodelguid.ToString().ToUpper())
                        {
                            case "99B0C83A-7ADA-40F1-A789-3E7296F35E51":
                                templateDeserialized = Resources.IntegratedWorkflowTemplates.Get_WF_SYS_FOLLOWUP_WorkflowTemplate();
                                break;
                            case "44E3AC8C-C252-42E9-985F-8291E55275D4":
                                templateDeserialized = Resources.IntegratedWorkflowTemplates.Get_WF_SYS_APPROVAL_WorkflowTemplate();
                                break;
                            case "9DD2DBC0-CCCF-472C-B39B-910B0E082C5F":
                                templateDeserialized = Resources.IntegratedWorkflowTemplates.Get_WF_SYS_INFORMATION_WorkflowTemplate();
                                break;
                            case "6D837809-A30B-489B-8C93-0DA2289B42DB":
                                templateDeserialized = Resources.IntegratedWorkflowTemplates.Get_WF_SYS_EQMS_WorkflowTemplate();
                                break;
                            case "EF39C0F7-D50F-4808-9FEB-8BB837CFB1E3":
                                templateDeserialized = Resources.IntegratedWorkflowTemplates.Get_WF_SYS_CLOUDRECOGNTION_WorkflowTemplate();
                                break;
                            case "415E389E-B22A-47FD-81B7-7DC0BBF1F791":
                                templateDeserialized = Resources.IntegratedWorkflowTemplates.Get_WF_SYS_CLOUDVALIDATION_WorkflowTemplate();
                                break;
                            case "5B209E01-2119-4F01-80E5-95CD2D198441":
                                templateDeserialized = Resources.IntegratedWorkflowTemplates.Get_WF_SYS_SIGN_WorkflowTemplate();
                                break;

                        }

                    }
                }
            }

            if (templateDeserialized != null)
            {
                // Serializing and deserializing produces a new object graph, so callers can change
                // the returned template without altering the cached instance.
                var valueToClone = templateDeserialized.ToJson<WorkflowTemplate>();
                return valueToClone.FromJson<WorkflowTemplate>();
            }

            return null;

        }

        /// <summary>
        /// Removes only this model's template entry, so it should be called when that model's
        /// definition changes; ClearConfigurationCache does not touch the workflow region.
        /// </summary>
        public static void ClearWorkflowTemplateCache(int workflowModelId)
        {
            var cacheKey = ConstValues.CACHEITEM_WORKFLOWTEMPLATE_FOR_MODEL(workflowModelId);
            CacheHelper.Remove(cacheKey, "CACHEREGION_WORKFLOW");
        }

    }

}
