/*
 * WPF multi-binding converters that turn bound component values into a transform group and into
 * on-screen sizes scaled by zoom. Each ConvertBack returns an array of nulls, so the values flow
 * in one direction only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using LayoutEditor;
using NovaPDFComponent.LayoutComponentNamespace;
using NovaPDFUtils.NovaUtil;

public class TransformConvertor : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Building the transform is delegated to TransformGroupComponents, and only the transform
        // group from the returned parameter is bound.
        ConvertorParameter convertorParameter = TransformGroupComponents.GenerateTransform(values, parameter) as ConvertorParameter;
        return convertorParameter.TransformGroupData.TransformGroup;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        return new object[1];
    }
}

public class SizeConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values != null)
        {
            // Index 0 is the size and 1 the zoom. For Border, 2 is the border width, 3 the ratio
            // it is divided by, and 8 the position combo. For Control, 5 to 7 are stretching,
            // scale and offset.
            double size = System.Convert.ToDouble(values[0]);
            double zoom = System.Convert.ToDouble(values[1]);

            if ((UserControlType)parameter == UserControlType.Border)
            {
                double borderWidth = System.Convert.ToDouble(values[2]);
                double borderRatio = System.Convert.ToDouble(values[3]);
                BorderPosition borderPosition = (BorderPosition)((ComboData)values[8]).Index;

                // Outside adds the border on both sides and Center adds half on each side. With
                // size 100, zoom 2, width 10 and ratio 1, the results are 240 for Outside, 220 for
                // Center and 200 for any other position.
                if (borderPosition == BorderPosition.Outside)
                {
                    return size * zoom + 2.0 * borderWidth / borderRatio * zoom;
                }
                if (borderPosition == BorderPosition.Center)
                {
                    return size * zoom + borderWidth / borderRatio * zoom;
                }
                return size * zoom;
            }

            if ((UserControlType)parameter == UserControlType.Control)
            {
                double stretching = System.Convert.ToDouble(values[5]);
                double scale = System.Convert.ToDouble(values[6]);
                double offset = System.Convert.ToDouble(values[7]);
                // The offset grows with how far stretching times scale is from 1, and it is not
                // zoomed. Stretching 2, scale 1 and offset 5 add 5 to size * zoom.
                return size * zoom + offset * (stretching * scale - 1.0);
            }

            return size * zoom;
        }
        return 0;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        return new object[1];
    }
}

public class BoundingRectangleSizeConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values != null)
        {
            // Values 0, 2 and 3 are multiplied together; value 1 is not used.
            return System.Convert.ToDouble(values[0]) * System.Convert.ToDouble(values[2]) * System.Convert.ToDouble(values[3]);
        }
        return 0;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        return new object[4];
    }
}
