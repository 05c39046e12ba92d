/*
 * This selects how replaced field values are escaped for their target format.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;

namespace cyravik.Contract.WorkflowModel
{
    public enum FieldReplacementEscapeConfiguration { NoEscape, XmlAttributeEscape, JsonEscape, EscapeSingleQuotes }
}
