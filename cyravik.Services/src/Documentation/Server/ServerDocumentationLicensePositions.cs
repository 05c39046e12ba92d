/*
 * Describes one license position row with a product name and a quantity. The RegionHead attribute
 * names two column heads matching the two TableList properties, each of which has ColumnWidth 50;
 * Quantity is marked as the last item.
 */
using cyravik.Contract.Documentation;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace cyravik.Services.Documentation.Server
{
    public class ServerDocumentationLicensePositions
    {
        [DocumentationAttribute(ContentType = DocumentationContentType.TableList, TableHeads = "ProductName, Quantity", ValueType = DocumentationValueType.Text, Category = "LicensePositions")]
        [DataMember(Order = 8)]
        public string RegionHead { get; set; }

        [DocumentationAttribute(ContentType = DocumentationContentType.TableList, ValueType = DocumentationValueType.Text, ColumnWidth = 50)]
        [DataMember(Order = 8)]

        public string ProductName { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TableList, ValueType = DocumentationValueType.Text, ColumnWidth = 50, LastItem = true)]
        [DataMember(Order = 8)]

        public int Quantity { get; set; }
    }
}
