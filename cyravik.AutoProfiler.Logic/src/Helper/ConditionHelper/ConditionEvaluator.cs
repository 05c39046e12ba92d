/*
 * Evaluates a condition expression against a root object and a variable dictionary, using one of
 * three back ends chosen from the current base settings. The internal DSL path strips @@
 * delimiters from names and makes variable lookup case-insensitive. The other two paths rewrite
 * each placeholder matched by clsHelper.InternalAnalyzerRegexString into an upper-cased variable
 * name with '.' and ':' turned into '_'. Names not supplied are added as null, and a "name::regex"
 * placeholder is replaced by a fresh VARn variable that holds the regex result. Those two
 * evaluators keep the variables and the VARn counter as instance fields that are reset on each
 * Eval.
 */
using cyravik.AdminContract.Common;
using cyravik.AutoProfiler.Logic.Helper.ConditionHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DslExpressionEvaluator = cyravik.Services.Helper.ConditionHelper.DslExpressionEvaluator;

namespace cyravik.AutoProfiler.Logic.Helper.ConditionHelper
{
	/// <summary>
	/// Abstrahiert den gewählten Expression Evaluator, derzeit gibt es drei:
	/// 
	/// <para>Den von <a href="http://www.springframework.net">spring.NET</a></para>
	/// <para>Den ExpressionEvaluator von https://mth.codeplex.com/</para>
	/// <para>Und den internen DSL-Evaluator</para>
	/// </summary>
	public class ConditionEvaluator
	{
		public static T Eval<T>(object root, string expression, Dictionary<string, object> dictValues)
		{

			// The default branch covers InternalEvaluator and any other setting value, so an
			// unrecognised selection falls back to the DSL evaluator.
			switch (StaticConfiguration.CurrentBaseSettings.SelectedExpressionEvaluator)
			{
				case dvConditionEvaluator.SpringNet:
					// A new instance is created per call because the evaluator keeps its variables
					// and temp counter in fields.
					var springNetConditionEvaluator = new SpringNetConditionEvaluator();
					return springNetConditionEvaluator.Eval<T>(root, expression, dictValues);
				case dvConditionEvaluator.DynamicExpressoEvaluator:
					var dynamicConditionEvaluator = new DynamicExpressionConditionEvaluator();
					return dynamicConditionEvaluator.Eval<T>(root, expression, dictValues);
				case dvConditionEvaluator.InternalEvaluator:
				default:
					return DslConditionEvaluator.Eval<T>(root, expression, dictValues);
			}
		}
	}

	public static class DslConditionEvaluator
	{
		/// <summary>
		/// These context method names are handed to the DSL evaluator only when a root object
		/// exists; with a null root, no context and no method list are given.
		/// </summary>
		private static readonly string[] AllowedContextMethods = new[]
		{
			"Me",
			"Next",
			"Top"
		};

		public static T Eval<T>(object root, string expression, IDictionary<string, object> variables)
		{
			if (expression == null)
			{
				throw new ArgumentNullException(nameof(expression));
			}

			var normalizedExpression = NormalizeExpression(expression);
			var caseInsensitiveVariables = EnsureCaseInsensitiveVariables(variables);

			var evaluator = root == null
				? new DslExpressionEvaluator.DslExpressionEvaluator(null, null, null)
				: new DslExpressionEvaluator.DslExpressionEvaluator(root, AllowedContextMethods, null);

			return evaluator.Evaluate<T>(normalizedExpression, caseInsensitiveVariables);
		}

		/// <summary>
		/// Returns the caller's dictionary unchanged only if it already uses OrdinalIgnoreCase.
		/// Otherwise it copies, and the copy throws if two keys differ only by case, such as "Name"
		/// and "NAME". Null becomes an empty case-insensitive dictionary.
		/// </summary>
		private static IDictionary<string, object> EnsureCaseInsensitiveVariables(IDictionary<string, object> variables)
		{
			if (variables == null)
			{
				return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			}

			if (variables is Dictionary<string, object> dictionary && dictionary.Comparer == StringComparer.OrdinalIgnoreCase)
			{
				return variables;
			}

			return new Dictionary<string, object>(variables, StringComparer.OrdinalIgnoreCase);
		}

		private static string NormalizeExpression(string expression)
		{
			// For example, "@@Order.Total@@ > 5" becomes "Order.Total > 5". Only letters, digits,
			// '_' and '.' may sit between the markers, so "@@a-b@@" is left as it is.
			string normalized = Regex.Replace(expression, @"@@([A-Za-z0-9_\.]+)@@", "$1");

			return normalized;
		}

		
	}

	/// <summary>
	/// Use the ExpressionEvaluator : https://mth.codeplex.com/
	/// </summary>
	/// <remarks>
	/// Problem: OS independency
	/// ExpressionEvaluator use Microsoft .NET compatible namespace resolution
	/// Currently, it's not possible to run .NET on Mono / Linux
	/// </remarks>
	internal class DynamicExpressionConditionEvaluator
	{
		Dictionary<string, object> _dictValues;
		private int _tempVariableCounter = 0;

		public T Eval<T>(object root, string expression, Dictionary<string, object> dictValues)
		{
			if (dictValues != null)
			{
				// Keys are normalised the same way ContentEvaluator normalises placeholder names.
				// Two keys that map to one name, such as "a.b" and "A_B", make ToDictionary throw.
				_dictValues = dictValues.ToDictionary(
					x => x.Key.ToUpper().Replace(".", "_").Replace(":", "_"),
					x => x.Value
				);
			}
			else
			{
				_dictValues = new Dictionary<string, object>();
			}

			// The counter restarts so the temp names of each call begin at VAR0.
			_tempVariableCounter = 0;
			MatchEvaluator evaluator = new MatchEvaluator(ContentEvaluator);
			string replaced = Regex.Replace(expression, clsHelper.InternalAnalyzerRegexString, evaluator);
			
			var eval = new cyravik.Services.Helper.ConditionHelper.ExpressionEvaluator.dvExpressionEvaluator();
			// Clearing first limits type resolution in expressions to these three assemblies.
			eval.Assemblies.Clear();
			eval.Assemblies.Add(typeof(DateTime).Assembly); // mscorlib
			eval.Assemblies.Add(typeof(Regex).Assembly); // System
			eval.Assemblies.Add(typeof(EnumerableQuery).Assembly); // System.Core

			eval.Context = root;
			eval.Variables = _dictValues;
			eval.OptionCaseSensitiveEvaluationActive = false;
			eval.OptionSingleQuotedStringEvaluationActive = true;
			eval.OptionInlineNamespacesEvaluationActive = false;
			eval.OptionCharEvaluationActive = false;
			eval.CacheTypesResolutions = true;
			eval.OptionScriptEvaluateFunctionActive = false;
			
			return eval.Evaluate<T>(replaced);
		}

		private string ContentEvaluator(Match mPlaceholder)
		{
			if (mPlaceholder.Success)
			{
				string s = mPlaceholder.Groups[1].Value;

				string regExValue = null;
				// Splits "name::regex" only when "::" is not at the start and something follows
				// it. For example, "Doc.Title::\d+" gives the regex "\d+" and the name
				// "DOC_TITLE", while "name::" is treated entirely as a name.
				int iRegexPos = s.IndexOf("::");
				if (iRegexPos > 0 && s.Length > iRegexPos + 2)
				{
					regExValue = s.Substring(iRegexPos + 2);
					s = s.Substring(0, iRegexPos).ToUpper().Replace(".", "_").Replace(":", "_");
				}
				else
				{
					s = s.ToUpper().Replace(".", "_").Replace(":", "_");
				}

				// Every name the rewritten expression uses thus exists in the variables, as null
				// when the caller did not supply it.
				if (!_dictValues.ContainsKey(s))
					_dictValues.Add(s, null);

				if (regExValue == null)
				{
					return s;
				}
				else
				{
					// Den Wert aus dem Text herausholen
					object resValue = _dictValues[s];

					// With a null value, the regex is skipped and the plain variable name is
					// returned.
					if (resValue != null)
					{
						var sResValue = resValue.ToString();
						// Wert durch Regex ersetzen
						string sResult = clsHelper.ProcessRegex(regExValue, sResValue);
						// Each regex placeholder gets its own key, so one source variable used
						// with different regexes keeps separate results.
						var newKey = $"VAR{_tempVariableCounter++}";
						_dictValues[newKey] = sResult;
						return $"{newKey}";
					}
					else
					{
						return s;
					}
				}
			}

			return string.Empty;
		}
	}

	/// <summary>
	/// Use the Spring.Net Expression Evaluator : http://www.springframework.net
	/// </summary>
	internal class SpringNetConditionEvaluator
	{
		Dictionary<string, object> _dictValues;
		private int _tempVariableCounter = 0;

		/// <summary>
		/// Runs once, before first use, so that expressions can refer to System.Environment by the
		/// name "Environment".
		/// </summary>
		static SpringNetConditionEvaluator()
		{
			Spring.Core.TypeResolution.TypeRegistry.RegisterType("Environment", typeof(Environment));
		}

		public T Eval<T>(object root, string expression, Dictionary<string, object> dictValues)
		{
			if (dictValues != null)
			{
				// As in the other evaluator, keys are upper-cased here to match the names
				// ContentEvaluator writes; unmatched names are added as null.
				_dictValues = dictValues.ToDictionary(
					x => x.Key.ToUpper().Replace(".", "_").Replace(":", "_"),
					x => x.Value
				);
			}
			else
			{
				_dictValues = new Dictionary<string, object>();
			}

			_tempVariableCounter = 0;
			MatchEvaluator evaluator = new MatchEvaluator(ContentEvaluator);
			string replaced = Regex.Replace(expression, clsHelper.InternalAnalyzerRegexString, evaluator);

			try
			{
				// The cast is an unboxing conversion, so the result must be exactly T. For
				// example, a boxed int cannot be read as long, and that case ends up in the catch
				// below.
				var result = (T)Spring.Expressions.ExpressionEvaluator.GetValue(root: root, expression: replaced,
					variables: _dictValues);

				return result;
			}
			catch (Exception ex)
			{
				// The message names the caller's original expression rather than the rewritten
				// one. The original exception is not attached as inner exception.
				var msg = $"Error evaluating expression \"{expression}\". Details: {ex.Message}";
				throw new Exception(msg);
			}
		}

		private string ContentEvaluator(Match mPlaceholder)
		{
			if (mPlaceholder.Success)
			{
				string s = mPlaceholder.Groups[1].Value;

				string regExValue = null;
				int iRegexPos = s.IndexOf("::");
				if (iRegexPos > 0 && s.Length > iRegexPos + 2)
				{
					regExValue = s.Substring(iRegexPos + 2);
					s = s.Substring(0, iRegexPos).ToUpper().Replace(".", "_").Replace(":", "_");
				}
				else
				{
					s = s.ToUpper().Replace(".", "_").Replace(":", "_");
				}

				if (!_dictValues.ContainsKey(s))
					_dictValues.Add(s, null);

				if (regExValue == null)
				{
					// In Spring.NET expressions, variables are referenced with a leading '#'.
					return "#" + s;
				}
				else
				{
					// Den Wert aus dem Text herausholen
					object resValue = _dictValues[s];

					if (resValue != null)
					{
						var sResValue = resValue.ToString();
						// Wert durch Regex ersetzen
						string sResult = clsHelper.ProcessRegex(regExValue, sResValue);
						var newKey = $"VAR{_tempVariableCounter++}";
                        _dictValues[newKey] = sResult;
                        return $"#{newKey}";
					}
					else
					{
						return "#" + s;
					}
				}
			}

			return string.Empty;
		}
	}
}
