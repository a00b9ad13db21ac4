/*
 * Picks a conversion by the string passed as the binding's converter parameter and applies it to
 * the bound value. The table of conversions is filled once in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace Ixtevik.DTV_X.View.RemoconWindow.ReservationInfo
{
    internal class NumericValueConverter : IValueConverter
    {
        private static Dictionary<string, Converter<object, object>> s_converters;

        static NumericValueConverter()
        {
            s_converters = new Dictionary<string, Converter<object, object>>(1);
            // True only when the TimeSpan is below zero.
            s_converters.Add("IsNegativeTimeSpan", (value) => (((TimeSpan)value).TotalMilliseconds < 0));
            // Scales a width to a 16:9 height, e.g. 160 → 90; NineToSixteen reverses it, 90 → 160.
            s_converters.Add("SixteenToNine", (value) => { var dValue = (double)value;  return dValue / 16 * 9; });
            s_converters.Add("NineToSixteen", (value) => { var dValue = (double)value;  return dValue / 9 * 16; });
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null parameter or an unknown key makes the dictionary lookup throw.
            return s_converters[parameter as string](value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
