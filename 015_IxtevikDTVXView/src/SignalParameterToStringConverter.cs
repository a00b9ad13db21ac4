/*
 * Shows a SignalParameter's SignalLevel as text, or "0" when no parameter is bound. ConvertBack
 * returns null, so edits in the view never reach the source.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Ixtevik.DigitalTV;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// 感度のステータスコンバーター
    /// </summary>
    [ValueConversion(typeof(SignalParameter), typeof (string))]
    public class SignalParameterToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            SignalParameter signalParameter = (SignalParameter) value;
            if (signalParameter == null)
            {
                return "0";
            }
            // Uses the default ToString with no format string, so the number shows with whatever
            // precision the value has.
            return signalParameter.SignalLevel.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
