namespace cyravik.AutoProfiler.Logic.Settings
{
    using System.ComponentModel;

    /// <summary>
    /// DataLookup settings for parser configuration.
    /// </summary>
    public class DataLookupSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Only Name notifies listeners; changes to the other properties raise no event.
        /// </summary>
        private string _name;

        /// <summary>
        /// Creates a new instance of <see cref="DataLookupSettings"/>.
        /// </summary>
        public DataLookupSettings()
        {
        }

        /// <summary>
        /// Gets or sets the name for this DataLookup configuration.
        /// </summary>
        public string Name
        {
            get { return _name; }
            // Raises PropertyChanged on every assignment, even when the new value equals the old
            // one.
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
        /// Gets or sets the description for this DataLookup configuration.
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

        public string ConnectionString { get; set; }

        public string DataFetchStatement { get; set; }

        public string DataUpdateStatement { get; set; }

        /// <summary>
        /// False on a new instance, as Enabled is, so no warning is logged until it is set.
        /// </summary>
        public bool LogWarningForNoResults { get; set; }

        /// <summary>
        /// Null or empty names show as "DataLookup" in lists; a whitespace-only name is returned
        /// unchanged.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(Name))
                return "DataLookup";
            return Name;
        }
        /// <summary>
        /// System definition for notifying clients of a property change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
