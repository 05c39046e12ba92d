namespace cyravik.AutoProfiler.Logic.Settings
{
    using System.ComponentModel;

    /// <summary>
    /// Settings for an Script entry.
    /// </summary>
    public class ScriptSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for Name. Only Name raises PropertyChanged, so edits to ScriptCode,
        /// ScriptFile or ScriptType go unannounced. A new instance has ScriptType PerDocument, the
        /// enum's zero value.
        /// </summary>
        private string _name;

        /// <summary>
        /// Creates a new instance of <see cref="ScriptSettings"/>.
        /// </summary>
        public ScriptSettings()
        {
        }

        /// <summary>
        /// Gets or sets the name for this Script configuration.
        /// </summary>
        public string Name
        {
            get { return _name; }
            // Notifies on every assignment, even an unchanged value; null is stored and announced
            // like any other name.
            set
            {
                _name = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the description for this Script configuration.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets if this configuration is enabled.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the condition when to activate this configuration.
        /// </summary>
        public string Condition { get; set; }

        /// <summary>
        /// Gets or sets the script code that should be executed.
        /// </summary>
        public string ScriptCode { get; set; }

        /// <summary>
        /// Gets or sets the script file that should be executed.
        /// </summary>
        public string ScriptFile { get; set; }

        /// <summary>
        /// Gets or sets the script type.
        /// </summary>
        public AutoProfilerScriptType ScriptType { get; set; }

        /// <summary>
        /// Null or empty names show as "Script"; whitespace-only names are returned as they are.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(Name))
                return "Script";
            return Name;
        }

        /// <summary>
        /// System definition for notifying clients of a property change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Specifies how the script is executed.
        /// </summary>
        public enum AutoProfilerScriptType
        {
            /// <summary>
            /// The script is called per document. 
            /// </summary>
            PerDocument,
            /// <summary>
            /// The script is called per page.
            /// </summary>
            PerPage
        }
    }
}
