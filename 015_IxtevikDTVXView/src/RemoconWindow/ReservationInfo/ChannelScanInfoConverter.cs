/*
 * Turns a ChannelScanInfo into one display line: the digital and branch numbers go through a
 * shared ThreeDigitConverter, the result is left-aligned in a five-character field, and the
 * service name follows after a space.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Ixtevik.DTV_X.View.MainViewer;
using Ixtevik.Tracer;
using static Ixtevik.DTV_X.ViewModel.ScanPreferViewModel;

namespace Ixtevik.DTV_X.View.RemoconWindow.ReservationInfo
{
    /// <summary>
    /// チャンネル情報を、"チャンネル番号 サービス名"の形の文字列に変換します。
    /// </summary>
    internal class ChannelScanInfoConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var channel = (ChannelScanInfo)value;
                string number = (string)m_threeDigitConverter.Convert(new object[] { channel.DigitalNumber, channel.BranchNumber }, null, null, null);
                // The "{0,-5}" format pads shorter numbers on the right, so "abc" becomes "abc  "
                // and the service names line up in a list.
                return string.Format("{0,-5}", number) + " " + channel.ServiceName;
            }
            catch(Exception e)
            {
                AppTrace.Error("could not convert value to ChannelInfo. " + e.Message, "[V:CustomReservation]");
            }
            // A failed cast or conversion is logged, and an empty string is returned instead of an
            // exception.
            return string.Empty;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// One static instance serves every ChannelScanInfoConverter.
        /// </summary>
        static ThreeDigitConverter m_threeDigitConverter = new ThreeDigitConverter();
    }
}
