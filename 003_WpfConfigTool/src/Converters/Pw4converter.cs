/*
 * Shows a double as an int by casting, which drops the fraction toward zero: 3.9 becomes 3, -3.9
 * becomes -3, and null becomes 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WpfConfigTool.Converters
{
    [ValueConversion(typeof(double), typeof(int))]
    public class Pw4converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int iVal = 0;
            if (value != null)
            {
                // The value must be a boxed double; any other boxed type throws on the unboxing.
                iVal = (int)(double)value;
            }
            return iVal;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
