using System.Windows;
using System.Windows.Controls;

namespace cyravik.Client
{
    /// <summary>
    /// Asks what to do after the Windows single sign-on failed: Retry (DialogResult true, the web
    /// client is loaded again) or Quit (false, the client closes).
    /// </summary>
    public class CustomMessage : Window
    {
        public CustomMessage()
        {
            Title = System.Windows.Forms.Application.ProductName;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Button retry = new Button { Content = "Retry", Margin = new Thickness(6), MinWidth = 80, IsDefault = true };
            retry.Click += (s, e) => DialogResult = true;
            Button quit = new Button { Content = "Quit", Margin = new Thickness(6), MinWidth = 80, IsCancel = true };
            quit.Click += (s, e) => DialogResult = false;
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(retry);
            buttons.Children.Add(quit);
            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = "The single sign-on with your Windows account failed.", Margin = new Thickness(6) });
            panel.Children.Add(buttons);
            Content = panel;
        }
    }
}
