/*
 * Code-behind for a window template in a resource dictionary that replaces the standard window
 * frame. Handlers wired to template parts drag, resize, minimize, maximize and close the owning
 * window. Every handler finds that window through ForWindowFromTemplate, so the sending element
 * must be a direct part of the Window's template. Resizing and the system menu work by sending
 * WM_SYSCOMMAND messages to the native handle. A single DispatcherTimer is created on the first
 * icon click and kept in this dictionary instance; it tells single clicks on the icon apart from
 * double clicks.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace cyravik.Client.ScanModule.CustomizedWindow
{
    public partial class cyravikRedWindowStyle : ResourceDictionary
    {
        private const int WM_SYSCOMMAND = 0x112;
        private const int SC_SIZE = 0xF000;
        private const int SC_KEYMENU = 0xF100;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Created lazily by IconMouseLeftButtonDown. Tag holds the icon element of the last single
        /// click, so the tick handler can find its window.
        /// </summary>
        private DispatcherTimer _systemMenuTimer = null;
        /// <summary>
        /// True between a single click and the timer tick; a double click clears it, which cancels
        /// the pending system menu.
        /// </summary>
        private bool _systemMenuSingleClick = false;

        #region Sizing Menu
        // Sizing actions which can be reference
        public enum SizingAction
        {
            North = 3,
            South = 6,
            East = 2,
            West = 1,
            NorthEast = 5,
            NorthWest = 4,
            SouthEast = 8,
            SouthWest = 7
        }

        private void OnSizeSouth(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.South);
        }

        private void OnSizeNorth(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.North);
        }

        private void OnSizeEast(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.East);
        }

        private void OnSizeWest(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.West);
        }

        private void OnSizeNorthWest(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.NorthWest);
        }

        private void OnSizeNorthEast(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.NorthEast);
        }

        private void OnSizeSouthEast(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.SouthEast);
        }

        private void OnSizeSouthWest(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.SouthWest);
        }

        /// <summary>
        /// Resizing starts only while the left button is down and the window is in Normal state, so
        /// maximized or minimized windows cannot be resized from their borders.
        /// </summary>
        private void OnSize(object sender, SizingAction action)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                sender.ForWindowFromTemplate(w =>
                {
                    if (w.WindowState == WindowState.Normal)
                        // equates to SendMessage(WindowInteropHelper.Handle, WM_SYSCOMMAND, SC_SIZE + direction, 0);
                        DragSize(w.GetWindowHandle(), action);
                });
            }
        }
        #endregion

        #region Icon Actions

        private void IconMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // If single click show Systemmenu after Doubleclick-timeout
            if (_systemMenuTimer == null)
            {
                _systemMenuTimer = new DispatcherTimer();
                // The interval equals the system double-click time in milliseconds, so the menu
                // opens only once a second click can no longer arrive.
                _systemMenuTimer.Interval = new TimeSpan(0, 0, 0, 0, System.Windows.Forms.SystemInformation.DoubleClickTime);
                _systemMenuTimer.Tick += (s, args) =>
                {
                    if (_systemMenuSingleClick)
                    {
                        // The timer is stopped on its first tick, so each single click opens the
                        // system menu at most once.
                        _systemMenuTimer.Stop();
                        _systemMenuSingleClick = false;
                        _systemMenuTimer.Tag.ForWindowFromTemplate(w => SendMessage(w.GetWindowHandle(), WM_SYSCOMMAND, (IntPtr)SC_KEYMENU, (IntPtr)0x20));
                    }
                };
            }

            // ClickCount 1 arms the timer, and 2 cancels it and closes the window; a third rapid
            // click matches neither branch and does nothing.
            if (e.ClickCount < 2)
            {
                // Start Doubleclick-timeout
                _systemMenuSingleClick = true;
                _systemMenuTimer.Tag = sender;
                _systemMenuTimer.Start();
            }
            else if (e.ClickCount == 2)
            {
                // Stop _systemMenuTimer when Doubleclick and close window
                _systemMenuTimer.Stop();
                _systemMenuSingleClick = false;
                sender.ForWindowFromTemplate(w => w.Close());
            }
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            sender.ForWindowFromTemplate(w => w.Close());
        }
        private void MinButtonClick(object sender, RoutedEventArgs e)
        {
            sender.ForWindowFromTemplate(w => w.WindowState=System.Windows.WindowState.Minimized);
        }
        private void MaxButtonClick(object sender, RoutedEventArgs e)
        {
            sender.ForWindowFromTemplate(w => w.WindowState = (w.WindowState == System.Windows.WindowState.Maximized ? System.Windows.WindowState.Normal : System.Windows.WindowState.Maximized));
        }

        #endregion Icon Actions

        #region TitleBar Actions

        private void TitleBarMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click on the title bar toggles the maximized state through MaxButtonClick;
            // a single press starts a native drag move.
            if (e.ClickCount > 1)
            {
                MaxButtonClick(sender, e);
            }
            else if (e.LeftButton == MouseButtonState.Pressed)
            {
                sender.ForWindowFromTemplate(w => w.DragMove());
            }

        }

        private void TitleBarMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                sender.ForWindowFromTemplate(w =>
                {
                    // Drag to restore. Set window position correct before calling DragMove.
                    if (w.WindowState == System.Windows.WindowState.Maximized)
                    {
                        w.BeginInit();
                        const double ReDragWidth = 40;

                        var mousePosition = e.MouseDevice.GetPosition(w);
                        // Both widths stay at least ReDragWidth (40), so the ratio below never
                        // divides by zero. Example: a maximized width of 1920 gives 1840; if the
                        // width read after restoring is 1000, normalWidth is 920, and a mouse X of
                        // 1000 puts Left at (1000 - 40) * (1 - 920 / 1840) = 480.
                        var temporaryWidth = Math.Max(w.ActualWidth - 2 * ReDragWidth, ReDragWidth);

                        w.WindowState = System.Windows.WindowState.Normal;

                        var normalWidth = Math.Max(w.ActualWidth - 2 * ReDragWidth, ReDragWidth);

                        w.Left = (mousePosition.X - ReDragWidth) * (1 - normalWidth / temporaryWidth);
                        w.Top = -7;
                        w.EndInit();
                        w.DragMove();
                    }
                }
                );
            }
        }

        #endregion TitleBar Actions

        private void DragSize(IntPtr handle, SizingAction sizingAction)
        {
            // The command value is SC_SIZE plus the direction, so East gives 0xF002 and SouthEast
            // gives 0xF008.
            SendMessage(handle, WM_SYSCOMMAND, (IntPtr)(SC_SIZE + (int)sizingAction), IntPtr.Zero);
            SendMessage(handle, 0x202, IntPtr.Zero, IntPtr.Zero);
        }

    }
}
