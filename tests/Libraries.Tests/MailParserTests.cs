using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using cyravik.Client.Viewer.MailParser;
using OpenMcdf;
using Xunit;

public class MailParserTests
{
    [Fact]
    public void EmlIsRead()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".eml");
        // Lines are joined with CRLF. The parts are separated by "--b1", and "--b1--" closes the
        // message.
        File.WriteAllText(file, string.Join("\r\n",
            "From: Alice Sender <alice@example.org>",
            "To: Bob <bob@example.org>",
            "Subject: Quarterly report",
            "Date: Tue, 01 Dec 2026 10:00:00 +0000",
            "MIME-Version: 1.0",
            "Content-Type: multipart/mixed; boundary=\"b1\"",
            "",
            "--b1",
            "Content-Type: text/plain; charset=utf-8",
            "",
            "Please find the report attached.",
            "--b1",
            "Content-Type: text/plain; name=\"report.txt\"",
            "Content-Disposition: attachment; filename=\"report.txt\"",
            "",
            "figures",
            "--b1--",
            ""));

        MailProperties mail = new MailFileReader(file).GetEMLProperties(false);

        Assert.Equal("Quarterly report", mail.Subject);
        Assert.Equal("alice@example.org", mail.FromAddress);
        Assert.Contains("Please find the report attached.", mail.Body);
        Assert.Equal(new List<string> { "report.txt" }, mail.AttachmentList);
    }

    [Fact]
    public void MsgIsRead()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".msg");
        WriteMsg(file);

        MailProperties mail = new MailFileReader(file).GetMSGProperties();

        Assert.Equal("Quarterly report", mail.Subject);
        Assert.Equal("alice@example.org", mail.FromAddress);
        Assert.Equal("bob@example.org", mail.ToAddresses);
        Assert.Contains("Please find the report attached.", mail.Body);
        Assert.Equal(new List<string> { "report.txt" }, mail.AttachmentList);
    }

    // A minimal Outlook .msg (MS-OXMSG): a compound file with the message, one recipient and one attachment.
    private static void WriteMsg(string file)
    {
        using (var root = RootStorage.Create(file))
        {
            // Each call writes one string stream. This message stream is followed by the sender,
            // the body and a property stream with one long entry.
            WriteString(root, 0x001A, "IPM.Note");
            WriteString(root, 0x0037, "Quarterly report");
            WriteString(root, 0x0C1A, "Alice Sender");
            WriteString(root, 0x0C1E, "SMTP");
            WriteString(root, 0x0C1F, "alice@example.org");
            WriteString(root, 0x1000, "Please find the report attached.");
            // One recipient and one attachment, matching the #00000000 recipient storage and the
            // #00000000 attachment storage below.
            WriteProperties(root, true, 1, 1, new[] { Long(0x0E07, 1) });

            // The named-property storage with its three streams, all of them empty.
            var nameId = root.CreateStorage("__nameid_version1.0");
            foreach (string s in new[] { "__substg1.0_00020102", "__substg1.0_00030102", "__substg1.0_00040102" })
                nameId.CreateStream(s).Dispose();

            var recip = root.CreateStorage("__recip_version1.0_#00000000");
            WriteString(recip, 0x3001, "Bob");
            WriteString(recip, 0x3002, "SMTP");
            WriteString(recip, 0x3003, "bob@example.org");
            WriteProperties(recip, false, 0, 0, new[] { Long(0x0C15, 1) });

            var attach = root.CreateStorage("__attach_version1.0_#00000000");
            WriteString(attach, 0x3707, "report.txt");
            WriteString(attach, 0x3704, "report.txt");
            using (var s = attach.CreateStream("__substg1.0_37010102"))
            {
                byte[] data = Encoding.ASCII.GetBytes("figures");
                s.Write(data, 0, data.Length);
            }
            WriteProperties(attach, false, 0, 0, new[] { Long(0x3705, 1) });
        }
    }

    private static void WriteString(Storage storage, int id, string value)
    {
        // Stream name = prefix + four-digit hex id + "001F", holding UTF-16 text: id 0x0037 gives
        // "__substg1.0_0037001F".
        using (var s = storage.CreateStream("__substg1.0_" + id.ToString("X4") + "001F"))
        {
            byte[] data = Encoding.Unicode.GetBytes(value);
            s.Write(data, 0, data.Length);
        }
    }

    private static byte[] Long(int id, int value)
    {
        var entry = new byte[16];
        // A 16-byte entry: the tag at offset 0, the value 6 at offset 4, the value at offset 8,
        // and the rest left zero. Id 0x0E07 gives the tag 0x0E070003.
        BitConverter.GetBytes((id << 16) | 0x0003).CopyTo(entry, 0);
        BitConverter.GetBytes(6).CopyTo(entry, 4);
        BitConverter.GetBytes(value).CopyTo(entry, 8);
        return entry;
    }

    // The top-level property stream has a 32-byte header (next ids and counts), the others 8 bytes.
    private static void WriteProperties(Storage storage, bool topLevel, int recipients, int attachments, byte[][] entries)
    {
        using (var s = storage.CreateStream("__properties_version1.0"))
        {
            var header = new byte[topLevel ? 32 : 8];
            if (topLevel)
            {
                // The recipient and attachment counts are written twice, at offsets 8/12 and again
                // at 16/20. The other header bytes stay zero.
                BitConverter.GetBytes(recipients).CopyTo(header, 8);
                BitConverter.GetBytes(attachments).CopyTo(header, 12);
                BitConverter.GetBytes(recipients).CopyTo(header, 16);
                BitConverter.GetBytes(attachments).CopyTo(header, 20);
            }
            s.Write(header, 0, header.Length);
            foreach (byte[] e in entries) s.Write(e, 0, e.Length);
        }
    }

    [Fact]
    public void MsgAttachmentBesideAnEmbeddedMessageIsSavedByItsListedIndex()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".msg");
        string target = file + ".part";
        using (var root = RootStorage.Create(file))
        {
            WriteString(root, 0x001A, "IPM.Note");
            WriteString(root, 0x0037, "Forwarded report");
            // No recipients, two attachments, and no property entries on the message itself.
            WriteProperties(root, true, 0, 2, new byte[0][]);
            var nameId = root.CreateStorage("__nameid_version1.0");
            foreach (string s in new[] { "__substg1.0_00020102", "__substg1.0_00030102", "__substg1.0_00040102" })
                nameId.CreateStream(s).Dispose();

            // The first attachment is a mail of its own (attach method 5), the second a file.
            var forwarded = root.CreateStorage("__attach_version1.0_#00000000");
            WriteString(forwarded, 0x3001, "Earlier mail");
            WriteProperties(forwarded, false, 0, 0, new[] { Long(0x3705, 5) });
            // The embedded mail is a storage of its own inside the attachment, not a data stream.
            var inner = forwarded.CreateStorage("__substg1.0_3701000D");
            WriteString(inner, 0x001A, "IPM.Note");
            WriteString(inner, 0x0037, "Earlier mail");
            // The embedded message's property stream holds only a 24-byte header, all zero, with
            // no entries.
            using (var s = inner.CreateStream("__properties_version1.0"))
                s.Write(new byte[24], 0, 24);

            var attach = root.CreateStorage("__attach_version1.0_#00000001");
            WriteString(attach, 0x3707, "report.txt");
            WriteString(attach, 0x3704, "report.txt");
            using (var s = attach.CreateStream("__substg1.0_37010102"))
            {
                byte[] data = Encoding.ASCII.GetBytes("figures");
                s.Write(data, 0, data.Length);
            }
            WriteProperties(attach, false, 0, 0, new[] { Long(0x3705, 1) });
        }

        var reader = new MailFileReader(file);
        // The file attachment is listed second, after the embedded mail. Saving by its index in
        // the list must return its own data, not the embedded mail's.
        int index = reader.GetMSGProperties(true).AttachmentList.IndexOf("report.txt");
        reader.SaveAttachmentFromMSG(index, target);

        Assert.Equal("figures", File.ReadAllText(target));
    }
}
