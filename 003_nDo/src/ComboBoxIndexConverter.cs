using System;
using System.Globalization;
using System.Windows.Data;

namespace nDo
{
    /// <summary>
    /// Turns the value a property holds into the index of its combo box item and back. The
    /// parameter names the values in item order, separated by commas; a value it does not name
    /// selects no item, and an item the property type cannot hold leaves the property as it is.
    /// </summary>
    public class ComboBoxIndexConverter : IValueConverter
    {
        public object Convert(object _value, Type _targetType, object _parameter, CultureInfo _culture)
        {
            return Array.IndexOf(((string)_parameter).Split(','), _value == null ? null : _value.ToString());
        }

        public object ConvertBack(object _value, Type _targetType, object _parameter, CultureInfo _culture)
        {
            string[] names = ((string)_parameter).Split(',');
            int index = (int)_value;

            if (index < 0 || index >= names.Length)
                return Binding.DoNothing;
            if (_targetType.IsEnum)
                return Enum.IsDefined(_targetType, names[index]) ? Enum.Parse(_targetType, names[index]) : Binding.DoNothing;
            return names[index];
        }
    }
}
