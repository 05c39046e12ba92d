/*
 * Code-behind for a XAML resource dictionary; the constructor loads its markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace cyravik.Client.Setup.UI.Resources
{
    /// <summary>
    /// DefaultStyle.xaml Logik für Code-Behind
    /// </summary>
    public partial class DefaultStyle : ResourceDictionary
    {
        public DefaultStyle()
        {
            InitializeComponent();
        }
    }
}
