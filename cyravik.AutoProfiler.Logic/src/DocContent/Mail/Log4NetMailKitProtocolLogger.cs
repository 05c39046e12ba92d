/*
 * Bridges MailKit protocol logging to log4net: each client command and server response is written
 * at Info level as UTF-8 text, prefixed with C: or S: on its own line. Client data is checked by
 * the secret detector, when one is set, so that credentials appear masked.
 */
using MailKit;
using log4net;
using System;

namespace cyravik.AutoProfiler.Logic.DocContent.Mail
{
    internal class Log4NetMailKitProtocolLogger : IProtocolLogger
    {
        static readonly string clientPrefix = "C:";
        static readonly string serverPrefix = "S:";

        ILog Logger { get; set; }

        public Log4NetMailKitProtocolLogger(ILog logger)
        {
            Logger = logger;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public void LogClient(byte[] buffer, int offset, int count)
        {
            var data = buffer;
            // The detector is null unless something assigns it. Reported byte ranges are
            // overwritten with '*' in a clone, so MailKit's own buffer is never changed; a range
            // starting at 10 with length 6 turns bytes 10 to 15 into "******".
            var secrets = AuthenticationSecretDetector?.DetectSecrets(buffer, offset, count);
            if (secrets != null && secrets.Count > 0)
            {
                data = (byte[])buffer.Clone();
                foreach (var secret in secrets)
                    for (int i = secret.StartIndex; i < secret.StartIndex + secret.Length; i++)
                        data[i] = (byte)'*';
            }
            Logger.InfoFormat("{0}\n{1}", clientPrefix, System.Text.Encoding.UTF8.GetString(data, offset, count));
        }

        public void LogConnect(Uri uri)
        {
            Logger.InfoFormat("Connected to {0}", uri);
        }

        public void LogServer(byte[] buffer, int offset, int count)
        {
            Logger.InfoFormat("{0}\n{1}", serverPrefix, System.Text.Encoding.UTF8.GetString(buffer, offset, count));
        }

        public IAuthenticationSecretDetector AuthenticationSecretDetector { get; set; }
    }
}
