using System;
using System.Collections.Generic;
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

        /// <summary>
        /// Mails the generated password to the user's address (Mailfrom) through the mail
        /// configuration of the user's system.
        /// </summary>
        internal void SendNewPasswordInfoMail(Objects user, string password)
        {
            var mailer = new MailHelper(Session, user.Systemreference);
            string body = Resources.Messages.MailNewUserPassword_Body + Environment.NewLine + Environment.NewLine
                + user.Name + Environment.NewLine + password;
            mailer.SendMail(null, string.IsNullOrEmpty(user.Mailfrom) ? new List<string>() : new List<string> { user.Mailfrom }, null, Resources.Messages.MailNewUserPassword_Subject, body, false, null, true);
        }
    }
}
