using System.Windows;

namespace cyravik.SetupUI
{
    /// <summary>
    /// The install options dialog: install folder, HTTPS port, Apply / Cancel (InstallConfigurationViewModel).
    /// </summary>
    public partial class InstallConfigurationView : Window
    {
        public InstallConfigurationView()
        {
            InitializeComponent();
        }
    }
}
