/*
 * Builds two case-insensitive tables from AllowedTypeCatalog in CreateDefault, each mapping an
 * alias to a CLR type. One table holds names allowed for static access and the other holds cast
 * targets. IsAllowedTypeName and TryResolveType each consult only their own table.
 */
using System;
using System.Collections.Generic;

namespace cyravik.Services.Helper.ConditionHelper.DslExpressionEvaluator
{
	/// <summary>
	/// Resolves allowed type names to CLR types
	/// using <see cref="AllowedTypeCatalog"/> as the single source of truth.
	/// Only types explicitly allowed there can be resolved.
	/// </summary>
	internal sealed class TypeRegistry
	{
		private readonly Dictionary<string, Type> _allowedTypeNames;
		private readonly Dictionary<string, Type> _allowedCastTypeNames;

		private TypeRegistry(IDictionary<string, Type> allowedTypeNames, IDictionary<string, Type> allowedCastTypeNames)
		{
			// Copies into new dictionaries with an ignore-case comparer, so lookups stay
			// case-insensitive whatever comparer the arguments use.
			_allowedTypeNames = new Dictionary<string, Type>(allowedTypeNames, StringComparer.OrdinalIgnoreCase);
			_allowedCastTypeNames = new Dictionary<string, Type>(allowedCastTypeNames, StringComparer.OrdinalIgnoreCase);
		}

		public static TypeRegistry CreateDefault()
		{
			var typeDictionary = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
			var castDictionary = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
			foreach (AllowedTypeDefinition definition in AllowedTypeCatalog.GetAll())
			{
				// A definition lands in either table, both or neither, according to its two flags.
				// For aliases that are equal ignoring case, the later definition overwrites the
				// earlier one.
				if (definition.AllowStaticAccess)
				{
					typeDictionary[definition.Alias] = definition.Type;
				}

				if (definition.AllowCast)
				{
					castDictionary[definition.Alias] = definition.Type;
				}
			}

			return new TypeRegistry(typeDictionary, castDictionary);
		}

		public bool IsAllowedTypeName(string name)
		{
			// Checks only the static-access table, so an alias allowed just for casts returns
			// false here.
			return _allowedTypeNames.ContainsKey(name);
		}

		public bool TryResolveType(string name, out Type type)
		{
			// Looks only in the cast table, so an alias allowed just for static access is not
			// resolved; type is null when this returns false.
			return _allowedCastTypeNames.TryGetValue(name, out type);
		}
	}
}
