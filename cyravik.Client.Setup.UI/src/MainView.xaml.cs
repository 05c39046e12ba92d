using System.Windows;

namespace cyravik.Client.Setup.UI
{
    /// <summary>
    /// The setup window: the wizard's current page with Previous / Next / Cancel.
    /// </summary>
    public partial class MainView : Window
    {
        public MainView(MainViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
