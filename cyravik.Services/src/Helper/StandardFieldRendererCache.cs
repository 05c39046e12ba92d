/*
 * Keeps, for each object type id, the custom renderer name configured for each standard object
 * field, so that lookups by property name need no database access. UpdateFromDefinitions rebuilds
 * the cache from object type definitions and marks it populated. GetCustomRendererForProperty
 * translates a property name to its OBJ_ field name and then looks that name up under the type.
 * Invalidate empties the cache and makes every lookup return null until the next update.
 */
using cyravik.Data.Dal;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace cyravik.Services.Helper
{
    /// <summary>
    /// Provides in-memory caching of custom renderer settings for standard document fields per document type.
    /// Custom renderers are stored as string names that can be resolved at render-time via ICustomRendererProvider.
    /// Call <see cref="UpdateFromDefinitions"/> at server startup to initialize the cache.
    /// </summary>
    internal static class StandardFieldRendererCache
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");

        // Mapping from standard object property names to database field names (OBJ_*)
        private static readonly Dictionary<string, string> _propertyToFieldNameMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { nameof(cyravik.Data.Dal.Objects.Name), "OBJ_NAME" },
            { nameof(cyravik.Data.Dal.Objects.Description), "OBJ_DESCRIPTION" },
            { nameof(cyravik.Data.Dal.Objects.Barcode), "OBJ_BARCODE" },
            { nameof(cyravik.Data.Dal.Objects.Documenttype), "OBJ_DOCUMENTTYPE" },
            { nameof(cyravik.Data.Dal.Objects.Externalvouchernumber), "OBJ_EXTERNALVOUCHERNUMBER" },
            { nameof(cyravik.Data.Dal.Objects.Mailfrom), "OBJ_MAILFROM" },
            { nameof(cyravik.Data.Dal.Objects.Mailto), "OBJ_MAILTO" },
            { nameof(cyravik.Data.Dal.Objects.Mailcc), "OBJ_MAILCC" },
            { nameof(cyravik.Data.Dal.Objects.Mailbcc), "OBJ_MAILBCC" },
            { nameof(cyravik.Data.Dal.Objects.Mailsubject), "OBJ_MAILSUBJECT" },
            { nameof(cyravik.Data.Dal.Objects.Mailmessageid), "OBJ_MAILMESSAGEID" },
            { nameof(cyravik.Data.Dal.Objects.Transactionkey), "OBJ_TRANSACTIONKEY" },
            { nameof(cyravik.Data.Dal.Objects.Transactiontype), "OBJ_TRANSACTIONTYPE" },
            { nameof(cyravik.Data.Dal.Objects.Vouchernumber), "OBJ_VOUCHERNUMBER" },
            { nameof(cyravik.Data.Dal.Objects.Vouchertype), "OBJ_VOUCHERTYPE" },
            { nameof(cyravik.Data.Dal.Objects.Deletereasontext), "OBJ_DELETEREASON" },
            { nameof(cyravik.Data.Dal.Objects.Fileextension), "OBJ_FILEEXTENSION" },
            { nameof(cyravik.Data.Dal.Objects.Createdusername), "OBJ_USERCREATED" },
            { nameof(cyravik.Data.Dal.Objects.Editedusername), "OBJ_USEREDITED" }
        };

        /// <summary>
        /// Nested cache: objectTypeId -> (fieldNameUpper -> customrendererName)
        /// </summary>
        private static readonly ConcurrentDictionary<int, Dictionary<string, string>> _cache
            = new ConcurrentDictionary<int, Dictionary<string, string>>();

        /// <summary>
        /// The flag is volatile because it is written by updates and invalidation and read by
        /// lookups, which may run on other threads.
        /// </summary>
        private static volatile bool _isPopulated = false;

        internal static bool IsPopulated => _isPopulated;

        /// <summary>
        /// Only definitions that have an object type, a field name, a renderer, and a field name
        /// among the mapped OBJ_ names are kept; all others are dropped.
        /// </summary>
        internal static void UpdateFromDefinitions(IList<Objecttypedefinition> definitions)
        {
            // A null or empty list marks the cache populated without clearing it, so entries from
            // an earlier update remain in place.
            if (definitions == null || definitions.Count == 0)
            {
                _isPopulated = true;
                return;
            }

            try
            {
                var knownFieldNames = new HashSet<string>(
                    _propertyToFieldNameMap.Values,
                    StringComparer.OrdinalIgnoreCase);

                _cache.Clear();

                var grouped = definitions
                    .Where(otd => otd.Objecttype != null
                                  && !string.IsNullOrEmpty(otd.Fieldname)
                                  && !string.IsNullOrEmpty(otd.Customrenderer)
                                  && knownFieldNames.Contains(otd.Fieldname))
                    .GroupBy(otd => otd.Objecttype.Objecttypeid);

                foreach (var group in grouped)
                {
                    var fieldMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var otd in group)
                    {
                        // If a type has two definitions for the same field, the later one in the
                        // list wins.
                        fieldMap[otd.Fieldname.ToUpperInvariant()] = otd.Customrenderer;
                    }
                    _cache[group.Key] = fieldMap;
                }

                // The flag is set only after the rebuild finishes; if an exception occurs, the
                // flag keeps its earlier value, while the cache may be cleared or only partly
                // rebuilt.
                _isPopulated = true;


            }
            catch (Exception ex)
            {
                _log.WarnFormat("StandardFieldRendererCache: Error updating cache: {0}", ex.Message);
            }
        }

        /// <summary>
        /// For example, objectTypeId 5 with propertyName "mailto" maps case-insensitively to
        /// "OBJ_MAILTO", then returns the renderer stored under type 5 for that field; it returns
        /// null if the cache is not populated, the property is unmapped, the type has no entry, or
        /// the field has no renderer.
        /// </summary>
        internal static string GetCustomRendererForProperty(int objectTypeId, string propertyName)
        {
            if (!_isPopulated) return null;

            if (!_propertyToFieldNameMap.TryGetValue(propertyName, out var fieldName))
                return null;

            if (!_cache.TryGetValue(objectTypeId, out var fieldMap))
                return null;

            fieldMap.TryGetValue(fieldName, out var customRenderer);
            return customRenderer;
        }

        internal static void Invalidate()
        {
            // The flag is cleared before the dictionary, so lookups that start after this point
            // return null instead of reading a half-emptied cache.
            _isPopulated = false;
            _cache.Clear();
        }
    }
}
