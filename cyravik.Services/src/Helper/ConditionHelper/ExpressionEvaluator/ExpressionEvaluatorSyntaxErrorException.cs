using System;

namespace cyravik.Services.Helper.ConditionHelper.ExpressionEvaluator
{
	///<summary>Represents a syntax error that occurs while parsing an expression using ExpressionEvaluator.</summary>
	public class ExpressionEvaluatorSyntaxErrorException : Exception
	{
		#region ' Constructors '

		///<summary>Creates an instance of ExpressionEvaluatorSyntaxErrorException.</summary>
		public ExpressionEvaluatorSyntaxErrorException()
		{
		}

		///<summary>Creates an instance of ExpressionEvaluatorSyntaxErrorException.</summary>
		public ExpressionEvaluatorSyntaxErrorException(string message) : base(message)
		{
		}

		///<summary>Creates an instance of ExpressionEvaluatorSyntaxErrorException.</summary>
		public ExpressionEvaluatorSyntaxErrorException(string message, Exception innerException) : base(message, innerException)
		{
		}
		#endregion
	}
}
