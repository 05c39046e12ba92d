using System;
using System.Collections.Generic;
using System.IO;
using dratelor.zenralia.Common.Helper;
using dratelor.zenralia.Common.Settings;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// Each call uses a new directory under the temp path, so a test never reads a settings file
    /// another test wrote.
    /// </summary>
    private static string NewSettingsFile()
    {
        string dir = Path.Combine(Path.GetTempPath(), "zenralia-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return Path.Combine(dir, "dratelor.zenralia.settings.xml");
    }

    [Fact]
    public void EncryptedSettingsAreSavedAndReadBack()
    {
        string file = NewSettingsFile();
        var helper = new SettingsHelper(file);
        var settings = new CKSettings
        {
            CKDbName = "DentalDB2",
            SystemSettings = new List<CKSystemSettings>
            {
                new CKSystemSettings { DratelorSystemId = 2, ZenraliaSystemId = 5, SystemName = "Praxis", TransferPath = "/tmp/transfer" }
            }
        };
        settings.SystemSettings[0].CustomMappings.Add(new CKImportMapping { TemplateId = 10000, DocType = "PATIENT", FolderLevel1 = "Befunde" });

        helper.SaveSettings(settings);
        // The plain database name must not appear in the file, so SaveSettings writes the XML
        // encrypted.
        Assert.DoesNotContain("DentalDB2", File.ReadAllText(file));

        CKSettings read = helper.ReadSettings();
        Assert.Equal("DentalDB2", read.CKDbName);
        Assert.Equal("Praxis", read.SystemSettings[0].SystemName);
        Assert.Equal(5, read.SystemSettings[0].ZenraliaSystemId);
        Assert.Equal("Befunde", read.SystemSettings[0].CustomMappings[0].FolderLevel1);
    }

    [Fact]
    public void SettingsEncryptedWithAnotherKeyAreNotRead()
    {
        string file = NewSettingsFile();
        string xml = "<?xml version=\"1.0\" encoding=\"utf-16\"?><CKSettings><CKDbName>X</CKDbName></CKSettings>";
        // Well-formed settings XML, but encrypted with a key other than the helper's.
        File.WriteAllText(file, new SymmetricCryptoProvider("another key", "<SETTINGS_IV_16CH>").DoTheCrypt(xml));

        // A file that cannot be decrypted is reported like a missing file, not returned as empty
        // settings.
        Assert.Throws<SettingsFileNotFoundException>(() => new SettingsHelper(file).ReadSettings());
    }

    [Fact]
    public void ValidatingDropsMappingsThatAreNoDefaults()
    {
        // The defaults are read from the embedded CKImportDefaultMappings.xml.
        var installed = new List<CKImportMapping> { new CKImportMapping { TemplateId = 10000, Activated = false } };
        // Template 10000 must stay outside the defaults; the first test uses it as a custom
        // mapping.
        var validated = new SettingsHelper(NewSettingsFile()).ValidateDefaultMappings(installed);
        Assert.DoesNotContain(validated, m => m.TemplateId == 10000);
    }
}
