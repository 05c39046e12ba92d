using System.IO;
using System.Xml.Linq;
using cyravik.Contract.Configuration.AutoProfiler;
using Xunit;

namespace AutoProfiler.Tests
{
    public class MailServerTests
    {
        /// <summary>
        /// The mail is pure ASCII, so Length equals the octet count that STAT, LIST and the IMAP
        /// literal must report.
        /// </summary>
        private const string Mail = "From: Anna Sender <anna@partner.example>\r\nTo: office@cyravik.example\r\nSubject: Order 18\r\n"
            + "Date: Tue, 03 Dec 2024 10:15:00 +0000\r\nMessage-ID: <m18@partner.example>\r\nContent-Type: text/plain\r\n\r\nSecond order.\r\n";

        private static AutoProfilerSettings MailProfile(AutoProfilerHost host, MailParserSettings mail)
        {
            var ap = host.Profile("mailbox", "*.eml", "<object type=\"Mail\" Subject=\"@@MAILSUBJECT@@\" From=\"@@MAILFROM@@\" />");
            ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent;
            ap.DocContentParser = AutoProfilerSettings.DocContentParsers.MailContentParser;
            // Loopback with no TLS, because the fake server speaks plain text only.
            mail.ServerName = "127.0.0.1";
            mail.Username = "import";
            mail.Password = "secret";
            mail.SecureMode = MailParserSettings.dvMailSecurity.None;
            ap.DocContentParserSettings = mail;
            return ap;
        }

        [Fact]
        public void Pop3MailboxIsFetchedIntoTheSourceFolderAndImported()
        {
            bool deleted = false;
            using (var server = new FakeMailServer("+OK POP3 ready\r\n", line =>
            {
                // A POP3 command is the first word, matched case-insensitively.
                string cmd = line.Split(' ')[0].ToUpperInvariant();
                switch (cmd)
                {
                    // Advertising UIDL and TOP lets the client use them. Multi-line replies end
                    // with a lone dot line.
                    case "CAPA": return "+OK\r\nUSER\r\nTOP\r\nUIDL\r\n.\r\n";
                    case "USER": return "+OK\r\n";
                    case "PASS": return line == "PASS secret" ? "+OK logged in\r\n" : "-ERR denied\r\n";
                    case "STAT": return "+OK 1 " + Mail.Length + "\r\n";
                    case "LIST": return "+OK 1 " + Mail.Length + "\r\n";
                    // Bare UIDL gets the multi-line listing; UIDL with a message number gets a
                    // single line.
                    case "UIDL": return line.Trim() == "UIDL" ? "+OK\r\n1 m18\r\n.\r\n" : "+OK 1 m18\r\n";
                    // TOP returns the headers up to and including the blank line, without the
                    // body.
                    case "TOP": return "+OK\r\n" + Mail.Substring(0, Mail.IndexOf("\r\n\r\n") + 4) + ".\r\n";
                    case "RETR": return "+OK\r\n" + Mail + ".\r\n";
                    // DeleteMail = true means the client must send DELE after fetching; the flag
                    // records that it did.
                    case "DELE": deleted = true; return "+OK\r\n";
                    case "QUIT": return "+OK bye\r\n";
                    default: return "-ERR unknown\r\n";
                }
            }))
            using (var host = new AutoProfilerHost())
            {
                var ap = MailProfile(host, new MailParserSettings { FetchMode = MailParserSettings.MailFetchMode.POP3, Port = server.Port, DeleteMail = true });

                host.RunCycle(ap);

                XElement obj = XDocument.Parse(host.DvImport()).Root.Element("data").Element("object");
                Assert.Equal("Order 18", (string)obj.Attribute("Subject"));
                Assert.True(deleted);
            }
        }
            [Fact]
        public void ImapInboxIsFetchedIntoTheSourceFolderAndImported()
        {
            string mail = Mail.Replace("Order 18", "Order 19");
            const string Caps = "IMAP4rev1 UIDPLUS";
            const string Envelope = "(\"Tue, 03 Dec 2024 10:15:00 +0000\" \"Order 19\" ((\"Anna Sender\" NIL \"anna\" \"partner.example\")) ((\"Anna Sender\" NIL \"anna\" \"partner.example\")) "
                + "((\"Anna Sender\" NIL \"anna\" \"partner.example\")) ((NIL NIL \"office\" \"cyravik.example\")) NIL NIL NIL \"<m19@partner.example>\")";
            bool expunged = false;
            using (var server = new FakeMailServer("* OK [CAPABILITY " + Caps + "] ready\r\n", line =>
            {
                // An IMAP line is "tag command arguments". Splitting into at most three parts
                // keeps the arguments together.
                string[] parts = line.Split(new[] { ' ' }, 3);
                string tag = parts[0], cmd = parts.Length > 1 ? parts[1].ToUpperInvariant() : "", rest = parts.Length > 2 ? parts[2].ToUpperInvariant() : "";
                string ok = tag + " OK done\r\n";
                switch (cmd)
                {
                    case "CAPABILITY": return "* CAPABILITY " + Caps + "\r\n" + ok;
                    // The password is accepted bare or quoted.
                    case "LOGIN": return line.EndsWith("secret") || line.EndsWith("\"secret\"") ? tag + " OK [CAPABILITY " + Caps + "] logged in\r\n" : tag + " NO denied\r\n";
                    // LIST with an empty mailbox name asks for the hierarchy delimiter and gets a
                    // non-selectable root. Any other LIST gets INBOX.
                    case "LIST": return (rest.EndsWith("\"\"") ? "* LIST (\\Noselect) \"/\" \"\"\r\n" : "* LIST (\\HasNoChildren) \"/\" INBOX\r\n") + ok;
                    case "SELECT": return "* FLAGS (\\Deleted \\Seen)\r\n* 1 EXISTS\r\n* 0 RECENT\r\n* OK [UIDVALIDITY 1] ok\r\n* OK [UIDNEXT 2] ok\r\n" + tag + " OK [READ-WRITE] selected\r\n";
                    case "UID":
                        if (rest.StartsWith("SEARCH"))
                            return (rest.Contains("UNDELETED") || rest.Contains("NOT DELETED") ? "* SEARCH 1\r\n" : "* SEARCH\r\n") + ok;
                        if (rest.StartsWith("FETCH") && rest.Contains("BODY.PEEK[]"))
                            return "* 1 FETCH (UID 1 BODY[] {" + mail.Length + "}\r\n" + mail + ")\r\n" + ok;
                        if (rest.StartsWith("FETCH"))
                            return "* 1 FETCH (UID 1 ENVELOPE " + Envelope + ")\r\n" + ok;
                        if (rest.StartsWith("STORE"))
                            return "* 1 FETCH (UID 1 FLAGS (\\Deleted))\r\n" + ok;
                        // EXPUNGE follows STORE \Deleted; the flag proves deletion was carried
                        // through.
                        if (rest.StartsWith("EXPUNGE")) { expunged = true; return "* 1 EXPUNGE\r\n" + ok; }
                        return ok;
                    case "LOGOUT": return "* BYE\r\n" + ok;
                    default: return ok;
                }
            }))
            using (var host = new AutoProfilerHost())
            {
                var ap = MailProfile(host, new MailParserSettings { FetchMode = MailParserSettings.MailFetchMode.IMAP, Port = server.Port, DeleteMail = true });

                host.RunCycle(ap);

                XElement obj = XDocument.Parse(host.DvImport()).Root.Element("data").Element("object");
                Assert.Equal("Order 19", (string)obj.Attribute("Subject"));
                Assert.True(expunged);
            }
        }

        /// <summary>The configurator's mailbox test logs the IMAP dialogue; the password stays out of that log.</summary>
        [Fact]
        public void ImapProtocolLogMasksThePassword()
        {
            const string Caps = "IMAP4rev1";
            var memory = new log4net.Appender.MemoryAppender();
            var root = ((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository()).Root;
            // BasicConfigurator attaches the memory appender to the root logger. The finally block
            // detaches it so later tests do not keep logging into it.
            log4net.Config.BasicConfigurator.Configure(memory);
            try
            {
                using (var server = new FakeMailServer("* OK [CAPABILITY " + Caps + "] ready\r\n", line =>
                {
                    string[] parts = line.Split(' ');
                    string cmd = parts.Length > 1 ? parts[1].ToUpperInvariant() : "";
                    if (cmd == "CAPABILITY") return "* CAPABILITY " + Caps + "\r\n" + parts[0] + " OK done\r\n";
                    if (cmd == "LOGOUT") return "* BYE\r\n" + parts[0] + " OK done\r\n";
                    return parts[0] + " OK done\r\n";
                }))
                {
                    var settings = new MailParserSettings { FetchMode = MailParserSettings.MailFetchMode.IMAP, ServerName = "127.0.0.1", Port = server.Port, Username = "import", Password = "secret", SecureMode = MailParserSettings.dvMailSecurity.None };
                    // Only connects and logs in; no mail is fetched.
                    var fetcher = new cyravik.AutoProfiler.Logic.DocContent.Mail.IMAPMailFetcher(settings, null, cyravik.AutoProfiler.Logic.DocContent.Mail.MailContentParser.MailRetrievalMode.RetrieveMailCountForTest, true);
                    fetcher.Connect();
                    fetcher.Disconnect();
                }
                string log = "";
                foreach (var e in memory.GetEvents())
                    log += e.RenderedMessage + "\n";
                Assert.Contains("LOGIN", log);
                // The LOGIN line is logged, but the password must never appear in any rendered
                // message.
                Assert.DoesNotContain("secret", log);
            }
            finally
            {
                root.RemoveAppender(memory);
            }
        }
    }
}
