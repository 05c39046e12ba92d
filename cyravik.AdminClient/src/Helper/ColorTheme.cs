using System.Drawing;

namespace cyravik.AdminClient.Helper
{
    /// <summary>
    /// The two brand colours of the admin web UI, taken from its style request; the window chrome follows them.
    /// </summary>
    public class ColorTheme
    {
        public Color Color1 { get; set; }
        public Color Color2 { get; set; }
    }
}
