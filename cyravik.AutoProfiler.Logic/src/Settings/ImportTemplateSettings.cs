namespace cyravik.AutoProfiler.Logic.Settings
{
    using System.ComponentModel;

    /// <summary>
    /// Settings for an Import Template entry.
    /// </summary>
    public class ImportTemplateSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for Name; the other properties are plain auto-properties and announce no
        /// change.
        /// </summary>
        private string _name;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportTemplateSettings"/> class.
        /// </summary>
        public ImportTemplateSettings()
        {
        }

        /// <summary>
        /// Gets or sets the name for this Import Template configuration.
        /// </summary>
        public string Name
        {
            get { return _name; }
            // Raised on every assignment, including one that leaves the value unchanged.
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
        /// Gets or sets the description for this Import Template configuration.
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
        /// Holds the template as a plain string; nothing here checks that it is well-formed XML.
        /// </summary>
        public string XmlContent { get; set; }

        /// <summary>
        /// Null or empty names fall back to "AutoProfiler", not to a label matching this class as
        /// the other settings classes do.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(Name))
                return "AutoProfiler";
            return Name;
        }
        /// <summary>
        /// System definition for notifying clients of a property change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
