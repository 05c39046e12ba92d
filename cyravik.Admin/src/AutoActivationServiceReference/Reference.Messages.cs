namespace cyravik.Admin.AutoActivationServiceReference {
    using System.Runtime.Serialization;
    using System.ServiceModel;
    
    // Message contracts of the RunAutoActivation operation (the generated Reference.cs names them).
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RunAutoActivationRequest {
        
        /// <summary>
        /// With IsWrapped false, this member is the whole message body, so its element name and
        /// namespace must match what the service expects.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RunAutoActivation", Namespace="http://activation.example/AutoActivate/", Order=0)]
        public cyravik.Admin.AutoActivationServiceReference.RunAutoActivationRequestBody Body;
        
        public RunAutoActivationRequest() {
        }
        
        public RunAutoActivationRequest(cyravik.Admin.AutoActivationServiceReference.RunAutoActivationRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://activation.example/AutoActivate/")]
    public partial class RunAutoActivationRequestBody {
        
        /// <summary>
        /// EmitDefaultValue false leaves a null request string out of the message instead of
        /// sending it as nil.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string cryptedActivationRequest;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RunAutoActivationResponse {
        
        /// <summary>
        /// The response body is read from the element with this name and namespace.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RunAutoActivationResponse", Namespace="http://activation.example/AutoActivate/", Order=0)]
        public cyravik.Admin.AutoActivationServiceReference.RunAutoActivationResponseBody Body;
        
        public RunAutoActivationResponse() {
        }
        
        public RunAutoActivationResponse(cyravik.Admin.AutoActivationServiceReference.RunAutoActivationResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://activation.example/AutoActivate/")]
    public partial class RunAutoActivationResponseBody {
        
        /// <summary>
        /// A result missing from the response deserializes as null.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string RunAutoActivationResult;
    }
}
