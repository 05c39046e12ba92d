/*
 * Sorts lists of Objects entities by a sequence of dvSort conditions. Each condition's
 * dvStandardField becomes a compiled property accessor built by GetSortFunction. SortObjectsList
 * chains OrderBy and ThenBy calls, building one accessor per condition on every call.
 */
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace cyravik.Services.Helper
{
    /// <summary>
    /// Sorting help functions
    /// </summary>
    public static class SortHelper
    {
        /// <summary>
        /// Gets the sort function for a OrderBy condition.
        /// Used to translate the dv-fields to the entity-fieldnames.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <returns></returns>
        public static Func<Objects, object> GetSortFunction(dvStandardField field)
        {
            string sortProp = field.GetStringValue();
            System.Type paramType = typeof(Objects);
            // The field's string value must contain a dot, and the part after the first dot is the
            // property name, e.g. "A.Name" gives "Name". Expression.Property throws if Objects has
            // no such property.
            sortProp = sortProp.Split('.')[1];

            ParameterExpression xParameter = Expression.Parameter(paramType, "x");

            Expression conditionExpression;

            MemberExpression sortExpression;
            {
                sortExpression = Expression.Property(xParameter, sortProp);
            }
            // Boxing to object lets one delegate type serve every property type. LINQ then
            // compares keys with Comparer<object>.Default, so property values must implement
            // IComparable.
            conditionExpression = Expression.Convert(sortExpression, typeof(object));

            var lambda = Expression.Lambda<Func<Objects, object>>(conditionExpression, new ParameterExpression[] { xParameter });
            var sortFunc = lambda.Compile();

            return sortFunc;
        }

        /// <summary>
        /// Sorts the objects list.
        /// </summary>
        /// <param name="objectList">The object list.</param>
        /// <param name="sortConditions">The sort conditions.</param>
        /// <returns></returns>
        public static List<Objects> SortObjectsList(IList<Objects> objectList, List<dvSort> sortConditions)
        {
            // The input is copied, so with no conditions the caller gets a new list in the
            // original order.
            List<Objects> sortedList = objectList.ToList();
            IOrderedEnumerable<Objects> orderedList = null;
            if (sortConditions != null && sortConditions.Count > 0)
            {

                if (sortConditions[0].SortOrder == dvSortOrder.Asc)
                    orderedList = objectList.OrderBy(GetSortFunction(sortConditions[0].SortProperty));
                else if (sortConditions[0].SortOrder == dvSortOrder.Desc)
                    orderedList = objectList.OrderByDescending(GetSortFunction(sortConditions[0].SortProperty));

                // Only an Asc or Desc first condition starts the sort; otherwise the unsorted copy
                // is returned and later conditions are ignored. Later conditions with other orders
                // are skipped, e.g. [Name Asc, X other, Date Desc] sorts by Name, then Date
                // descending.
                if (orderedList != null)
                {
                    for (int i = 1; i < sortConditions.Count; i++)
                    {
                        if (sortConditions[i].SortOrder == dvSortOrder.Asc)
                            orderedList = orderedList.ThenBy(GetSortFunction(sortConditions[i].SortProperty));
                        else if (sortConditions[i].SortOrder == dvSortOrder.Desc)
                            orderedList = orderedList.ThenByDescending(GetSortFunction(sortConditions[i].SortProperty));
                    }

                    sortedList = orderedList.ToList();
                }
            }
            return sortedList;
        }
    }
}
