/*
 * Maps a bool to TrueValue or FalseValue, Visible and Collapsed by default, and maps those two
 * values back; any other input gives null in both directions.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace VelriLin.ServiceTool.Converters
{
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
    public sealed class BoolToVisibilityConverter : IValueConverter
    {
        public Visibility TrueValue { get; set; }
        public Visibility FalseValue { get; set; }

        public BoolToVisibilityConverter()
        {
            // set defaults
            TrueValue = Visibility.Visible;
            FalseValue = Visibility.Collapsed;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is bool))
                return null;
            return (bool)value ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // When TrueValue and FalseValue are set equal, ConvertBack always gives true for that
            // value.
            if (object.Equals(value, TrueValue))
                return true;
            if (object.Equals(value, FalseValue))
                return false;

            return null;
        }
        #endregion
    }
}
