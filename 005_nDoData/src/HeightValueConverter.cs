/*
 * Scales a bound number by 1000 for display and divides by 1000 on the way back, so 0.5 shows as
 * 500 and an entered 500 returns 0.5.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;


namespace nDo.Data
{
    [ValueConversion(typeof(double), typeof(double))]
    public class HeightValueConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Going through ToString and Double.Parse accepts any value whose text is a number,
            // using the current culture rather than the culture argument; null throws.
            double D = System.Double.Parse(value.ToString());
            D *= 1000.0;
            return D;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            double D = System.Double.Parse(value.ToString());
			D /= 1000.0;
            return D;
        }
    }
}
