/*
 * Empty class with no members or behaviour.
 */
namespace cyravik.Contract.Plugins.WorkflowActionPlugin {
    public class CloudServiceGateway {
    }
}
