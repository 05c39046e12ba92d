/*
 * A one-way binding converter that turns null into DependencyProperty.UnsetValue, so the binding
 * falls back to its FallbackValue or the property default instead of passing null. Other values
 * pass through unchanged, and converting back throws.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace LayoutEditor
{
    public class NullImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
