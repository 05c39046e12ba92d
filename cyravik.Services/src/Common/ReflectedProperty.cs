using System;
using System.Linq.Expressions;

namespace cyravik.Services.Common
{
    /// <summary>
    /// Property names of an entity for NHibernate criteria, taken from a property expression so
    /// that they follow renames.
    /// </summary>
    public static class ReflectedProperty<T>
    {
        /// <summary>
        /// The name of the property the expression reads, e.g. "Settingkey" for x => x.Settingkey.
        /// </summary>
        public static string GetFieldName(Expression<Func<T, object>> property)
        {
            Expression body = property.Body;
            if (body is UnaryExpression unary && unary.NodeType == ExpressionType.Convert)
            {
                body = unary.Operand;
            }

            return ((MemberExpression)body).Member.Name;
        }
    }
}
