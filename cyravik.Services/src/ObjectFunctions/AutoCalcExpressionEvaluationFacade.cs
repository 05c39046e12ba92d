/*
 * Gives auto-calc expressions a small dynamic surface of Me, Next and Top lookups. Each call is
 * passed unchanged to the BusinessAutoCalcProcessor the facade was built with, and the overloads
 * without a type name pass null as the type.
 */
namespace cyravik.Services.ObjectFunctions
{
    public class AutoCalcExpressionEvaluationFacade
    {
        private BusinessAutoCalcProcessor _autoCalcProcessor = null;

        /// <summary>
        /// Internal, so only code in this assembly or its friend assemblies can bind a facade to a
        /// processor.
        /// </summary>
        internal AutoCalcExpressionEvaluationFacade(BusinessAutoCalcProcessor autoCalcProcessor)
        {
            this._autoCalcProcessor = autoCalcProcessor;
        }

        public dynamic Me(string fieldName)
        {
            return this._autoCalcProcessor.Me(fieldName);
        }

        public dynamic Next(string fieldName, string typeName)
        {
            return this._autoCalcProcessor.Next(fieldName, typeName);
        }

        /// <summary>
        /// Same as Next(fieldName, typeName) with a null type name.
        /// </summary>
        public dynamic Next(string fieldName)
        {
            return this._autoCalcProcessor.Next(fieldName, null);
        }

        public dynamic Top(string fieldName, string typeName)
        {
            return this._autoCalcProcessor.Top(fieldName, typeName);
        }

        public dynamic Top(string fieldName)
        {
            return this._autoCalcProcessor.Top(fieldName, null);
        }
    }
}
