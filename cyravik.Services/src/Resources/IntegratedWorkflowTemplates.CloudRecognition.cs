/*
 * Builds, in code, a workflow template of three tasks: a Start task, an automatic task that runs
 * one ScriptAction, and an End task. Control moves from Start to the automatic task and from there
 * to End, each time over a single default transition. The action's configuration holds three
 * script properties, and only ScriptCodeCs is given a value: a C# class implementing
 * IWorkflowAction that reads the active cloud service gateway configuration, starts validation
 * workflows for eligible PDF documents below the workflow's first object, and hands them to the
 * gateway as one transaction. Tasks are linked only by name strings, and property numbering comes
 * from two counters local to the method.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Operations.Configuration;
using cyravik.Contract.WorkflowModel;
using System.Collections.Generic;
using System.Linq;

namespace cyravik.Services.Resources
{
    partial class IntegratedWorkflowTemplates
    {
        /// <summary>
        /// Returns a new WorkflowTemplate on each call; nothing is cached or shared, and pId and i
        /// are locals, so numbering restarts at 1 every time. Transitions point at tasks by their
        /// TaskTemplateName string, so renaming a task means editing every DestinationTask that
        /// names it, keeping the exact spelling, and also the $$ display and description keys built
        /// from the same name.
        /// </summary>
        internal static WorkflowTemplate Get_WF_SYS_CLOUDRECOGNTION_WorkflowTemplate()
        {
            // Source of FieldId values; the post-increment hands out the current value and then
            // adds one, so the three script properties get 1, 2 and 3 in the order their
            // initializers appear, which C# evaluates top to bottom.
            int pId = 1;
            // Source of Position values for the properties that use i++: ScriptFile gets 1 and
            // ScriptCodeCs gets 2, leaving i at 3. ScriptCodePy does not use this counter and sets
            // Position = 2 literally, so inserting a property before it shifts its FieldId but not
            // its Position.
            int i = 1;

            // Built as one object initializer with three tasks; only START and END get a
            // TaskLayout (top 73, left 24 and top 74, left 522). The script in the automatic task
            // reads one page of up to 1000 objects of type DV_CloudRecognitionDocument whose
            // parent is the workflow's first object and whose delete flag is 0. It then keeps
            // those with no transaction key, a zero delete flag and a pdf extension in any letter
            // case. For example, from a.pdf that already has a key, b.PDF and c.tif, only b.PDF
            // goes on to a validation workflow.
            WorkflowTemplate template = new WorkflowTemplate
            {
                TaskTemplates = new List<TaskTemplate>
                {
                    new TaskTemplate
                    {
                        // Entry task: it has no actions, only one default transition, so its one
                        // outgoing path leads to the automatic task. Its name and display name are
                        // plain literals, unlike the $$-prefixed keys used by the automatic task.
                        TaskTemplateName = "START",
                        TaskTemplateDisplayName = "Start",
                        TaskTemplateType = dvTaskTemplateTypes.Start,
                        TaskTransitions = new List<TaskTransitionTemplate>
                        {
                            new TaskTransitionTemplate
                            {
                                // As the sole transition out of START, this is the only path
                                // onward; the DestinationTask string must match the second task's
                                // TaskTemplateName character for character, or it names no task in
                                // this template.
                                IsDefaultTransition = true,
                                DestinationTask = "WF_SYS_CLOUDRECOGNTION_PREPARE_DOCUMENT_RECOGNITION"
                            }
                        },
                        TaskLayout= new TaskLayout
                        {
                            Top = 73 ,
                            Left = 24
                        }
                    },
                    new TaskTemplate
                    {
                        TaskTemplateName = "WF_SYS_CLOUDRECOGNTION_PREPARE_DOCUMENT_RECOGNITION",
                        TaskTemplateDisplayName = "$$WF_SYS_CLOUDRECOGNTION_PREPARE_DOCUMENT_RECOGNITION_DisplayName",
                        TaskTemplateDescription = "$$WF_SYS_CLOUDRECOGNTION_PREPARE_DOCUMENT_RECOGNITION_Description",
                        TaskTemplateType = dvTaskTemplateTypes.Auto,
                        TaskFormType = dvTaskFormTypes.PropertyGrid,
                        TaskActions = new List<TaskActionTemplate>()
                        {
                            new TaskActionTemplate
                            {
                                // The script in ScriptCodeCs runs as this action and keeps to a
                                // fixed order. First it finds the active gateway configuration
                                // whose plugin class is
                                // cyravik.Plugins.CloudServiceGatewayPlugin.Cyravik, and returns
                                // Failure if there is none. Next it resolves the object type
                                // DV_CloudRecognitionDocument and then the validation workflow
                                // model. After that it queries the folder's documents, starts one
                                // validation workflow per document, waits for those workflows,
                                // opens a single transaction, and writes the returned batch key to
                                // each document. The only Failure results come from a missing
                                // gateway configuration or a missing workflow model. An empty
                                // folder, or a folder in which every document is skipped, still
                                // ends in Success.
                                ActionClass = "cyravik.Workflow.ScriptAction",
                                Enabled = true,
                                TaskState = dvTaskState.Active,
                                StartConditionType = dvActionStartConditionType.NoCondition,
                                ActionDescription = "Send to recognition",
                                ActionConfig = new List<dvObjectProperty>
                                {
                                    new dvObjectProperty
                                    {
                                        // ScriptFile is left without a value; the script text is
                                        // held in ScriptCodeCs below. That script parses the
                                        // gateway configuration JSON. When a value named
                                        // CustomValidationWorkflowName is filled, the model is
                                        // looked up by that name among enabled records, and the
                                        // wait task name comes from CustomTechnicalTaskName, or
                                        // from the suffix constant when that is empty. Without a
                                        // custom name, the model is looked up by the fixed GUID
                                        // constant and the wait task is WF_SYS_ followed by that
                                        // suffix. When several models match, the highest
                                        // Workflowmodelversion wins; versions 1, 3 and 2 give 3.
                                        FieldId = pId++,
                                        Position = i++,
                                        FieldName= "ScriptFile",
                                        FieldPrompt= "ScriptFile",
                                        FieldDescription= "Fully qualified name of the IronPython/C# script file ( as seen from server )",
                                        FieldType = "S",
                                        MultiLine = false,
                                        Category = "Script settings"
                                    },
                                    new dvObjectProperty
                                    {
                                        FieldId = pId++,
                                        Position = i++,
                                        FieldName= "ScriptCodeCs",
                                        FieldPrompt= "ScriptCodeCs",
                                        FieldDescription= "C# code to be executed as script (instead of ScriptFile)",
                                        FieldType= "S",
                                        MultiLine = true,
                                        Visible = true,
                                        FieldValueString=
@"using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Configuration;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Contract.Operations.Search;
using cyravik.Contract.Operations.Workflow;
using cyravik.Contract.Operations.WorkflowConfiguration;
using cyravik.Contract.Plugins.CloudServiceGatewayPlugin;
using cyravik.Contract.Plugins.WorkflowActionPlugin;
using cyravik.Contract.WorkflowModel;
using ServiceStack;

namespace cyravik.WorkflowDefinitions {
        public class SendToRecognition : IWorkflowAction {
          #region Configvalues 

      private int _dvDocumentRecognitionObjectTypeId = 0;
      private int _dvValidationWorkflowModelId = 0;
      private const string _dvStandardValidationWorkflowGUID = ""415E389E-B22A-47FD-81B7-7DC0BBF1F791"";
      private const string _dvTechnicalTaskNamePrefix = ""WF_SYS_"";
      private const string _dvCustomTechnicalTaskName = ""CLOUDVALIDATION_WAIT_FOR_EXTERNAL_FEEDBACK"";
      
      #endregion

      #region Private variable declaration and initialisation 
      List<DocumentInformation> _documentTaskIds = new List<DocumentInformation>();
      #endregion

      public WorkflowActionResult RunAction() {
          int cloudServicePluginConfigurationId = 0;
          string technicalTaskName = String.Format( ""{0}{1}"", _dvTechnicalTaskNamePrefix, _dvCustomTechnicalTaskName );
          string customValidationWorkflowModelName = """";

          #region Get customized cloud service gateway plugin configuration

          dtoCloudservicegatewaypluginconfiguration dtoCsgpc = WorkflowActionHost.CloudServiceGateway.GetActiveCloudServiceGatewayPluginConfigurations().Where( x => x.Cloudservicegatewaypluginclass.Equals( ""cyravik.Plugins.CloudServiceGatewayPlugin.Cyravik"" ) && x.Isactive == 1 ).FirstOrDefault();
          if( dtoCsgpc == null ) {
            WorkflowActionHost.Log.ErrorFormat( ""Es konnte keine cyravik Cloud Service Gateway gefunden werden."" );
            return WorkflowActionResult.Failure;
          } else {
            cloudServicePluginConfigurationId = dtoCsgpc.Configurationid;

            string csgpConfig = dtoCsgpc.Configuration;
            //WorkflowActionHost.ServerLog.InfoFormat(""CloudGateWayConfiguration : {0}"", csgpConfig);
            if(!csgpConfig.IsNullOrEmpty() ) {
                List<CloudServiceGatewayPluginConfigurationValue> configValues = csgpConfig.FromJson<CloudServiceGatewayPluginConfig>().Values;
                if(configValues.Count > 0) {
                  #region Customizing of CloudServiceGateWay for individual workflowname and validation task.

                  customValidationWorkflowModelName = configValues.Where( x => x.FieldName.Equals( ""CustomValidationWorkflowName"", StringComparison.InvariantCultureIgnoreCase ) ).FirstOrDefault().FieldValueString;

                  if( customValidationWorkflowModelName.IsNullOrEmpty() ) {
                      technicalTaskName = String.Format( ""{0}{1}"", _dvTechnicalTaskNamePrefix, _dvCustomTechnicalTaskName );
                  } else {
                      string customTechnicalTaskName = configValues.Where( x => x.FieldName.Equals( ""CustomTechnicalTaskName"", StringComparison.InvariantCultureIgnoreCase ) ).FirstOrDefault().FieldValueString;

                      technicalTaskName = !customTechnicalTaskName.IsNullOrEmpty() ? customTechnicalTaskName : _dvCustomTechnicalTaskName;
                  }

                  #endregion
                }
            }
          }

          #endregion

          #region Get object type id for the system recognition object type

          GetObjecttypes gotRequest = new GetObjecttypes() {
            FilterByName = ""DV_CloudRecognitionDocument""
          };
          GetObjecttypesResponse gotResponse = ( GetObjecttypesResponse )WorkflowActionHost.RunApiMethod<GetObjecttypesResponse>( gotRequest );
          dtoObjecttypes objectType = gotResponse.ObjecttypeList[ 0 ];
          _dvDocumentRecognitionObjectTypeId = objectType.Objecttypeid;

          #endregion

          #region Get workflow model (either customized or system default)

          WorkflowAdmin_GetWorkflowModelEntries wmRequest;
          if( customValidationWorkflowModelName.IsNullOrEmpty() ) {
            wmRequest = new WorkflowAdmin_GetWorkflowModelEntries() {
                FilterByWorkflowModelGuid = _dvStandardValidationWorkflowGUID
            };
          } else {
            wmRequest = new WorkflowAdmin_GetWorkflowModelEntries() {
                FilterByWorkflowModelName = customValidationWorkflowModelName,
                EnabledRecordsOnly = true
            };
          }
          WorkflowAdmin_GetWorkflowModelEntriesResponse wmResponse = ( WorkflowAdmin_GetWorkflowModelEntriesResponse )WorkflowActionHost.RunApiMethod<WorkflowAdmin_GetWorkflowModelEntriesResponse>( wmRequest );
          dtoWorkflowmodel workflowModel;
          if( wmResponse.ResultList.Count == 0) {
            string errorMsg = ""Es konnte kein Workflowmodel für den Wert \""{0}\"" gefunden werden."";
            if( customValidationWorkflowModelName.IsNullOrEmpty() ) {
                errorMsg = String.Format( errorMsg, _dvStandardValidationWorkflowGUID );
            } else {
                errorMsg = String.Format( errorMsg, customValidationWorkflowModelName );
            }
            WorkflowActionHost.Log.Error( errorMsg );
            return WorkflowActionResult.Failure;
          } else {
            if( wmResponse.ResultList.Count == 1 ) {
                workflowModel = wmResponse.ResultList[ 0 ];
            } else {
                workflowModel = wmResponse.ResultList.OrderBy( x => x.Workflowmodelversion ).LastOrDefault();
            }
          }
          
          _dvValidationWorkflowModelId = workflowModel.Workflowmodelid;

          #endregion

          int systemReference = WorkflowActionHost.WorkflowInstance.Systemreference;

          #region Get all subelement documents in document recognition folder.

          GetQueryResultSet gqrsRecognitionDocuments = new GetQueryResultSet {
            PageNumber = 0,
            PageSize = 1000,
            QueryDetails = new dtoConstr {
                Constraintname = ""Query for recognition documents without delete flag or transactionkey"",
                Constrainttype = ""Q"",
                Objecttype = _dvDocumentRecognitionObjectTypeId,
                Systemreference = systemReference,
                Constritems = new List<dtoConstritems>() {
                  new dtoConstritems {
                      Andor = 1,
                      /*AND*/
                      Field = (int) dvStandardField.Object_Parentobject,
                      Operator = ""="",
                      Position = 0,
                      Value = WorkflowActionHost.WorkflowObjects[0].ObjectId.ToString()
                  },
                  new dtoConstritems {
                      Andor = 1,
                      /*AND*/
                      Field = (int) dvStandardField.Object_DeleteFlag,
                      Operator = ""="",
                      Position = 1,
                      Value = ""0""
                  }
                }
            }
          };
          GetQueryResultSetResponse gqrsRecognitionDocumentsResponse = ( GetQueryResultSetResponse )WorkflowActionHost.RunApiMethod<GetQueryResultSetResponse>( gqrsRecognitionDocuments );
          List<dtoObjectsBase> queryResult = gqrsRecognitionDocumentsResponse.ResultList.ToList();
          WorkflowActionHost.Log.InfoFormat( ""Belegerkennung: {0} Dokumente gefunden."", queryResult.Count );

          #endregion

          if( queryResult.Count > 0 ) {

            #region check for every document if transactionkey or deleteflag exists for the protocol

            List<dtoObjectsBase> docList = new List<dtoObjectsBase>();
            List<int> documentIds = new List<int>();
            foreach( dtoObjectsBase document in queryResult ) {
                if( !string.IsNullOrEmpty( document.Transactionkey ) ) {
                  WorkflowActionHost.Log.InfoFormat( ""Überspringe Dokument {0} (ID: {1}): Vorgangsnummer ist bereits vorhanden"", document.Name, document.Objectid );
                } else if( document.Deleteflag > 0 ) {
                  WorkflowActionHost.Log.InfoFormat( ""Überspringe Dokument {0} (ID: {1}): Löschmarkierung ist gesetzt"", document.Name, document.Objectid );
                } else if( string.IsNullOrEmpty( document.Fileextension ) || !document.Fileextension.Equals( ""pdf"", StringComparison.OrdinalIgnoreCase ) ) {
                  WorkflowActionHost.Log.InfoFormat( ""Überspringe Dokument {0} (ID: {1}): Kein PDF-Dokument"", document.Name, document.Objectid );
                } else {
                  docList.Add( document );
                  documentIds.Add( document.Objectid );
                }
            }

            #endregion

            #region start workflow for every document (either customized or system default)

            WorkflowActionHost.Log.InfoFormat( ""Sende {0} Dokumente zur Erkennung"", docList.Count );
            List<int> workflowIds = new List<int>();
            if( docList.Count > 0 ) {
                foreach( dtoObjectsBase document in docList ) {
                  #region start document workflow 
                  WorkflowActionHost.Log.InfoFormat( ""Starte Validierungsworkflow \""{0} ({1})\"" für Dokument {2}"", workflowModel.Name, workflowModel.Displayname, document.Objectid );

                  List<WorkflowObject> workflowObjectList = new List<WorkflowObject>() {
                      new WorkflowObject() {
                        ObjectId = document.Objectid
                      }
                  };

                  /*List<dvObjectProperty> validationWorkflowValues = new List<dvObjectProperty>();
                  validationWorkflowValues.Add(new dvObjectProperty{FieldName = ""STARTPARAMETER.DocumentRecognitionData"",FieldType = ""S"",FieldValueString = recognitionResult.RecognitionDataSet});*/
                  StartWorkflow swRequest = new StartWorkflow() {
                      WorkflowModelId = _dvValidationWorkflowModelId,
                      WorkflowObjects = workflowObjectList,
                      /*WorkflowValues = validationWorkflowValues,*/
                      SkipStartingWhenRunningWorkflowExists = true
                  };
                  StartWorkflowResponse swResponse = ( StartWorkflowResponse )WorkflowActionHost.RunApiMethod<StartWorkflowResponse>( swRequest );
                  if (swResponse!=null && swResponse.Workflow!=null && swResponse.Workflow.Workflowid>0){
                  workflowIds.Add( swResponse.Workflow.Workflowid );
                  }else{
                    WorkflowActionHost.Log.WarnFormat( ""Es läuft bereits ein Validierungsworkflow \""{0} ({1})\"" für Dokument {2}"", workflowModel.Name, workflowModel.Displayname, document.Objectid );
                  }
                  #endregion
                }
            }

            #endregion

            #region wait for all workflows to be initialized 
            do {
                Thread.Sleep( 5000 );
                List<int> finishedWorkflowIds = new List<int>();
                foreach( int workflowId in workflowIds ) {
                  GetWorkflows gwRequest = new GetWorkflows {
                      FilterByWorkflowId = workflowId
                  };
                  GetWorkflowsResponse gwResponse = ( GetWorkflowsResponse )WorkflowActionHost.RunApiMethod<GetWorkflowsResponse>( gwRequest );
                  dtoWorkflow documentWorkflow = gwResponse.ResultList.FirstOrDefault();
                  if( !string.IsNullOrEmpty( documentWorkflow.Currenttasktemplate ) ) {
                      if( documentWorkflow.Currenttasktemplate.Equals( technicalTaskName, StringComparison.InvariantCultureIgnoreCase ) ) {
                        finishedWorkflowIds.Add( workflowId );
                        _documentTaskIds.Add( new DocumentInformation() {
                            ObjectId = documentWorkflow.Firstobjectid,
                            WorkflowAutoTaskId = documentWorkflow.Currenttask
                        } );
                      }
                  }
                }
                foreach( int workflowToRemove in finishedWorkflowIds ) {
                  workflowIds.Remove( workflowToRemove );
                }
            } while( workflowIds.Count > 0 );
            #endregion

            #region sent documents to cloud recognition

            WorkflowActionHost.Log.InfoFormat( ""Leite Transaktion für {0} Dokumente ein"", _documentTaskIds.Count );
            if( _documentTaskIds.Count > 0 ) {
                CyravikCloudTransactionInformation transInformation = new CyravikCloudTransactionInformation() {
                  ContainerWorkflowId = WorkflowActionHost.WorkflowInstance.Workflowid,
                  DocumentInformation = _documentTaskIds
                };
                string jsonRequestObject = transInformation.ToJson();
                string batchId = WorkflowActionHost.CloudServiceGateway.InitiateTransaction( cloudServicePluginConfigurationId, jsonRequestObject );
                WorkflowActionHost.WorkflowValues.Add( ""BATCHID"", new dvObjectProperty {
                  FieldId = WorkflowActionHost.WorkflowValues.Count,
                  FieldName = ""BATCHID"",
                  FieldType = ""S"",
                  FieldValueString = batchId
                } );
                foreach( dtoObjectsBase document in docList.Where( d => _documentTaskIds.Any( t => t.ObjectId == d.Objectid ) ) ) {
                  #region save guid to properties 
                  SetObjectProperties sopRequest = new SetObjectProperties() {
                      ObjectPropertyList = new List<dvObjectProperty>() {
                        new dvObjectProperty {
                            FieldId = (int) dvStandardField.Object_ID,
                            FieldType = ""N"",
                            FieldValueNumeric = document.Objectid
                        },
                        new dvObjectProperty {
                            FieldId = (int) dvStandardField.Object_Objecttype,
                            FieldType = ""N"",
                            FieldValueNumeric = document.Objecttype
                        },
                        new dvObjectProperty {
                            FieldId = (int) dvStandardField.Object_Transactionkey,
                            FieldType = ""S"",
                            FieldValueString = batchId.ToString()
                        }
                      }
                  };
                  WorkflowActionHost.RunApiMethod<SetObjectPropertiesResponse>( sopRequest );
                  #endregion
                }
            }

            #endregion
          }
          return WorkflowActionResult.Success;
      }
      public class CyravikCloudTransactionInformation {
          public int ContainerWorkflowId
          {
            get;
            set;
          }
          public List<DocumentInformation> DocumentInformation
          {
            get;
            set;
          }
      }
      public class DocumentInformation {
          public int WorkflowAutoTaskId
          {
            get;
            set;
          }
          public int ObjectId
          {
            get;
            set;
          }
      }
      public IWorkflowActionHost WorkflowActionHost
      {
          get;
          set;
      }
    }
}"
                                    },
                                    new dvObjectProperty
                                    {
                                        FieldId = pId++,
                                        FieldName= "ScriptCodePy",
                                        FieldPrompt= "ScriptCodePy",
                                        FieldDescription= "IronPython code to be executed as script ( instead of ScriptFile)",
                                        FieldType= "S",
                                        MultiLine = true,
                                        Position = 2,
                                        Category = "Script settings",
                                        Visible = true,
                                    }
                                }
                            }
                        },
                        TaskTransitions = new List<TaskTransitionTemplate>
                        {
                            new TaskTransitionTemplate
                            {
                                // This is the only exit from the automatic task. The script
                                // returns only after a loop that sleeps 5000 ms per round and
                                // re-reads each started validation workflow until its
                                // Currenttasktemplate equals the wait task name, ignoring case.
                                // Each such workflow's Firstobjectid and Currenttask are added to
                                // the transaction list. Documents whose StartWorkflow call gave no
                                // workflow id, for example because one was already running, are
                                // not waited for and get no transaction key. The batch key is also
                                // stored as workflow value BATCHID, whose FieldId is the count of
                                // values already present.
                                IsDefaultTransition = true,
                                DestinationTask = "END"
                            }
                        }
                    },
                    new TaskTemplate
                    {
                        TaskTemplateName = "END",
                        TaskTemplateDisplayName = "End",
                        TaskTemplateType = dvTaskTemplateTypes.End,
                        TaskFormType = dvTaskFormTypes.PropertyGrid,
                        TaskLayout= new TaskLayout
                        {
                            Top = 74 ,
                            Left = 522
                        }
                    }
                }
            };

            // Hands the finished template to the caller; the method keeps no reference to it, and
            // every later call builds a separate one.
            return template;

        }
    }
}
