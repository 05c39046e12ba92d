namespace cyravik.Services.Resources {
    internal partial class Web {
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_CustomRenderer {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.CustomRenderer", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Defaultvalue {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Defaultvalue", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Description {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Description", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Fieldformat {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Fieldformat", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Fieldhidden {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Fieldhidden", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_FieldLookupFilter {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.FieldLookupFilter", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Fieldlookuppluginfilter {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Fieldlookuppluginfilter", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Fieldlookuppluginlistener {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Fieldlookuppluginlistener", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Fieldlookuppluginname {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Fieldlookuppluginname", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Fieldlookuptype {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Fieldlookuptype", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Fieldlookuptype_Empty {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Fieldlookuptype.Empty", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Fieldlookupvaluemapping {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Fieldlookupvaluemapping", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Fieldname {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Fieldname", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Fieldtype {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Fieldtype", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Fieldtype_Empty {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Fieldtype.Empty", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Lockstate {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Lockstate", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Multiline {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Multiline", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Objecttype {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Objecttype", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Objecttypedefinitionid {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Objecttypedefinitionid", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Position {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Position", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Predefinedvalues {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Predefinedvalues", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Prompt {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Prompt", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Public {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Public", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Required {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Required", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_System {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.System", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Fields_Valuelookup {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Fie" +
                        "lds.Valuelookup", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_Import {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Imp" +
                        "ort", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_StandardFieldSync {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Sta" +
                        "ndardFieldSync", resourceCulture);
            }
        }

        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_StandardFieldSyncDlg_message {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Sta" +
                        "ndardFieldSyncDlg.message", resourceCulture);
            }
        }

        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionList_StandardFieldSyncDlg_title {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionList.Sta" +
                        "ndardFieldSyncDlg.title", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionUpload_Cancel {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionUpload.Ca" +
                        "ncel", resourceCulture);
            }
        }

        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionUpload_Error_IncompatibleField {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionUpload.Er" +
                        "ror.IncompatibleField", resourceCulture);
            }
        }

        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionUpload_Error_ProcessingFile {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionUpload.Er" +
                        "ror.ProcessingFile", resourceCulture);
            }
        }

        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionUpload_Error_SystemFieldNotFound {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionUpload.Er" +
                        "ror.SystemFieldNotFound", resourceCulture);
            }
        }

        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionUpload_Error_title {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionUpload.Er" +
                        "ror.title", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionUpload_File {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionUpload.Fi" +
                        "le", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionUpload_Import {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionUpload.Im" +
                        "port", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionUpload_SelectFile {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionUpload.Se" +
                        "lectFile", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttypedefinition_ObjecttypedefinitionUpload_title {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttypedefinition.ObjecttypedefinitionUpload.ti" +
                        "tle", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm", resourceCulture);
            }
        }

        internal static string view_administration_objecttype_ObjecttypeForm_Abort {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.Abort", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_Allowedobjecttypes {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.Allowedobjecttypes", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_Batchimportusertype {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.Batchimportusertype", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_Defaultdescription {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.Defaultdescription", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_Defaultparent {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.Defaultparent", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_Description {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.Description", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_DescriptionConfiguration {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.DescriptionConfiguration", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_Descriptionlookup {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.Descriptionlookup", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_Displayname {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.Displayname", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_FulltextIndexed {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.FulltextIndexed", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_GeneralConfiguration {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.GeneralConfiguration", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_Icon {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.Icon", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_InternalName {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.InternalName", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_KeyField_Global {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.KeyField_Global", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_KeyField_Local {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.KeyField_Local", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_KeyFieldConfiguration {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.KeyFieldConfiguration", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_KeyFields {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.KeyFields", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_KeyFieldType {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.KeyFieldType", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_Name {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.Name", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_ObjecttypeDetails {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.ObjecttypeDetails", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_Objecttypeid {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.Objecttypeid", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_ParentConfiguration {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.ParentConfiguration", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_Predefineddescription {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.Predefineddescription", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_Save {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.Save", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_SelectKeyFieldType {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.SelectKeyFieldType", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_SelectTypeIdentifier {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.SelectTypeIdentifier", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_submaintenanceonobjectchange {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.submaintenanceonobjectchange", resourceCulture);
            }
        }

        internal static string view_administration_objecttype_ObjecttypeForm_submaintenanceonobjectchangeInfoLabel {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.submaintenanceonobjectchangeInfoLabel", resourceCulture);
            }
        }

        internal static string view_administration_objecttype_ObjecttypeForm_submaintenanceonobjectchangeInfoText {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.submaintenanceonobjectchangeInfoTex" +
                        "t", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_Typehidden {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.Typehidden", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_TypeIdentifier {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.TypeIdentifier", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_TypeIdentifier_Container {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.TypeIdentifier_Container", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_TypeIdentifier_Document {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.TypeIdentifier_Document", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_TypeIdentifier_External {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.TypeIdentifier_External", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_TypeIdentifier_Group {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.TypeIdentifier_Group", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_TypeIdentifier_List {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.TypeIdentifier_List", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_TypeIdentifier_User {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.TypeIdentifier_User", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_TypeIdentifier_Workspace {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.TypeIdentifier_Workspace", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_TypeIdentifierGroup {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.TypeIdentifierGroup", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_VersionConfiguration {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.VersionConfiguration", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_VersionIncrementStyle {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.VersionIncrementStyle", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_VersionIncrementStyle_IncrementMajor {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.VersionIncrementStyle_IncrementMajo" +
                        "r", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_VersionIncrementStyle_IncrementMinor {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.VersionIncrementStyle_IncrementMinor" +
                        "", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_VersionIncrementStyle_IncrementRevision {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.VersionIncrementStyle_IncrementRevis" +
                        "ion", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_VersionIncrementStyle_None {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.VersionIncrementStyle_None", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_VersionIncrementStyle_SpecifyVersionNumber {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.VersionIncrementStyle_SpecifyVersionNu" +
                        "mber", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_XmlTemplate {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.XmlTemplate", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeForm_XmlTemplateTextField {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeForm.XmlTemplateTextField", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeList {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeList", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeList_Add {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeList.Add", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeList_colObjecttypeDescription {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeList.colObjecttypeDescription", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeList_colObjecttypeDisplayname {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeList.colObjecttypeDisplayname", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeList_colObjecttypeImage {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeList.colObjecttypeImage", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeList_colObjecttypeName {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeList.colObjecttypeName", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeList_colObjecttypeTypeIdentifier {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeList.colObjecttypeTypeIdentifier", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeList_colObjecttypeUpdatekeyfields {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeList.colObjecttypeUpdatekeyfields", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeList_Delete {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeList.Delete", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_ObjecttypeList_Editfields {
            get {
                return ResourceManager.GetString("view.administration.objecttype.ObjecttypeList.Editfields", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttyperules_ObjecttyperulesList_Add {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttyperules.ObjecttyperulesList.Add", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttyperules_ObjecttyperulesList_Delete {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttyperules.ObjecttyperulesList.Delete", resourceCulture);
            }
        }
        
        internal static string view_administration_objecttype_objecttyperules_ObjecttyperulesList_Save {
            get {
                return ResourceManager.GetString("view.administration.objecttype.objecttyperules.ObjecttyperulesList.Save", resourceCulture);
            }
        }
        
        internal static string view_administration_resources_ResourceList_Add {
            get {
                return ResourceManager.GetString("view.administration.resources.ResourceList.Add", resourceCulture);
            }
        }
        
        internal static string view_administration_resources_ResourceList_colDescription {
            get {
                return ResourceManager.GetString("view.administration.resources.ResourceList.colDescription", resourceCulture);
            }
        }
        
        internal static string view_administration_resources_ResourceList_colMimetype {
            get {
                return ResourceManager.GetString("view.administration.resources.ResourceList.colMimetype", resourceCulture);
            }
        }
        
        internal static string view_administration_resources_ResourceList_Delete {
            get {
                return ResourceManager.GetString("view.administration.resources.ResourceList.Delete", resourceCulture);
            }
        }
        
        internal static string view_administration_rights_RightsGrid {
            get {
                return ResourceManager.GetString("view.administration.rights.RightsGrid", resourceCulture);
            }
        }
        
        internal static string view_administration_rights_RightsGrid_btnRefresh {
            get {
                return ResourceManager.GetString("view.administration.rights.RightsGrid.btnRefresh", resourceCulture);
            }
        }
        
        internal static string view_administration_rights_RightsGrid_btnSave {
            get {
                return ResourceManager.GetString("view.administration.rights.RightsGrid.btnSave", resourceCulture);
            }
        }
        
        internal static string view_administration_rights_RightsGrid_ConstraintFilter {
            get {
                return ResourceManager.GetString("view.administration.rights.RightsGrid.ConstraintFilter", resourceCulture);
            }
        }
        
        internal static string view_administration_rights_RightsGrid_UserAndGroupsFilter {
            get {
                return ResourceManager.GetString("view.administration.rights.RightsGrid.UserAndGroupsFilter", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampForm_Active {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampForm.Active", resourceCulture);
            }
        }

        internal static string view_administration_stamp_StampForm_Cancel {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampForm.Cancel", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampForm_Font {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampForm.Font", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampForm_fsGeneral {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampForm.fsGeneral", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampForm_fsPreview {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampForm.fsPreview", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampForm_fsStampDesign {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampForm.fsStampDesign", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampForm_Line {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampForm.Line", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampForm_Name {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampForm.Name", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampForm_Position {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampForm.Position", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampForm_Save {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampForm.Save", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampForm_Size {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampForm.Size", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampForm_Style {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampForm.Style", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampForm_StyleBold {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampForm.StyleBold", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampForm_StyleBoldItalic {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampForm.StyleBoldItalic", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampForm_StyleItalic {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampForm.StyleItalic", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampForm_StyleNormal {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampForm.StyleNormal", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampForm_Text {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampForm.Text", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampList_Add {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampList.Add", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampList_colActive {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampList.colActive", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampList_colName {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampList.colName", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampList_colPosition {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampList.colPosition", resourceCulture);
            }
        }
        
        internal static string view_administration_stamp_StampList_colThumbnail {
            get {
                return ResourceManager.GetString("view.administration.stamp.StampList.colThumbnail", resourceCulture);
            }
        }
    }
}
