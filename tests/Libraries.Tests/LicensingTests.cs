using System;
using System.Configuration;
using System.IO;
using cyravik.Licensing;
using Xunit;

public class LicensingTests
{
    [Fact]
    public void ActivationWhoseSignatureDoesNotVerifyIsRefused()
    {
        // The Azure lookup of the machine id must stay on this machine (App.config).
        Assert.StartsWith("http://127.0.0.1", ConfigurationManager.AppSettings["ImdsServer"]);

        var license = new License { LicenseGuid = Guid.NewGuid(), ProductType = "DEVELOPER", ProductValidForDays = 0 };
        var exe = new FileInfo(typeof(License).Assembly.Location);
        string forgedKey = Convert.ToBase64String(new byte[128]);

        bool activated;
        try
        {
            activated = new ActivationDetails(license, exe, DateTime.Now.ToString("yyyyMMddHHmmss") + forgedKey, true).IsActivated;
        }
        catch (ArgumentException e) when (e.Message == "No public key in assembly.")
        {
            // This build carries no vendor key, so no signature verifies at all.
            activated = false;
        }
        Assert.False(activated);
    }

    [Fact]
    public void LicenceWithoutSignatureIsNotValid()
    {
        Assert.False(new SignatureHelper().VerifySignature("{\"LicenseId\":1}", ""));
    }
}
