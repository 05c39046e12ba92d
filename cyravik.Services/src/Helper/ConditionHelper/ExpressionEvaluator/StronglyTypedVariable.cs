/*
 * Pairs a value with a separately stored Type, both settable, rather than relying on the value's
 * runtime type.
 */
using System;

namespace cyravik.Services.Helper.ConditionHelper.ExpressionEvaluator
{
	public class StronglyTypedVariable
	{
		public Type Type { get; set; }
		public object Value { get; set; }
	}
}
