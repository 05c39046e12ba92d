/*
 * Each And or Or call returns a new lambda over the first expression's parameter, so calls chain:
 * True<T>().And(a).And(b) becomes x => true && a(x) && b(x).
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace cyravik.Services.Plugins.LookupPlugin.CSV
{
    /// <summary>
    /// Combines filter predicates: True/False are the neutral start values of an AND/OR chain,
    /// And/Or join two predicates over the same parameter.
    /// </summary>
    public static class PredicateBuilder
    {
        public static Expression<Func<T, bool>> True<T>()
        {
            return x => true;
        }

        public static Expression<Func<T, bool>> False<T>()
        {
            return x => false;
        }

        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2)
        {
            // The second predicate keeps its own parameter object, so it is wrapped in an Invoke
            // on the first predicate's parameters instead of having its body merged.
            var invokedExpr = Expression.Invoke(expr2, expr1.Parameters.Cast<Expression>());
            return Expression.Lambda<Func<T, bool>>(Expression.OrElse(expr1.Body, invokedExpr), expr1.Parameters);
        }

        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2)
        {
            var invokedExpr = Expression.Invoke(expr2, expr1.Parameters.Cast<Expression>());
            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(expr1.Body, invokedExpr), expr1.Parameters);
        }
    }
}
