/*
 * Code-behind for a XAML user control whose constructor only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace LayoutEditor
{
    public partial class TranslateVisualControl : UserControl
    {
        public TranslateVisualControl()
        {
            this.InitializeComponent();
        }
    }
}
