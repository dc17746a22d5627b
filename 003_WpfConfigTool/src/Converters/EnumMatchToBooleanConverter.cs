/*
 * Lets a bool binding follow one enum member: Convert compares the bound value's text with the
 * converter parameter, ignoring case, and ConvertBack turns true into the member the parameter
 * names.
 */
using System;
using System.Windows.Data;

namespace WpfConfigTool.Converters
{
    public class EnumMatchToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A missing value or parameter counts as no match.
            if (value == null || parameter == null)
                return false;
            string checkValue = value.ToString();
            string targetValue = parameter.ToString();
            return checkValue.Equals(targetValue, StringComparison.InvariantCultureIgnoreCase);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null)
                return null;
            bool useValue = (bool)value;
            string targetValue = parameter.ToString();
            // Only true produces a value; Enum.Parse throws if the parameter names no member of
            // targetType, and false gives null.
            if (useValue)
                return Enum.Parse(targetType, targetValue);
            return null;
        }
    }
}
