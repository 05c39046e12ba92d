/*
 * Turns a configuration object graph into a DocumentationObject tree by reflection, and passes
 * such a tree to DocumentationCreator for PDF output. The public entry calls the private object
 * overload. That overload reads the type's head and region attributes, then walks each public
 * property and sorts its value into null, generic list, simple value or nested object. Lists go
 * through the IList overload, which wraps simple elements and recurses into the rest. The fields
 * _ancestors and _lastObject carry recursion state across these calls, so two parses running at
 * once on one instance would share that state.
 */
using cyravik.Contract.Documentation;
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace cyravik.Services.Documentation
{
    public class BusinessDocumentation
    {

        #region Erstellung jeder Konfigurationsklasse

        public DocumentationObject ParseConfigurationForDocumentation(object apc)
        {
            var result = new DocumentationObject();
            // Because apc is typed object, overload resolution binds this call to the object
            // overload even when apc is a list at run time.
            result = parseConfigurationForDocumentation(apc);

            return result;
        }

        /// <summary>
        /// Holds the parent of the most recent nested object. A child property pointing back to
        /// that parent is treated as a cycle; deeper cycles are caught through _ancestors.
        /// </summary>
        object _lastObject = null;
        /// <summary>
        /// Stack of the objects whose properties are being walked right now. Each object parse
        /// pushes its item before the property loop and pops it after, so a value found here is an
        /// enclosing object and recursing into it would loop.
        /// </summary>
        List<object> _ancestors = new List<object>();
        /// <summary>
        /// Used only for the Debug messages about skipped cyclic properties.
        /// </summary>
        protected ILog _log = LogManager.GetLogger("cyravik.Server");

        /// <summary>
        /// Returns one DocumentationObject per list element, in list order; an empty list gives an
        /// empty result.
        /// </summary>
        List<DocumentationObject> parseConfigurationForDocumentation(IList configurationList)
        {
            List<DocumentationObject> documentationObjects = new List<DocumentationObject>();
            var type = configurationList.GetType().GetGenericArguments()[0];


            foreach (object item in configurationList)
            {
                // Simple elements such as strings or ints have no properties to reflect. Each is
                // wrapped in a one-value DocumentationObject with a single untitled region ID 0
                // and the blue list format; a byte[] element is stored as its Base64 string.
                if (item != null && IsSimpleType(item.GetType()))
                {
                    var simpleItem = new DocumentationObject() { HeadFormat = new DocumentationHeadAttribute() { DocumentationHeadString = "", CreateIndex = false }, Key = item.GetType().Name, Name = "" };
                    simpleItem.Regions = new List<DocumentationRegionAttribute>() { new DocumentationRegionAttribute() { CreateIndex = false, Title = "", TopLevel = false, ID = 0 } };
                    simpleItem.Values = new List<DocumentationValue>() { new DocumentationValue() { Key = item.GetType().Namespace + " " + item.GetType().Name, Name = item.GetType().Name, Format = new DocumentationAttribute() { ContentType = DocumentationContentType.List, FontColor = "blue", FontSize = 30, Region = 0 }, Head = simpleItem, Value = item is byte[] ? (object)Convert.ToBase64String((byte[])item) : item } };
                    documentationObjects.Add(simpleItem);
                    continue;
                }

                // Complex elements go through the object overload. A null element also ends up
                // there, where GetType throws; when the list came from a property, the property
                // loop catches that and records an error value.
                documentationObjects.Add(parseConfigurationForDocumentation(item));

            }



            return documentationObjects;
        }

        /// <summary>
        /// Builds one node: head and regions from the type's attributes, then one
        /// DocumentationValue per non-hidden property, recursing for nested objects and lists.
        /// </summary>
        DocumentationObject parseConfigurationForDocumentation(object configurationItem)
        {

            // Format for any property that does not carry exactly one DocumentationAttribute.
            DocumentationAttribute DefaultAttribute = new DocumentationAttribute() { ContentType = DocumentationContentType.List, FontColor = "blue", FontSize = 30, Region = 0 };
            DocumentationRegionAttribute DefaultRegion = new DocumentationRegionAttribute() { Title = "", CreateIndex = false, ID = 1 };
            DocumentationHeadAttribute DefaultHead = new DocumentationHeadAttribute() { DocumentationHeadString = "", CreateIndex = false };


            // Format of the error entries written by the catch in the property loop: red, size 12.
            DocumentationAttribute ErrorAttribute = new DocumentationAttribute() { ContentType = DocumentationContentType.List, FontColor = "red", FontSize = 12 };
            List<DocumentationRegionAttribute> ErrorRegion = new List<DocumentationRegionAttribute>(){new DocumentationRegionAttribute(){ Title="Error", CreateIndex=false, ID=0 }};
            DocumentationHeadAttribute ErrorHead = new DocumentationHeadAttribute() { DocumentationHeadString = "", CreateIndex = false };


            var result = new DocumentationObject();
            DocumentationHeadAttribute myHeadAttribute = new DocumentationHeadAttribute();
            // Without a DocumentationHeadAttribute on the type, the node's Name is the empty head
            // string and index creation is off.
            if (configurationItem.GetType().GetCustomAttribute<DocumentationHeadAttribute>() != null)
            {
                myHeadAttribute = configurationItem.GetType().GetCustomAttribute<DocumentationHeadAttribute>();
            }
            else
            {
                myHeadAttribute = DefaultHead;
            }
            result.HeadFormat = myHeadAttribute;
            result.Key = configurationItem.GetType().Name;
            result.Name = myHeadAttribute.DocumentationHeadString;


            var myRegions = configurationItem.GetType().GetCustomAttributes<DocumentationRegionAttribute>().ToList();


            result.Regions = new List<DocumentationRegionAttribute>();
            // Region ID 0 always comes first and is built from the head attribute. The type's own
            // DocumentationRegionAttributes are appended after it, in the order reflection returns
            // them.
            result.Regions.Add(new DocumentationRegionAttribute() { CreateIndex = myHeadAttribute.CreateIndex, Title = myHeadAttribute.DocumentationHeadString, TopLevel = false, ID = 0 });

            if (myRegions != null)
                foreach (var item1 in myRegions)
                {
                    result.Regions.Add(item1);
                }

            result.Values = new List<DocumentationValue>();



            var myProperties = configurationItem.GetType().GetProperties();
            // The matching pop at the end of the method keeps this stack equal to the chain of
            // enclosing objects, because every property failure is caught inside the loop.
            _ancestors.Add(configurationItem);

            foreach (PropertyInfo item1 in myProperties)
            {

                try
                {
                    DocumentationAttribute[] MyPropertyAttributeArray = (DocumentationAttribute[])item1.GetCustomAttributes(typeof(DocumentationAttribute), false);
                    // The getter runs inside the try, so a throwing getter becomes an error entry
                    // and does not abort the whole node.
                    var value = item1.GetValue(configurationItem);

                    bool MyPropertyAttribute = false;

                    // Zero attributes and several attributes are treated alike, so the property
                    // falls back to DefaultAttribute.
                    if (MyPropertyAttributeArray != null && MyPropertyAttributeArray.Length == 1)
                    {
                        //Attribut gefunden:
                        MyPropertyAttribute = true;
                    }


                    // Hidden properties are dropped before their value is examined, so they leave
                    // no entry at all.
                    if (MyPropertyAttribute && MyPropertyAttributeArray[0].ContentType == DocumentationContentType.Hidden)
                    {
                        //content is not shown in List
                        continue;
                    }

                    if (value == null)
                    {
                        // A null value still gets an entry, with a null Value; its key has an
                        // empty namespace part, e.g. " Systemalias".
                        result.Values.Add(new DocumentationValue() { Key = "" +  " " + item1.Name, Name = item1.Name, Format = MyPropertyAttribute ?  MyPropertyAttributeArray[0] : DefaultAttribute, Head = result, Value = null });
                    }
                    else if ((value is IList) && item1.PropertyType.IsGenericType)
                    {
                        // A value is treated as a list only when the declared property type is
                        // generic, e.g. List<T> or IList<T>. An array property has a non-generic
                        // type, so it goes to the simple or nested-object branch instead.
                        IList l = value as IList;

                        List<DocumentationObject> itemlist = parseConfigurationForDocumentation(l);
                        // The key takes the namespace of the PropertyInfo's own type, not the
                        // element type. Value holds the child nodes, not the raw elements.
                        result.Values.Add(new DocumentationValue() { Key = item1.GetType().Namespace + " " + item1.Name, Name = item1.Name, Format = MyPropertyAttribute ?  MyPropertyAttributeArray[0] : DefaultAttribute, Head = result, Value = itemlist });
                    }
                    else if (IsSimpleType(value.GetType()))
                    {
                        // Simple values are stored as they are, except byte[], which becomes
                        // Base64 text. The key joins the value type's namespace and the property
                        // name, e.g. an int Position gives "System Position".
                        object output = value;
                        if(value is byte[])
                        {
                            output = Convert.ToBase64String((byte[])value);
                        }
                        result.Values.Add(new DocumentationValue() { Key = value.GetType().Namespace + " " + item1.Name, Name = item1.Name, Format = MyPropertyAttribute  ? MyPropertyAttributeArray[0] : DefaultAttribute, Head = result, Value = output });
                    }
                    else if ((configurationItem != value && value != configurationItem.GetType() && value != _lastObject && !_ancestors.Any(a => ReferenceEquals(a, value))))
                    {
                        // Records the current object as parent before recursing. The guard above
                        // skips a value that is the current object, equals the current object's
                        // Type, is the recorded parent, or is on _ancestors. Example: A.Child = B
                        // and B.Parent = A; while parsing B, _ancestors is [A, B] and _lastObject
                        // is A, so B.Parent is skipped with a PREVIOUS OBJECT log. _lastObject is
                        // not cleared after the recursion returns or between public calls.
                        _lastObject = configurationItem;
                        result.Values.Add(new DocumentationValue() { Key = value.GetType().Namespace + " " + item1.Name, Name = item1.Name, Format = MyPropertyAttribute ? MyPropertyAttributeArray[0] : DefaultAttribute, Head = result, Value = parseConfigurationForDocumentation(value) });
                    }
                    else
                    {
                        //possible circular reference
                        if (configurationItem == value)
                        {
                            // Only these three reasons are logged; a value caught only by the
                            // _ancestors test is skipped silently.
                            _log.Debug("Found possible circular reference in servedocumentation parser. Reason: SAME OBJECT :" + configurationItem.GetType().Name + ":" + item1.PropertyType?.ToString() + ":" + item1.Name);
                        }
                        else if (value == configurationItem.GetType())
                        {
                            _log.Debug("Found possible circular reference in servedocumentation parser. Reason: SAME TYPE :" + configurationItem.GetType().Name + ":" + item1.PropertyType?.ToString() + ":" + item1.Name);
                        }
                        else if (value == _lastObject)
                        {
                            _log.Debug("Found possible circular reference in servedocumentation parser. Reason: PREVIOUS OBJECT :" + configurationItem.GetType().Name + ":" + item1.PropertyType?.ToString() + ":" + item1.Name);
                        }

                        // Only the looping property is skipped; the remaining properties are
                        // still parsed.
                        continue;
                    }

                }
                catch (Exception ex)
                {
                    // Any exception while reading or documenting one property becomes a red error
                    // value holding ex.ToString(), and the loop moves on to the next property.
                    result.Values.Add(new DocumentationValue() { Key = "ERROR AutoProfilerConfiguration-" + item1.Name, Name = item1.Name, Format = ErrorAttribute, Head = result, Value = ex.ToString() });


                }

            }



            // Pops the item pushed before the loop; it is the last element because each nested
            // call pops its own push before returning.
            _ancestors.RemoveAt(_ancestors.Count - 1);
            return result;
        }
        #endregion


        #region Erstellung des PDFs

        /// <summary>
        /// Each call creates a new DocumentationCreator and passes every argument through
        /// unchanged.
        /// </summary>
        public void GeneratePdf(DocumentationObject docuObject, string pdfPath, string language, string titleHead, string cfgName)
        {
            DocumentationCreator dc = new DocumentationCreator();
            dc.CreateDocumentation(docuObject, pdfPath, language, titleHead, cfgName);
        }
        /// <summary>
        /// A type is simple when it is primitive, an enum, one of the listed types, or
        /// Nullable&lt;T&gt; of a simple T. Decimal, string and DateTime are not primitive and are
        /// caught by the list. The only simple array types are byte[], string[], DateTime[] and
        /// DateTime?[], so an int[] value is reflected as an object.
        /// </summary>
        private bool IsSimpleType(Type type)
        {
            bool isIt = type.IsPrimitive || new[] {
                typeof(Byte[]),
                typeof(String),
                typeof(String[]),
                typeof(Int32?),
                typeof(Decimal),
                typeof(DateTime),
                typeof(DateTime?[]),
                typeof(DateTime[]),
                typeof(DateTimeOffset),
                typeof(TimeSpan),
                typeof(Guid)
            }.Contains(type) || type.IsEnum || Convert.GetTypeCode(type) != TypeCode.Object
            || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>) && IsSimpleType(type.GetGenericArguments()[0]));
            return isIt;
        }

        #endregion


    }

}
