/*
 * A one-way WPF value converter that darkens a SolidColorBrush by scaling its red, green and blue
 * channels by a factor. The factor is 0.8 unless the binding parameter supplies another. Any other
 * input, and any exception, returns the value unchanged.
 */
namespace cyravik.SetupUI
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    public class DarkenColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                double factor = 0.8;
                
                if (value is SolidColorBrush)
                {
                    if (parameter != null)
                        double.TryParse(parameter.ToString(), out factor);

                    var color = (value as SolidColorBrush).Color;
                    // Each channel is multiplied and then truncated by the byte cast, so R 200 at
                    // 0.8 gives 160. FromRgb makes the color fully opaque, so any alpha in the
                    // input is dropped.
                    return new SolidColorBrush(
                        Color.FromRgb(
                        (byte)((double)(color.R) * factor),
                        (byte)((double)(color.G) * factor),
                        (byte)((double)(color.B) * factor))
                        );
                }
            }
            catch(Exception e)
            {
            }
            return value;
        }
        /// <summary>
        /// Returns null, so a two-way binding would receive null back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
