using System;
using cyravik.Data.Dal;
using cyravik.Services.Common;

namespace cyravik.Services.Helper.PasswordHelper
{
    /// <summary>
    /// Sends a new user the password generated for them.
    /// </summary>
    internal class MailNewUserPassword : BusinessBase
    {
        internal MailNewUserPassword(BusinessContext context) : base(context)
        {
        }
    }
}
