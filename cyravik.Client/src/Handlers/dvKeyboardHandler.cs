using CefSharp;
using cyravik.Client.Connector;
using log4net;

namespace cyravik.Client.Handlers
{
    /// <summary>
    /// Class KeyboardHandler which implements <seealso cref="IKeyboardHandler" />
    /// </summary>
    /// <seealso cref="IKeyboardHandler" />
    public class dvKeyboardHandler : IKeyboardHandler
    {
        private DesktopConnector _desktopConnector;

        /// <summary>
        /// A dvKeyboardHandler
        /// </summary>
        /// <param name="desktopConnector">The desktop connector.</param>
        public dvKeyboardHandler(DesktopConnector desktopConnector)
        {
            // The connector is not checked for null, so a null one would only fail on the first
            // Escape press.
            _desktopConnector = desktopConnector;
        }

        /// <summary>
        /// Called after the renderer and JavaScript in the page has had a chance to handle the event.
        /// </summary>
        /// <param name="browserControl">The ChromiumWebBrowser control representing the browser</param>
        /// <param name="browser">An instance of IBrowser</param>
        /// <param name="type">The type of keyboard event</param>
        /// <param name="windowsKeyCode">The Windows key code for the event.</param>
        /// <param name="nativeKeyCode">The native key code for the event.</param>
        /// <param name="modifiers">Indicates whether the event is related to the left or right
        /// shift, alt and ctrl keys and the state of the various function keys.</param>
        /// <param name="isSystemKey">true if this is a "system key" event (See http://msdn.microsoft.com/en-us/library/ms646286(VS.85).aspx for details)</param>
        /// <returns>Return true if the keyboard event was handled or
        /// false otherwise.</returns>
        public bool OnKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            // Every key event is reported as unhandled here. The only reaction to a key happens in
            // OnPreKeyEvent.
            return false;
        }

        /// <summary>
        /// Called before keyboard input is sent to the renderer. Also called if there are no
        /// registered callbacks for the event. The isKeyboardShortcut value will be set to true
        /// if the event is a keyboard shortcut.
        /// </summary>
        /// <param name="browserControl">The ChromiumWebBrowser control representing the browser</param>
        /// <param name="browser">An instance of IBrowser</param>
        /// <param name="type">The type of keyboard event</param>
        /// <param name="windowsKeyCode">The Windows key code for the event.</param>
        /// <param name="nativeKeyCode">The native key code for the event.</param>
        /// <param name="modifiers">Indicates whether the event is related to the left or right
        /// shift, alt and ctrl keys and the state of the various function keys.</param>
        /// <param name="isSystemKey">true if this is a "system key" event (See http://msdn.microsoft.com/en-us/library/ms646286(VS.85).aspx for details)</param>
        /// <param name="isKeyboardShortcut">true if the event is a keyboard shortcut.</param>
        /// <returns>To allow the event to propagate to the browser and other
        /// handlers return false. If the event should be handled in the context
        /// of the called function then return true.</returns>
        /// <remarks>WM_KEYUP and WM_KEYDOWN are always sent to handlers even if there are
        /// no registered callbacks.</remarks>
        public bool OnPreKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
        {
            // Only the key code is compared; type and modifiers are ignored. ExitFullScreenMode
            // therefore runs for every Escape event CEF delivers, such as key down and again key
            // up, and with any modifier held.
            if (windowsKeyCode == (int)System.Windows.Forms.Keys.Escape)
            {
                _desktopConnector.ExitFullScreenMode();
            }
            // False is returned even for Escape, so the key still reaches the page and the web
            // client can react to it too.
            return false;
        }
    }
}
