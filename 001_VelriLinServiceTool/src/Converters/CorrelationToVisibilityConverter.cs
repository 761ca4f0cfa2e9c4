/*
 * Gives TrueValue, Visible by default, only when the bound string equals the name of
 * TerminalCorrelationEnum.ACTIV, and FalseValue, Collapsed by default, for any other string;
 * non-string input gives null.
 */
using VelriLin.ServiceTool.Wizard.Content.HardwareInstallPages;
using System;
using System.Windows;
using System.Windows.Data;

namespace VelriLin.ServiceTool.Converters
{
    [ValueConversion(typeof(string), typeof(Visibility))]
    public sealed class CorrelationToVisibilityConverter : IValueConverter
    {
        public Visibility TrueValue { get; set; }
        public Visibility FalseValue { get; set; }

        public CorrelationToVisibilityConverter()
        {
            // set defaults
            TrueValue = Visibility.Visible;
            FalseValue = Visibility.Collapsed;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is string))
                return null;
            // The comparison is exact and case-sensitive against the enum member's name as
            // returned by ToString.
            return (string)value == TerminalCorrelationEnum.ACTIV.ToString() ? TrueValue : FalseValue;
        }

        /// <summary>
        /// Converts back to a bool, not to a string, so a two-way binding receives true, false or
        /// null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (object.Equals(value, TrueValue))
                return true;
            if (object.Equals(value, FalseValue))
                return false;

            return null;
        }
        #endregion

    }
}
