using System.Drawing;

namespace cyravik.Services.Documentation
{
    /// <summary>
    /// Yes/no icons of the documentation tables. The images themselves are missing, so both are
    /// blank 16x16 placeholders.
    /// </summary>
    internal static class GeneralIcons
    {
        internal static Bitmap drop_yes => new Bitmap(16, 16);

        internal static Bitmap drop_no => new Bitmap(16, 16);
    }
}
