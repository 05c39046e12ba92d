/*
 * Pairs an object with an array of reflected methods, held in two settable properties.
 */
using System.Reflection;

namespace cyravik.Services.Helper.ConditionHelper.ExpressionEvaluator
{
	public class MethodsGroupEncaps
	{
		public object ContainerObject { get; set; }
		public MethodInfo[] MethodsGroup { get; set; }
	}
}
