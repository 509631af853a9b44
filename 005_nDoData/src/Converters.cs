using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace nDo.Data
{
	/// <summary>
	/// Converts the stored gloss value to the slider value. Values of 24 and above are divided by
	/// 4, so 24 shows as 6 and 40 as 10. Lower values pass through unchanged.
	/// </summary>
	[ValueConversion(typeof(double), typeof(double))]
	public class GlossValueConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        double val = double.Parse(value.ToString());

        //If the value is over 24(6 in the ui) we translate it linearly.
        if (val >= 24.0)
        {
            val = val / 4.0;
        }
        return val;
    }

    /// <summary>
    /// Multiplies values of 6 and above by 4, so 10 is stored as 40 and Convert shows it as 10
    /// again. Lower values pass through unchanged.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        double val = double.Parse(value.ToString());

        //If the value is over 6(24 stored) we translate it linearly
        if (val >= 6.0)
        {
            val = val * 4.0;
        }
        return val;
    }
}
    public class TilingValueConverter : IValueConverter
    {
        /// <summary>
        /// The "0.#" format drops trailing zeros and keeps at most one decimal, so 3.0 shows as "3"
        /// and 1.26 as "1.3".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //We only want to display one decimal place
            return string.Format("{0:0.#}",value);
        }

        /// <summary>
        /// Returns the received object as it is, so the bound source gets the displayed value back
        /// unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
