/*
 * Code-behind for a remote-control viewer panel. A combo box lists three broadcast labels, and
 * picking one asks the bound TabViewModel to switch broadcast type. On load, the BS and CS entries
 * are removed when the main window model reports no BS support, and later selections are then only
 * logged. Opening the drop-down sets IsMenuOpening and stops the optional FireOnceTimer given
 * through SetTimer, and closing clears the flag and restarts it. Two converters serve XAML
 * bindings: one picks a visibility rule by converter parameter, and the other maps
 * BroadcastingType to and from the panel's labels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.View.RemoconWindow.Viewer
{

	public partial class RemoconViewControlPanel : BaseViewerControlPanel
    {
        /// <summary>
        /// These strings are both the combo box items and the keys matched in ItemSelected and
        /// BroadcastingTypeConverter, so editing one label changes all three places at once.
        /// </summary>
        public const string BROADCAST_TR = "地上Ｄ";
        public const string BROADCAST_BS = "ＢＳ";
        public const string BROADCAST_CS = "ＣＳ";

        /// <summary>
        /// Null until SetTimer is called; the drop-down handlers check for null, so the panel runs
        /// without a timer.
        /// </summary>
        private FireOnceTimer m_viewTimer;
        private bool m_IsMenuOpening;

        public bool IsMenuOpening { get { return m_IsMenuOpening; } }

        public RemoconViewControlPanel()
        {
            InitializeComponent();
            SetBroadcastTypeList();
            m_IsMenuOpening = false;
            InitializeHandlers(btnDataButton);
        }

        private void RemoconViewControlPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // The cast result is used without a null check, so a TabViewModel must already be the
            // DataContext when Loaded fires.
            if (!(this.DataContext as TabViewModel).MainWindowViewModel.IsSupportBS)
            {
                // Removal by value matches the strings added in SetBroadcastTypeList, leaving only
                // the terrestrial entry.
                this.broadcastType.Items.Remove(BROADCAST_BS);
                this.broadcastType.Items.Remove(BROADCAST_CS);
            }
        }

        public void SetTimer(FireOnceTimer timer)
        {
            m_viewTimer = timer;
        }

        private void SetBroadcastTypeList()
        {
            this.broadcastType.Items.Add(BROADCAST_TR);
            this.broadcastType.Items.Add(BROADCAST_BS);
            this.broadcastType.Items.Add(BROADCAST_CS);
        }

        private void ItemSelected(object sender, SelectionChangedEventArgs e) 
        {
            // Without BS support the selection is logged and never sent to the model.
            if (!(this.DataContext as TabViewModel).MainWindowViewModel.IsSupportBS)
            {
                AppTrace.Debug("ItemSelected: IsSupportBS == false", "[V:RemoconViewControlPanel]");
                return;
            }

            String select = (sender as ComboBox).SelectedItem as string;
            BroadcastingType type;
            switch (select) 
            {
                case BROADCAST_TR:
                    type = BroadcastingType.TERRESTRIALDIGITAL;
                    break;
                case BROADCAST_BS:
                    type = BroadcastingType.BS;
                    break;
                case BROADCAST_CS:
                    type = BroadcastingType.CS;
                    break;
                // Any other selection, such as null when nothing is selected, falls back to ALL.
                default:
                    type = BroadcastingType.ALL;
                    break;
            }
            TabViewModel model = this.DataContext as TabViewModel;
            if (model == null) return;
            Int32 result = model.SelectBroadcastType(type, true, false);

            // The result is logged as four hex digits, for example 1 becomes 0x0001.
            AppTrace.Debug($"SelectBroadcastType({type.ToString()}) : result = 0x{result:X4}", "[V:RemoconViewControlPanel]");
        }
        
        private void btnRecord_StopTimer_Click(object sender, RoutedEventArgs e)
        {
            TabViewModel tab = this.DataContext as TabViewModel;
            if (tab == null) return;

            RecOffTimerType type = tab.RecOffTimerType;
            // Steps through the first three enum values and wraps: 0 to 1, 1 to 2, 2 to 0.
            RecOffTimerType next = (RecOffTimerType)(((int)type + 1) % 3);
            tab.SetRecordOffTimer(next);
        }

        private void broadcastType_DropDownOpened(object sender, EventArgs e)
        {
            // The flag is exposed through IsMenuOpening, and stopping the timer keeps it from
            // firing while the list is open.
            m_IsMenuOpening = true;
            if (m_viewTimer != null)
            {
                m_viewTimer.Stop();
            }
        }

        private void broadcastType_DropDownClosed(object sender, EventArgs e)
        {
            m_IsMenuOpening = false;
            if (m_viewTimer != null)
            {
                m_viewTimer.Restart();
            }
        }
    }

    class TabViewModelStateConverter 
        : IValueConverter
    {
        /// <summary>
        /// Keyed by the binding's ConverterParameter. In Convert, an unknown key throws
        /// KeyNotFoundException and a null key throws ArgumentNullException.
        /// </summary>
        static private Dictionary<string, Converter<object, object>> s_converters;
        static TabViewModelStateConverter()
        {
            s_converters = new Dictionary<string, Converter<object, object>>(16);
            s_converters.Add("TrueIsVisible",           (value) => { return ToVisibility((bool)value); });
            s_converters.Add("FalseIsVisible",          (value) => { return ToVisibilityInvert((bool)value); });
            // Visible for every state except COMPLETED.
            s_converters.Add("ChanSelectableIsVisible", (value) => { return ToVisibility(TabViewModel.State.COMPLETED != (TabViewModel.State)value); });
        }

        static public Visibility ToVisibility(bool value)
        {
            // Hidden rather than Collapsed, so the element still takes up layout space.
            return value ? Visibility.Visible : Visibility.Hidden;
        }

        static public Visibility ToVisibilityInvert(bool value)
        {
            return value ? Visibility.Hidden : Visibility.Visible;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return s_converters[parameter as string].Invoke(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(BroadcastingType), typeof(string))]
    class BroadcastingTypeConverter : IValueConverter
    {
        public const string BROADCAST_TR = RemoconViewControlPanel.BROADCAST_TR;
        public const string BROADCAST_BS = RemoconViewControlPanel.BROADCAST_BS;
        public const string BROADCAST_CS = RemoconViewControlPanel.BROADCAST_CS;
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BroadcastingType type = BroadcastingType.TERRESTRIALDIGITAL;
            string retVal = string.Empty;
            try
            {
                // Unboxing a value that is not a BroadcastingType, null included, throws; the
                // catch then logs it and returns an empty string.
                type = (BroadcastingType)value;
            }
            catch (Exception e)
            {
                AppTrace.Error("Can't convert value to BroadCastingType" + e.Message + "\n", "[V:BroadcastingTypeConverter]");
                return String.Empty;
            }

            switch (type)
            {
                case BroadcastingType.TERRESTRIALDIGITAL:
                    retVal = BROADCAST_TR;
                    break;
                case BroadcastingType.BS:
                    retVal = BROADCAST_BS;
                    break;
                case BroadcastingType.CS:
                    retVal = BROADCAST_CS;
                    break;
                // ALL and any other value give an empty string, which matches none of the combo
                // box items.
                default:
                    retVal = string.Empty;
                    break;
            }
            return retVal;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BroadcastingType type = BroadcastingType.ALL;
            // A non-string value fails this cast, and null fails at the Equals calls below.
            string str = (string)value;

            if (str.Equals(BROADCAST_TR))
            {
                type = BroadcastingType.TERRESTRIALDIGITAL;
            }
            else if (str.Equals(BROADCAST_BS))
            {
                type = BroadcastingType.BS;
            }
            else if (str.Equals(BROADCAST_CS))
            {
                type = BroadcastingType.CS;
            }
            else
            {
                // Unknown labels become TERRESTRIALDIGITAL, unlike ItemSelected, which maps them
                // to ALL. So the ALL set at declaration is always overwritten.
                type = BroadcastingType.TERRESTRIALDIGITAL;
            }
            return type;
        }
    }
}
