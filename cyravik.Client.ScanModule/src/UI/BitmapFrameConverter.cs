/*
 * Turns a bound file path into a BitmapImage for display, or returns null when the path is null or
 * empty. The binding is one-way, because converting back throws.
 */
using System;

using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Globalization;
using Caliburn.Micro;
using cyravik.Client.ScanModule.ViewModels;


namespace cyravik.Client.ScanModule.UI
{
    public class BitmapFrameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || string.IsNullOrEmpty((string)value))
                return null;

            string path = (string)value;
            BitmapImage img = new BitmapImage();
            img.BeginInit();
            // OnLoad reads the whole image into memory during EndInit, so later rendering never
            // goes back to the file.
            img.CacheOption = BitmapCacheOption.OnLoad;
            img.UriSource = new Uri(path);
            img.EndInit();

            return img;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("Not implemented.");
        }
    }
}
