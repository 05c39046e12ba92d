/*
 * Single-use class attribute describing a workflow action's class, name and description.
 * ActionParameterEscapeConfiguration has no DataMember, so DataContractSerializer leaves it out
 * and writes only the three strings.
 */
using cyravik.Contract.Common;
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.WorkflowModel {
    [DataContract]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false )]
    public class WorkflowActionInfoAttribute : Attribute{
        public WorkflowActionInfoAttribute() : base() {}

        [DataMember(Order = 10)]
        public string WorkflowActionClass {get; set;}
        [DataMember(Order = 11)]
        public string WorkflowActionName {get; set;}
        [DataMember(Order = 12)]
        public string WorkflowActionDescription {get; set;}

        public FieldReplacementEscapeConfiguration ActionParameterEscapeConfiguration { get; set; }
    }
}
