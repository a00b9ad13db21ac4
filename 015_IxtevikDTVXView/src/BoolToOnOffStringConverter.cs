/*
 * Maps a bool setting to the "ON"/"OFF" strings of a combo box and back.
 */
using System;
using System.Windows.Data;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// ON/OFF のコンボボックス (項目は文字列 "ON" と "OFF") と bool の設定を結ぶ
    /// </summary>
    [ValueConversion(typeof (bool), typeof (string))]
    public class BoolToOnOffStringConverter : IValueConverter
    {
        private const string ON = "ON";
        private const string OFF = "OFF";

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or non-bool input gives "OFF".
            return (value is bool && (bool) value) ? ON : OFF;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Only the exact string "ON" gives true; null, "on" or any other value gives false.
            return ON.Equals(value);
        }
    }
}
