/*
 * Evaluates a small expression language against a dictionary of variables without compiling code:
 * Evaluate checks the length, has Parser turn the text into a tree of Node objects, bundles the
 * variables, function table and both registries into an EvaluationContext, and asks the root node
 * for its value. Nodes evaluate their children recursively. Identifiers and dotted paths read
 * variables, function calls go through a case-insensitive table of delegates, and member access on
 * objects or allowlisted type names is resolved by reflection in MethodRegistry. Arithmetic runs
 * in decimal, string equality and ordering ignore case, and the registries and function table are
 * built once per evaluator and shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace cyravik.Services.Helper.ConditionHelper.DslExpressionEvaluator
{
    /// <summary>
    /// Sicherer Expression-Evaluator mit eigenem Mini-Parser.
    /// Nicht auf C# Script/Roslyn basierend.
    /// </summary>
    public sealed class DslExpressionEvaluator
    {
        /// <summary>
        /// Upper bound on the raw expression text, checked in Evaluate before any parsing happens.
        /// </summary>
        private const int MaxExpressionLength = 4096;

        /// <summary>
        /// Built once in the constructor from the default catalog and handed to every
        /// EvaluationContext; nodes use it to recognise type names and resolve cast targets.
        /// </summary>
        private readonly TypeRegistry _typeRegistry;
        /// <summary>
        /// Shared by every evaluation; decides which static type aliases and which exact runtime
        /// types may have their members reached from an expression.
        /// </summary>
        private readonly MethodRegistry _methodRegistry;
        /// <summary>
        /// Name-to-delegate table for plain function calls, keyed case-insensitively, so
        /// "regexismatch(...)" finds the built-in RegexIsMatch.
        /// </summary>
        private readonly Dictionary<string, Func<object[], object>> _functions;

        /// <summary>
        /// Creates an evaluator instance.
        /// </summary>
        /// <param name="context">Optional root object used for allowlisted method calls.</param>
        /// <param name="allowedMethodNames">Allowlisted method names for the context object.</param>
        /// <param name="customFunctions">Additional callable functions.</param>
        public DslExpressionEvaluator(object? context = null, IEnumerable<string>? allowedMethodNames = null, IDictionary<string, Func<object[], object>>? customFunctions = null)
        {
            _typeRegistry = TypeRegistry.CreateDefault();
            _methodRegistry = MethodRegistry.CreateDefault();
            // Registration order decides which entry wins for a shared name. Context methods are
            // added first, the built-ins DateTime and RegexIsMatch then overwrite any context
            // method with the same name, and custom functions are written last, so they can
            // replace anything.
            _functions = new Dictionary<string, Func<object[], object>>(StringComparer.OrdinalIgnoreCase);

            // Context methods are registered only when both a context object and an allowlist are
            // given; either one alone registers nothing.
            if (context != null && allowedMethodNames != null)
            {
                RegisterContextFunctions(context, allowedMethodNames);
            }

            // Builds a DateTime from 3 values (year, month, day) or 6 values (adding hour, minute,
            // second), each converted with Convert.ToInt32. Out-of-range parts such as month 13
            // make the DateTime constructor throw ArgumentOutOfRangeException.
            _functions["DateTime"] = args =>
            {
                if (args.Length == 3)
                {
                    return new System.DateTime(ToInt(args[0]), ToInt(args[1]), ToInt(args[2]));
                }
                if (args.Length == 6)
                {
                    return new System.DateTime(ToInt(args[0]), ToInt(args[1]), ToInt(args[2]), ToInt(args[3]), ToInt(args[4]), ToInt(args[5]));
                }
                throw new System.InvalidOperationException("DateTime requires 3 or 6 arguments.");
            };
            _functions["RegexIsMatch"] = args =>
            {
                // A null argument becomes an empty string, so a missing input is matched as ""
                // rather than failing.
                var input = ToStringValue(args[0]);
                var pattern = ToStringValue(args[1]);
                // The 250 ms limit makes a pattern that takes too long throw
                // RegexMatchTimeoutException instead of running unbounded.
                var timeout = TimeSpan.FromMilliseconds(250);
                return System.Text.RegularExpressions.Regex.IsMatch(input, pattern, System.Text.RegularExpressions.RegexOptions.None, timeout);
            };

            if (customFunctions != null)
            {
                foreach (var entry in customFunctions)
                {
                    // Indexer assignment, so a custom function with the same name as a built-in or
                    // context method replaces it (names compared ignoring case).
                    _functions[entry.Key] = entry.Value;
                }
            }
        }

        /// <summary>
        /// Evaluates an expression with variables.
        /// </summary>
        /// <param name="expression">DSL expression.</param>
        /// <param name="variables">Named variables.</param>
        /// <typeparam name="T">Result type.</typeparam>
        /// <returns>Converted result.</returns>
        public T Evaluate<T>(string expression, IDictionary<string, object> variables)
        {
            // A null expression skips this check and is passed to the parser as is.
            if (expression != null && expression.Length > MaxExpressionLength)
            {
                throw new System.InvalidOperationException($"Expression exceeds the maximum allowed length of {MaxExpressionLength} characters.");
            }

            var parser = new Parser(expression);
            var node = parser.ParseExpression();
            var ctx = new EvaluationContext(variables, _functions, _typeRegistry, _methodRegistry);
            var result = node.Evaluate(ctx);
            // The raw result is usually decimal for arithmetic and bool for comparisons, so
            // Evaluate<int> on "1 + 2" converts decimal 3 to int 3. A null result requested as a
            // value type makes Convert.ChangeType throw InvalidCastException.
            return (T)System.Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Exposes public instance methods of the context object as functions. The allowlist is
        /// turned into a case-insensitive set, which also drops duplicates such as "Foo" and "foo",
        /// and only methods whose names are in that set are considered.
        /// </summary>
        private void RegisterContextFunctions(object context, IEnumerable<string> allowedMethodNames)
        {
            var allowedSet = new HashSet<string>(allowedMethodNames, StringComparer.OrdinalIgnoreCase);
            var candidateMethods = context.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)
                .Where(m => allowedSet.Contains(m.Name))
                .ToList();

            foreach (var name in allowedSet)
            {
                var named = candidateMethods.Where(m => m.Name.Equals(name, StringComparison.OrdinalIgnoreCase)).ToList();
                // Allowlisted names with no matching public instance method are skipped silently,
                // so a call to them later fails as an unknown function.
                if (named.Count <= 0)
                {
                    continue;
                }

                // The delegate captures the context instance and all overloads with that name, so
                // each call runs against the object's state at call time and picks an overload by
                // argument count then.
                _functions[name] = args => InvokeContextMethod(context, named, name, args);
            }
        }

        /// <summary>
        /// Overload choice uses argument count only: the first same-arity method in reflection
        /// order is taken, even if another overload of that count would suit the argument types
        /// better. Each argument is then converted to its parameter type before the reflective
        /// call.
        /// </summary>
        private static object InvokeContextMethod(object context, List<System.Reflection.MethodInfo> candidates, string name, object[] args)
        {
            var matching = candidates.Where(m => m.GetParameters().Length == args.Length).ToList();
            if (matching.Count == 0)
            {
                throw new System.InvalidOperationException($"No overload for '{name}' with {args.Length} arguments was found.");
            }

            var method = matching[0];
            var parameterInfos = method.GetParameters();
            var converted = new object[args.Length];
            for (var i = 0; i < args.Length; i++)
            {
                converted[i] = ConvertArgument(args[i], parameterInfos[i].ParameterType);
            }

            return method.Invoke(context, converted);
        }

        /// <summary>
        /// Conversion rules for context-method arguments, checked in this order: string targets
        /// turn null into an empty string, enum targets accept a case-insensitive name or a number,
        /// other targets pass null and already-compatible values through, and anything else goes
        /// through Convert.ChangeType on the underlying type of a Nullable. Conversion errors are
        /// not caught here and propagate out of the call.
        /// </summary>
        private static object ConvertArgument(object? value, Type targetType)
        {
            if (targetType == typeof(string))
            {
                return value == null ? string.Empty : System.Convert.ToString(value, CultureInfo.InvariantCulture)!;
            }

            if (targetType.IsEnum)
            {
                if (value is string enumName)
                {
                    return Enum.Parse(targetType, enumName, true);
                }

                // Numbers become enum values via Int32, so a decimal 2 from an expression maps to
                // the member with value 2; a null value here becomes 0.
                return Enum.ToObject(targetType, System.Convert.ToInt32(value, CultureInfo.InvariantCulture));
            }

            if (value == null)
            {
                return null!;
            }

            if (targetType.IsInstanceOfType(value))
            {
                return value;
            }

            return System.Convert.ChangeType(value, Nullable.GetUnderlyingType(targetType) ?? targetType, CultureInfo.InvariantCulture);
        }

        private static int ToInt(object value)
        {
            return System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        private static string ToStringValue(object value)
        {
            return value == null ? string.Empty : System.Convert.ToString(value, CultureInfo.InvariantCulture)!;
        }
    }

    /// <summary>
    /// Per-call bundle passed down the node tree; the function table and registries are the
    /// evaluator's shared instances, while Variables is the caller's own dictionary.
    /// </summary>
    internal sealed class EvaluationContext
    {
        public IDictionary<string, object> Variables { get; }
        public IDictionary<string, Func<object[], object>> Functions { get; }
        public TypeRegistry Types { get; }
        public MethodRegistry Methods { get; }

        public EvaluationContext(
            IDictionary<string, object> variables,
            IDictionary<string, Func<object[], object>> functions,
            TypeRegistry types,
            MethodRegistry methods)
        {
            // When the caller passes null, a fresh case-insensitive dictionary is used. Otherwise
            // the caller's dictionary and its key comparer are used as is, so lookups are
            // case-sensitive if that dictionary is.
            Variables = variables ?? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            Functions = functions;
            Types = types;
            Methods = methods;
        }
    }

    /// <summary>
    /// Gatekeeper for reflective member access. Static access is keyed by alias name, ignoring
    /// case, and instance access by exact runtime Type.
    /// </summary>
    internal sealed class MethodRegistry
    {
        private readonly Dictionary<string, Type> _allowedStaticTypes;
        private readonly HashSet<Type> _allowedInstanceTypes;

        private MethodRegistry()
        {
            _allowedStaticTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
            _allowedInstanceTypes = new HashSet<Type>();
        }

        /// <summary>
        /// Creates default registry from <see cref="AllowedTypeCatalog"/>.
        /// </summary>
        public static MethodRegistry CreateDefault()
        {
            // Each catalog entry may allow static access, instance access or both. A repeated
            // alias overwrites the earlier type, because AllowStaticType assigns through the
            // indexer.
            var result = new MethodRegistry();
            foreach (var type in AllowedTypeCatalog.GetAll())
            {
                if (type.AllowStaticAccess)
                {
                    result.AllowStaticType(type.Alias, type.Type);
                }

                if (type.AllowInstanceAccess)
                {
                    result.AllowInstanceType(type.Type);
                }
            }

            return result;
        }

        public object InvokeInstance(object target, string memberName, object[] args)
        {
            if (target == null)
            {
                throw new System.InvalidOperationException($"Cannot call '{memberName}' on null.");
            }

            var safeArgs = args ?? new object[0];
            var runtimeType = target.GetType();
            // The check uses the exact runtime type, so an instance of a subclass is rejected
            // unless that subclass itself is allowed.
            if (!_allowedInstanceTypes.Contains(runtimeType))
            {
                throw new System.InvalidOperationException($"Method '{memberName}' on type '{runtimeType.Name}' is not allowed.");
            }

            // With no arguments, a readable non-indexed property whose name matches ignoring case
            // takes precedence over a parameterless method of the same name.
            if (safeArgs.Length == 0)
            {
                var prop = runtimeType.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)
                    .FirstOrDefault(p => p.Name.Equals(memberName, StringComparison.OrdinalIgnoreCase)
                        && p.CanRead
                        && p.GetIndexParameters().Length == 0);
                if (prop != null)
                {
                    return prop.GetValue(target, null);
                }
            }

            // Falls through to method resolution when arguments are present or no property
            // matched; an unresolved name throws the same "not allowed" message as a disallowed
            // type.
            if (TryResolveMethod(runtimeType, memberName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, safeArgs, out var method, out var converted))
            {
                return method.Invoke(target, converted);
            }

            throw new System.InvalidOperationException($"Method '{memberName}' on type '{runtimeType.Name}' is not allowed.");
        }

        public object InvokeStatic(TypeReference typeRef, string memberName, object[] args)
        {
            var safeArgs = args ?? new object[0];
            // TypeReference.Name is the alias as written in the expression, looked up
            // case-insensitively.
            if (!_allowedStaticTypes.TryGetValue(typeRef.Name, out var type))
            {
                throw new System.InvalidOperationException($"Static method '{typeRef.Name}.{memberName}' is not allowed.");
            }

            // Zero-argument static access tries a property first, then a public static field
            // (which includes constants), and only then a parameterless method.
            if (safeArgs.Length == 0)
            {
                var prop = type.GetProperties(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                    .FirstOrDefault(p => p.Name.Equals(memberName, StringComparison.OrdinalIgnoreCase)
                        && p.CanRead
                        && p.GetIndexParameters().Length == 0);
                if (prop != null)
                {
                    return prop.GetValue(null, null);
                }

                var field = type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                    .FirstOrDefault(f => f.Name.Equals(memberName, StringComparison.OrdinalIgnoreCase));
                if (field != null)
                {
                    return field.GetValue(null);
                }
            }

            if (TryResolveMethod(type, memberName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public, safeArgs, out var method, out var converted))
            {
                return method.Invoke(null, converted);
            }

            throw new System.InvalidOperationException($"Static method '{typeRef.Name}.{memberName}' is not allowed.");
        }

        /// <summary>
        /// Scans methods in reflection order and returns the first one that matches: same name
        /// ignoring case, not generic, same parameter count, no ref or out parameters, and every
        /// argument convertible by TryConvertArgument. A candidate that fails any test is skipped
        /// instead of raising an error.
        /// </summary>
        private static bool TryResolveMethod(
            Type type,
            string memberName,
            System.Reflection.BindingFlags flags,
            object[] args,
            out System.Reflection.MethodInfo? method,
            out object[]? converted)
        {
            method = null;
            converted = null;
            var methods = type.GetMethods(flags);
            foreach (var candidate in methods)
            {
                if (!candidate.Name.Equals(memberName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (candidate.IsGenericMethodDefinition || candidate.ContainsGenericParameters)
                {
                    continue;
                }

                var parameters = candidate.GetParameters();
                if (parameters.Length != args.Length)
                {
                    continue;
                }

                // Ref and out parameters are skipped because a result written back into the
                // converted array would never reach the expression.
                if (parameters.Any(p => p.ParameterType.IsByRef || p.IsOut))
                {
                    continue;
                }

                // A fresh array per candidate, so values partly converted for a rejected overload
                // do not leak into the next one.
                var convertedArgs = new object[args.Length];
                var ok = true;
                for (var i = 0; i < args.Length; i++)
                {
                    if (!TryConvertArgument(args[i], parameters[i].ParameterType, out convertedArgs[i]))
                    {
                        ok = false;
                        break;
                    }
                }

                if (!ok)
                {
                    continue;
                }

                method = candidate;
                converted = convertedArgs;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same rules as the cast conversion, but reports failure through its return value, so the
        /// caller can try the next overload.
        /// </summary>
        private static bool TryConvertArgument(object? value, Type targetType, out object? converted)
        {
            converted = null;
            var underlying = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (value == null)
            {
                // Null is refused only for a non-nullable value type parameter. For reference
                // types and Nullable<T>, the parameter simply receives null.
                if (underlying.IsValueType && Nullable.GetUnderlyingType(targetType) == null)
                {
                    return false;
                }

                return true;
            }

            if (underlying.IsInstanceOfType(value))
            {
                converted = value;
                return true;
            }

            // Any exception from a parse or Convert call is turned into a false return, which
            // makes TryResolveMethod move on to the next candidate.
            try
            {
                if (underlying == typeof(string))
                {
                    converted = System.Convert.ToString(value, CultureInfo.InvariantCulture);
                    return true;
                }

                if (underlying.IsEnum)
                {
                    if (value is string stringValue)
                    {
                        converted = Enum.Parse(underlying, stringValue, true);
                        return true;
                    }

                    converted = Enum.ToObject(underlying, System.Convert.ToInt32(value, CultureInfo.InvariantCulture));
                    return true;
                }

                if (underlying == typeof(Guid))
                {
                    converted = value is Guid guid ? guid : Guid.Parse(System.Convert.ToString(value, CultureInfo.InvariantCulture)!);
                    return true;
                }

                if (underlying == typeof(TimeSpan))
                {
                    converted = value is TimeSpan ts
                        ? ts
                        : TimeSpan.Parse(System.Convert.ToString(value, CultureInfo.InvariantCulture)!, CultureInfo.InvariantCulture);
                    return true;
                }

                // The general case covers IConvertible pairs, so a decimal 3 produced by
                // arithmetic converts to an int parameter as 3.
                converted = System.Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
                return true;
            }
            catch
            {
                converted = null;
                return false;
            }
        }

        private void AllowStaticType(string alias, Type type)
        {
            _allowedStaticTypes[alias] = type;
        }

        private void AllowInstanceType(Type type)
        {
            _allowedInstanceTypes.Add(type);
        }
    }

    /// <summary>
    /// Base of the expression tree. TryGetVariablePath lets identifiers and argument-free member
    /// chains report a dotted name, so MemberAccessNode can look the whole path up as one variable
    /// key.
    /// </summary>
    internal abstract class Node
    {
        public abstract object Evaluate(EvaluationContext ctx);

        public virtual bool TryGetVariablePath(out string? path)
        {
            path = null;
            return false;
        }
    }

    internal sealed class LiteralNode : Node
    {
        private readonly object _value;

        public LiteralNode(object value)
        {
            _value = value;
        }

        public override object Evaluate(EvaluationContext ctx)
        {
            return _value;
        }
    }

    /// <summary>
    /// A bare name. Variables take precedence over type names, so a variable named like an
    /// allowlisted type shadows that type.
    /// </summary>
    internal sealed class IdentifierNode : Node
    {
        private readonly string _name;

        public IdentifierNode(string name)
        {
            _name = name;
        }

        public override object Evaluate(EvaluationContext ctx)
        {
            if (ctx.Variables != null && ctx.Variables.TryGetValue(_name, out var value))
            {
                return value;
            }

            if (ctx.Types.IsAllowedTypeName(_name))
            {
                // An allowed type name evaluates to a TypeReference marker, which MemberAccessNode
                // then routes to static member lookup.
                return new TypeReference(_name);
            }

            // An unknown name evaluates to null and is recorded in the caller's variables with a
            // null value, which the caller can inspect afterwards. A read-only dictionary throws
            // NotSupportedException, and that is ignored.
            if (ctx.Variables != null)
            {
                try { ctx.Variables[_name] = null!; }
                catch (NotSupportedException) { }
            }
            return null!;
        }

        public override bool TryGetVariablePath(out string? path)
        {
            path = _name;
            return true;
        }
    }

    internal sealed class FunctionCallNode : Node
    {
        private readonly string _name;
        private readonly List<Node> _args;

        public FunctionCallNode(string name, List<Node> args)
        {
            _name = name;
            _args = args;
        }

        public override object Evaluate(EvaluationContext ctx)
        {
            // The name is checked before any argument is evaluated, so an unknown function fails
            // without side effects from its arguments.
            if (!ctx.Functions.TryGetValue(_name, out var function))
            {
                throw new System.InvalidOperationException($"Function '{_name}' is not allowed.");
            }

            var values = EvaluateArgs(ctx);
            return function(values);
        }

        /// <summary>
        /// Arguments are all evaluated left to right before the call; function calls have no
        /// short-circuiting.
        /// </summary>
        private object[] EvaluateArgs(EvaluationContext ctx)
        {
            var values = new object[_args.Count];
            for (var i = 0; i < _args.Count; i++)
            {
                values[i] = _args[i].Evaluate(ctx);
            }

            return values;
        }
    }

    /// <summary>
    /// Evaluates every argument, then builds a DateTime the same way as the built-in DateTime
    /// function. This node does not go through the function table, so a custom "DateTime" function
    /// does not change its behaviour.
    /// </summary>
    internal sealed class NewDateTimeNode : Node
    {
        private readonly List<Node> _args;

        public NewDateTimeNode(List<Node> args)
        {
            _args = args;
        }

        public override object Evaluate(EvaluationContext ctx)
        {
            var values = new object[_args.Count];
            for (var i = 0; i < _args.Count; i++)
            {
                values[i] = _args[i].Evaluate(ctx);
            }

            if (values.Length == 3)
            {
                return new System.DateTime(ToInt(values[0]), ToInt(values[1]), ToInt(values[2]));
            }

            if (values.Length == 6)
            {
                return new System.DateTime(ToInt(values[0]), ToInt(values[1]), ToInt(values[2]), ToInt(values[3]), ToInt(values[4]), ToInt(values[5]));
            }

            throw new System.InvalidOperationException("DateTime constructor requires 3 or 6 arguments.");
        }

        private static int ToInt(object value)
        {
            return System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
    }

    internal sealed class MemberAccessNode : Node
    {
        private readonly Node _target;
        private readonly string _memberName;
        private readonly List<Node>? _args;

        public MemberAccessNode(Node target, string memberName, List<Node>? args)
        {
            _target = target;
            _memberName = memberName;
            _args = args;
        }

        public override object Evaluate(EvaluationContext ctx)
        {
            // Fast path for an argument-free chain such as "order.Customer.Name". Its dotted path
            // "order.Customer.Name" has root "order", and unless "order" is a type name the path
            // is first looked up as one flat variable key.
            if (_args == null && TryGetVariablePath(out var variablePath))
            {
                var rootName = GetRootName(variablePath!);
                if (!ctx.Types.IsAllowedTypeName(rootName!))
                {
                    // A flat key such as "order.Total" in the variables wins over reflecting into
                    // an "order" object, even if both are present.
                    if (ctx.Variables != null && ctx.Variables.TryGetValue(variablePath!, out var nestedVar))
                    {
                        return nestedVar;
                    }

                    var hasRootVariable = ctx.Variables != null && ctx.Variables.ContainsKey(rootName!);
                    // When the root variable is absent, the path is recorded with a null value and
                    // null is returned. A missing object therefore yields null instead of an
                    // exception, and the caller can see which path was asked for.
                    if (!hasRootVariable)
                    {
                        if (ctx.Variables != null)
                        {
                            try { ctx.Variables[variablePath!] = null!; }
                            catch (NotSupportedException) { }
                        }
                        return null!;
                    }
                }
            }

            // Reached for method calls, for type-rooted paths, and when the root variable exists
            // but no flat key matched. The target is then evaluated recursively, and if it is null
            // InvokeInstance throws.
            var target = _target.Evaluate(ctx) ?? null!;
            var args = new object[_args?.Count ?? 0];
            if (_args != null)
            {
                for (var i = 0; i < _args.Count; i++)
                {
                    args[i] = _args[i].Evaluate(ctx);
                }
            }

            // A TypeReference target means the left side named an allowlisted type, so the member
            // is looked up as static; every other value goes through the instance allowlist.
            if (target is TypeReference typeRef)
            {
                return ctx.Methods.InvokeStatic(typeRef, _memberName, args);
            }

            return ctx.Methods.InvokeInstance(target, _memberName, args);
        }

        /// <summary>
        /// Only chains without method calls all the way down to an IdentifierNode produce a path;
        /// "a.B()" or "f(x).Y" return false and are always resolved by reflection.
        /// </summary>
        public override bool TryGetVariablePath(out string? path)
        {
            path = null;
            if (_args != null)
            {
                return false;
            }

            if (!_target.TryGetVariablePath(out var targetPath))
            {
                return false;
            }

            path = $"{targetPath}.{_memberName}";
            return true;
        }

        private static string GetRootName(string variablePath)
        {
            var index = variablePath.IndexOf('.');
            if (index < 0)
            {
                return variablePath;
            }

            return variablePath.Substring(0, index);
        }
    }

    internal sealed class UnaryNode : Node
    {
        private readonly UnaryOperator _op;
        private readonly Node _operand;

        public UnaryNode(UnaryOperator op, Node operand)
        {
            _op = op;
            _operand = operand;
        }

        public override object Evaluate(EvaluationContext ctx)
        {
            var value = _operand.Evaluate(ctx);
            switch (_op)
            {
                case UnaryOperator.Negate:
                    // Negation always yields a decimal. A null operand converts to 0, and a
                    // non-numeric string makes Convert.ToDecimal throw FormatException.
                    return -ToDecimal(value);
                case UnaryOperator.Not:
                    // Convert.ToBoolean accepts bools, numbers (non-zero is true) and the strings
                    // "true"/"false" ignoring case; null gives false.
                    return !ToBoolean(value);
                default:
                    throw new System.InvalidOperationException("Unsupported unary operator.");
            }
        }

        private static decimal ToDecimal(object value)
        {
            return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        private static bool ToBoolean(object value)
        {
            return System.Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }
    }

    internal sealed class CastNode : Node
    {
        private readonly string _typeName;
        private readonly Node _operand;

        public CastNode(string typeName, Node operand)
        {
            _typeName = typeName;
            _operand = operand;
        }

        public override object Evaluate(EvaluationContext ctx)
        {
            // The target type is resolved before the operand is evaluated, so a disallowed cast
            // fails without evaluating its operand.
            if (!ctx.Types.TryResolveType(_typeName, out var targetType))
            {
                throw new System.InvalidOperationException($"Cast to '{_typeName}' is not allowed.");
            }

            var value = _operand.Evaluate(ctx);
            return ConvertValue(value, targetType);
        }

        /// <summary>
        /// Conversion rules in order: null is allowed except for non-nullable value types, object
        /// and already-matching values pass through unchanged, then string, enum (name ignoring
        /// case, or number), Guid and TimeSpan get dedicated parsing, and everything else goes
        /// through Convert.ChangeType. Every conversion failure is rethrown as
        /// InvalidOperationException with the original as inner exception.
        /// </summary>
        private static object ConvertValue(object value, Type targetType)
        {
            var underlying = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (value == null)
            {
                if (underlying.IsValueType && Nullable.GetUnderlyingType(targetType) == null)
                {
                    throw new System.InvalidOperationException($"Cannot cast null to non-nullable type '{underlying.Name}'.");
                }

                return null!;
            }

            if (underlying == typeof(object))
            {
                return value;
            }

            if (underlying.IsInstanceOfType(value))
            {
                return value;
            }

            try
            {
                if (underlying == typeof(string))
                {
                    return System.Convert.ToString(value, CultureInfo.InvariantCulture)!;
                }

                if (underlying.IsEnum)
                {
                    if (value is string stringValue)
                    {
                        return Enum.Parse(underlying, stringValue, true);
                    }

                    return Enum.ToObject(underlying, System.Convert.ToInt32(value, CultureInfo.InvariantCulture));
                }

                if (underlying == typeof(Guid))
                {
                    return value is Guid guid ? guid : Guid.Parse(System.Convert.ToString(value, CultureInfo.InvariantCulture)!);
                }

                if (underlying == typeof(TimeSpan))
                {
                    return value is TimeSpan ts ? ts : TimeSpan.Parse(System.Convert.ToString(value, CultureInfo.InvariantCulture)!, CultureInfo.InvariantCulture);
                }

                return System.Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
            }
            catch (System.Exception ex)
            {
                throw new System.InvalidOperationException($"Cannot cast value to '{underlying.Name}'.", ex);
            }
        }
    }

    internal sealed class BinaryNode : Node
    {
        private readonly BinaryOperator _op;
        private readonly Node _left;
        private readonly Node _right;

        public BinaryNode(BinaryOperator op, Node left, Node right)
        {
            _op = op;
            _left = left;
            _right = right;
        }

        public override object Evaluate(EvaluationContext ctx)
        {
            // And and Or short-circuit: the right operand is evaluated only when the left one does
            // not decide the result. For example, "x != null && x.Length > 0" skips x.Length when
            // x is null.
            var left = _left.Evaluate(ctx);
            if (_op == BinaryOperator.And && !ToBoolean(left))
            {
                return false;
            }

            if (_op == BinaryOperator.Or && ToBoolean(left))
            {
                return true;
            }

            var right = _right.Evaluate(ctx);

            switch (_op)
            {
                case BinaryOperator.Add:
                    return AddValues(left, right);
                case BinaryOperator.Subtract:
                    // Arithmetic always works in decimal, so "7 / 2" gives 3.5, not 3. A zero
                    // divisor in Divide or Modulo throws DivideByZeroException, and doubles
                    // outside decimal's range throw OverflowException in the conversion.
                    return ToDecimal(left) - ToDecimal(right);
                case BinaryOperator.Multiply:
                    return ToDecimal(left) * ToDecimal(right);
                case BinaryOperator.Divide:
                    return ToDecimal(left) / ToDecimal(right);
                case BinaryOperator.Modulo:
                    return ToDecimal(left) % ToDecimal(right);
                // Reaching And or Or here means the left side did not decide the result, so the
                // value is effectively ToBoolean(right).
                case BinaryOperator.And:
                    return ToBoolean(left) && ToBoolean(right);
                case BinaryOperator.Or:
                    return ToBoolean(left) || ToBoolean(right);
                case BinaryOperator.Equal:
                    return EqualsCaseInsensitive(left, right);
                case BinaryOperator.NotEqual:
                    return !EqualsCaseInsensitive(left, right);
                case BinaryOperator.Less:
                    return Compare(left, right) < 0;
                case BinaryOperator.LessOrEqual:
                    return Compare(left, right) <= 0;
                case BinaryOperator.Greater:
                    return Compare(left, right) > 0;
                case BinaryOperator.GreaterOrEqual:
                    return Compare(left, right) >= 0;
                case BinaryOperator.Matches:
                    // The left operand is the input and the right operand is the pattern, both
                    // with null read as "". Matching stops with RegexMatchTimeoutException after
                    // 250 ms.
                    return System.Text.RegularExpressions.Regex.IsMatch(
                        ToStringValue(left),
                        ToStringValue(right),
                        System.Text.RegularExpressions.RegexOptions.None,
                        TimeSpan.FromMilliseconds(250));
                default:
                    throw new System.InvalidOperationException("Unsupported binary operator.");
            }
        }

        /// <summary>
        /// If either side is a string, the values are concatenated, with null as "": "a" + 1 gives
        /// "a1" and 1 + "a" gives "1a". Otherwise both sides are added as decimals, so 1 + 2 gives
        /// 3 and null + 2 gives 2.
        /// </summary>
        private static object AddValues(object left, object right)
        {
            if (left is string || right is string)
            {
                return ToStringValue(left) + ToStringValue(right);
            }

            return ToDecimal(left) + ToDecimal(right);
        }

        private static decimal ToDecimal(object value)
        {
            return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        private static bool ToBoolean(object value)
        {
            return System.Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        private static string ToStringValue(object value)
        {
            return value == null ? string.Empty : System.Convert.ToString(value, CultureInfo.InvariantCulture)!;
        }

        /// <summary>
        /// Two strings are equal ignoring case ("ABC" == "abc" is true), and two numbers of any
        /// numeric types are compared as decimals (int 1 equals double 1.0). Everything else falls
        /// back to object.Equals, where null equals null and a number never equals its string form.
        /// </summary>
        private static bool EqualsCaseInsensitive(object left, object right)
        {
            if (left is string leftStr && right is string rightStr)
            {
                return string.Equals(leftStr, rightStr, StringComparison.OrdinalIgnoreCase);
            }

            if (IsNumeric(left) && IsNumeric(right))
            {
                return ToDecimal(left) == ToDecimal(right);
            }

            return object.Equals(left, right);
        }

        /// <summary>
        /// Char and bool are not treated as numeric here, so comparing a char with an int goes
        /// through object.Equals.
        /// </summary>
        private static bool IsNumeric(object value)
        {
            if (value == null)
            {
                return false;
            }

            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Two strings are ordered ordinally ignoring case, and two DateTimes chronologically. Any
        /// other pair is converted to decimal, so null compares as 0 and a DateTime against a
        /// number throws InvalidCastException.
        /// </summary>
        private static int Compare(object left, object right)
        {
            if (left is string leftStr && right is string rightStr)
            {
                return string.Compare(leftStr, rightStr, StringComparison.OrdinalIgnoreCase);
            }

            if (left is System.DateTime leftDt && right is System.DateTime rightDt)
            {
                return System.DateTime.Compare(leftDt, rightDt);
            }

            var leftValue = ToDecimal(left);
            var rightValue = ToDecimal(right);
            return leftValue.CompareTo(rightValue);
        }
    }

    /// <summary>
    /// Marker value for a bare allowlisted type name; it carries only the name so that InvokeStatic
    /// can look the alias up in its own table.
    /// </summary>
    internal sealed class TypeReference
    {
        public string Name { get; }
        public TypeReference(string name)
        {
            Name = name;
        }
    }
}
