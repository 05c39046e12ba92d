namespace cyravik.Admin.AutoActivationServiceReference {
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://activation.example/AutoActivate/", ConfigurationName="AutoActivationServiceReference.AutoActivateSoap")]
    public interface AutoActivateSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://activation.example/AutoActivate/RunAutoActivation", ReplyAction="*")]
        cyravik.Admin.AutoActivationServiceReference.RunAutoActivationResponse RunAutoActivation(cyravik.Admin.AutoActivationServiceReference.RunAutoActivationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://activation.example/AutoActivate/CheckConnection", ReplyAction="*")]
        bool CheckConnection();
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AutoActivateSoapClient : System.ServiceModel.ClientBase<cyravik.Admin.AutoActivationServiceReference.AutoActivateSoap>, cyravik.Admin.AutoActivationServiceReference.AutoActivateSoap {
        
        public AutoActivateSoapClient() {
        }
        
        public AutoActivateSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public AutoActivateSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AutoActivateSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AutoActivateSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        cyravik.Admin.AutoActivationServiceReference.RunAutoActivationResponse cyravik.Admin.AutoActivationServiceReference.AutoActivateSoap.RunAutoActivation(cyravik.Admin.AutoActivationServiceReference.RunAutoActivationRequest request) {
            return base.Channel.RunAutoActivation(request);
        }
        
        public string RunAutoActivation(string cryptedActivationRequest) {
            cyravik.Admin.AutoActivationServiceReference.RunAutoActivationRequest inValue = new cyravik.Admin.AutoActivationServiceReference.RunAutoActivationRequest();
            inValue.Body = new cyravik.Admin.AutoActivationServiceReference.RunAutoActivationRequestBody();
            inValue.Body.cryptedActivationRequest = cryptedActivationRequest;
            cyravik.Admin.AutoActivationServiceReference.RunAutoActivationResponse retVal = ((cyravik.Admin.AutoActivationServiceReference.AutoActivateSoap)(this)).RunAutoActivation(inValue);
            return retVal.Body.RunAutoActivationResult;
        }
        
        public bool CheckConnection() {
            return base.Channel.CheckConnection();
        }
    }
}
