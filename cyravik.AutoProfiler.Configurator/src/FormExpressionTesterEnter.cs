/*
 * Two plain holder classes with no logic, each pairing a value (an evaluator object or a
 * return-type string) with a display name string.
 */
using System.ComponentModel;
using System.Windows.Forms;
using ICSharpCode.TextEditor.Document;
using cyravik.AdminContract.Common;
using ICSharpCode.TextEditor;

namespace cyravik.AutoProfiler.Configurator
{
    internal class ExpressionEngineComboItem
    {
        public dvConditionEvaluator Value { get; set; }
        public string DisplayName { get; set; }
    }

    internal class ExpressionTesterReturnType
    {
        /// <summary>
        /// Stored as plain text; nothing here checks its contents.
        /// </summary>
        public string ExpressionReturnType { get; set; }
        public string DisplayName { get; set; }
    }
}
