/*
 * Wraps a single settable System.Type so a type can be passed as an object value.
 */
using System;

namespace cyravik.Services.Helper.ConditionHelper.ExpressionEvaluator
{
	public class ClassOrEnumType
	{
		public Type Type { get; set; }
	}
}
