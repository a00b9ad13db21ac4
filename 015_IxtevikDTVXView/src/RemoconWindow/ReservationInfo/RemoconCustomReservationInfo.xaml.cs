/*
 * Code-behind for a remote-control-driven panel that creates, edits or deletes a custom timer
 * reservation through the CustomReservationViewModel in DataContext. initialize fills the view
 * model according to the opening type and sets IsEdit. The Loaded handler attaches any pending
 * video host, sets initial focus and snapshots the current values so IsModified can report later
 * changes. Day, hour and minute combos write the start time and duration back to the view model as
 * their selections change. Colour, number and back keys arrive as routed STVCommand events, and a
 * successful register, apply, delete or back step returns through the main RemoconWindow using the
 * mediator from SetMediator.
 */
using CefSharp;
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.View.Dialog;
using Ixtevik.DTV_X.View.RemoconKeyboard;
using Ixtevik.DTV_X.View.RemoconWindow.DetailInfo;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Forms.Integration;

namespace Ixtevik.DTV_X.View.RemoconWindow.ReservationInfo
{
    /// <summary>
    /// RemoconCustomReservationInfo.xaml の相互作用ロジック
    /// </summary>
    public partial class RemoconCustomReservationInfo : UserControl
        , IViewPanel
        , IComponentConnector
        , IStyleConnector
    {
        #region private member
        private ITransitionMediator m_mediator;
        private WindowsFormsHost m_videoScreenForm;
        /// <summary>
        /// Returns true when the given view model differs from the snapshot taken in
        /// CaptureDefaultValues. Until that snapshot exists it always returns false, so IsModified
        /// stays false.
        /// </summary>
        private Func<CustomReservationViewModel, bool> IsUpdated;
        /// <summary>
        /// Last control that got focus, recorded by FocusableControl_GotFocus and used to put focus
        /// back when a drop-down closes.
        /// </summary>
        private IInputElement m_previousFocusedElem;
        #endregion
        #region public property
        public static readonly DependencyProperty IsEditModeProp = DependencyProperty.Register("IsEdit", typeof(bool), typeof(RemoconCustomReservationInfo));
        public static readonly DependencyProperty IsModifiedProp = DependencyProperty.Register("IsModified", typeof(bool), typeof(RemoconCustomReservationInfo));

        /// <summary>
        /// Null when DataContext is some other type; StartTimeCombo_SelectionChanged and
        /// TryGetDurationFromUi check for that case.
        /// </summary>
        private CustomReservationViewModel ViewModel { get { return DataContext as CustomReservationViewModel; } }

        /// <summary>
        /// True only when the panel was opened with EditExisting. It makes the red key apply
        /// instead of register, and it turns on auto-change blocking when visibility changes.
        /// </summary>
        public bool IsEdit
        {
            get { return (bool)GetValue(IsEditModeProp); }
            set { SetValue(IsEditModeProp, value); }
        }

        /// <summary>
        /// Recomputed from IsUpdated each time RemoconComboBox_CheckForUpdate runs.
        /// </summary>
        public bool IsModified
        {
            get { return (bool)GetValue(IsModifiedProp); }
            set { SetValue(IsModifiedProp, value); }
        }
        #endregion
        #region public method
        public RemoconCustomReservationInfo()
        {
            this.InitializeComponent();
            this.InitializeStvCommand();
            // Placeholder until CaptureDefaultValues replaces it on Loaded.
            this.IsUpdated = w => false;
        }

        /// <summary>
        /// Prepares the view model for one of three openings: timer defaults for BrandNew, defaults
        /// from param.Data for NewFromProgram, or the existing reservation's values for
        /// EditExisting. Errors are logged and swallowed. IsEdit is set after the try block, so it
        /// follows param.Type even when loading failed.
        /// </summary>
        public void initialize(CustomReservationInfoOpeningParam param)
        {
            try
            {
                this.ViewModel.UpdateChannelInfoList();

                switch (param.Type)
                {
                    case CustomReservationInfoType.BrandNew:
                        {
                            // Initialize default value
                            this.ViewModel.SetDefaultReservationInfoTimer();
                            break;
                        }

                    case CustomReservationInfoType.NewFromProgram:
                        {
                            // Initialize default value
                            this.ViewModel.SetDefaultReservationInfoProgram(param.Data);
                            break;
                        }

                    case CustomReservationInfoType.EditExisting:
                        {
                            // Initialize value
                            this.ViewModel.SetReservationInfo(param.Data);
                            break;
                        }
                }

                // Installs IsRecModeItemVisible as a filter, so rejected record modes are hidden
                // from the quality list.
                this.cbQuality.Items.Filter = IsRecModeItemVisible;
            }
            catch (Exception e)
            {
                AppTrace.Error(e.Message, "[V:CustomReservation]");
            }
            this.IsEdit = CustomReservationInfoType.EditExisting == param.Type;
        }

        /// <summary>
        /// Maps remote keys to handlers. Blue, green and yellow toggle the quality, repeat and
        /// detachable drop-downs; red registers or applies; 0 deletes. Back, clear and both
        /// channel-info keys all leave the panel, or first close an open drop-down.
        /// </summary>
        public void InitializeStvCommand()
        {
            // define apperence command input value
            AddHandler(STVCommand.BlueCommandInput, new RoutedEventHandler(this.RemoconQuality));
            AddHandler(STVCommand.GreenCommandInput, new RoutedEventHandler(this.RemoconRepeatParameter));
            AddHandler(STVCommand.YellowCommandInput, new RoutedEventHandler(this.RemoconIsDetachableParameter));
            AddHandler(STVCommand.RedCommandInput, new RoutedEventHandler(this.RemoconRegister));
            AddHandler(STVCommand.SwitchViewerCommandInput, new RoutedEventHandler(this.RemoconSwitchViewer));
            AddHandler(STVCommand.Num0CommandInput, new RoutedEventHandler(this.btnDelete_Click));
            AddHandler(STVCommand.BackCommandInput, new RoutedEventHandler(this.btnBack_Click));
            AddHandler(STVCommand.ClearCommandInput, new RoutedEventHandler(this.btnBack_Click));
            AddHandler(STVCommand.ChannelInfoCommandInput, new RoutedEventHandler(this.btnBack_Click));
            AddHandler(STVCommand.KbdChannelInfoCommandInput, new RoutedEventHandler(this.btnBack_Click));
        }
        #endregion

        #region IViewPanel methods
        public void SetMediator(ITransitionMediator mediator)
        {
            m_mediator = mediator;
        }

        public void Show()
        {
            this.Visibility = Visibility.Visible;
        }
        public void Hide()
        {
            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Keeps the host in m_videoScreenForm; if the panel is not loaded yet, the Loaded handler
        /// adds it to grdPinP later. The picture-in-picture grid is shown only when the host wraps
        /// a VideoScreenView. Setting Width and Height to NaN lets the host size itself to the grid
        /// instead of keeping a fixed size.
        /// </summary>
        public void AddVideoScreen(WindowsFormsHost host)
        {
            VideoScreenView view = host.Child as VideoScreenView;
            if (view != null)
            {
                grdPinP.Visibility = Visibility.Visible;
            }
            else
            {
                grdPinP.Visibility = Visibility.Hidden;
            }
            m_videoScreenForm = host;
            if (IsLoaded == true)
            {
                grdPinP.Children.Add(host);
            }

            host.Width = Double.NaN;
            host.Height = Double.NaN;
        }

        /// <summary>
        /// Detaches and returns the current host, or null when none was added. Clearing the field
        /// stops a later Loaded from adding it again.
        /// </summary>
        public WindowsFormsHost RemoveVideoScreen()
        {
            if (m_videoScreenForm != null)
            {
                grdPinP.Children.Remove(m_videoScreenForm);
            }
            WindowsFormsHost host = m_videoScreenForm;
            m_videoScreenForm = null;
            grdPinP.Visibility = Visibility.Hidden;

            return host;
        }

        /// <summary>
        /// Subscribes to the host found in the visual tree at the moment of adding or removing. If
        /// no host is present, the handler is not attached anywhere.
        /// </summary>
        public event SizeChangedEventHandler VideoSizeChanged
        {
            add
            {
                WindowsFormsHost forms = App.FindVisualChild<WindowsFormsHost>(this);
                if (forms != null) forms.SizeChanged += value;
            }
            remove
            {
                WindowsFormsHost forms = App.FindVisualChild<WindowsFormsHost>(this);
                if (forms != null) forms.SizeChanged -= value;
            }
        }
        #endregion

        #region Event/Command handler

        /// <summary>
        /// Unlike the green and yellow handlers, this one also moves focus to the quality combo.
        /// </summary>
        private void RemoconQuality(object s, RoutedEventArgs e)
        {
            cbQuality.IsDropDownOpen = !cbQuality.IsDropDownOpen;
            cbQuality.Focus();
            e.Handled = true;
        }

        private void RemoconRepeatParameter(object s, RoutedEventArgs e)
        {
            cbRepeat.IsDropDownOpen = !cbRepeat.IsDropDownOpen;
            e.Handled = true;
        }

        private void RemoconIsDetachableParameter(object s, RoutedEventArgs e)
        {
            cbIsDetachable.IsDropDownOpen = !cbIsDetachable.IsDropDownOpen;
            e.Handled = true;
        }

        /// <summary>
        /// Red key: applies the changes when editing, otherwise registers a new reservation.
        /// </summary>
        private void RemoconRegister(object s, RoutedEventArgs e)
        {
            if (this.IsEdit)
            {
                btnApply_Click(s, e);
            }
            else
            {
                btnRegister_Click(s, e);
            }
            e.Handled = true;
        }
		/// <summary>
		/// Leaves for the main viewer through the window's transition, passing this panel as the
		/// source.
		/// </summary>
		private void RemoconSwitchViewer(object s, RoutedEventArgs e)
        {
            RemoconWindow window = System.Windows.Application.Current.MainWindow as RemoconWindow;
            window.SetVideoSizeZeroAndTransit(m_mediator, this, PanelType.MainViewer, null);
            e.Handled = true;
        }

        private void RemoconCustomReservationInfo_Loaded(object sender, RoutedEventArgs e)
        {
            // The Contains check avoids adding the host twice when AddVideoScreen already added it
            // while the panel was loaded.
            if(m_videoScreenForm != null && this.grdPinP.Children.Contains(this.m_videoScreenForm) == false)
            {
                this.grdPinP.Children.Add(this.m_videoScreenForm);
            }
            // Initial focus goes to the broadcast combo when BS is supported, otherwise to the day
            // combo.
            if (this.ViewModel.SubWindowViewModel.MainWindowViewModel.IsSupportBS == true)
            {
                this.cbBroadcast.Focus();
                Keyboard.Focus(this.cbBroadcast); // force to set init user control to set custom command binding.
            }
            else
            {
                this.cbDay.Focus();
                Keyboard.Focus(this.cbDay); // force to set init user control to set custom command binding.
            }
            // With no broadcast types available, a message is shown and the panel navigates back;
            // the remaining steps below still run.
            if(cbBroadcast.Items.Count <= 0)
            {
                DialogManager.GetInstance().ShowOKDialogForView(DialogManager.MSG10_03, DialogType.Yes, true);
                RemoconWindow window = System.Windows.Application.Current.MainWindow as RemoconWindow;
                window.SetVideoSizeZeroAndBack(m_mediator);
            }
            // Refreshes the day list from its binding on every load.
            BindingExpression exp = this.cbDay.GetBindingExpression(ItemsControl.ItemsSourceProperty);
            exp.UpdateTarget();

            // Taken last, after the steps above, so the snapshot holds the values present when
            // loading finished.
            CaptureDefaultValues();
        }

        /// <summary>
        /// Clears the time selections so no earlier values stay selected; the cb*_Loaded handlers
        /// pick them again from the view model.
        /// </summary>
        private void RemoconCustomReservationInfo_Unloaded(object sender, RoutedEventArgs e)
        {
            this.cbDay.SelectedIndex = -1;
            this.cbStartHour.SelectedIndex = -1;
            this.cbStartMin.SelectedIndex = -1;
            this.cbEndHour.SelectedIndex = -1;
            this.cbEndMin.SelectedIndex = -1;
        }

        /// <summary>
        /// Copies nine reservation fields into locals that the new IsUpdated closure captures. The
        /// closure ANDs the equality of all nine and then negates the result, so it returns true as
        /// soon as any one field differs. For example, changing only the repeat type makes res
        /// false and IsUpdated true.
        /// </summary>
        private void CaptureDefaultValues()
        {
            BroadcastingType         bt = this.ViewModel.ReservationBroadcastingType;
            uint                 svcId = this.ViewModel.ReserveChannelInfo.ChannelServiceId;
            TimeSpan            rsvTs  = this.ViewModel.ReserveDuration;
            DateTime            rsvTm  = this.ViewModel.ReserveStartTime;
            bool                trkEvt = this.ViewModel.ReserveIsTrackEvent;
            bool                autiChg = this.ViewModel.EnableAutoChange;
            AppRepeatType       rptTyp = this.ViewModel.ReserveRepeatType;
            RecordMode  recMode = this.ViewModel.ReserveRecordMode;
            bool                detach = this.ViewModel.IsDetachable;

            this.IsUpdated = w =>
            {
                bool res;

                res  = bt     == w.ReservationBroadcastingType;
                res &= svcId  == w.ReserveChannelInfo.ChannelServiceId;
                res &= rsvTs  == w.ReserveDuration;
                res &= rsvTm  == w.ReserveStartTime;
                res &= trkEvt == w.ReserveIsTrackEvent;
                res &= autiChg == w.EnableAutoChange;
                res &= rptTyp == w.ReserveRepeatType;
                res &= recMode == w.ReserveRecordMode;
                res &= detach == w.IsDetachable;

                return !res;
            };
        }

        /// <summary>
        /// Recomputes IsModified against the snapshot whenever a combo reports a change.
        /// </summary>
        private void RemoconComboBox_CheckForUpdate(object sender, RoutedEventArgs e)
        {
            this.IsModified = this.IsUpdated(this.ViewModel);
        }

        /// <summary>
        /// In edit mode only, auto-change is blocked while the panel is visible and released when
        /// it is hidden, since NewValue is the new IsVisible.
        /// </summary>
        private void RemoconCustomReservationInfo_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsEdit)
            {
                this.ViewModel.IsBlockAutoChange = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// Navigates back only when SetTimerReservation reports success; on failure the panel stays
        /// open.
        /// </summary>
        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            int ret = this.ViewModel.SetTimerReservation();
            if (PixResult.IsSuccess(ret))
            {
                RemoconWindow window = System.Windows.Application.Current.MainWindow as RemoconWindow;
                window.SetVideoSizeZeroAndBack(m_mediator);
            }
        }

        /// <summary>
        /// Same flow as btnRegister_Click, but it updates the existing reservation through
        /// ChangeTimerReservation.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            int ret = this.ViewModel.ChangeTimerReservation();
            if (PixResult.IsSuccess(ret))
            {
                RemoconWindow window = System.Windows.Application.Current.MainWindow as RemoconWindow;
                window.SetVideoSizeZeroAndBack(m_mediator);
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Focus on a ComboBoxItem means a drop-down list is in use, so Back first closes it.
            // The panel navigates back only when no drop-down was open.
            IInputElement element = Keyboard.FocusedElement;
            ComboBoxItem item = element as ComboBoxItem;
            if (item != null)
            {
                // Each drop-down is checked separately, and |= keeps Handled set if any of them
                // was open. cbIsDetachable is in this list as well.
                e.Handled |= CloseComboBox(this.cbBroadcast);
                e.Handled |= CloseComboBox(this.cbChannel);
                e.Handled |= CloseComboBox(this.cbDay);
                e.Handled |= CloseComboBox(this.cbStartHour);
                e.Handled |= CloseComboBox(this.cbStartMin);
                e.Handled |= CloseComboBox(this.cbEndHour);
                e.Handled |= CloseComboBox(this.cbEndMin);
                e.Handled |= CloseComboBox(this.cbEventTrack);
                e.Handled |= CloseComboBox(this.cbPrgRsvCvt);
                e.Handled |= CloseComboBox(this.cbQuality);
                e.Handled |= CloseComboBox(this.cbRepeat);
                e.Handled |= CloseComboBox(this.cbIsDetachable);
                if (e.Handled)
                {
                    return;
                }
            }
            RemoconWindow window = System.Windows.Application.Current.MainWindow as RemoconWindow;
            window.SetVideoSizeZeroAndBack(m_mediator);
            e.Handled = true;
        }

        /// <summary>
        /// Returns whether it actually closed something, so btnBack_Click can tell a closing Back
        /// press from a navigating one.
        /// </summary>
        private bool CloseComboBox(ComboBox cb)
        {
            if (cb != null && cb.IsDropDownOpen)
            {
                cb.IsDropDownOpen = false;
                return true;
            }
            return false;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The 0 key is routed here even when the delete button is hidden, and this guard
            // ignores it then.
            if (!this.btnDelete.IsVisible)
            {
                return;
            }
            String strMsg = String.Empty;
            // One-time reservations and repeating ones get different confirmation messages.
            if (this.ViewModel.ReserveRepeatType == AppRepeatType.Once)
            {
                strMsg = DialogManager.MSG11_08;
            }
            else
            {
                strMsg = DialogManager.MSG11_09;
            }
            // Deletion only proceeds on a positive answer. If the delete fails, the panel stays
            // open and the error is logged.
            bool res = DialogManager.GetInstance().ShowOKCancelDialogForView(strMsg, DialogType.YesNo, false);
            if (res)
            {
                int ret = this.ViewModel.DeleteTimerReservation();
                if (PixResult.IsSuccess(ret))
                {
                    RemoconWindow window = System.Windows.Application.Current.MainWindow as RemoconWindow;
                    window.SetVideoSizeZeroAndBack(m_mediator);
                }
                else
                {
                    AppTrace.Error("Could not delete custom reservation", "[V:CustomReservationInfo]");
                }
            }
        }

        /// <summary>
        /// Changing the start also recomputes the duration, because the duration is measured from
        /// ReserveStartTime. Recomputing it keeps the chosen end time.
        /// </summary>
        private void StartTimeCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            DateTime start;
            if(this.ViewModel != null && this.TryGetStartTiemFromUi(out start))
            {
                this.ViewModel.ReserveStartTime = start;
                TimeSpan duration;
                if(TryGetDurationFromUi(out duration))
                {
                    this.ViewModel.ReserveDuration = duration;
                }
            }
        }

        /// <summary>
        /// End combos change only the duration and leave the start time as it is.
        /// </summary>
        private void EndTimeCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            TimeSpan duration;
            if(TryGetDurationFromUi(out duration))
            {
                this.ViewModel.ReserveDuration = duration;
            }
        }

        /// <summary>
        /// Builds the start from the selected day's date plus the selected hour and minute, with
        /// seconds set to zero. Returns false while any of the three combos has no selection.
        /// </summary>
        private bool TryGetStartTiemFromUi(out DateTime startTime)
        {
            DateTime now = DateTime.Now;
            int h = 0, m = 0;

            startTime = default(DateTime);

            if (this.cbDay == null || this.cbDay.SelectedIndex == -1) return false;
            if (this.cbStartHour == null || this.cbStartHour.SelectedIndex == -1) return false;
            if (this.cbStartMin == null || this.cbStartMin.SelectedIndex == -1) return false;

            now = (DateTime)this.cbDay.SelectedItem;
            h = (int)this.cbStartHour.SelectedItem;
            m = (int)this.cbStartMin.SelectedItem;

            startTime = new DateTime(now.Year, now.Month, now.Day, h, m, 0, 0);
            return true;
        }

        /// <summary>
        /// Measures from ReserveStartTime to an end built on the selected day, and an end earlier
        /// than the start counts as the next day. For example, start 23:30 and end 00:30 on the
        /// same day gives 00:30 &lt; 23:30, so one day is added and the duration is 1 hour.
        /// </summary>
        private bool TryGetDurationFromUi(out TimeSpan duration)
        {
            DateTime now = DateTime.Now;
            int h = 0, m = 0;

            duration = default(TimeSpan);

            if (this.ViewModel == null) return false;
            if (this.cbDay == null || this.cbDay.SelectedIndex == -1) return false;
            if (this.cbEndHour == null || this.cbEndHour.SelectedIndex == -1) return false;
            if (this.cbEndMin == null || this.cbEndMin.SelectedIndex == -1) return false;

            now = (DateTime)this.cbDay.SelectedItem;
            h = (int)this.cbEndHour.SelectedItem;
            m = (int)this.cbEndMin.SelectedItem;

            DateTime end = new DateTime(now.Year, now.Month, now.Day, h, m, 0, 0);
            if (end < this.ViewModel.ReserveStartTime)
            {
                end = end.AddDays(1);
            }
            duration = end.Subtract(this.ViewModel.ReserveStartTime);

            return true;
        }

        /// <summary>
        /// Selects the entry whose date matches the reservation start; if none matches, the
        /// selection is left unchanged.
        /// </summary>
        private void cbDay_Loaded(object sender, RoutedEventArgs e)
        {
            RemoconComboBox cbDay = sender as RemoconComboBox;
            if (cbDay == null) return;

            foreach (DateTime dt in cbDay.Items)
            {
                if (dt.Date == this.ViewModel.ReserveStartTime.Date)
                {
                    cbDay.SelectedItem = dt;
                    break;
                }
            }
        }

        private void cbStartHour_Loaded(object sender, RoutedEventArgs e)
        {
            RemoconComboBox cbStartHour = sender as RemoconComboBox;
            if (cbStartHour == null) return;

            // The selection only takes when the list holds an int item equal to the hour.
            cbStartHour.SelectedItem = this.ViewModel.ReserveStartTime.Hour;
        }

        private void cbStartMin_Loaded(object sender, RoutedEventArgs e)
        {
            RemoconComboBox cbStartMin = sender as RemoconComboBox;
            if (cbStartMin == null) return;

            cbStartMin.SelectedItem = this.ViewModel.ReserveStartTime.Minute;
        }

        private void cbEndHour_Loaded(object sender, RoutedEventArgs e)
        {
            RemoconComboBox cbEndHour = sender as RemoconComboBox;
            if (cbEndHour == null) return;

            // The end hour comes from start plus duration, so an end past midnight shows its
            // next-day hour.
            DateTime endTime = this.ViewModel.ReserveStartTime.Add(this.ViewModel.ReserveDuration);
            cbEndHour.SelectedItem = endTime.Hour;
        }

        private void cbEndMin_Loaded(object sender, RoutedEventArgs e)
        {
            RemoconComboBox cbEndMin = sender as RemoconComboBox;
            if (cbEndMin == null) return;

            DateTime endTime = this.ViewModel.ReserveStartTime.Add(this.ViewModel.ReserveDuration);
            cbEndMin.SelectedItem = endTime.Minute;
        }

        /// <summary>
        /// Falls back to the day combo when no control has recorded focus yet.
        /// </summary>
        private void RemoconComboBox_RestoreFocusOnDropDownClosed(object sender, EventArgs e)
        {
            if (this.m_previousFocusedElem != null)
            {
                this.m_previousFocusedElem.Focus();
                return;
            }
            this.cbDay.Focus();
        }

        private void FocusableControl_GotFocus(object sender, RoutedEventArgs e)
        {
            IInputElement elem = sender as IInputElement;
            if (elem != null)
            {
                this.m_previousFocusedElem = elem;
            }
        }

        /// <summary>
        /// Filter predicate for cbQuality's items, installed in initialize; returning false hides
        /// the item.
        /// </summary>
        private bool IsRecModeItemVisible(object recMode)
        {
            RecModeSetting item = recMode as RecModeSetting;

            // This checking is for expander combobox only.
            // When it's other type combobox (e.g. timer reservation) this casting is failed and always return true.
            if (item == null) return true;

            //Check wireless Tuner setting
            if (AppConfig.IsWirelessTuner && !AppConfig.IsEnableDRModeInWirelessTuner)
            {
                if (item.RecMode == RecordMode.DR)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}
