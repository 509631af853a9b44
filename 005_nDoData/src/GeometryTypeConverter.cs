/*
 * Shows an NDOGeometryTypes value as its enum name in a one-way WPF binding; any other value type
 * throws InvalidCastException.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;


namespace nDo.Data
{
    [ValueConversion(typeof(ndobridge.NDOGeometryTypes), typeof(String))]
    public class GeometryTypeConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return ((ndobridge.NDOGeometryTypes)value).ToString();
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
	        // Any binding that tries to write back through this converter gets this exception.
	        throw new NotImplementedException("GeometryTypeConverter: Not Implemented");
        }
    }
}
