namespace cyravik.SetupUI
{
    /// <summary>
    /// The setup's main view model: the install options the dialog edits.
    /// </summary>
    public class RootViewModel : PropertyNotifyBase
    {
        string installDirectory;
        public string InstallDirectory
        {
            get { return installDirectory; }
            set
            {
                // Only a real change raises PropertyChanged, so equal values assigned through
                // bindings cause no notification.
                if (installDirectory != value)
                {
                    installDirectory = value;
                    OnPropertyChanged("InstallDirectory");
                }
            }
        }

        int initialHttpsPort;
        public int InitialHttpsPort
        {
            get { return initialHttpsPort; }
            set
            {
                if (initialHttpsPort != value)
                {
                    initialHttpsPort = value;
                    OnPropertyChanged("InitialHttpsPort");
                }
            }
        }
    }
}
