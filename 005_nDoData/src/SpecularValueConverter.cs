/*
 * Scales a bound number by 100 for display and divides by 100 on the way back, so 0.5 shows as 50
 * and an entered 50 returns 0.5.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;


namespace nDo.Data
{
    [ValueConversion(typeof(double), typeof(double))]
    public class SpecularValueConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Parsing the value's text uses the current culture rather than the culture argument;
            // null or non-numeric text throws.
            double D = System.Double.Parse(value.ToString());
            D *= 100.0;
            return D;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            double D = System.Double.Parse(value.ToString());
            D /= 100.0;
            return D;
        }
    }
}
