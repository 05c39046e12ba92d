/*
 * Watches for the web client's style URL and turns its two hex color parameters into the
 * connector's ColorTheme, which recolors the WPF window; every request continues unchanged.
 */
using System.Text.RegularExpressions;
using CefSharp;
using CefSharp.Handler;
using cyravik.AdminClient.Connector;
using cyravik.AdminClient.Helper;
using cyravik.Services.Branding;
using log4net;
using System.Drawing;

namespace cyravik.AdminClient.Handlers
{
    public class dvResourceRequestHandler : ResourceRequestHandler
    {
        DesktopConnector _desktopConnector = null;

        public dvResourceRequestHandler(DesktopConnector desktopConnector) 
        {
            _desktopConnector = desktopConnector;
        }

        protected override CefReturnValue OnBeforeResourceLoad( IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback )
        {
            // With an already disposed callback the check is skipped and the theme is not updated
            // for that request.
            if ( !callback.IsDisposed )
            {
                using ( callback )
                {
                    // Matches e.g.
                    // .../webclient/cyravikAdmin/resources/style?Color1=1a2b3c&Color2=FFFFFF
                    // ignoring case, giving #1a2b3c and #FFFFFF; Color1 must come first and each
                    // value needs exactly six hex digits, otherwise the theme is left alone.
                    Match thisMatch = Regex.Match(request.Url, @".*webclient/cyravikAdmin/resources/style\?Color1=([A-Fa-f0-9]{6})&Color2=([A-Fa-f0-9]{6}).*", RegexOptions.IgnoreCase);
                    if(thisMatch.Success)
                    {
                        if (ClientBrandManager.GlobalProfile.Restrictions.AllowCustomColors)
                        {
                            _desktopConnector.ColorTheme = new ColorTheme
                            {
                                Color1 = ColorTranslator.FromHtml("#"+ thisMatch.Groups[1].Value),
                                Color2 = ColorTranslator.FromHtml("#"+ thisMatch.Groups[2].Value)
                            };
                        }
                        else
                        {
                            // Custom colors are not allowed, so the profile's product colors
                            // replace those in the URL.
                            _desktopConnector.ColorTheme = new ColorTheme
                            {
                                Color1 = ColorTranslator.FromHtml("#" + ClientBrandManager.GlobalProfile.ProductColor1),
                                Color2 = ColorTranslator.FromHtml("#" + ClientBrandManager.GlobalProfile.ProductColor2)
                            };
                        }
                    }
                }
            }
            return CefReturnValue.Continue;
        }
    }
}
