/*
 * Exposes one shared map from string keys to lists of strings.
 */
using System.Collections.Generic;

namespace cyravik.Admin.Resources
{
    public static partial class PackageContents
    {
        /// <summary>
        /// Readonly fixes only the reference; entries and lists stay mutable.
        /// </summary>
        public static readonly Dictionary<string, List<string>> Packages;
    }
}
