/*
 * Holds two case-insensitive maps from alias to type, built from AllowedTypeCatalog. One map holds
 * aliases allowed for static access and is checked by IsAllowedTypeName. The other holds aliases
 * allowed as cast targets and is resolved by TryResolveType. A catalog definition can land in both
 * maps, one, or neither. A later definition with the same alias overwrites an earlier one.
 */
using System;
using System.Collections.Generic;

namespace cyravik.AutoProfiler.Logic.Helper.ConditionHelper.DslExpressionEvaluator
{
    internal sealed class TypeRegistry
    {
        private readonly Dictionary<string, Type> _allowedTypeNames;
        private readonly Dictionary<string, Type> _allowedCastTypeNames;
        private TypeRegistry(
            IDictionary<string, Type> allowedTypeNames,
            IDictionary<string, Type> allowedCastTypeNames)
        {
            // Copies the given maps so the registry does not share the caller's dictionaries.
            _allowedTypeNames = new Dictionary<string, Type>(
                allowedTypeNames,
                StringComparer.OrdinalIgnoreCase);

            _allowedCastTypeNames = new Dictionary<string, Type>(
                allowedCastTypeNames,
                StringComparer.OrdinalIgnoreCase);
        }

        public static TypeRegistry CreateDefault()
        {
            var allowedTypeNames = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
            var allowedCastTypeNames = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

            foreach (AllowedTypeDefinition definition in AllowedTypeCatalog.GetAll())
            {
                if (definition.AllowStaticAccess)
                {
                    allowedTypeNames[definition.Alias] = definition.Type;
                }

                if (definition.AllowCast)
                {
                    allowedCastTypeNames[definition.Alias] = definition.Type;
                }
            }

            return new TypeRegistry(allowedTypeNames, allowedCastTypeNames);
        }

        public bool IsAllowedTypeName(string name)
        {
            return _allowedTypeNames.ContainsKey(name);
        }

        /// <summary>
        /// Consults only the cast map, so an alias that allows only static access returns false
        /// here.
        /// </summary>
        public bool TryResolveType(string name, out Type type)
        {
            return _allowedCastTypeNames.TryGetValue(name, out type);
        }
    }
}
