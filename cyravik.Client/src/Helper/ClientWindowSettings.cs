/*
 * Plain property bag for a window's display, relative size, relative position and maximized state;
 * it holds no logic of its own.
 */
namespace cyravik.Client.Helper
{
    public class ClientWindowSettings
    {
        public string DisplayNumber { get; set; }
        public double PercentageHeight { get; set; }
        public double PercentageWidth { get; set; }
        public double PercentageX { get; set; }
        public double PercentageY { get; set; }
        public bool Maximized { get; set; }
    }
}
