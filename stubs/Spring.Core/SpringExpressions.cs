// Stand-in for Spring.NET expressions (Spring.Expressions.ExpressionEvaluator, Spring.Core.TypeResolution.TypeRegistry):
// a Spring expression ("#VAR == 'x' and T(Environment).MachineName != null") is rewritten to C# syntax
// (#VAR → VAR, 'text' → "text", and/or/not → &&/||/!, T(Alias) → the registered type) and evaluated by
// CodingSeb.ExpressionEvaluator with the root object as context and the variables given.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using Spring.Core.TypeResolution;

namespace Spring.Core.TypeResolution
{
    public static class TypeRegistry
    {
        private static readonly ConcurrentDictionary<string, Type> Types = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public static void RegisterType(string alias, Type type)
        {
            Types[alias] = type;
        }

        public static void RegisterType(Type type)
        {
            Types[type.Name] = type;
        }

        public static bool ContainsAlias(string alias) => Types.ContainsKey(alias);

        public static Type ResolveType(string alias)
        {
            return Types.TryGetValue(alias, out var type) ? type : Type.GetType(alias);
        }

        internal static ICollection<Type> All => Types.Values;
    }
}

namespace Spring.Expressions
{
    public static class ExpressionEvaluator
    {
        public static object GetValue(object root, string expression)
        {
            return GetValue(root, expression, null);
        }

        public static object GetValue(object root, string expression, IDictionary variables)
        {
            var evaluator = root == null
                ? new CodingSeb.ExpressionEvaluator.ExpressionEvaluator()
                : new CodingSeb.ExpressionEvaluator.ExpressionEvaluator(root);
            foreach (var type in TypeRegistry.All)
            {
                if (!evaluator.Types.Contains(type))
                    evaluator.Types.Add(type);
            }
            if (variables != null)
            {
                foreach (DictionaryEntry entry in variables)
                    evaluator.Variables[entry.Key.ToString()] = entry.Value;
            }
            return evaluator.Evaluate(ToCSharp(expression));
        }

        /// <summary>Rewrites Spring expression syntax to the C# syntax CodingSeb evaluates.</summary>
        public static string ToCSharp(string expression)
        {
            var sb = new StringBuilder();
            var i = 0;
            while (i < expression.Length)
            {
                var c = expression[i];
                if (c == '\'')
                {
                    sb.Append('"');
                    i++;
                    while (i < expression.Length)
                    {
                        if (expression[i] == '\'')
                        {
                            if (i + 1 < expression.Length && expression[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                            break;
                        }
                        if (expression[i] == '"' || expression[i] == '\\') sb.Append('\\');
                        sb.Append(expression[i]);
                        i++;
                    }
                    sb.Append('"');
                    i++;
                    continue;
                }
                if (c == '"')
                {
                    var end = expression.IndexOf('"', i + 1);
                    if (end < 0) end = expression.Length - 1;
                    sb.Append(expression, i, end - i + 1);
                    i = end + 1;
                    continue;
                }
                // Every # is dropped, so #root and #this become plain names rather than Spring's
                // root and current objects.
                if (c == '#')
                {
                    i++;
                    continue;
                }
                if (char.IsLetter(c) || c == '_')
                {
                    var start = i;
                    while (i < expression.Length && (char.IsLetterOrDigit(expression[i]) || expression[i] == '_')) i++;
                    var word = expression.Substring(start, i - start);
                    var prevIsDot = start > 0 && expression[start - 1] == '.';
                    if (!prevIsDot && word == "T" && i < expression.Length && expression[i] == '(')
                    {
                        var close = expression.IndexOf(')', i);
                        var alias = expression.Substring(i + 1, close - i - 1).Trim();
                        var type = TypeRegistry.ResolveType(alias);
                        // An alias that resolves to no type is passed on as its bare text, where
                        // Spring's T() throws for a type it cannot load.
                        sb.Append(type != null ? type.Name : alias);
                        i = close + 1;
                        continue;
                    }
                    if (!prevIsDot)
                    {
                        switch (word.ToLowerInvariant())
                        {
                            case "and": sb.Append("&&"); continue;
                            case "or": sb.Append("||"); continue;
                            case "not": sb.Append("!"); continue;
                        }
                    }
                    sb.Append(word);
                    continue;
                }
                sb.Append(c);
                i++;
            }
            return sb.ToString();
        }
    }
}
