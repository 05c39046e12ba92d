/*
 * Shifts a bound double by ten for use as a line size, returns null for a null value, and throws
 * on any attempt to convert back.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using Caliburn.Micro;

namespace cyravik.Client.ScanModule.UI
{
    public class LineSizeConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            double height = (double)value;

            // Heights under 10 grow by 10 (8 gives 18) and all others shrink by 10 (10 gives 0, 50
            // gives 40), so a non-negative input never gives a negative result.
            if (height < 10.0)
                return height + 10;
            else
                return height - 10;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("Not implemented.");
        }
    }
}
