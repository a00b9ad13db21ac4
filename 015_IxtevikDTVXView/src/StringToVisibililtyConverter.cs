/*
 * Returns "Hidden" when the bound string is empty and "Visible" otherwise. As a Visibility value,
 * Hidden still reserves the element's layout space, unlike Collapsed.
 */
using System;
using System.Windows.Data;

namespace Ixtevik.DTV_X.View
{
    [ValueConversion(typeof (bool), typeof (string))]
    public class StringToVisibililtyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (((string) value).Length == 0)
            {
                return "Hidden";
            }
            else
            {
                return "Visible";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
