using ServiceStack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Encapsulates an actual task that has access to the workflow instance (= data) and is allowed to perform operation applicable to the data of the workflow instance.
    /// Apart from the task result stored inside the task item, the tasks also produce a task state (cf. <see cref="EnumTaskStates"/>) which is also stored in the task item.
    /// The possible task states with their meanings.
    /// In addition to the persistent task state, a task that has no completed work also has a timestamp behind it (such as duedate, reminddate, timoutdate, ...) that 
    /// indicates the point in time when the task will change to another state.
    /// This is only a logical state and will not immediately change at the specified point in time, but rather when the task engine is activated 
    /// either due to some user operation or due to the default wait time of 5 minutes when the engine is idling.
    /// For a given task, a task state has a concrete format that must be adhered to.
    /// For example, in the <see cref="Stack"/> task state, a stack address is stored in the Taskresult field.
    /// 
    /// This is the complete list of states:
    /// Open: Work item waits for activation
    /// - Meaning: Task waiting for start time to arrive.
    /// - Next state: Onhold when start time has arrived, or Cancelled when a relevant cancel event occurs.
    /// - Initial value of state for tasks: At task creation
    /// - Required UI behaviour: Task must not be started or performed
    /// - task result format: Empty string
    /// 
    /// OnHold: Work item awaits processing
    /// - Meaning: All preconditions have been met and the task can start working. Sub-workflows are not marked as onhold because the owner task instance is still busy waiting for completion of the subworkflow.
    /// - Next state: Completed, Timeout, Cancel, Error as applicable to the task
    /// - Initial value of state for tasks: At Workflow start
    /// - Required UI behaviour: Task must not be started or performed
    /// - task result format: Empty string
    /// 
    /// Active: Work item is being processed
    /// - Meaning: Task is in the middle of processing, it was picked up by the task engine and is (should be) being processed, no result is available yet.
    /// - Next state: Completed, Timeout, Cancel, Error as applicable to the task
    /// - Initial value of state for tasks: None
    /// - Required UI behaviour: Task must not be started or performed
    /// - task result format: Empty string
    /// 
    /// UserInputRequired: Invokes User Form for execution (UI dependent)
    /// - Meaning: The task is waiting for input/input processing by the UI
    /// - Next state: Completed when user input is accepted, Timeout when user does not complete task in time, Cancel when Cancel event occurs.
    /// - Initial value of state for tasks: None
    /// - Required UI behaviour: The task must be displayed to the assigned user/role for input. 
    /// - task result format: Empty string
    /// 
    /// Stack: PanelID of Stack that needs to be executed to resume task engine
    /// - Meaning: The task result contains a stack address that is to be processed by the UI to resume task execution.
    /// - Next state: Completed, Timeout, Cancel, Error as applicable to the task
    /// - Initial value of state for tasks: None
    /// - Required UI behaviour: The UI must try to perform the stack action
    /// - task result format: Stack address string.
    /// [Workflow=2]4|M0: ContractView|M0: ExecuteProcessEventsScriptedAction|M0: 160;  M0: Arguments=Workflow=2
    /// [Task=4]4|M0: CyravikWeb:Views:SimpleHtml|M0: ExecuteProcessEventsScriptedAction|M0: 160;  M0: Arguments=Workflow=2
    /// [Task=0]0|ContractContractView|SetWorkflowStateScriptedAction|1010;Arguments=Workflow=2&amp;State=2
    /// 
    /// For <see cref="EnumTaskTemplateTypes.Stack"/>-Tasks, the task is not features an assigned user or role (since the stack itself contain the security context) 
    /// and the task will not appear as the owner of an open task assignment.
    /// 
    /// Paused: User Form is paused
    /// - Meaning: Manually controlled (configurable) user activity
    /// - Next state: UserInputRequired (if the next step is another user action), Onhold, Timeout, Cancel
    /// - Initial value of state for tasks: None
    /// - Required UI behaviour: Wait for user to continue/stop task
    /// - task result format: Empty string
    /// 
    /// Completed: Work item has been processed
    /// - Meaning: Task has been completed, the action has been performed and the result is available in the "Taskresult" field
    /// - Next state: none
    /// - Initial value of state for tasks: None
    /// - Required UI behaviour: None, Task data can be read by anybody except in the case where assigned to a security context (task assignment role/user) where this is not allowed.
    /// - task result format depends on the task type, but is documented for each available task.
    /// 
    /// Timeout: There was a timeout in this work task
    /// - Meaning: Task was not completed in time, default task result (as specified for the task) has been assigned and processing has continued
    /// - Next state: None
    /// - Initial value of state for tasks: None
    /// - Required UI behaviour: None, Task data can be read by anybody except in the case where assigned to a security context (task assignment role/user) where this is not allowed.
    /// - task result format: Default result of the task, usually an empty string.
    /// 
    /// Cancelled: Task was cancelled by a superior event
    /// - Meaning: A workflow cancel event made this task terminate
    /// - Next state: None
    /// - Initial value of state for tasks: None
    /// - Required UI behaviour: None, Task data can be read by anybody except in the case where assigned to a security context (task assignment role/user) where this is not allowed.
    /// - task result format: Empty string
    /// 
    /// Error: Task execution resulted in error
    /// - Meaning: Task experienced an error and could not complete the task. The task result field contains the error message of the cause, and an event will be generated for this error.
    /// - Next state: Always stays at Error
    /// - Initial value of state for tasks: None
    /// - Required UI behaviour: Show error message to user, None, Task data can be read by anybody except in the case where assigned to a security context (task assignment role/user) where this is not allowed.
    /// - task result format: Valid error message with format [ErrorCode]Message
    /// </summary>
    [DataContract]
    public class dtoTask
    {
        /// <summary>
        /// Orders start at 10; the later ranges, 51 for dates and 110 and 130 for workflow data,
        /// each leave room for more members.
        /// </summary>
        [DataMember(Order = 10)]
        public int Taskid { get; set; }

        [DataMember(Order = 11)]
        public int Workflow { get; set; }

        [DataMember(Order = 12)]
        public string Tasktemplate { get; set; }

        /// <summary>
        /// Tasktemplatetype decides whether assignments apply. Stack tasks have no assigned user or
        /// role because the stack carries its own security context.
        /// </summary>
        [DataMember(Order = 13)]
        public int Tasktemplatetype { get; set; }

        [DataMember(Order = 14)]
        public int Taskformtype { get; set; }

        [DataMember(Order = 15)]
        public string Taskformdefinition { get; set; }

        [DataMember(Order = 16)]
        public int Tasksystemstate { get; set; }

        [DataMember(Order = 17)]
        public string Taskcomment { get; set; }

        [DataMember(Order = 18)]
        public string Taskdisplayname { get; set; }

        [DataMember(Order = 19)]
        public string Taskdescription { get; set; }

        [DataMember(Order = 20)]
        public System.DateTime Datecreated { get; set; }

        [DataMember(Order = 21)]
        public System.DateTime Datelastactivity { get; set; }

        [DataMember(Order = 22)]
        public int Userlastactivity { get; set; }

        [DataMember(Order = 23)]
        public string Lastactivityusername { get; set; }

        /// <summary>
        /// Taskresult's format depends on Tasksystemstate. It is empty while the task is Open,
        /// OnHold, Active, awaiting user input, Paused or Cancelled. It holds a stack address in
        /// the Stack state, a message of the form [ErrorCode]Message in the Error state, and the
        /// task-type result once the task is Completed or has timed out.
        /// </summary>
        [DataMember(Order = 24)]
        public string Taskresult { get; set; }

        [DataMember(Order = 25)]
        public int Taskdisplayoptions { get; set; }

        [DataMember(Order = 26)]
        public string Lastactivityuseremail { get; set; }

        [DataMember(Order = 27)]
        public string Taskformhtml { get; set; }

        /// <summary>
        /// Orders 51 to 56 group the schedule dates. Datestarted is non-nullable, so a task that
        /// has not started yet carries DateTime.MinValue.
        /// </summary>
        [DataMember(Order = 51)]
        public System.DateTime Datestarted { get; set; }
        /// <summary>
        /// Duedate, Reminddate and Timeoutdate mark when the state should change. The change is
        /// applied only when the task engine next runs, either after a user action or on its idle
        /// wait of about five minutes, so a past date does not mean the state has already changed.
        /// </summary>
        [DataMember(Order = 52)]
        public DateTime? Duedate { get; set; }
        [DataMember(Order = 53)]
        public DateTime? Reminddate { get; set; }
        [DataMember(Order = 54)]
        public DateTime? Timeoutdate { get; set; }
        [DataMember(Order = 55)]
        public DateTime? Datesentreminder { get; set; }
        /// <summary>
        /// Datecompleted stays null until the task reaches a final state.
        /// </summary>
        [DataMember(Order = 56)]
        public DateTime? Datecompleted { get; set; }

        /// <summary>
        /// Members prefixed Workflow_ are copies from the owning workflow and its model, sent so
        /// that task lists need no further lookups. They are not updated when the workflow changes.
        /// </summary>
        [DataMember(Order = 110)]
        public string Workflow_Workflowname { get; set; }
       
        [DataMember(Order = 111)]
        public string Workflow_Workflowdisplayname { get; set; }
       
        [DataMember(Order = 112)]
        public string Workflow_Workflowdescription { get; set; }
       
        [DataMember(Order = 113)]
        public int Workflow_Workflowmodelid { get; set; }
       
        [DataMember(Order = 114)]
        public int Workflow_Workflowmodeltype { get; set; }
       
        [DataMember(Order = 115)]
        public Guid Workflow_Workflowmodelguid { get; set; }
       

        [DataMember(Order = 130)]
        public int Workflow_Firstobjectid { get; set; }
       
        [DataMember(Order = 131)]
        public int Workflow_Firstobjecttypeid { get; set; }
       
        /// <summary>
        /// Workflow_Firstobjectelement may be absent even when Workflow_Firstobjectid is set. Check
        /// it for null before use.
        /// </summary>
        [DataMember(Order = 132)]
        public dtoObjectsBase Workflow_Firstobjectelement { get; set; }

        [DataMember(Order = 133)]
        public DateTime Workflow_Datecreated { get; set; }
       
        [DataMember(Order = 134)]
        public int Workflow_Usercreated { get; set; }
       
        [DataMember(Order = 135)]
        public string Workflow_Createdusername { get; set; }
       
        [DataMember(Order = 136)]
        public DateTime Workflow_Datelastactivity { get; set; }
       
        [DataMember(Order = 137)]
        public int Workflow_Userlastactivity { get; set; }
       
        [DataMember(Order = 138)]
        public string Workflow_Lastactivityusername { get; set; }
    }
}
