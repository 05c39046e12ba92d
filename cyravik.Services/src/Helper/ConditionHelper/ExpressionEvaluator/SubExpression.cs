/*
 * Wraps an expression string that the constructor sets and that stays settable afterwards.
 */
namespace cyravik.Services.Helper.ConditionHelper.ExpressionEvaluator
{
	public class SubExpression
	{
		public SubExpression (string expression)
		{
			Expression = expression;
		}

		public string Expression { get; set; }
	}
}
