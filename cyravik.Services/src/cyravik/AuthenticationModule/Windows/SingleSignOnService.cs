using System;
using System.Security.Principal;
using System.Threading;
using cyravik.Contract.Plugins.AuthenticationModulePlugin.Windows;

namespace cyravik.AuthenticationModule.Windows
{
    /// <summary>
    /// The remoting object the desktop client asks over the secured TCP channel for a sign-on
    /// token: the channel has authenticated the caller's Windows identity, which is cached under
    /// the token that the client's login then hands in as SSOTOKEN.
    /// </summary>
    public class SingleSignOnService : MarshalByRefObject, ISingleSignOnService
    {
        public string GetSSOToken()
        {
            return WindowsAuthenticationModulePlugin.GetTokenForIdentity((WindowsIdentity)Thread.CurrentPrincipal.Identity);
        }
    }
}
