// Stand-in for WAFramework.Atom and AtomBehavior (novaPDF SDK WAFramework): the base of the SDK's small
// editing controls, with the behaviour (available / visible / collapsable) a host can impose on each atom.
using System.Windows;
using System.Windows.Controls;

namespace WAFramework
{
    public class AtomBehavior
    {
        public bool IsAvailable { get; set; }

        public bool IsVisible { get; set; }

        public bool IsCollapsable { get; set; }
    }

    public class Atom : UserControl
    {
        public Atom()
        {
            Behavior = new AtomBehavior() { IsAvailable = true, IsVisible = true, IsCollapsable = false };
        }

        public AtomBehavior Behavior { get; set; }

        public void Enable(bool enable)
        {
            IsEnabled = enable;
        }

        public void Collapse(bool collapse)
        {
            if (collapse)
                Visibility = Visibility.Collapsed;
        }
    }
}
