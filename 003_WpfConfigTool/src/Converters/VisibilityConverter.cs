/*
 * Two one-way converters to Visibility: a bool shows the element when true, and an int shows it
 * when non-zero. Every other case, null included, gives Hidden, which unlike Collapsed keeps the
 * element's layout space.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WpfConfigTool.Converters
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility retVal = Visibility.Hidden;
            if (value != null)
            {
                // The value must be a boxed bool; any other type throws on the cast.
                retVal = ((bool)value == true) ? Visibility.Visible : Visibility.Hidden;
            }
            return retVal;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    [ValueConversion(typeof(int), typeof(Visibility))]
    public class IntToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility retVal = Visibility.Hidden;
            if (value != null)
            {
                // For example, 0 gives Hidden, while 3 or -1 gives Visible.
                retVal = ((int)value != 0) ? Visibility.Visible : Visibility.Hidden;
            }
            return retVal;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
