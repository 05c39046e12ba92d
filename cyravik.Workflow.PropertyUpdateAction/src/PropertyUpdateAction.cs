/*
 * Writes values into the properties of one workflow object. RunAction wraps the configured
 * attribute text in an XML element and parses it. It then makes two passes over the attributes.
 * The first pass looks for a TYPE attribute that names a different object type and, if it finds
 * one, fetches the property list for that type. The second pass converts each value according to
 * the property's field type and stores it. The resulting list goes back through the host, either
 * as a type change or as a plain property update.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations;
using cyravik.Contract.Operations.Browsing;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Contract.Plugins.WorkflowActionPlugin;
using cyravik.Contract.WorkflowModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace cyravik.Workflow.PropertyUpdateAction
{
    [WorkflowActionInfo(
         WorkflowActionClass = "cyravik.Workflow.PropertyUpdateAction",
         WorkflowActionName = "PropertyUpdateAction",
         WorkflowActionDescription = "Updates values in object properties from within a workflow",
         ActionParameterEscapeConfiguration = FieldReplacementEscapeConfiguration.XmlAttributeEscape)]
    public class PropertyUpdateAction : IWorkflowAction
    {
        /// <summary>
        /// Position in the host's WorkflowObjects list; an index outside that list throws inside
        /// RunAction's try block, so the action returns Failure.
        /// </summary>
        [WorkflowActionConfiguration(FieldName = "ObjectIndex",
            FieldType = "N",
            Category = "Object category",
            Required = true,
            FieldDescription = "Index of object in list of workflow objects to be updated by this action. Defaults to 0 (=first object)")]
        public int ObjectIndex { get; set; }

        /// <summary>
        /// Inserted verbatim between the element name and its closing, so it must be valid XML
        /// attribute text; a name such as obj.Name is later looked up as OBJ_NAME.
        /// </summary>
        [WorkflowActionConfiguration(FieldName = "PropertyUpdateAttributesString",
            FieldType = "S",
            Category = "Object category",
            Required = true,
            FieldDescription = "Actual attributes that should be applied to the object. Use XML attribute notation here, e.g. obj.Name=\"@@value@@\" (with XML escape syntax)")]
        public string PropertyUpdateAttributesString { get; set; }

        public WorkflowActionResult RunAction()
        {

            try
            {
                WorkflowActionObject toUpdate = WorkflowActionHost.WorkflowObjects[ObjectIndex];
                IList<dvObjectProperty> propList = toUpdate.ObjectProperties;

                // A null or empty attribute string returns Failure before any host API call is
                // made.
                if (!string.IsNullOrEmpty(PropertyUpdateAttributesString))
                {

                    // Build XML attribute string to simplify parsing of code
                    string xmlString = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>";
                    // For example, obj.Name="abc" becomes <object obj.Name="abc" />; malformed
                    // text or a repeated attribute name makes LoadXml throw, which ends in the
                    // catch block.
                    xmlString += string.Format("<object {0} />", PropertyUpdateAttributesString);
                    XmlDocument updateXML = new XmlDocument();
                    updateXML.LoadXml(xmlString);

                    bool typeChange = false;
                    dtoObjecttypes targetType = null;
                    // The type is resolved before any value is assigned, so that values written in
                    // the second pass land in the replacement property list and are not lost with
                    // the old one.
                    foreach (XmlAttribute xAttr in updateXML.DocumentElement.Attributes)
                    {
                        string attrName = xAttr.Name.ToUpper();
                        if (attrName == "TYPE")
                        {
                            // Type names are matched ignoring case under the current culture. An
                            // unknown name leaves targetType null, so no type change happens.
                            targetType = WorkflowActionHost.ObjectTypesDictionary.Values.Where(
                                x => x.Name.Equals(xAttr.Value, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                            if (targetType != null)
                            {
                                // The numeric value of the property with field id -202 is compared
                                // with the target type id; if that property or its value is
                                // absent, an exception sends control to the catch block.
                                int objectTypeId = propList.Where(x => x.FieldId == -202).FirstOrDefault().FieldValueNumeric.Value;
                                if (!(targetType.Objecttypeid == objectTypeId))
                                {
                                    typeChange = true;

                                    // If type change is involved, we need to re-retrieve the new properties. Further update actions could get lost otherwise
                                    GetObjectProperties gop = new GetObjectProperties()
                                    {
                                        ObjectId = toUpdate.ObjectId,
                                        ObjectTypeId = targetType.Objecttypeid,
                                        Purpose = GetObjectProperties.RequestPurpose.ChangeType,
                                    };
                                    // The returned list replaces propList, so the second pass and
                                    // the final API call both work on the new type's properties.
                                    GetObjectPropertiesResponse subresponse = (GetObjectPropertiesResponse)WorkflowActionHost.RunApiMethod<GetObjectPropertiesResponse>(gop);

                                    // Overwrite property list
                                    propList = subresponse.NewObjectPropertyList;
                                }
                            }

                        }
                    }

                    foreach (XmlAttribute xAttr in updateXML.DocumentElement.Attributes)
                    {
                        // The name is upper-cased and its OBJ. prefix is rewritten, so obj.Name
                        // and OBJ.NAME both resolve to OBJ_NAME; the lookup below also ignores
                        // case.
                        string fieldName = xAttr.Name.ToUpper().Replace("OBJ.", "OBJ_");
                        dvObjectProperty objProp = propList.Where(x => x.FieldName.Equals(fieldName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                        if (objProp != null)
                        {
                            // An empty value sets the field to null. A value that cannot be
                            // converted throws and aborts the whole update before any save. A
                            // field type outside B, C, D, N, S and T leaves the property
                            // unchanged.
                            switch (objProp.FieldType.ToUpper())
                            {
                                case "B":
                                    objProp.FieldValueBool = string.IsNullOrEmpty(xAttr.Value) ? null : (bool?)Convert.ToBoolean(xAttr.Value);
                                    break;
                                case "C":
                                    objProp.FieldValueCurrency = string.IsNullOrEmpty(xAttr.Value) ? null : (double?)Convert.ToDouble(xAttr.Value);
                                    break;
                                case "D":
                                    objProp.FieldValueDateTime = string.IsNullOrEmpty(xAttr.Value) ? null : (DateTime?)Convert.ToDateTime(xAttr.Value);
                                    break;
                                case "N":
                                    objProp.FieldValueNumeric = string.IsNullOrEmpty(xAttr.Value) ? null : (int?)Convert.ToInt32(xAttr.Value);
                                    break;
                                case "S":
                                case "T":
                                    objProp.FieldValueString = string.IsNullOrEmpty(xAttr.Value) ? null : xAttr.Value;
                                    break;
                            }
                        }
                        else
                        {
                            // The TYPE attribute normally has no matching property and is skipped
                            // without a warning. Any other unmatched name is logged, and the
                            // remaining attributes are still applied.
                            if (fieldName.Equals("TYPE"))
                            {
                                continue;
                            }
                            WorkflowActionHost.Log.WarnFormat(Properties.Resources.FieldNotFound, fieldName);
                        }
                    }

                    // A type change submits the whole new property list through ChangeType;
                    // otherwise SetObjectProperties saves the edited list. Neither response is
                    // inspected.
                    if (typeChange)
                    { 
                        ChangeType changeType = new ChangeType()
                        {
                            ObjectPropertyList = propList,
                            TypeChangeComment = "Workflow"
                        };
                        ChangeTypeResponse response = (ChangeTypeResponse)WorkflowActionHost.RunApiMethod<ChangeTypeResponse>(changeType);
                    }
                    else
                    {
                        SetObjectProperties setProps = new SetObjectProperties()
                        {
                            ObjectPropertyList = propList
                        };
                        SetObjectPropertiesResponse response = (SetObjectPropertiesResponse)WorkflowActionHost.RunApiMethod<SetObjectPropertiesResponse>(setProps);
                    }
                }
                else
                {
                    return WorkflowActionResult.Failure;
                }
                

                return WorkflowActionResult.Success;
            }
            catch (Exception e)
            {
                // Only one level of nesting is examined: the inner exception's message is used
                // when present, otherwise the outer one.
                string workflowErrorMsg = Properties.Resources.ErrorDuringPropertyUpdate + " ";
                if (e.InnerException != null)
                {
                    workflowErrorMsg += e.InnerException.Message;
                }
                else
                {
                    workflowErrorMsg += e.Message;
                }
                WorkflowActionHost.Log.Error(workflowErrorMsg);
                return WorkflowActionResult.Failure;
            }
        }

        /// <summary>
        /// Provides the workflow objects, the object type dictionary, API execution and logging;
        /// RunAction depends on it for every step, so it must be assigned first.
        /// </summary>
        public IWorkflowActionHost WorkflowActionHost
        {
            get;
            set;
        }

    }
}
