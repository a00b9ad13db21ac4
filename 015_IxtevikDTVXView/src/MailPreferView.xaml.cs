/*
 * Lists received mails and shows the selected mail's message, marking the mail as read through the
 * shared MailPreferViewModel if it was unread. Two converters turn data into display text: a read
 * flag becomes a read or unread label, and a DateTime becomes a long date. Both log through Tracer
 * and fall back to a fixed unknown text when the conversion throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.DigitalTV;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// Logic of MailPreferView.xaml
    /// </summary>
    public partial class MailPreferView : UserControl
    {
        public MailPreferView()
        {
            InitializeComponent();

            this.DataContext = MailPreferViewModel.GetInstance();
        }

        private void ListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count != 0)
            {
                var selectedMailInfo = (MailInfo)e.AddedItems[0];
                MailMessageTextBox.Text = selectedMailInfo.Message;
                MailMessageScrollViewer.ScrollToTop();
                
                // Mails that are already read are not written back, so selecting one again does
                // not set ReadMail.
                if (selectedMailInfo.HasReadMail == false)
                {
                    // 選択された場合に、メールのステータスを「既読」に変更する。
                    // ListBox は複数選択機能があるため、Added にしか対応しない
                    MailPreferViewModel.GetInstance().ReadMail = selectedMailInfo.MailId;
                }
            }
        }
    }

    [ValueConversion(typeof(bool), typeof(string))]
    public class BoolToHasReadMailStringConverter : IValueConverter
    {
        /// <summary>
        /// The keys cover both bool values, so Convert throws only when the value is not a bool,
        /// for example when it is null or of another type.
        /// </summary>
        private Dictionary<bool, string> _hasReadMails = new Dictionary<bool, string>
        {
            {true, "既読"},
            {false, "未読"}
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                Tracer.AppTrace.Debug("BoolToHasReadMailStringConverter :" + value.ToString() + "/" + _hasReadMails[(bool)value], "[V:ValConv]");
                return _hasReadMails[(bool)value];
            }
            catch (Exception ex)
            {
                Tracer.AppTrace.Debug("BoolToHasReadMailStringConverter Assert:" + ex.Message, "[V:VolConv]");
                // Returned for any exception, including a failed cast, so the binding still
                // receives a string.
                return "状態不明";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (var x in _hasReadMails)
            {
                if (x.Value.CompareTo(value) == 0)
                {
                    return x.Key;
                }
            }
            
            // Text that matches neither label is treated as read.
            return true;
        }
    }

    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DateTimeToDateStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                Tracer.AppTrace.Debug("DateTimeToDateStringConverter :" + value.ToString() + "/" +
                                      ((DateTime) value).ToLongDateString(), "[V:ValConv]");
                // ToLongDateString formats with the thread's current culture, not with the culture
                // argument.
                return ((DateTime) value).ToLongDateString();
            }
            catch (Exception ex)
            {
                Tracer.AppTrace.Debug("DateTimeToDateStringConverter Assert:" + ex.Message, "[V:VolConv]");
                return "日時不明";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
