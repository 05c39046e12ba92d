using System.Drawing;
using cyravik.Branding;
using Xunit;

public class BrandingTests
{
    [Fact]
    public void ActiveBrandProfileReadsItsResources()
    {
        IBrandProfile profile = BrandManager.CurrentProfile;

        Assert.Equal("Product Name", profile.ProductName);
        Assert.Equal("B9181D", profile.ProductColor1);
        Assert.Equal(new[] { "en", "de", "it", "es" }, profile.SupportedLanguages);
        // The logo must come out of the active profile's resources as a bitmap.
        Assert.IsType<Bitmap>(profile.ResManager.GetObject("LOGO_256"));
    }
}
