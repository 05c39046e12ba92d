// Stand-in for NovaPDFComponent.LayoutComponentNamespace.Convertors and MeasurementUnit (novaPDF SDK):
// unit arithmetic of the layout component. Lengths on screen are WPF device-independent pixels (96 per
// inch); form sizes are kept in thousandths of a millimetre; an anchor is either a percentage (0..100) of
// the form side or a length in the component's measurement unit.
using System;

namespace NovaPDFComponent.LayoutComponentNamespace
{
    public enum MeasurementUnit
    {
        Millimeter = 0,
        Centimeter = 1,
        Inch = 2
    }

    public static class Convertors
    {
        private const double MillimetersPerInch = 25.4;
        private const double DipPerInch = 96.0;

        public static double MillimetersToDIP(double millimeters)
        {
            return millimeters / MillimetersPerInch * DipPerInch;
        }

        public static double DIPToMillimeters(double dip)
        {
            return dip / DipPerInch * MillimetersPerInch;
        }

        public static double MillimeterToInch(double millimeters)
        {
            return millimeters / MillimetersPerInch;
        }

        private static double MillimetersPerUnit(MeasurementUnit unit)
        {
            switch (unit)
            {
                case MeasurementUnit.Centimeter:
                    return 10.0;
                case MeasurementUnit.Inch:
                    return MillimetersPerInch;
                default:
                    return 1.0;
            }
        }

        /// <summary>
        /// Converts value given in unit "from" into unit "to".
        /// </summary>
        public static double ConvertValueInUnit(MeasurementUnit from, MeasurementUnit to, double value)
        {
            return value * MillimetersPerUnit(from) / MillimetersPerUnit(to);
        }

        /// <summary>
        /// How far an anchor moves when a rotated object is resized by (deltaX, deltaY) along its own axes:
        /// the weights pick and sign the terms cos*deltaX, sin*deltaX, cos*deltaY, sin*deltaY (angle in radians).
        /// </summary>
        public static double GetAnchorUpdate(double cosX, double sinX, double cosY, double sinY, double deltaX, double deltaY, double angle)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            return cosX * cos * deltaX + sinX * sin * deltaX + cosY * cos * deltaY + sinY * sin * deltaY;
        }

        /// <summary>
        /// An anchor as a fraction of the form side (formSize in thousandths of a millimetre).
        /// </summary>
        public static double GetAnchorValue(bool isPercent, double value, double formSize, MeasurementUnit unit)
        {
            if (isPercent)
                return value / 100.0;
            if (formSize == 0)
                return 0;
            return ConvertValueInUnit(unit, MeasurementUnit.Millimeter, value) / (formSize / 1000.0);
        }

        /// <summary>
        /// A distance on screen (DIP) as an anchor amount: a percentage of the form side, or a length in unit.
        /// </summary>
        public static double GetConvertedAnchorValue(double dip, bool isPercent, MeasurementUnit unit, double formSize)
        {
            if (isPercent)
            {
                double formDip = MillimetersToDIP(formSize / 1000.0);
                return formDip == 0 ? 0 : dip / formDip * 100.0;
            }
            return ConvertValueInUnit(MeasurementUnit.Millimeter, unit, DIPToMillimeters(dip));
        }
    }
}
