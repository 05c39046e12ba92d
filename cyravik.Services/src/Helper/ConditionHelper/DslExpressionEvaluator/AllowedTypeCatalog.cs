/*
 * Defines a fixed whitelist of .NET types that the DSL expression evaluator may name, each under a
 * text alias with three permissions: calling static members, using instance members, and casting
 * to the type. AllowedTypeDefinition is an immutable record whose values are all set in its
 * constructor. AllowedTypeCatalog holds one static array of these records, built when the class is
 * first used and exposed through GetAll.
 */
using System;
using System.Collections.Generic;

namespace cyravik.Services.Helper.ConditionHelper.DslExpressionEvaluator
{
	/// <summary>
	/// Immutable: every property is get-only and assigned once in the constructor, so a definition
	/// cannot change after the catalog builds it.
	/// </summary>
	internal sealed class AllowedTypeDefinition
	{
		public AllowedTypeDefinition(string alias, Type type, bool allowStaticAccess, bool allowInstanceAccess, bool allowCast)
		{
			Alias = alias;
			Type = type;
			AllowStaticAccess = allowStaticAccess;
			AllowInstanceAccess = allowInstanceAccess;
			AllowCast = allowCast;
		}

		public string Alias { get; }
		public Type Type { get; }
		public bool AllowStaticAccess { get; }
		public bool AllowInstanceAccess { get; }
		public bool AllowCast { get; }
	}

	internal static class AllowedTypeCatalog
	{
		/// <summary>
		/// Framework names such as Int32 allow static, instance and cast use, while C# keyword
		/// aliases such as int, and the Object entry, allow only casting. Convert, Math, Regex and
		/// StringComparison allow only static access. The same Type can appear twice with different
		/// flags, as with typeof(int) under Int32 and int, so a lookup keyed by Type rather than
		/// alias finds two entries.
		/// </summary>
		private static readonly AllowedTypeDefinition[] Definitions = new[]
		{
			new AllowedTypeDefinition("Convert", typeof(Convert), true, false, false),
			new AllowedTypeDefinition("Math", typeof(Math), true, false, false),
			new AllowedTypeDefinition("Regex", typeof(System.Text.RegularExpressions.Regex), true, false, false),
			new AllowedTypeDefinition("String", typeof(string), true, true, true),
			new AllowedTypeDefinition("StringComparison", typeof(StringComparison), true, false, false),
			new AllowedTypeDefinition("DateTime", typeof(DateTime), true, true, true),
			new AllowedTypeDefinition("DateTimeOffset", typeof(DateTimeOffset), true, true, true),
			new AllowedTypeDefinition("TimeSpan", typeof(TimeSpan), true, true, true),
			new AllowedTypeDefinition("Guid", typeof(Guid), true, true, true),
			new AllowedTypeDefinition("Boolean", typeof(bool), true, true, true),
			new AllowedTypeDefinition("bool", typeof(bool), false, false, true),
			new AllowedTypeDefinition("Byte", typeof(byte), true, true, true),
			new AllowedTypeDefinition("SByte", typeof(sbyte), true, true, true),
			new AllowedTypeDefinition("Int16", typeof(short), true, true, true),
			new AllowedTypeDefinition("short", typeof(short), false, false, true),
			new AllowedTypeDefinition("UInt16", typeof(ushort), true, true, true),
			new AllowedTypeDefinition("ushort", typeof(ushort), false, false, true),
			new AllowedTypeDefinition("Int32", typeof(int), true, true, true),
			new AllowedTypeDefinition("int", typeof(int), false, false, true),
			new AllowedTypeDefinition("UInt32", typeof(uint), true, true, true),
			new AllowedTypeDefinition("uint", typeof(uint), false, false, true),
			new AllowedTypeDefinition("Int64", typeof(long), true, true, true),
			new AllowedTypeDefinition("long", typeof(long), false, false, true),
			new AllowedTypeDefinition("UInt64", typeof(ulong), true, true, true),
			new AllowedTypeDefinition("ulong", typeof(ulong), false, false, true),
			new AllowedTypeDefinition("Single", typeof(float), true, true, true),
			new AllowedTypeDefinition("float", typeof(float), false, false, true),
			new AllowedTypeDefinition("Double", typeof(double), true, true, true),
			new AllowedTypeDefinition("Decimal", typeof(decimal), true, true, true),
			new AllowedTypeDefinition("Char", typeof(char), true, true, true),
			new AllowedTypeDefinition("Object", typeof(object), false, false, true)
		};

		/// <summary>
		/// Returns the same static array on every call, not a copy, in declaration order.
		/// </summary>
		public static IEnumerable<AllowedTypeDefinition> GetAll()
		{
			return Definitions;
		}
	}
}
