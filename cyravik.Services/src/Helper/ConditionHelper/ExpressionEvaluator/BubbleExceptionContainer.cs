/*
 * Wraps a single settable Exception so it can be passed around as an ordinary object.
 */
using System;

namespace cyravik.Services.Helper.ConditionHelper.ExpressionEvaluator
{
	public class BubbleExceptionContainer
	{
		public Exception Exception { get; set; }
	}
}
