/*
 * Binding converters that map a bool to a visibility, an opacity or a nullable check state, and
 * back. Each one casts its input directly, so a null or non-bool value throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace WP7Utils
{
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool val = (bool)value;
            return val ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility val = (Visibility)value;
            return val == Visibility.Visible;
        }
    }

    public class InvertedVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Inverts the flag before mapping: false shows the element and true collapses it.
            bool val = !(bool)value;
            return val ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility val = (Visibility)value;
            // Maps back with the same inversion: Visible gives false.
            return !(val == Visibility.Visible);
        }
    }

    public class OpacityBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Also inverted: false gives full opacity 1.0 and true gives 0.5.
            bool val = !(bool)value;
            return val ? 1.0 : 0.5;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return false;   // not implemented
        }
    }

    public class BoolToCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Passes the bool through as bool? so it can feed a nullable IsChecked.
            return (bool?)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // .Value throws InvalidOperationException when the check state is null.
            return ((bool?)value).Value;
        }
    }
}
