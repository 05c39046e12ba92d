using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Plugins.WorkflowActionPlugin {
    /// <summary>
    /// Marks an action property as configurable; may appear once per property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false )]
    public class WorkflowActionConfigurationAttribute : dvObjectProperty {

        /// <summary>
        /// Holds a value indicating whether empty strings should be replaced by NullText value
        /// </summary>
        public bool ReplaceEmptyStringsByNullText { get; set; }
    }
}
