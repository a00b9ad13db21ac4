/*
 * Wireless network preferences panel, with three one-way converters for its bindings. One turns a
 * signal value into a true/false "above threshold" flag, one into a strength label, and one picks
 * a button caption from two flags. All of them return DependencyProperty.UnsetValue on input of
 * the wrong type, and ConvertBack always throws.
 */
using Ixtevik.DTV_X.ViewModel;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace Ixtevik.DTV_X.View
{
    public partial class WirelessNetworkPreferView : System.Windows.Controls.UserControl
    {
        public WirelessNetworkPreferView()
        {
            InitializeComponent();
        }
    }


    /// <summary>
    /// Compares a signal value to a threshold given by the converter parameter. The threshold is 20
    /// times that parameter.
    /// </summary>
    public class SignalStrengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed double is accepted. A boxed int or any other type yields UnsetValue.
            if (!(value is double))
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            int frameCnt;
            // The parameter must be an integer string. A null or non-numeric parameter yields
            // UnsetValue.
            if (!int.TryParse(parameter as string, out frameCnt))
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            // The comparison is strict. With parameter "2" the threshold is 40, so a value of 50
            // gives true and a value of exactly 40 gives false.
            return (frameCnt * 20 < (double)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Maps an unsigned strength value to one of five labels and wraps it in full-width
    /// parentheses.
    /// </summary>
    public class SignalStrengthStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is uint))
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            uint strength = (uint)value;
            // Each bound is exclusive. 81 and above gives the first label, 61–80 the second, 21–60
            // the third, 1–20 the fourth, and 0 the last. For example, 60 falls in the third band.
            string strStrength = (80 < strength) ? "非常に強い" : (60 < strength) ? "良好" : (20 < strength) ? "弱い" : (0 < strength) ? "非常に弱い" : "切断";
            // The builder belongs to the converter instance, so the lock serialises concurrent
            // calls on a shared converter.
            lock (_strBulilder)
            {
                strStrength = _strBulilder.AppendFormat("（{0}）", strStrength).ToString();
                // The builder is cleared after each use, so the next call starts empty.
                _strBulilder.Length = 0;
            }

            return strStrength;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private readonly StringBuilder _strBulilder = new StringBuilder();
    }

    public class ButtonContentConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects exactly two bools, the checked state and then the online state. Any other shape
        /// yields UnsetValue.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == values || values.Length != 2)
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            if (!(values[0] is bool) || !(values[1] is bool))
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            bool isChecked = (bool)values[0];
            bool isOnline = (bool)values[1];
            // Returns "接続" only when the control is checked and the network is offline. Every
            // other combination returns "再接続".
            if (isChecked && !isOnline)
            {
                return "接続";
            }

            return "再接続";
        }
    
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
