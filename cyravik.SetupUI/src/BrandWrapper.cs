/*
 * Exposes the current brand profile to WPF as static properties, turning its hex color strings
 * into brushes and a Color and passing its text values through. Every getter reads
 * BrandManager.CurrentProfile afresh, and the color getters build a new converter and result on
 * each call, so values follow whichever profile is current when they are read.
 */
namespace cyravik.SetupUI
{
    using System.Windows;
    using System.Windows.Media;

    using cyravik.Branding;
    public static class BrandWrapper
    {
        public static SolidColorBrush ProductSolidBrushColor1
        {
            get
            {
                // The code prefixes '#', so a stored value such as FF8800 becomes #FF8800 for
                // BrushConverter to parse. A value it cannot parse makes ConvertFromString throw.
                return (SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFromString("#" + BrandManager.CurrentProfile.ProductColor1);
            }
        }
        public static SolidColorBrush ProductSolidBrushColor2
        {
            get
            {
                return (SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFromString("#" + BrandManager.CurrentProfile.ProductColor2);
            }
        }

        public static Color ProductColor1
        {
            get
            {
                return (Color)ColorConverter.ConvertFromString("#" + BrandManager.CurrentProfile.ProductColor1);
            }
        }

        public static string ProductName
        {
            get
            {
                // The code appends " Server", so a profile name Acme is shown as "Acme Server".
                return BrandManager.CurrentProfile.ProductName + " Server";
            }
        }

        public static string ProductDescription
        {
            get
            {
                return BrandManager.CurrentProfile.ProductDescription;
            }
        }

        public static string VendorSite
        {
            get
            {
                return BrandManager.CurrentProfile.VendorSite;
            }
        }
    }
}
