using System.Windows;
using System.Windows.Controls;

namespace cyravik.Client.Update
{
    /// <summary>
    /// Tells the user that an update is available: Install (DialogResult true) or Later (false).
    /// </summary>
    public class UpdateMessage : Window
    {
        public UpdateMessage()
        {
            Title = System.Windows.Forms.Application.ProductName;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Button install = new Button { Content = "Install", Margin = new Thickness(6), MinWidth = 80, IsDefault = true };
            install.Click += (s, e) => DialogResult = true;
            Button later = new Button { Content = "Later", Margin = new Thickness(6), MinWidth = 80, IsCancel = true };
            later.Click += (s, e) => DialogResult = false;
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(install);
            buttons.Children.Add(later);
            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = "A new version of the client is available. Install it now? The client restarts afterwards.", Margin = new Thickness(6) });
            panel.Children.Add(buttons);
            Content = panel;
        }
    }

    /// <summary>
    /// Shown while the update runs; Done (DialogResult true) closes it when the updater reports
    /// LockViewer, before it ends the client to install. Cancel (DialogResult false) is reported
    /// to the updater as an update error.
    /// </summary>
    public class UpdateProgress : Window
    {
        public UpdateProgress()
        {
            Title = System.Windows.Forms.Application.ProductName;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Button cancel = new Button { Content = "Cancel", Margin = new Thickness(6), MinWidth = 80, IsCancel = true, HorizontalAlignment = HorizontalAlignment.Right };
            cancel.Click += (s, e) => DialogResult = false;
            StackPanel panel = new StackPanel { Margin = new Thickness(12), MinWidth = 300 };
            panel.Children.Add(new TextBlock { Text = "The update is being installed…", Margin = new Thickness(6) });
            panel.Children.Add(new ProgressBar { IsIndeterminate = true, Height = 16, Margin = new Thickness(6) });
            panel.Children.Add(cancel);
            Content = panel;
        }

        public void Done()
        {
            if (IsVisible)
            {
                DialogResult = true;
            }
        }
    }
}
