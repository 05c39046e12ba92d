using System;

namespace cyravik.Services.Helper.ConditionHelper.ExpressionEvaluator
{
	///<summary>Represents a security policy violation found while parsing with ExpressionEvaluator.</summary>
	public class ExpressionEvaluatorSecurityException : Exception
	{
		#region ' Constructors '

		///<summary>Creates an instance of ExpressionEvaluatorSecurityException.</summary>
		public ExpressionEvaluatorSecurityException()
		{
		}

		///<summary>Creates an instance of ExpressionEvaluatorSecurityException.</summary>
		public ExpressionEvaluatorSecurityException(string message) : base (message)
		{
		}

		///<summary>Creates an instance of ExpressionEvaluatorSecurityException.</summary>
		public ExpressionEvaluatorSecurityException(string message, Exception innerException) : base (message, innerException)
		{
		}
		#endregion
	}
}
