/*
 * Builds the model for the Index login page: URL prefix, version, platform, branding title and
 * colours, startup mode and UI culture. The startup mode comes from the request but, when simple
 * installation is supported, the install manager's state can override it. The culture comes from a
 * "Language" cookie, then the first Accept-Language entry, then the server's current culture.
 */
using cyravik.Admin.Common;
using cyravik.Admin.Events;
using cyravik.Admin.Helpers;
using cyravik.Admin.Logic.Installation;
using cyravik.Admin.Logic.InstalledProducts;
using cyravik.Admin.RequestFilters;
using cyravik.Admin.Web;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Interfaces;
using cyravik.AdminContract.Operations.Web;
using log4net;
using ServiceStack;
using ServiceStack.Text;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace cyravik.Admin.Web
{
    [DefaultView("Index")]
    public class Web_LoginService : cyravik.Admin.Common.dvAdminBaseService
    {
        /// <summary>
        /// Enables simple Login
        /// </summary>
        public object Get(cyravik.AdminContract.Operations.Web.Web_Index request)
        {

            return Post(request);
        }
        /// <summary>
        /// Enables simple Login
        /// </summary>
        public object Post(cyravik.AdminContract.Operations.Web.Web_Index request)
        {
            cyravik.AdminContract.Operations.Web.Web_IndexResponse indexResponse = new cyravik.AdminContract.Operations.Web.Web_IndexResponse();
            // For example, HttpsAliasName "admin" gives "/admin/services".
            indexResponse.UrlPrefix = string.Concat("/", Program.CurrentSettings.CurrentBaseSettings.HttpsAliasName, "/services");
            indexResponse.Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            indexResponse.IsLinux = Helpers.PlatformHelper.IsLinux;
            Regex HexColorExpression = new Regex("^#?([0-9a-fA-f]{6})$");
            indexResponse.Title = cyravik.Admin.Branding.AdminBrandManager.GlobalProfile.ProductName;
            // The regex takes six hex digits with an optional leading '#', so "#1A2B3C" becomes
            // "1A2B3C". A value that does not match leaves the colour empty.
            indexResponse.Color1 = HexColorExpression.Match(Program.CurrentSettings.CurrentBaseSettings.Color1).Groups[1].Value;
            indexResponse.Color2 = HexColorExpression.Match(Program.CurrentSettings.CurrentBaseSettings.Color2).Groups[1].Value;

            // Blocks this request until the product check background task signals that the product
            // list is initialised, so the install state read next reflects the detected products.
            BackgroundTasks.ProductCheckerBackgroundTask.ProductsInitialised.WaitOne();
            InstallManagerOperationState state = Logic.Installation.InstallManager.Instance.OperationState;

            if (string.IsNullOrEmpty(request.StartupOption))
            {
                indexResponse.StartupOption = "ADVANCED";
            }
            else
            {
                indexResponse.StartupOption = request.StartupOption.ToUpper();
            }
            // Check if the installation should be attempted
            if (Branding.AdminBrandManager.AppProfile.SimpleInstallationSupported)
            {
                // A completed operation is reset first, and the state is read again so the mapping
                // below sees the state after the reset.
                if (state == InstallManagerOperationState.Completed)
                {
                    Logic.Installation.InstallManager.Instance.ResetOperationMode();
                    state = Logic.Installation.InstallManager.Instance.OperationState;
                }

                // UPDATE takes precedence over every install state. Otherwise LicenseRequired,
                // InstallLicense and Accept map to INSTALL, Configuration and Running map to
                // PROGRESS, and Error maps to FINISHED. Any other state keeps the requested
                // option.
                if (indexResponse.StartupOption == "UPDATE")
                {
                    indexResponse.StartupOption = "UPDATE";
                }
                else if (
                    state == InstallManagerOperationState.LicenseRequired
                    || state == InstallManagerOperationState.InstallLicense
                    || state == InstallManagerOperationState.Accept)
                {
                    indexResponse.StartupOption = "INSTALL";
                }
                else if (state == InstallManagerOperationState.Configuration
                    || state == InstallManagerOperationState.Running)
                {
                    indexResponse.StartupOption = "PROGRESS";
                }
                else if (state == InstallManagerOperationState.Error)
                {
                    indexResponse.StartupOption = "FINISHED";
                }
            }
            

            // Select culture
            string acceptLanguageHeader = null;
            // A "Language" cookie overrides the browser header.
            if (base.Request.Cookies.ContainsKey("Language"))
            {
                acceptLanguageHeader = base.Request.Cookies["Language"].Value;

            }
            else
            {
                if (base.Request.Headers != null && base.Request.Headers["Accept-Language"] != null)
                {
                    // Only the first entry is used, and q-weights are not parsed. "de-DE,de;q=0.9"
                    // gives "de-DE", but a first entry such as "de;q=0.9" makes CultureInfo throw,
                    // and the current culture is kept with a warning.
                    acceptLanguageHeader = base.Request.Headers["Accept-Language"].Split(',')[0];
                }
            }
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            if (!string.IsNullOrEmpty(acceptLanguageHeader))
            {
                try
                {

                    culture = new System.Globalization.CultureInfo(acceptLanguageHeader);
                }
                catch (Exception) { _log.WarnFormat("Wrong language code in request. Continuing with {0}", culture.DisplayName); }

            }

            // The client gets only the two-letter language, so "de-DE" becomes "de".
            indexResponse.Culture = culture.TwoLetterISOLanguageName;
            indexResponse.MessageHeader = Resources.Web.ResourceManager.GetString("viewpage.login.header", culture);
            if (base.Request.PathInfo.Contains("/debug"))
            {
                // A path containing "/debug" renders the Debug view with the same model instead of
                // the default Index view.
                return new HttpResult(indexResponse) { View = "Debug" };
            }
            else
            {
                return indexResponse;
            }
        }
    }
}
