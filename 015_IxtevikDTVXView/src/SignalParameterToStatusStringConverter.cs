/*
 * Turns a SignalParameter into one of two status labels by comparing its SignalLevel with 45; a
 * null parameter counts as the second, poor-signal label. ConvertBack returns null, so the
 * conversion runs one way only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Ixtevik.DigitalTV;

namespace Ixtevik.DTV_X.View
{
    [ValueConversion(typeof(SignalParameter), typeof (string))]
    public class SignalParameterToStatusStringConverter : IValueConverter
    {
        private List<string> _signalLevelStatus = new List<string>
        {
            "(良好)",
            "(感度不良)"
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            SignalParameter signalParameter = (SignalParameter) value;
            if (signalParameter == null)
            {
                return _signalLevelStatus[1];
            }

            // The comparison is strictly greater than, so a level of 45 shows the second label and
            // 46 shows the first.
            if (signalParameter.SignalLevel > 45) // デマンドテーブル上の下限が 44.89...だからこうする
            {
                return _signalLevelStatus[0];
            }
            else
            {
                return _signalLevelStatus[1];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
