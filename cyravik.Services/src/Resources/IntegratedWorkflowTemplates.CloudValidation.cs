/*
 * Builds in code one workflow template with four tasks (START, a single-user wait task, a
 * single-user check task, and END), linked in that order by default transitions. Both user tasks
 * carry a property-grid form of the same 37 invoice fields, serialized to JSON while the template
 * is built. Their post-state actions rename, file, enrich or discard the workflow object. Two
 * local counters are shared by every form field and by some action settings, so the order in which
 * the initializers run fixes their ids. Three actions carry whole C# scripts as strings that call
 * the host API: filing into year and month folders, reading a follow-up workflow name, and finding
 * or creating a garbage bin folder.
 */
namespace cyravik.Services.Resources {
    using cyravik.Contract.Common;
using cyravik.Contract.WorkflowModel;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Linq;

    internal partial class IntegratedWorkflowTemplates {
        /// <summary>
        /// Returns a new template graph on each call and caches nothing; the counters restart at 1
        /// on every call, so repeated calls yield identical ids. Transitions name their target by
        /// string, and each DestinationTask here equals a TaskTemplateName exactly, so renaming a
        /// task means changing both strings.
        /// </summary>
        internal static WorkflowTemplate Get_WF_SYS_CLOUDVALIDATION_WorkflowTemplate() {
            // Shared id counter for dvObjectProperty records. The form-building lambdas capture
            // this local by reference, so increments made inside them persist after each lambda
            // returns. Traced through the initializers: the wait form takes 1 to 37, the
            // error-name action 38 and 39, and the check form 40 to 76. After that, the folder
            // script takes 77 and 78, the ZUGFeRD action 79 to 82, the follow-up script 83 and 84,
            // and the garbage bin script 85 and 86. Adding or removing any counted record shifts
            // every later id.
            int fieldIdCount = 1;
            // Position counter, advanced in lockstep with fieldIdCount at every use, so each
            // counted record gets equal FieldId and Position values. For example, the wait form's
            // Gross field gets 30 for both. Moving an entry within a form list changes the order
            // in which fields are numbered, and with it their Position.
            int fieldPositionCount = 1;
            // Object initializers run top to bottom, so the order of members decides which counter
            // values land where. The wait task's TaskFormDefinition is evaluated before its
            // TaskActions. The check task's TaskFormDefinition is evaluated after its TaskLayout
            // but before its TaskActions, which is why the check form starts numbering above the
            // wait task's action settings.
            WorkflowTemplate wfT = new WorkflowTemplate() {
                TaskTemplates = new List<TaskTemplate>() {
                    new TaskTemplate()
                    {
                            // Entry task of type Start, with no form fields and no actions; its
                            // single default transition hands control straight to the wait task.
                            TaskTemplateName = "START",
                            TaskTemplateDisplayName = "Start",
                            TaskTemplateType = dvTaskTemplateTypes.Start,
                            TaskFormType = dvTaskFormTypes.PropertyGrid,
                            TaskTransitions = new List<TaskTransitionTemplate>() {
                                new TaskTransitionTemplate() {
                                    // Because the one transition is the default, leaving START
                                    // needs no condition or task result; the destination string
                                    // must equal the wait task's TaskTemplateName.
                                    IsDefaultTransition = true,
                                    DestinationTask = "WF_SYS_CLOUDVALIDATION_WAIT_FOR_EXTERNAL_FEEDBACK"
                                }
                            },
                            TaskLayout = new TaskLayout(){
                                Top = 8,
                                Left = 17
                            }
                    },
                    new TaskTemplate()
                    {
                            TaskTemplateName = "WF_SYS_CLOUDVALIDATION_WAIT_FOR_EXTERNAL_FEEDBACK",
                            TaskTemplateDisplayName = "$$WF_SYS_CLOUDVALIDATION_WAIT_FOR_EXTERNAL_FEEDBACK_DisplayName",
                            TaskTemplateDescription = "$$WF_SYS_CLOUDVALIDATION_WAIT_FOR_EXTERNAL_FEEDBACK_Description",
                            TaskTemplateType = dvTaskTemplateTypes.SingleUser,
                            TaskFormType = dvTaskFormTypes.PropertyGrid,
                            TaskFormDefinition = /* The form definition: a JSON array of a List<dvObjectProperty> with the fields shown in the task mask.
                                                    The local counters 'fieldIdCount' and 'fieldPositionCount' supply the field id and position of each dvObjectProperty record.
                                                 */
                                ( new Func<String>(() => {
                                    // Fields of the wait task's form. Every FieldName carries the
                                    // check task's name as prefix, not the wait task's, so the two
                                    // forms use identical FieldName strings, and the post action
                                    // below tests ErrorMessage under that prefix. No field here is
                                    // Required; in the check form, SupplierName, Invoicenumber,
                                    // DateOfIssue and Taskresult are. Receipt type, payment
                                    // conditions, arithmetical validation and task result set
                                    // LookupValuesOnly true, while the currency and tax rate lists
                                    // set it false. ZugferdData has Visible false, and Label is
                                    // ReadOnly with a preset key as its value.
                                    List<dvObjectProperty> taskForm = new List<dvObjectProperty>() {
                                        new dvObjectProperty {
                                          // Post-increment hands out 1 here and 2 to the next
                                          // field; the last field, ErrorMessage, takes 37 and
                                          // leaves both counters at 38 for the action settings
                                          // that follow. FieldType values in this list are S, D
                                          // (DateOfIssue only) and C (the Net, TaxAmount and Gross
                                          // fields); the TaxRate fields are S with percentage
                                          // strings as lookups.
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierName",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERNAME",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_SUPPLIERDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierAddress",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERADDRESS",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_SUPPLIERDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Supplierzip",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERZIP",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_SUPPLIERDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierCity",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERCITY",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_SUPPLIERDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierCountry",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERCOUNTRY",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_SUPPLIERDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierIban",
                                          FieldPrompt = "IBAN",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_SUPPLIERDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierSwift",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERSWIFT",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_SUPPLIERDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierTaxRegistration",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERTAXREGISTRATION",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_SUPPLIERDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxId",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_TAXID",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_SUPPLIERDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.RecipientName",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_RECIPIENTNAME",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_RECIPIENTDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.RecipientAddress",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_RECIPIENTADDRESS",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_RECIPIENTDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Recipientzip",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_RECIPIENTZIP",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_RECIPIENTDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.RecipientCity",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_RECIPIENTCITY",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_RECIPIENTDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.RecipientCountry",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_RECIPIENTCOUNTRY",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_RECIPIENTDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Receipttype",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_RECEIPTTYPE",
                                          FieldValueString = "$$CloudRecognitionObjecttypedefinition_INVOICE",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Headdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault",
                                          LookupValuesOnly = true,
                                          LookupValues = new string[]
                                                          {
                                                                "$$CloudRecognitionObjecttypedefinition_INVOICE",
                                                                "$$CloudRecognitionObjecttypedefinition_CREDITNOTE",
                                                                "$$CloudRecognitionObjecttypedefinition_PROFORMA",
                                                                "$$CloudRecognitionObjecttypedefinition_CANCELINVOICE",
                                                                "$$CloudRecognitionObjecttypedefinition_WARNINGINVOICE",
                                                                "$$CloudRecognitionObjecttypedefinition_CORRECTION",
                                                                "$$CloudRecognitionObjecttypedefinition_MISCELLANEOUS"
                                                          }
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Invoicenumber",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_INVOICENUMBER",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Headdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.DateOfIssue",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_DATEOFISSUE",
                                          FieldType = "D",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Headdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.PaymentConditions",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_PAYMENTCONDITIONS",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Headdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault",
                                          LookupValuesOnly = true,
                                          LookupValues = new string[]
                                                          {
                                                                "$$CloudRecognitionObjecttypedefinition_DebitAuthorization",
                                                                "$$CloudRecognitionObjecttypedefinition_Transfer",
                                                                "$$CloudRecognitionObjecttypedefinition_PayPal",
                                                                "$$CloudRecognitionObjecttypedefinition_Creditcard",
                                                                "$$CloudRecognitionObjecttypedefinition_Bankcard",
                                                                "$$CloudRecognitionObjecttypedefinition_OtherPayedAlready",
                                                                "$$CloudRecognitionObjecttypedefinition_OtherNotPayed",
                                                                "$$CloudRecognitionObjecttypedefinition_Cash"
                                                          }
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.PaymentTerms",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_PAYMENTTERMS",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Headdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Currency",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_Currency",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Headdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault",
                                          LookupValuesOnly = false,
                                          LookupValues = new string[]
                                                          {
                                                                "EUR",
                                                                "USD",
                                                                "CHF",
                                                                "GBP",
                                                                "DKK",
                                                                "PLN",
                                                                "BGN",
                                                                "MKD"
                                                          }
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Net1",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_NET",
                                          FieldType = "C",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock1",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxRate1",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_TAXRATE",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock1",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault",
                                          LookupValuesOnly = false,
                                          LookupValues = new string[]
                                                          {
                                                                "0%",
                                                                "5%",
                                                                "7%",
                                                                "16%",
                                                                "19%"
                                                          }
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxAmount1",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_TAXAMOUNT",
                                          FieldType = "C",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock1",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Net2",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_NET",
                                          FieldType = "C",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock2",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxRate2",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_TAXRATE",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock2",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault",
                                          LookupValuesOnly = false,
                                          LookupValues = new string[]
                                                          {
                                                                "0%",
                                                                "5%",
                                                                "7%",
                                                                "16%",
                                                                "19%"
                                                          }
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxAmount2",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_TAXAMOUNT",
                                          FieldType = "C",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock2",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Net3",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_NET",
                                          FieldType = "C",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock3",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxRate3",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_TAXRATE",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock3",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault",
                                          LookupValuesOnly = false,
                                          LookupValues = new string[]
                                                          {
                                                                "0%",
                                                                "5%",
                                                                "7%",
                                                                "16%",
                                                                "19%"
                                                          }
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxAmount3",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_TAXAMOUNT",
                                          FieldType = "C",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock3",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Gross",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_GROSS",
                                          FieldType = "C",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Invoicedata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.ArithmeticalValidation",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_ISCORRECT",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueString = "$$CloudRecognitionObjecttypedefinitionPrompt_NOTCONTROLLED",
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Invoicedata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "CloudValcalculatedCorrect",
                                          LookupValuesOnly = true,
                                          LookupValues = new string[] {
                                                                "$$CloudRecognitionObjecttypedefinitionPrompt_NOTCONTROLLED",
                                                                "$$CloudRecognitionObjecttypedefinitionPrompt_ISCORRECTED",
                                                                "$$CloudRecognitionObjecttypedefinitionPrompt_NOTCORRECT"
                                                          }
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Taskresult",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_CHECKEDPARAGRAPH",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Otherdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "CloudValfactualCorrect",
                                          LookupValuesOnly = true,
                                          LookupValues = new string[] {
                                                                "$$CloudRecognitionObjecttypedefinitionPrompt_FACTUALLYCORRECT",
                                                                "$$CloudRecognitionObjecttypedefinitionPrompt_FACTUALLYNOTCORRECT"
                                                          }
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Label",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_LABEL",
                                          FieldValueString = "$$CloudRecognitionObjecttypedefinitionPrompt_LABELWARNING",
                                          FieldType = "S",
                                          MultiLine = true,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Otherdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = true,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Comment",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_COMMENT",
                                          FieldType = "S",
                                          MultiLine = true,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Otherdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.CreditorBankAccounts",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_CREDITORBANKACCOUNTS",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Otherdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.ZugferdData",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_ZUGFERDDATA",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Otherdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = false,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.ErrorMessage",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_ERRORMESSAGE",
                                          FieldType = "S",
                                          MultiLine = true,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Otherdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                    };
                                    // The list is serialized with the ServiceStack ToJson
                                    // extension, and the enclosing Func is invoked at once by the
                                    // trailing parentheses, so TaskFormDefinition receives a JSON
                                    // string, not a delegate. The lambda runs exactly once per
                                    // template build, in the middle of the object initializer,
                                    // which is what lets it advance the shared counters.
                                    return taskForm.ToJson();
                                }))(),
                            TaskAssignedToUsersAndGroups = "@@WORKFLOW.CREATEDUSERID@@",
                            TaskLayout = new TaskLayout() {
                                Top = 34,
                                Left = 259
                            },
                            TemporaryAccessRights = 16578575,
                            LogTaskAssignmentToUsersAndGroups = true,
                            IsAutoTaskWaitForCompleteTask = true,
                            TaskActions = new List<TaskActionTemplate>() {
                                new TaskActionTemplate() {
                                    // First post-state action of the wait task, with a
                                    // StartOnExpression condition. When the ErrorMessage value
                                    // under the check-task prefix is non-empty, the action starts;
                                    // its settings name TaskDisplayName as the target field and a
                                    // $$-prefixed error-case key as the value. If ErrorMessage is
                                    // null or empty, IsNullOrEmpty is true, the negation is false,
                                    // and the action does not start.
                                    ActionClass = "cyravik.Workflow.SetWorkflowValueAction",
                                    Enabled = true,
                                    TaskState = dvTaskState.Post,
                                    StartConditionType = dvActionStartConditionType.StartOnExpression,
                                    StartCondition = "!String.IsNullOrEmpty(@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.ErrorMessage@@)",
                                    ActionConfig = new List<dvObjectProperty>() {
                                        new dvObjectProperty {
                                          // These two settings draw 38 and 39 from the shared
                                          // counters, because the wait form has already consumed 1
                                          // to 37; this is also why the check form begins at 40.
                                          FieldId = fieldIdCount++,
                                          Position = fieldPositionCount++,
                                          FieldName = "FieldName",
                                          FieldType = "S",
                                          FieldValueString = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaskDisplayName"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          Position = fieldPositionCount++,
                                          FieldName = "FieldValue",
                                          FieldType = "S",
                                          FieldValueString = "$$WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION_ErrorCaseName"
                                        }
                                    }
                                },
                                new TaskActionTemplate() {
                                    TaskState = dvTaskState.Post,
                                    Enabled = true,
                                    ActionClass = "cyravik.Workflow.PropertyUpdateAction",
                                    StartConditionType = dvActionStartConditionType.NoCondition,
                                    ActionConfig = new List<dvObjectProperty>() {
                                        new dvObjectProperty()
                                        {
                                            // This action's settings use fixed ids 0 and 1 instead
                                            // of the counters, so they do not move the numbering
                                            // of later records. With NoCondition, it applies the
                                            // attributes string of the second setting to the
                                            // object at index 0 whenever the wait task posts. That
                                            // string is a $$-prefixed key rather than literal
                                            // attribute notation.
                                            FieldId = 0,
                                            FieldName = "ObjectIndex",
                                            FieldPrompt = "ObjectIndex",
                                            FieldDescription = "Index of object in list of workflow objects to be updated by this action. Defaults to 0 (=first object)",
                                            FieldType = "N",
                                            FieldValueNumeric = 0,
                                            Position = 0,
                                            Category = "Object category",
                                            Required = true,
                                            Visible = true
                                        },
                                        new dvObjectProperty()
                                        {
                                            FieldId = 1,
                                            FieldName = "PropertyUpdateAttributesString",
                                            FieldPrompt = "PropertyUpdateAttributesString",
                                            FieldDescription = "Actual attributes that should be applied to the object. Use XML attribute notation here, e.g. obj.Name=\"@@value@@\" (with XML escape syntax)",
                                            FieldType = "S",
                                            Position = 1,
                                            Category = "Object category",
                                            Required = true,
                                            Visible = true,
                                            FieldValueString = "$$WF_SYS_CLOUDVALIDATION_WAIT_FOR_EXTERNAL_FEEDBACK_PreliminaryObjectName"
                                        }
                                    }
                                }
                            },
                            TaskTransitions = new List<TaskTransitionTemplate>() {
                                new TaskTransitionTemplate() {
                                    // The wait task has just this one default transition, so every
                                    // post leads on to the check task whether or not ErrorMessage
                                    // was set. The error case changes only the display-name value
                                    // set above, not the route.
                                    IsDefaultTransition = true,
                                    DestinationTask = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION"
                                }
                            }
                    },
                    new TaskTemplate()
                    {
                            TaskTemplateName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION",
                            TaskTemplateDisplayName = "$$WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION_Displayname",
                            TaskTemplateType = dvTaskTemplateTypes.SingleUser,
                            TaskFormType = dvTaskFormTypes.PropertyGrid,
                            TaskAssignedToUsersAndGroups = "@@WORKFLOW.CREATEDUSERNAME@@",
                            TaskAssignedToRoles = "DV_CLOUD_VALIDATION",
                            TemporaryAccessRights = 16578575,
                            TaskLayout = new TaskLayout() {
                                Top = 180,
                                Left = 203
                            },
                            TaskFormDefinition = /* The form definition: a JSON array of a List<dvObjectProperty> with the fields shown in the task.
                                                    The local counters 'fieldIdCount' and 'fieldPositionCount' supply the field id and position of each dvObjectProperty record.
                                                 */
                                ( new Func<String>(() => {
                                    // Fields of the check task, built like the wait form, with the
                                    // same 37 FieldName strings in the same order. Positions
                                    // therefore match one to one with an offset of 39: for
                                    // example, Gross is 69 here and 30 there. Differences from the
                                    // wait form: four fields are Required, the Net, TaxRate,
                                    // TaxAmount and Gross fields use the CloudValvalidateVAT
                                    // renderer, ErrorMessage is ReadOnly, and the currency prompt
                                    // key differs in letter case.
                                    List<dvObjectProperty> taskForm = new List<dvObjectProperty>() {
                                        new dvObjectProperty {
                                          // Post-increment yields 40 here; the last field,
                                          // ErrorMessage, gets 76, which leaves the counters at 77
                                          // for the first script action's settings.
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierName",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERNAME",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_SUPPLIERDATA",
                                          Required = true,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierAddress",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERADDRESS",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_SUPPLIERDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Supplierzip",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERZIP",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_SUPPLIERDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierCity",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERCITY",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_SUPPLIERDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierCountry",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERCOUNTRY",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_SUPPLIERDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierIban",
                                          FieldPrompt = "IBAN",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_SUPPLIERDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierSwift",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERSWIFT",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_SUPPLIERDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierTaxRegistration",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERTAXREGISTRATION",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_SUPPLIERDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxId",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_TAXID",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_SUPPLIERDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.RecipientName",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_RECIPIENTNAME",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_RECIPIENTDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.RecipientAddress",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_RECIPIENTADDRESS",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_RECIPIENTDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Recipientzip",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_RECIPIENTZIP",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_RECIPIENTDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.RecipientCity",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_RECIPIENTCITY",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_RECIPIENTDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.RecipientCountry",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_RECIPIENTCOUNTRY",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_RECIPIENTDATA",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Receipttype",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_RECEIPTTYPE",
                                          FieldValueString = "$$CloudRecognitionObjecttypedefinition_INVOICE",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Headdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault",
                                          LookupValuesOnly = true,
                                          LookupValues = new string[]
                                                          {
                                                                "$$CloudRecognitionObjecttypedefinition_INVOICE",
                                                                "$$CloudRecognitionObjecttypedefinition_CREDITNOTE",
                                                                "$$CloudRecognitionObjecttypedefinition_PROFORMA",
                                                                "$$CloudRecognitionObjecttypedefinition_CANCELINVOICE",
                                                                "$$CloudRecognitionObjecttypedefinition_WARNINGINVOICE",
                                                                "$$CloudRecognitionObjecttypedefinition_CORRECTION",
                                                                "$$CloudRecognitionObjecttypedefinition_MISCELLANEOUS"
                                                          }
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Invoicenumber",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_INVOICENUMBER",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Headdata",
                                          Required = true,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.DateOfIssue",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_DATEOFISSUE",
                                          FieldType = "D",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Headdata",
                                          Required = true,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.PaymentConditions",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_PAYMENTCONDITIONS",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Headdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault",
                                          LookupValuesOnly = true,
                                          LookupValues = new string[]
                                                          {
                                                                "$$CloudRecognitionObjecttypedefinition_DebitAuthorization",
                                                                "$$CloudRecognitionObjecttypedefinition_Transfer",
                                                                "$$CloudRecognitionObjecttypedefinition_PayPal",
                                                                "$$CloudRecognitionObjecttypedefinition_Creditcard",
                                                                "$$CloudRecognitionObjecttypedefinition_Bankcard",
                                                                "$$CloudRecognitionObjecttypedefinition_OtherPayedAlready",
                                                                "$$CloudRecognitionObjecttypedefinition_OtherNotPayed",
                                                                "$$CloudRecognitionObjecttypedefinition_Cash"
                                                          }
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.PaymentTerms",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_PAYMENTTERMS",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Headdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Currency",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_CURRENCY",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Headdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault",
                                          LookupValuesOnly = false,
                                          LookupValues = new string[]
                                                          {
                                                                "EUR",
                                                                "USD",
                                                                "CHF",
                                                                "GBP",
                                                                "DKK",
                                                                "PLN",
                                                                "BGN",
                                                                "MKD"
                                                          }
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Net1",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_NET",
                                          FieldType = "C",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock1",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "CloudValvalidateVAT"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxRate1",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_TAXRATE",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock1",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "CloudValvalidateVAT",
                                          LookupValuesOnly = false,
                                          LookupValues = new string[]
                                                          {
                                                                "0%",
                                                                "5%",
                                                                "7%",
                                                                "16%",
                                                                "19%"
                                                          }
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxAmount1",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_TAXAMOUNT",
                                          FieldType = "C",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock1",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "CloudValvalidateVAT"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Net2",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_NET",
                                          FieldType = "C",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock2",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "CloudValvalidateVAT"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxRate2",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_TAXRATE",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock2",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "CloudValvalidateVAT",
                                          LookupValuesOnly = false,
                                          LookupValues = new string[]
                                                          {
                                                                "0%",
                                                                "5%",
                                                                "7%",
                                                                "16%",
                                                                "19%"
                                                          }
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxAmount2",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_TAXAMOUNT",
                                          FieldType = "C",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock2",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "CloudValvalidateVAT"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Net3",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_NET",
                                          FieldType = "C",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock3",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "CloudValvalidateVAT"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxRate3",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_TAXRATE",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock3",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "CloudValvalidateVAT",
                                          LookupValuesOnly = false,
                                          LookupValues = new string[]
                                                          {
                                                                "0%",
                                                                "5%",
                                                                "7%",
                                                                "16%",
                                                                "19%"
                                                          }
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxAmount3",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_TAXAMOUNT",
                                          FieldType = "C",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock3",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "CloudValvalidateVAT"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Gross",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_GROSS",
                                          FieldType = "C",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Invoicedata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "CloudValvalidateVAT"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.ArithmeticalValidation",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_ISCORRECT",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueString = "$$CloudRecognitionObjecttypedefinitionPrompt_NOTCONTROLLED",
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Invoicedata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "CloudValcalculatedCorrect",
                                          LookupValuesOnly = true,
                                          LookupValues = new string[] {
                                                                "$$CloudRecognitionObjecttypedefinitionPrompt_NOTCONTROLLED",
                                                                "$$CloudRecognitionObjecttypedefinitionPrompt_ISCORRECTED",
                                                                "$$CloudRecognitionObjecttypedefinitionPrompt_NOTCORRECT"
                                                          }
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Taskresult",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_CHECKEDPARAGRAPH",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Otherdata",
                                          Required = true,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "CloudValfactualCorrect",
                                          LookupValuesOnly = true,
                                          LookupValues = new string[] {
                                                                "$$CloudRecognitionObjecttypedefinitionPrompt_FACTUALLYCORRECT",
                                                                "$$CloudRecognitionObjecttypedefinitionPrompt_FACTUALLYNOTCORRECT"
                                                          }
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Label",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_LABEL",
                                          FieldValueString = "$$CloudRecognitionObjecttypedefinitionPrompt_LABELWARNING",
                                          FieldType = "S",
                                          MultiLine = true,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Otherdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = true,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Comment",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_COMMENT",
                                          FieldType = "S",
                                          MultiLine = true,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Otherdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.CreditorBankAccounts",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_CREDITORBANKACCOUNTS",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Otherdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.ZugferdData",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_ZUGFERDDATA",
                                          FieldType = "S",
                                          MultiLine = false,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Otherdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = false,
                                          Visible = false,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },
                                        new dvObjectProperty {
                                          FieldId = fieldIdCount++,
                                          FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.ErrorMessage",
                                          FieldPrompt = "$$CloudRecognitionObjecttypedefinitionPrompt_ERRORMESSAGE",
                                          FieldType = "S",
                                          MultiLine = true,
                                          FieldValueDateTime = null,
                                          FieldValueNumeric = null,
                                          FieldValueCurrency = null,
                                          Position = fieldPositionCount++,
                                          Category = "$$CloudRecognitionObjecttypedefinitionCATEGORY_Otherdata",
                                          Required = false,
                                          ClearBeforeShow = false,
                                          ReadOnly = true,
                                          Visible = true,
                                          Dirty = false,
                                          CustomRenderer = "colorDefault"
                                        },

                                    };
                                    // Serialized once at build time, like the wait form.
                                    // Taskresult's two lookup keys are the strings that the
                                    // StartCondition of the post actions compare against, so they
                                    // must stay identical for those actions to match a chosen
                                    // result.
                                    return taskForm.ToJson();
                                }
                            ))(),
                            TaskActions = new List<TaskActionTemplate>() {
                                new TaskActionTemplate() {
                                    // Starts on post when the task result equals the
                                    // FACTUALLYCORRECT key and rewrites object 0's attributes from
                                    // the form values, where each @@name@@ token stands for that
                                    // workflow field's value. OBJ.Name joins supplier name, zip,
                                    // city and invoice number: name Acme, zip 12345, city Lakeside
                                    // and invoice R-7 give 'Acme, 12345 Lakeside R-7'. It also
                                    // sets type to DV_CloudValidationDocument and copies the
                                    // supplier, recipient, payment, net, tax and gross fields
                                    // under upper-case attribute names.
                                    TaskState = dvTaskState.Post,
                                    Enabled = true,
                                    ActionClass = "cyravik.Workflow.PropertyUpdateAction",
                                    StartConditionType = dvActionStartConditionType.StartOnTaskResult,
                                    StartCondition = "$$CloudRecognitionObjecttypedefinitionPrompt_FACTUALLYCORRECT",
                                    ActionConfig = new List<dvObjectProperty>() {
                                        new dvObjectProperty()
                                        {
                                            // Fixed ids 0 and 1 again, independent of the
                                            // counters. ObjectIndex 0 selects the first workflow
                                            // object. The attribute string that follows is XML
                                            // attribute notation, so, as the setting's own
                                            // description says, values placed into it need XML
                                            // escaping.
                                            FieldId = 0,
                                            FieldName = "ObjectIndex",
                                            FieldPrompt = "ObjectIndex",
                                            FieldDescription = "Index of object in list of workflow objects to be updated by this action. Defaults to 0 (=first object)",
                                            FieldType = "N",
                                            FieldValueNumeric = 0,
                                            Position = 0,
                                            Category = "Object category",
                                            Required = true,
                                            Visible = true
                                        },
                                        new dvObjectProperty()
                                        {
                                            FieldId = 1,
                                            FieldName = "PropertyUpdateAttributesString",
                                            FieldPrompt = "PropertyUpdateAttributesString",
                                            FieldDescription = "Actual attributes that should be applied to the object. Use XML attribute notation here, e.g. obj.Name=\"@@value@@\" (with XML escape syntax)",
                                            FieldType = "S",
                                            Position = 1,
                                            Category = "Object category",
                                            Required = true,
                                            Visible = true,
                                            FieldValueString = "type=\"DV_CloudValidationDocument\" SUPPLIERIBAN=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierIban@@\" SUPPLIERSWIFT=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierSwift@@\" CREDITORBANKACCOUNTS=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.CreditorBankAccounts@@\" SUPPLIERTAXREGISTRATION=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierTaxRegistration@@\"  OBJ.Name=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierName@@, @@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Supplierzip@@ @@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierCity@@ @@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Invoicenumber@@\" SUPPLIERNAME=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierName@@\" SUPPLIERADDRESS=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierAddress@@\" SUPPLIERZIP=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Supplierzip@@\" SUPPLIERCITY=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierCity@@\" SUPPLIERCOUNTRY=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierCountry@@\" OBJ.VOUCHERTYPE=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Receipttype@@\" OBJ.VOUCHERNUMBER=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Invoicenumber@@\" OBJ.VOUCHERDATE=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.DateOfIssue@@\" PAYMENTTERMS=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.PaymentTerms@@\" PAYMENTCONDITIONS=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.PaymentConditions@@\" TAXID=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxId@@\" CURRENCY=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Currency@@\" NET1=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Net1@@\" TAXRATE1=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxRate1@@\" TAXAMOUNT1=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxAmount1@@\" NET2=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Net2@@\" TAXRATE2=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxRate2@@\" TAXAMOUNT2=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxAmount2@@\" NET3=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Net3@@\" TAXRATE3=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxRate3@@\" TAXAMOUNT3=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxAmount3@@\" GROSS=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Gross@@\" OBJ.TRANSACTIONTYPE=\"$$CloudValidationDocument\" COMMENT=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Comment@@\" RECIPIENTNAME=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.RecipientName@@\" RECIPIENTADDRESS=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.RecipientAddress@@\" RECIPIENTZIP=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Recipientzip@@\" RECIPIENTCITY=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.RecipientCity@@\" RECIPIENTCOUNTRY=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.RecipientCountry@@\" "
                                        }
                                    }
                                },
                                new TaskActionTemplate() {
                                    TaskState = dvTaskState.Post,
                                    Enabled = true,
                                    StartConditionType = dvActionStartConditionType.StartOnTaskResult,
                                    StartCondition = "$$CloudRecognitionObjecttypedefinitionPrompt_FACTUALLYCORRECT",
                                    ActionDescription = "Create folder structure for year and month folder.",
                                    ActionClass = "cyravik.Workflow.ScriptAction",
                                    ActionConfig = new List<dvObjectProperty>() {
                                        new dvObjectProperty {
                                            // Settings of the first FACTUALLYCORRECT script:
                                            // ScriptFile and ScriptCodeCs take 77 and 78 from the
                                            // counters, while ScriptCodePy has a fixed 2. The
                                            // script takes the first object type matching the
                                            // DV_CloudValidation filter, then, as root, the first
                                            // object of that type with a fixed folder name. It
                                            // reads DateOfIssue's FieldValueDateTime; a missing
                                            // date returns Failure. Under the root it finds or
                                            // creates a folder named by the year, and under that
                                            // one a folder named year, dash and two-digit month,
                                            // so month 3 gives 'Y-03'. It then calls SetParent to
                                            // move object 0 there.
                                            FieldId = fieldIdCount++,
                                            Position = fieldPositionCount++,
                                            FieldName = "ScriptFile",
                                            FieldPrompt = "ScriptFile",
                                            FieldDescription = "Fully qualified name of the IronPython/C# script file ( as seen from server )",
                                            FieldType = "S",
                                            MultiLine = false,
                                            Category = "Script settings"
                                        },
                                        new dvObjectProperty {
                                            FieldId = fieldIdCount++,
                                            Position = fieldPositionCount++,
                                            FieldName = "ScriptCodeCs",
                                            FieldPrompt = "ScriptCodeCs",
                                            FieldDescription = "C# code to be executed as script (instead of ScriptFile)",
                                            FieldType = "S",
                                            MultiLine = true,
                                            Visible = true,
                                            FieldValueString = @"using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Browsing;
using cyravik.Contract.Operations.Configuration;
using cyravik.Contract.Operations.Documents;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Contract.Operations.Search;
using cyravik.Contract.Operations.Workflow;
using cyravik.Contract.Plugins.WorkflowActionPlugin;
using cyravik.Contract.WorkflowModel;
using Newtonsoft.Json;
using ServiceStack;

namespace cyravik.WorkflowDefinitions {
    public class MoveToFolderStructure : IWorkflowAction {

        #region Konstanten

        int rootFolderObjectType = 16;
        int rootFolderId = 0; /*Alternative Name, dann Suche aktivieren mit Namefield*/
        int yearAndMonthFolderObjectType = 0;

        #endregion

        public WorkflowActionResult RunAction() {
            var wfh = WorkflowActionHost;
            DateTime? voucherdate = null;
            int voucherDateYear = 0;
            int voucherDateMonth = 0;
            int yearFolderObjectId = 0;
            int monthFolderObjectId = 0;



            try {

                GetObjecttypes gotRequest = new GetObjecttypes() {
                    FilterByName = ""DV_CloudValidation""
                };
                GetObjecttypesResponse gotResponse = (GetObjecttypesResponse)WorkflowActionHost.RunApiMethod<GetObjecttypesResponse>( gotRequest );
                dtoObjecttypes objectType = gotResponse.ObjecttypeList[ 0 ];
                yearAndMonthFolderObjectType = objectType.Objecttypeid;

                GetQueryResultSet req = new GetQueryResultSet {
                    PageNumber = 0,
                    PageSize = 25,
                    QueryDetails = new dtoConstr {
                        Constraintname = ""Query for root folder"",
                        Constrainttype = ""Q"",
                        Objecttype = yearAndMonthFolderObjectType,
                        Systemreference = 1,
                        Constritems = new List<dtoConstritems>() {
                            new dtoConstritems {
                                Andor = 1,
                                Field = (int)dvStandardField.Object_Name,
                                Operator = ""="",
                                Position = 0,
                                Value = ""Eingangsrechnungen""
                            }
                        }
                    }
                };
                GetQueryResultSetResponse resp = (GetQueryResultSetResponse)WorkflowActionHost.RunApiMethod<GetQueryResultSetResponse>( req );
                IList<dtoObjectsBase> queryResult = resp.ResultList;
                rootFolderId = queryResult[0].Objectid;

                dtoTask task = wfh.TaskInstance;

                #region Hole Voucherdate aus Workflowobjekt

                try {
                    /*Hole voucherDate aus Objekt*/
                    if(WorkflowActionHost.WorkflowValues.ContainsKey(""WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.DateOfIssue"")) {
                        dvObjectProperty voucherdateProperty = WorkflowActionHost.WorkflowValues[""WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.DateOfIssue""];
                        if(voucherdateProperty != null) {
                            voucherdate = voucherdateProperty.FieldValueDateTime;
                        }
                    } else {
                        WorkflowActionHost.Log.Error(""WorkflowValues doesnt contain WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.DateOfIssue"");
                    }

                    if(!voucherdate.HasValue) {
                        throw new InvalidDataException();
                    } else {
                        voucherDateMonth = voucherdate.Value.Month;
                        voucherDateYear = voucherdate.Value.Year;
                        wfh.ServerLog.InfoFormat(""Es wurde das Datum mit dem Jahr {0} und Monat {1} gefunden."",voucherDateYear, voucherDateMonth);
                    }
                } catch(Exception ex) {
                    wfh.Log.ErrorFormat(""Es ist ein Fehler aufgetreten. Bitte informieren Sie ggf. einen Workflow-Administrator."");
                    wfh.ServerLog.ErrorFormat(""Ein Fehler für Object ID {0} ist aufgetreten. Datum: {1}, Exception: {2}"", wfh.WorkflowObjects[0].ObjectId, voucherdate.Value, ex);
                    return WorkflowActionResult.Failure;
                }

                #endregion

                #region Suche nach RootFolder
                /*
                GetQueryResultSet req = new GetQueryResultSet {
                    PageNumber = 0,
                    PageSize = 25,
                    QueryDetails = new dtoConstr {
                        Constraintname = ""Query for root folder"",
                        Constrainttype = ""Q"",
                        Objecttype = rootFolderObjectType,
                        Systemreference = 1,
                        Constritems = new List<dtoConstritems>() {
                            new dtoConstritems {
                                Andor = 1,
                                Field = (int)dvStandardField.Object_ID,
                                Operator = ""="",
                                Position = 0,
                                Value = rootFolderId.ToString()
                            }
                        }
                    }
                };
                GetQueryResultSetResponse resp = (GetQueryResultSetResponse)WorkflowActionHost.RunApiMethod<GetQueryResultSetResponse>( req );

                IList<dtoObjectsBase> queryResult = resp.ResultList;
                if(queryResult.Count == 1) {
                    dtoObjectsBase rootFolderObject = queryResult.FirstOrDefault<dtoObjectsBase>();
                    rootFolderId = rootFolderObject.Objectid;
                    wfh.ServerLog.InfoFormat(""Der Ordner '{0}' (ID: {1}) wurde gefunden"", rootFolderObject.Name, rootFolderObject.Objectid);
                } else {
                    wfh.Log.ErrorFormat( ""Es wurde mehr als ein Ordner gefunden. Ordneranzahl: {0}"", queryResult.Count);
                    wfh.ServerLog.ErrorFormat( ""Es wurde mehr als ein Ordner gefunden. Ordneranzahl: {0}"", queryResult.Count);
                    throw new InvalidDataException();
                }
                */
                #endregion

                #region Suche nach Jahresordner unterhalb des Rootordners
                if(rootFolderId > 0) {
                    req = new GetQueryResultSet {
                        PageNumber = 0,
                        PageSize = 25,
                        QueryDetails = new dtoConstr {
                            Constraintname = ""Query for yearFolder below root folder"",
                            Constrainttype = ""Q"",
                            Objecttype = yearAndMonthFolderObjectType,
                            Systemreference = 1,
                            Constritems = new List<dtoConstritems>() {
                                new dtoConstritems {
                                    Andor = 1,
                                    Field = (int)dvStandardField.Object_SubElementOf, /*OBJ_Parentobject ;  obj.SubElementOf [int] searched elements are sub items of this object (id)*/
                                    Operator = ""="",
                                    Position = 0,
                                    Value = rootFolderId.ToString()
                                },
                                new dtoConstritems {
                                    Andor = 1,
                                    Field = (int)dvStandardField.Object_Name,
                                    Operator = ""="",
                                    Position = 1,
                                    Value = voucherDateYear.ToString()
                                }
                            }
                        }
                    };
                    resp = (GetQueryResultSetResponse)WorkflowActionHost.RunApiMethod<GetQueryResultSetResponse>( req );
                    queryResult = resp.ResultList;
                    dtoObjectsBase searchedYearFolder = null;
                    foreach(dtoObjectsBase folder in queryResult) {
                        if( folder.Name.Equals( voucherDateYear.ToString()) ) {
                            searchedYearFolder = folder;
                        }
                    }

                    if(searchedYearFolder != null) {
                        dtoObjectsBase yearFolderObject = searchedYearFolder;
                        yearFolderObjectId = yearFolderObject.Objectid;
                        wfh.ServerLog.InfoFormat(""Der Jahresordner '{0}' (ID: {1}) wurde gefunden"", yearFolderObject.Name, yearFolderObject.Objectid);
                    }

                    if(searchedYearFolder == null) {
                        /*Jahresordner anlegen*/
                        SetObjectProperties sopYearFolder = new SetObjectProperties {
                            ObjectPropertyList = new List<dvObjectProperty>() {
                                new dvObjectProperty {
                                    FieldId = (int)dvStandardField.Object_Name,
                                    FieldType =""S"",
                                    FieldValueString = voucherDateYear.ToString()
                                },
                                new dvObjectProperty {
                                    FieldId = (int)dvStandardField.Object_Objecttype,
                                    FieldType = ""N"",
                                    FieldValueNumeric = yearAndMonthFolderObjectType,
                                },
                                new dvObjectProperty {
                                    FieldId = (int)dvStandardField.Object_Parentobject,
                                    FieldType = ""N"",
                                    FieldValueNumeric = rootFolderId
                                }
                            }
                        };
                        SetObjectPropertiesResponse sopResponseYearFolder = (SetObjectPropertiesResponse)WorkflowActionHost.RunApiMethod<SetObjectPropertiesResponse>( sopYearFolder );
                        yearFolderObjectId = (int)sopResponseYearFolder.ObjectPropertyList.Where( x => x.FieldId == (int)dvStandardField.Object_ID).FirstOrDefault().FieldValueNumeric;
                    }

                    if(yearFolderObjectId > 0) {
                        req = new GetQueryResultSet {
                            PageNumber = 0,
                            PageSize = 25,
                            QueryDetails = new dtoConstr {
                                Constraintname = ""Query for monthFolder below year folder"",
                                Constrainttype = ""Q"",
                                Objecttype = yearAndMonthFolderObjectType,
                                Systemreference = 1,
                                Constritems = new List<dtoConstritems>() {
                                new dtoConstritems {
                                    Andor = 1,
                                    Field = (int)dvStandardField.Object_SubElementOf, /*OBJ_Parentobject ;  obj.SubElementOf [int] searched elements are sub items of this object (id)*/
                                    Operator = ""="",
                                    Position = 0,
                                    Value = yearFolderObjectId.ToString()
                                },
                                new dtoConstritems {
                                    Andor = 1,
                                    Field = (int)dvStandardField.Object_Name,
                                    Operator = ""="",
                                    Position = 1,
                                    Value = String.Format(""{0}-{1}"", voucherDateYear.ToString(), voucherDateMonth.ToString(""00""))
                                }
                            }
                            }
                        };
                        resp = (GetQueryResultSetResponse)WorkflowActionHost.RunApiMethod<GetQueryResultSetResponse>( req );

                        queryResult = resp.ResultList;
                        dtoObjectsBase searchedMonthFolder = null;
                        foreach(dtoObjectsBase folder in queryResult) {
                            if(folder.Name.Equals(String.Format(""{0}-{1}"", voucherDateYear.ToString(), voucherDateMonth.ToString(""00"")))) {
                                searchedMonthFolder = folder;
                            }
                        }
                        if(searchedMonthFolder != null) {
                            dtoObjectsBase monthFolderObject = searchedMonthFolder;
                            monthFolderObjectId = monthFolderObject.Objectid;
                            wfh.ServerLog.InfoFormat(""Der Monatsordner '{0}' (ID: {1}) wurde gefunden"", monthFolderObject.Name, monthFolderObject.Objectid);
                        }

                        if(searchedMonthFolder == null) {
                            /*Monatsordner anlegen*/
                            SetObjectProperties sopMonthFolder = new SetObjectProperties {
                                ObjectPropertyList = new List<dvObjectProperty>() {
                                    new dvObjectProperty {
                                        FieldId = (int)dvStandardField.Object_Name,
                                        FieldType =""S"",
                                        FieldValueString = String.Format(""{0}-{1}"", voucherDateYear.ToString(), voucherDateMonth.ToString(""00""))
                                    },
                                    new dvObjectProperty {
                                        FieldId = (int)dvStandardField.Object_Objecttype,
                                        FieldType = ""N"",
                                        FieldValueNumeric = yearAndMonthFolderObjectType,
                                    },
                                    new dvObjectProperty {
                                        FieldId = (int)dvStandardField.Object_Parentobject,
                                        FieldType = ""N"",
                                        FieldValueNumeric = yearFolderObjectId
                                    }
                                }
                            };
                            SetObjectPropertiesResponse sopResponseMonthFolder = (SetObjectPropertiesResponse)WorkflowActionHost.RunApiMethod<SetObjectPropertiesResponse>( sopMonthFolder );
                            monthFolderObjectId = (int)sopResponseMonthFolder.ObjectPropertyList.Where( x => x.FieldId == (int)dvStandardField.Object_ID).FirstOrDefault().FieldValueNumeric;
                        }

                        #region Umgängen des Workflowobjektes

                        SetParent setParentRequest = new SetParent {
                            NewParentObject = monthFolderObjectId,
                            ObjectIds = new List<int> { wfh.WorkflowObjects[ 0 ].ObjectId }
                        };
                        SetParentResponse spResponse = ( SetParentResponse )WorkflowActionHost.RunApiMethod<SetParentResponse>( setParentRequest );
                        wfh.Log.InfoFormat(""Der Beleg mit dem Datum {0} wurde in den Monatsordner (cyravik-ID: {1}) im Jahresordner (cyravik-ID: {2}) verschoben"", voucherdate.Value, monthFolderObjectId, yearFolderObjectId);

                        #endregion
                    } else {
                        wfh.Log.ErrorFormat(""Es wurde kein Jahresordner für die Suchkriterien gefunden."");
                        wfh.ServerLog.ErrorFormat(""Es wurde keine Jahresordner für die Suchkriterien gefunden."");
                        throw new InvalidDataException();
                    }

                } else {
                    wfh.Log.ErrorFormat(""Es wurde kein Ordner für die Suchkriterien gefunden."");
                    wfh.ServerLog.ErrorFormat(""Es wurde kein Ordner für die Suchkriterien gefunden."");
                    throw new InvalidDataException();
                }
                #endregion

                return WorkflowActionResult.Success;
            } catch {
                // Exception hier prüfen etc.
                return WorkflowActionResult.Failure;
            }
        }

        public IWorkflowActionHost WorkflowActionHost { get; set; }

        private dvObjectProperty getTaskProperty( dtoTask paTask, string paPropertyName ) {
            IList<dvObjectProperty> taskProperties = paTask.Taskformdefinition.FromJson<IList<dvObjectProperty>>();
            dvObjectProperty property = taskProperties.Where( p => p.FieldName.Equals( paPropertyName )).FirstOrDefault();
            if(property != null) {
                return property;
            } else {
                WorkflowActionHost.Log.ErrorFormat(""Es wurden kein Feld mit dem Feldnamen '{0}' in der Aufgabe '{1}' gefunden. Informieren Sie ggf. einen Workflow-Administrator."", paPropertyName, paTask.Taskdisplayname);
                WorkflowActionHost.ServerLog.ErrorFormat(""Ein Fehler für Object ID {0} ist aufgetreten. Es wurden kein Feld mit dem Feldnamen '{1}' in der Aufgabe '{2}' gefunden."", WorkflowActionHost.WorkflowObjects[0].ObjectId, paPropertyName, paTask.Taskdisplayname);
                return null;
            }
        }

    }
}

"
                                        },
                                        new dvObjectProperty {
                                            FieldId = 2,
                                            Position = 2,
                                            FieldName = "ScriptCodePy",
                                            FieldPrompt = "ScriptCodePy",
                                            FieldDescription = "IronPython code to be executed as script ( instead of ScriptFile)",
                                            FieldType = "S",
                                            MultiLine = true,
                                            Category = "Script settings",
                                            Visible = true
                                        }
                                    }
                                },
                                new TaskActionTemplate(){
                                     ActionClass = "cyravik.Workflow.AppendZUGFeRDAction",
                                     Enabled = true,
                                     TaskState = dvTaskState.Post,
                                     ActionDescription = "",
                                     StartConditionType = dvActionStartConditionType.StartOnTaskResult,
                                     StartCondition = "$$CloudRecognitionObjecttypedefinitionPrompt_FACTUALLYCORRECT",
                                     ActionConfig = new List<dvObjectProperty>() {
                                        new dvObjectProperty {
                                            // Settings of AppendZUGFeRDAction, which starts on the
                                            // FACTUALLYCORRECT result; they take ids 79 to 82 from
                                            // the counters. Both boolean flags are true, and
                                            // ObjectID is the token for the current object's id.
                                            // The data comes from the ZugferdData workflow value,
                                            // which both forms hide with Visible false, so it is
                                            // not shown in the grid.
                                            FieldId = fieldIdCount++,
                                            Position = fieldPositionCount++,
                                            Category = "Action configuration",
                                            FieldName = "Use workflow object",
                                            FieldType = "B",
                                            FieldDescription = "If true, the workflow object will be used for the ZUGFeRD attachement.\"",
                                            Required = true,
                                            FieldValueBool = true
                                        },
                                        new dvObjectProperty {
                                            FieldId = fieldIdCount++,
                                            Position = fieldPositionCount++,
                                            Category = "Action configuration",
                                            FieldName = "Validate ZUGFeRD",
                                            FieldType = "B",
                                            FieldDescription = "If true, the ZUGFeRD data will be validated.\"",
                                            Required = true,
                                            FieldValueBool = true
                                        },
                                        new dvObjectProperty {
                                            FieldId = fieldIdCount++,
                                            Position = fieldPositionCount++,
                                            FieldName = "ObjectID",
                                            FieldPrompt = "Cyravik Object-ID",
                                            FieldDescription = "The object ID of the element where the ZUGFeRD data will be attached to (always on the latest version). If this is left empty the first WorkflowObject-ID will be used.",
                                            FieldType = "S",
                                            Category = "Action configuration",
                                            FieldValueString = "@@OBJECT.OBJ.OBJECTID@@"
                                        },
                                        new dvObjectProperty {
                                            FieldId = fieldIdCount++,
                                            Position = fieldPositionCount++,
                                            FieldName = "ZUGFeRD_Data",
                                            FieldPrompt = "ZUGFeRD Data",
                                            FieldDescription = "Appends ZUGFeRD Data on a PDF file for the passed object ID.",
                                            FieldType = "S",
                                            MultiLine =true,
                                            Visible = true,
                                            FieldValueString = "@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.ZugferdData@@"

                                        }
                                     }
                                },
                                /* InitializeFollowUpWorkflowName - Start */
                                new TaskActionTemplate() {
                                    TaskState = dvTaskState.Post,
                                    Enabled = true,
                                    ActionDescription = "Creates a workflow value for the FollowupWorkflowName extracted from the current cloudservicegatewayplugin.",
                                    StartConditionType = dvActionStartConditionType.StartOnTaskResult,
                                    StartCondition = "$$CloudRecognitionObjecttypedefinitionPrompt_FACTUALLYCORRECT",
                                    ActionClass = "cyravik.Workflow.ScriptAction",
                                    ActionConfig = new List<dvObjectProperty>() {
                                        new dvObjectProperty {
                                            // ScriptFile and ScriptCodeCs take 83 and 84 from the
                                            // counters. The script selects the active gateway
                                            // plugin configuration (Isactive 1) whose class string
                                            // matches, and reads its FollowupWorkflowName value
                                            // with a case-insensitive name match. It adds that
                                            // name as the FollowUpWorkflowname value under the
                                            // check-task prefix, with FieldId set to the current
                                            // count of workflow values. With no matching
                                            // configuration the name stays an empty string, which
                                            // makes the next action's expression false; the
                                            // script's single return is Success.
                                            FieldId = fieldIdCount++,
                                            Position = fieldPositionCount++,
                                            FieldName = "ScriptFile",
                                            FieldPrompt = "ScriptFile",
                                            FieldDescription = "Fully qualified name of the IronPython/C# script file ( as seen from server )",
                                            FieldType = "S",
                                            MultiLine = false,
                                            Category = "Script settings"
                                        },
                                        new dvObjectProperty {
                                            FieldId = fieldIdCount++,
                                            Position = fieldPositionCount++,
                                            FieldName = "ScriptCodeCs",
                                            FieldPrompt = "ScriptCodeCs",
                                            FieldDescription = "C# code to be executed as script (instead of ScriptFile)",
                                            FieldType = "S",
                                            MultiLine = true,
                                            Visible = true,
                                            FieldValueString = @"using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Plugins.CloudServiceGatewayPlugin;
using cyravik.Contract.Plugins.WorkflowActionPlugin;
using ServiceStack;

namespace cyravik.WorkflowDefinitions {
    public class InitializeFollowUpWorkflow : IWorkflowAction {

        #region Private variable declaration and initialisation

        string _followupWorkflowName = """";

        #endregion


        public WorkflowActionResult RunAction() {
            int systemReference = WorkflowActionHost.WorkflowInstance.Systemreference;

            #region Get FollowUp-Workflowname from Gateway-Configuration
            dtoCloudservicegatewaypluginconfiguration config = WorkflowActionHost.CloudServiceGateway.GetActiveCloudServiceGatewayPluginConfigurations().Where(x => x.Cloudservicegatewaypluginclass.Equals( ""cyravik.Plugins.CloudServiceGatewayPlugin.Cyravik"") && x.Isactive == 1).FirstOrDefault();
            if (config != null)
            {
                List<CloudServiceGatewayPluginConfigurationValue> configValues = config.Configuration.FromJson<CloudServiceGatewayPluginConfig>().Values;
                _followupWorkflowName = configValues.Where(x => x.FieldName.Equals(""FollowupWorkflowName"", StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault().FieldValueString;
            }
            #endregion

            #region Add FollowUp-Workflowname into the current WorkflowValues

            string followupWorkflowFieldName = ""WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.FollowUpWorkflowname"";
            WorkflowActionHost.WorkflowValues.Add(followupWorkflowFieldName, new dvObjectProperty
            {
                FieldId = WorkflowActionHost.WorkflowValues.Count(),
                FieldName = followupWorkflowFieldName,
                FieldType = ""S"",
                FieldValueString = _followupWorkflowName
            });

            #endregion

            return WorkflowActionResult.Success;
        }

        public IWorkflowActionHost WorkflowActionHost { get; set; }

    }
}"
                                        },
                                        new dvObjectProperty {
                                            FieldId = 2,
                                            Position = 2,
                                            FieldName = "ScriptCodePy",
                                            FieldPrompt = "ScriptCodePy",
                                            FieldDescription = "IronPython code to be executed as script ( instead of ScriptFile)",
                                            FieldType = "S",
                                            MultiLine = true,
                                            Category = "Script settings",
                                            Visible = true
                                        }
                                    }
                                },
                                new TaskActionTemplate(){
                                    TaskState = dvTaskState.Post,
                                    Enabled = true,
                                    ActionClass = "cyravik.Workflow.StartWorkflowAction",
                                    StartConditionType = dvActionStartConditionType.StartOnExpression,
                                    StartCondition = "!String.IsNullOrEmpty(@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.FollowUpWorkflowname@@) and @@TASK.Taskresult@@.Equals('$$CloudRecognitionObjecttypedefinitionPrompt_FACTUALLYCORRECT')",
                                    ActionConfig = new List<dvObjectProperty>() {
                                        new dvObjectProperty {
                                                // Starts the workflow named by the
                                                // FollowUpWorkflowname value, which the preceding
                                                // script writes; the expression also requires the
                                                // FACTUALLYCORRECT task result. WorkflowValues is an
                                                // empty verbatim string, so no start parameters are
                                                // passed. SkipStartingWhenRunningWorkflowExists is
                                                // false, so, per its description, the follow-up
                                                // starts even if one of that type already runs on
                                                // the object. The ids 0 to 2 are fixed.
                                                FieldId = 0,
                                                FieldName = "WorkflowName",
                                                FieldPrompt = "WorkflowName",
                                                FieldDescription = "Name of the new workflow to start",
                                                FieldType = "S",
                                                Position = 0,
                                                Category = "Workflow",
                                                Required = true,
                                                Visible = true,
                                                FieldValueString = "@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.FollowUpWorkflowname@@"
                                            },
                                            new dvObjectProperty {
                                                FieldId = 1,
                                                FieldName = "WorkflowValues",
                                                FieldPrompt = "WorkflowValues",
                                                FieldDescription = "Optional list of workflow values as startup parameters. May be required by the selected workflow template. Format is Field1=Value1;Field2=Value2 etc or Field1:Value1,Field2=Value2, etc",
                                                FieldType = "S",
                                                Position = 1,
                                                MultiLine = true,
                                                Category = "Workflow",
                                                Required = false,
                                                Visible = true,
                                                FieldValueString = @""
                                            },
                                            new dvObjectProperty {
                                                FieldId = 2,
                                                FieldName = "SkipStartingWhenRunningWorkflowExists",
                                                FieldPrompt = "SkipStartingWhenRunningWorkflowExists",
                                                FieldDescription = "If true, no workflow will be started if a workflow of this type is already running on the given object. Defaults to false.",
                                                FieldType = "B",
                                                Position = 2,
                                                Category = "Workflow",
                                                Required = false,
                                                Visible = true,
                                                FieldValueString = @"",
                                                FieldValueBool = false
                                            }
                                    }
                                },
                                new TaskActionTemplate() {
                                    TaskState = dvTaskState.Post,
                                    Enabled = true,
                                    ActionDescription = "Moves the object to the garbage bin folder.",
                                    StartConditionType = dvActionStartConditionType.StartOnTaskResult,
                                    StartCondition = "$$CloudRecognitionObjecttypedefinitionPrompt_FACTUALLYNOTCORRECT",
                                    ActionClass = "cyravik.Workflow.ScriptAction",
                                    ActionConfig = new List<dvObjectProperty>() {
                                        new dvObjectProperty {
                                            // Runs on the FACTUALLYNOTCORRECT result; ScriptFile
                                            // and ScriptCodeCs take 85 and 86. The script finds
                                            // the DV_CloudRecognition object type by exact name,
                                            // then a folder of that type whose name matches a $$
                                            // key without regard to case, then a garbage bin
                                            // subfolder below it, which it creates with
                                            // SetObjectProperties if none is found. A positive bin
                                            // id is stored in the GARBAGE_BIN_ID workflow value,
                                            // updated in place when the key exists. A missing type
                                            // or folder yields Failure, and exceptions are logged
                                            // and also yield Failure.
                                            FieldId = fieldIdCount++,
                                            Position = fieldPositionCount++,
                                            FieldName = "ScriptFile",
                                            FieldPrompt = "ScriptFile",
                                            FieldDescription = "Fully qualified name of the IronPython/C# script file ( as seen from server )",
                                            FieldType = "S",
                                            MultiLine = false,
                                            Category = "Script settings"
                                        },
                                        new dvObjectProperty {
                                            FieldId = fieldIdCount++,
                                            Position = fieldPositionCount++,
                                            FieldName = "ScriptCodeCs",
                                            FieldPrompt = "ScriptCodeCs",
                                            FieldDescription = "C# code to be executed as script (instead of ScriptFile)",
                                            FieldType = "S",
                                            MultiLine = true,
                                            Visible = true,
                                            FieldValueString = @"using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Configuration;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Contract.Operations.Search;
using cyravik.Contract.Plugins.WorkflowActionPlugin;

namespace cyravik.WorkflowDefinitions
{
    public class MoveToGarbageBin : IWorkflowAction
    {

        #region Konstanten für Übersetzung

        private string _cloudRecognitionFolderName = ""$$WF_SYS_CLOUDRECOGNITION_Displayname"";
        private string _cloudRecognitionLogName = ""$$CloudRecognition_MoveToGarbageBin_CloudRecognitionLogName"";
        
        
        private string _garbageBinFolderName = ""$$CloudRecognition_MoveToGarbageBin_GarbageBinFolderName"";
        private string _garbageBinLogName = ""$$CloudRecognition_MoveToGarbageBin_GarbageBinLogName"";
        private string _createGarbageBinLogMessage = ""$$CloudRecognition_MoveToGarbageBin_CreateGarbageBinLogMessage"";
        private string _successfullyCreatedGarbageBinLogMessage = ""$$CloudRecognition_MoveToGarbageBin_SuccessfullyCreatedGarbageBinLogMessage"";
        private string _successfullyFoundGarbageBinLogMessage = ""$$CloudRecognition_MoveToGarbageBin_SuccessfullyFoundGarbageBinLogMessage"";

        private string _foundCloudRecognitionObjecttypeLogMessage = ""$$CloudRecognition_MoveToGarbageBin_FoundCloudRecognitionObjecttypeLogMessage"";
        private string _couldNotFoundCloudRecognitionObjecttypeLogMessage = ""$$CloudRecognition_MoveToGarbageBin_CouldNotFoundCloudRecognitionObjecttypeLogMessage"";
        private string _foundFolderLogMessage = ""$$CloudRecognition_MoveToGarbageBin_FoundFolderLogMessage"";
        private string _couldNotFoundFolderLogMessage = ""$$CloudRecognition_MoveToGarbageBin_CouldNotFoundFolderLogMessage"";
        private string _generalServerErrorLog = ""$$CloudRecognition_MoveToGarbageBin_GeneralServerErrorLog"";
        private string _generalErrorLog = ""$$CloudRecognition_MoveToGarbageBin_GeneralErrorLog"";

        #endregion

        #region Private Variablen

        private dtoObjectsBase _cloudRecognitionFolder = null;
        private dtoObjectsBase _garbageBinFolder = null;
        private int _garbageBinFolderId = 0;

        #endregion

        public WorkflowActionResult RunAction()
        {
            WorkflowActionResult workflowActionResult = WorkflowActionResult.Success;
            try {
                #region Hole CloudValidationObjectType-ID für bestehendes System

                string cloudRecognitionObjectTypeName = ""DV_CloudRecognition"";

                GetObjecttypes gotRequest = new GetObjecttypes() {
                    FilterByName = cloudRecognitionObjectTypeName
                };
                GetObjecttypesResponse gotResponse = (GetObjecttypesResponse)WorkflowActionHost.RunApiMethod<GetObjecttypesResponse>( gotRequest );
                dtoObjecttypes cloudRecognitionObjectType = gotResponse.ObjecttypeList.Where( x => x.Name.Equals( cloudRecognitionObjectTypeName ) ).FirstOrDefault();

                #endregion

                #region Hole Belegerkennungsordner als Root

                if(cloudRecognitionObjectType != null) {
                    WorkflowActionHost.ServerLog.InfoFormat(_foundCloudRecognitionObjecttypeLogMessage, cloudRecognitionObjectType.Name, cloudRecognitionObjectType.Objecttypeid);
                    GetQueryResultSet gqrsRequest = new GetQueryResultSet {
                        PageNumber = 0,
                        PageSize = 25,
                        QueryDetails = new dtoConstr {
                            Constraintname = ""Query for cloud recognition folder below root folder"",
                            Constrainttype = ""Q"",
                            Objecttype = cloudRecognitionObjectType.Objecttypeid,
                            Systemreference = WorkflowActionHost.WorkflowInstance.Systemreference,
                            Constritems = new List<dtoConstritems>() {
                                new dtoConstritems {
                                    Andor = 1,
                                    Field = (int)dvStandardField.Object_Name,
                                    Operator = ""="",
                                    Position = 0,
                                    Value = _cloudRecognitionFolderName
                                }
                            }
                        }
                    };
                    GetQueryResultSetResponse gqrsResponse = (GetQueryResultSetResponse)WorkflowActionHost.RunApiMethod<GetQueryResultSetResponse>( gqrsRequest );
                    foreach(dtoObjectsBase folder in gqrsResponse.ResultList) {
                        if(folder.Name.Equals(_cloudRecognitionFolderName.ToString(), StringComparison.OrdinalIgnoreCase)) {
                            _cloudRecognitionFolder = folder;
                        }
                    }

                    #region Suche unterhalb von Belegerkennung nach Papierkorb

                    if(_cloudRecognitionFolder != null) {
                        WorkflowActionHost.ServerLog.InfoFormat(_foundFolderLogMessage, _cloudRecognitionLogName, _cloudRecognitionFolder.Name, _cloudRecognitionFolder.Objectid);

                        gqrsRequest = new GetQueryResultSet {
                            PageNumber = 0,
                            PageSize = 25,
                            QueryDetails = new dtoConstr {
                                Constraintname = ""Query for garbage bin folder below cloud recognition folder"",
                                Constrainttype = ""Q"",
                                Objecttype = cloudRecognitionObjectType.Objecttypeid,
                                Systemreference = WorkflowActionHost.WorkflowInstance.Systemreference,
                                Constritems = new List<dtoConstritems>() {
                                new dtoConstritems {
                                    Andor = 1,
                                    Field = (int)dvStandardField.Object_SubElementOf,
                                    Operator = ""="",
                                    Position = 0,
                                    Value = _cloudRecognitionFolder.Objectid.ToString()
                                },
                                new dtoConstritems {
                                    Andor = 1,
                                    Field = (int)dvStandardField.Object_Name,
                                    Operator = ""="",
                                    Position = 1,
                                    Value = _garbageBinFolderName
                                }
                            }
                            }
                        };
                        gqrsResponse = (GetQueryResultSetResponse)WorkflowActionHost.RunApiMethod<GetQueryResultSetResponse>( gqrsRequest );
                        foreach(dtoObjectsBase folder in gqrsResponse.ResultList) {
                            if(folder.Name.Equals(_garbageBinFolderName.ToString(), StringComparison.OrdinalIgnoreCase)) {
                                _garbageBinFolder = folder;
                            }
                        }

                        #region Erstelle Papierkorb falls dieser nicht vorahnden war

                        string garbageFolderName = """";

                        if(_garbageBinFolder != null) {
                            WorkflowActionHost.ServerLog.InfoFormat(_foundFolderLogMessage, _garbageBinLogName, _garbageBinFolder.Name, _garbageBinFolder.Objectid);
                            garbageFolderName = _garbageBinFolder.Name;
                            _garbageBinFolderId = _garbageBinFolder.Objectid;
                        } else {
                            WorkflowActionHost.ServerLog.InfoFormat(_createGarbageBinLogMessage, _garbageBinFolderName, _cloudRecognitionFolder.Objectid);
                            SetObjectProperties sopRequest = new SetObjectProperties {
                                ObjectPropertyList = new List<dvObjectProperty>() {
                                    new dvObjectProperty {
                                        FieldId = (int)dvStandardField.Object_Name,
                                        FieldType =""S"",
                                        FieldValueString = _garbageBinFolderName
                                    },
                                    new dvObjectProperty {
                                        FieldId = (int)dvStandardField.Object_Objecttype,
                                        FieldType = ""N"",
                                        FieldValueNumeric = cloudRecognitionObjectType.Objecttypeid,
                                    },
                                    new dvObjectProperty {
                                        FieldId = (int)dvStandardField.Object_Parentobject,
                                        FieldType = ""N"",
                                        FieldValueNumeric = _cloudRecognitionFolder.Objectid
                                    }
                                }
                            };
                            SetObjectPropertiesResponse sopResponse = (SetObjectPropertiesResponse)WorkflowActionHost.RunApiMethod<SetObjectPropertiesResponse>( sopRequest );
                            garbageFolderName = sopResponse.ObjectPropertyList.Where( x => x.FieldId == (int)dvStandardField.Object_Name).FirstOrDefault().FieldValueString;
                            _garbageBinFolderId = sopResponse.ObjectPropertyList.Where( x => x.FieldId == (int)dvStandardField.Object_ID).FirstOrDefault().FieldValueNumeric.Value;
                            WorkflowActionHost.ServerLog.InfoFormat(_successfullyCreatedGarbageBinLogMessage, _garbageBinFolderName, _garbageBinFolderId, _cloudRecognitionFolder.Objectid);
                            WorkflowActionHost.Log.InfoFormat(_successfullyCreatedGarbageBinLogMessage, _garbageBinFolderName, _garbageBinFolderId, _cloudRecognitionFolder.Objectid);
                        }

                        #endregion

                        #region Speichere ID des Papierkorbs als WorkflowValue für PropertyUpdateAction ab
                        string workflowValueName = ""WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.GARBAGE_BIN_ID"";
                        if(_garbageBinFolderId > 0) {
                            if(WorkflowActionHost.WorkflowValues.ContainsKey(workflowValueName)) {
                                WorkflowActionHost.WorkflowValues[workflowValueName].FieldValueNumeric = _garbageBinFolderId;
                            } else {
                                WorkflowActionHost.WorkflowValues.Add(workflowValueName, new dvObjectProperty {
                                    FieldName = workflowValueName,
                                    FieldType = ""N"",
                                    FieldValueNumeric = _garbageBinFolderId
                                });
                            }
                            WorkflowActionHost.ServerLog.InfoFormat( _successfullyFoundGarbageBinLogMessage, WorkflowActionHost.WorkflowObjects[0].ObjectProperties.Where( x => x.FieldId == (int)dvStandardField.Object_Name).FirstOrDefault().FieldValueString, WorkflowActionHost.WorkflowObjects[0].ObjectId, garbageFolderName, _garbageBinFolderId);
                            WorkflowActionHost.Log.InfoFormat( _successfullyFoundGarbageBinLogMessage, WorkflowActionHost.WorkflowObjects[0].ObjectProperties.Where( x => x.FieldId == (int)dvStandardField.Object_Name).FirstOrDefault().FieldValueString, WorkflowActionHost.WorkflowObjects[0].ObjectId, garbageFolderName, _garbageBinFolderId);
                        } else {
                            WorkflowActionHost.ServerLog.ErrorFormat(_couldNotFoundFolderLogMessage, _garbageBinLogName, gqrsResponse.ResultList.Count);
                            workflowActionResult = WorkflowActionResult.Failure;
                        }

                        #endregion

                    } else {
                        WorkflowActionHost.ServerLog.ErrorFormat(_couldNotFoundFolderLogMessage, _cloudRecognitionLogName, gqrsResponse.ResultList.Count);
                        workflowActionResult = WorkflowActionResult.Failure;
                    }

                    #endregion

                } else {
                    WorkflowActionHost.ServerLog.ErrorFormat(_couldNotFoundCloudRecognitionObjecttypeLogMessage, cloudRecognitionObjectTypeName);
                    workflowActionResult = WorkflowActionResult.Failure;
                }

                #endregion

            }
            catch (Exception ex)
            {
                // Exception hier prüfen etc.
                WorkflowActionHost.ServerLog.ErrorFormat(_generalServerErrorLog, ex.Message);
                WorkflowActionHost.Log.ErrorFormat(_generalErrorLog);
                workflowActionResult = WorkflowActionResult.Failure;
            }
            return workflowActionResult;
        }

        public IWorkflowActionHost WorkflowActionHost { get; set; }
    }
}
"
                                        },
                                        new dvObjectProperty {
                                            FieldId = 2,
                                            Position = 2,
                                            FieldName = "ScriptCodePy",
                                            FieldPrompt = "ScriptCodePy",
                                            FieldDescription = "IronPython code to be executed as script ( instead of ScriptFile)",
                                            FieldType = "S",
                                            MultiLine = true,
                                            Category = "Script settings",
                                            Visible = true
                                        }
                                    }
                                },
                                new TaskActionTemplate()
                                {
                                     ActionClass = "cyravik.Workflow.PropertyUpdateAction",
                                     Enabled = true,
                                     TaskState = dvTaskState.Post,
                                     ActionDescription = "",
                                     StartConditionType = dvActionStartConditionType.StartOnExpression,
                                     StartCondition = "@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.GARBAGE_BIN_ID@@>0 and @@TASK.Taskresult@@.Equals('$$CloudRecognitionObjecttypedefinitionPrompt_FACTUALLYNOTCORRECT')",
                                     ActionConfig = new List<dvObjectProperty>() {
                                        new dvObjectProperty()
                                        {
                                            // Moves object 0 into the bin by setting
                                            // OBJ.Parentobject to GARBAGE_BIN_ID and blanking
                                            // OBJ.Transactionkey. Its expression needs that value
                                            // above 0 and the FACTUALLYNOTCORRECT result, and the
                                            // only code shown that stores the value is the garbage
                                            // bin script listed just before it. The ids 0 and 1
                                            // are fixed.
                                            FieldId = 0,
                                            FieldName = "ObjectIndex",
                                            FieldPrompt = "ObjectIndex",
                                            FieldDescription = "Index of object in list of workflow objects to be updated by this action. Defaults to 0 (=first object)",
                                            FieldType = "N",
                                            FieldValueNumeric = 0,
                                            Position = 0,
                                            Category = "Object category",
                                            Required = true,
                                            Visible = true
                                        },
                                        new dvObjectProperty()
                                        {
                                            FieldId = 1,
                                            FieldName = "PropertyUpdateAttributesString",
                                            FieldPrompt = "PropertyUpdateAttributesString",
                                            FieldDescription = "Actual attributes that should be applied to the object. Use XML attribute notation here, e.g. obj.Name=\"@@value@@\" (with XML escape syntax)",
                                            FieldType = "S",
                                            Position = 1,
                                            Category = "Object category",
                                            Required = true,
                                            Visible = true,
                                            FieldValueString = "OBJ.Parentobject=\"@@WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.GARBAGE_BIN_ID@@\" OBJ.Transactionkey=\"\""
                                        }
                                     }
                                }

                            }, 
                            TaskTransitions = new List<TaskTransitionTemplate>() {
                                new TaskTransitionTemplate() {
                                    // The check task has just this default transition to END, so
                                    // both results, correct and not correct, finish the workflow;
                                    // the result decides only which post actions start.
                                    IsDefaultTransition = true,
                                    DestinationTask = "END"
                                }
                            }
                    },
                    new TaskTemplate()
                    {
                            TaskTemplateName = "END",
                            TaskTemplateDisplayName = "End",
                            TaskTemplateType = dvTaskTemplateTypes.End,
                            TaskLayout = new TaskLayout(){
                               Top = 167,
                               Left = 31
                            }
                    }
                }
            };
            // The returned graph has four tasks, of which START and END have no form or actions.
            // Every list and JSON string in it is built afresh on this call.
            return wfT;
        }
    }
}
