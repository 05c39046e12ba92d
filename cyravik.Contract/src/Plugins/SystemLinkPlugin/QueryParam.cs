/*
 * Query parameters. QueryParam names a requested type and the calling user session and holds a
 * list of QueryItemParam conditions. Each condition has a field name, an operator, a value and an
 * AND or OR concatenator.
 */
using cyravik.Contract.Dto;
using System.Collections.Generic;

namespace cyravik.Contract.Plugins.SystemLinkPlugin {
    public class QueryItemParam {
        public enum QueryItemConcatenator {
            AND,
            OR
        }
        public enum QueryItemOperator {
            Equal,
            NotEqual,
            Greater,
            GreaterOrEqual,
            Smaller,
            SmallerOrEqual
        }
        private string _fieldName;

        public string FieldName {
            get { return _fieldName; }
            set { _fieldName = value; }
        }
        /// <summary>
        /// Defaults are AND here and Equal below, so an item that sets only FieldName and
        /// FieldValue keeps both of them.
        /// </summary>
        private QueryItemConcatenator _fieldConcatenator = QueryItemConcatenator.AND;

        public QueryItemConcatenator FieldConcatenator {
            get { return _fieldConcatenator; }
            set { _fieldConcatenator = value; }
        }

        private QueryItemOperator _fieldOperator = QueryItemOperator.Equal;
        public QueryItemOperator FieldOperator {
            get { return _fieldOperator; }
            set { _fieldOperator = value; }
        }
        /// <summary>
        /// Untyped, so any value may be stored, including null; the class does no checks against
        /// the operator.
        /// </summary>
        private object _fieldValue;
        
        public object FieldValue {
            get { return _fieldValue; }
            set { _fieldValue = value; }
        }
    }

    public class QueryParam {
        public string RequestedType = string.Empty;
        public dtoUsersessions  CallingUser {
            get;
            set;
        }
        /// <summary>
        /// Public field with no initializer, so it is null until the caller assigns a list.
        /// </summary>
        public IList<QueryItemParam> QueryDetails;
    }
}
