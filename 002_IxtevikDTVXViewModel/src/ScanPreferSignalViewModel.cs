/*
 * Polls a tuner's reception level about once a second on a background thread and publishes each
 * reading for a channel-scan settings screen. StartUpdateSignalParameter starts a thread that runs
 * Run, and StopUpdateSignalParameter clears the loop flag and joins that thread, so calls must
 * alternate. Each pass of the loop reads the channel and CAS card currently selected, asks
 * GetDeviceState whether the tuner can be borrowed, and may ask the user on the UI dispatcher. It
 * then starts acquisition, tunes, and stores the SignalParameter on ScanPreferViewModel. A pause
 * flag, shared by the SignalLevel* helpers, stops the readings until the selected channel or
 * broadcast type changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Threading;

using Ixtevik.Tracer;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Model;
using System.Diagnostics;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Config;
using System.Windows.Threading;
using System.Linq;

namespace Ixtevik.DTV_X.ViewModel
{
    public class ScanPreferSignalViewModel : PreferWorkspaceViewModel
    {
        /// <summary>
        /// Dialog texts that SiganleLevelReady shows for device states 7, 43 and 48, in that order.
        /// </summary>
        public const string MSG13_24 = "録画中は受信レベルの確認を実行できません。";

        public const string MSG13_25 = "5分以内に開始される予約録画があります。受信レベルの確認中は録画を開始できません。よろしいですか？";

        public const string MSG13_26 = "受信レベルの確認中は番組を視聴できません。よろしいですか？";
        public const string MSG13_43 = "ワイヤレスTVユニットとの通信が切断されました。";

        #region Singleton pattern
        /// <summary>
        /// Created on the first GetInstance call; because the constructor is private, the screen
        /// and the polling thread share this one instance.
        /// </summary>
        static ScanPreferSignalViewModel _scanPreferSignalViewModel;

        /// <summary>
        /// ビューモデルクラスのインスタンス生成
        /// </summary>
        private ScanPreferSignalViewModel()
        {
        }

        /// <summary>
        /// ビューモデルクラスのインスタンス取得
        /// </summary>
        public static ScanPreferSignalViewModel GetInstance()
        {
            if (_scanPreferSignalViewModel == null)
            {
                _scanPreferSignalViewModel = new ScanPreferSignalViewModel();
            }

            return _scanPreferSignalViewModel;
        }

        /// <summary>
        /// Returns the shared instance field, which is set once GetInstance has run.
        /// </summary>
        public WorkspaceViewModel Workspace
        {
            get
            {
                return ScanPreferSignalViewModel._scanPreferSignalViewModel;
            }
        }

        #endregion

        #region "Private field"

        /// <summary>
        /// Written by StartUpdateSignalParameter and StopUpdateSignalParameter; Run and
        /// InvokeFuncOnUpdateThread poll m_isUpdateSignalParameter so they can exit once it is
        /// cleared.
        /// </summary>
        private Thread m_updateSignalParameter = null;
        private bool m_isUpdateSignalParameter = false;
        /// <summary>
        /// Pairs start and stop calls: it is set before the thread starts and cleared only after a
        /// successful join.
        /// </summary>
        private bool m_isStartUpdateSignalParameter = false;

        private bool _isEnableScanReady = false;

        /// <summary>
        /// While true, Run publishes a null SignalParameter, and SiganleLevelReady,
        /// SignalLevelStart and SignalLevelGetSignalParameter return 0 without touching the device.
        /// </summary>
        private bool m_isPausedSignalLevel = false;
        /// <summary>
        /// Last successfully tuned channel; uint.MaxValue matches no real channel, so the next read
        /// always retunes.
        /// </summary>
        private BroadcastTypes m_lastBroadcastType;
        private uint m_lastPhysicalNumber = uint.MaxValue;

        private ISignalLevel m_signalLevel = null;

        #endregion

        #region "Public field"

        /// <summary>
        /// Reads and writes go to ScanPreferViewModel's copy; Run raises PropertyChanged here after
        /// it writes there, so bindings to this view model refresh too.
        /// </summary>
        public SignalParameter SignalParameter
        {
            get
            {
                return ScanPreferViewModel.GetInstance().SignalParameter;
            }
        }

        public bool IsEnableScanReady
        {
            get { return _isEnableScanReady; }
            set
            {
                _isEnableScanReady = value;
                OnPropertyChanged("IsEnableScanReady");
            }
        }

        private IList<CasInfoViewModel> m_casInfoList;

        /// <summary>
        /// The change notification and the choice of the first card always run on the dispatcher
        /// thread; Invoke blocks the caller until that has finished. An empty or null list leaves
        /// SelectedCasInfo unchanged.
        /// </summary>
        public IList<CasInfoViewModel> CasInfoList
        {
            get { return m_casInfoList; }
            private set
            {
                m_casInfoList = value;

                if (Application.Current.Dispatcher.CheckAccess())
                {
                    OnPropertyChanged("CasInfoList");

                    if (CasInfoList != null && CasInfoList.Count > 0)
                    {
                        this.SelectedCasInfo = CasInfoList.First();
                    }
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        OnPropertyChanged("CasInfoList");

                        if (CasInfoList != null && CasInfoList.Count > 0)
                        {
                            this.SelectedCasInfo = CasInfoList.First();
                        }
                    });
                }
            }
        }

        private CasInfoViewModel m_selectedCasInfo;

        public CasInfoViewModel SelectedCasInfo
        {
            get { return m_selectedCasInfo; }
            set
            {
                m_selectedCasInfo = value;
                OnPropertyChanged("SelectedCasInfo");
            }
        }

        public bool IsMultiBoards
        {
            get { return LayerManager.GetInstance().IsMultiBoards; }
        }

        private bool m_isFoundChannelList;

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool IsFoundChannelList
        {
            get { return m_isFoundChannelList; }
            private set
            {
                if (m_isFoundChannelList == value)
                {
                    return;
                }

                m_isFoundChannelList = value;
                OnPropertyChanged("IsFoundChannelList");
            }
        }

        public ICommand StartChannelScanCommand
        {
            get { return ScanPreferViewModel.GetInstance().StartChannelScanCommand; }
        }

        /// <summary>
        /// Returns 0 when the thread started, 3 when polling is already active and 1 when creating
        /// or starting the thread throws. The CAS list is replaced only on multi-board hardware, so
        /// on single-board hardware SelectedCasInfo stays as it was and Run may poll with a null
        /// unique ID.
        /// </summary>
        public int StartUpdateSignalParameter(IList<CasInfoViewModel> casInfos, bool isFoundChannelList)
        {
            AppTrace.Debug("Call StartUpdateSignalParameter", CATEGORY);
            if (m_isStartUpdateSignalParameter)
            {
                AppTrace.Error("受信レベル更新開始済み", CATEGORY);
                return 3;
            }
            m_isStartUpdateSignalParameter = true;

            IsFoundChannelList = isFoundChannelList;

            if (IsMultiBoards)
            {
                this.CasInfoList = casInfos;
            }

            try
            {
                AppTrace.Debug("受信レベル更新開始", CATEGORY);
                // GetInstance returns this same singleton, so the thread runs this object's Run
                // and shares its fields.
                m_updateSignalParameter = new Thread(GetInstance().Run);
                m_isUpdateSignalParameter = true;

                AppTrace.Debug("受信レベル更新スレッド開始", CATEGORY);
                m_updateSignalParameter.Start();
                AppTrace.Debug("受信レベル更新スレッド開始完了", CATEGORY);
            }
            catch (Exception ex)
            {
                AppTrace.Error("受信レベル更新開始時にスレッド関連の例外: " + ex.Message, CATEGORY);
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Returns 1 when polling was not started or the join throws; otherwise it blocks until Run
        /// has left its loop and stopped the device, then returns 0.
        /// </summary>
        public int StopUpdateSignalParameter()
        {
            AppTrace.Debug("Call StopUpdateSignalParameter", CATEGORY);
            if (!m_isStartUpdateSignalParameter)
            {
                AppTrace.Error("受信レベル更新停止済み", CATEGORY);
                return 1;
            }

            try
            {
                AppTrace.Debug("受信レベル更新スレッド停止要求", CATEGORY);

                // スレッド停止
                m_isUpdateSignalParameter = false;

                AppTrace.Debug("受信レベル更新スレッドの終了を待つ", CATEGORY);

                // スレッドが止まるまで待つ
                m_updateSignalParameter.Join();

                AppTrace.Debug("受信レベル更新スレッドの終了", CATEGORY);
            }
            catch (Exception ex)
            {
                AppTrace.Error("受信レベル更新停止時にスレッド関連の例外: " + ex.Message, CATEGORY);
                return 1;
            }

            // Cleared only after a successful join, so a failed stop leaves the instance marked as
            // running.
            m_isStartUpdateSignalParameter = false;

            return 0;
        }

        /// <summary>
        /// Thread body. Per pass: pace to 1 s, snapshot the selections, leave the pause on a
        /// channel change, restart on a card change, type change or earlier error, prepare and
        /// start if needed, then tune and read. After the loop it always calls SignalLevelStop.
        /// </summary>
        public void Run()
        {
            int hr;
            ScanPreferViewModel scanPreferViewModel = ScanPreferViewModel.GetInstance();
            MainWindowViewModel = scanPreferViewModel.MainWindowViewModel;

            // With no scan list the thread ends at once, without calling SignalLevelStop.
            if (scanPreferViewModel.ChannelScanInfoList == null || scanPreferViewModel.ChannelScanInfoList.Count == 0)
            {
                AppTrace.Error("ChannelScanInfoListがない", CATEGORY);
                return;
            }

            // m_signalLevel is read before the null check, so SignalLevelStop and the other
            // helpers use whatever the layer manager returned when the thread began.
            m_signalLevel = LayerManager.GetInstance().ISignalLevel;

            if (m_signalLevel == null)
            {
                AppTrace.Error("signalLevel == null", CATEGORY);
                return;
            }

            ScanPreferViewModel.ChannelScanInfo beforeChannelScanInfo = null;
            ScanPreferViewModel.ChannelScanInfo currentChannelScanInfo = null;

            String beforeUniqueId = null;
            String currentUniqueId = null;

            // ループ開始時間
            DateTime beforeDate = DateTime.MinValue;

            // ループ周期
            int interval = 1000;

            // Set when preparing, starting or reading fails; on the next pass it forces a stop, so
            // acquisition restarts from scratch.
            bool isBeforeError = false;

            while (m_isUpdateSignalParameter)
            {
                // ループ周期よりもループ時間が速い場合はループ周期になるように待つ
                if (beforeDate != DateTime.MinValue)
                {
                    // Pacing example: if the previous pass began 300 ms ago, the thread sleeps 700
                    // ms; if it took 1200 ms there is no sleep. The flag is checked again after
                    // sleeping, so a stop request during the wait skips a device call.
                    AppTrace.Debug("受信レベル取得待機", CATEGORY);

                    // ループ時間計算
                    int elapsedTime = (int)(DateTime.Now - beforeDate).TotalMilliseconds;

                    // ループ周期よりもループ時間が速い場合
                    if (interval > elapsedTime)
                    {
                        // ループ周期分待つ
                        Thread.Sleep(interval - elapsedTime);

                        // 待機中にスレッド停止したらループを抜ける
                        if (!m_isUpdateSignalParameter)
                        {
                            break;
                        }
                    }
                }

                // The start time is taken before any `continue`, so paused and failed passes are
                // paced to 1 s as well.
                beforeDate = DateTime.Now;

                // The previous pass's selections are kept so that changes can be detected; on the
                // first pass they are null, and the change checks need both values non-null.
                beforeChannelScanInfo = currentChannelScanInfo;
                currentChannelScanInfo = scanPreferViewModel.SelectedChannelScanInfo;

                beforeUniqueId = currentUniqueId;
                // Null when no CAS card is selected; SignalLevelStart then uses the overload
                // without a device ID.
                currentUniqueId = this.SelectedCasInfo == null ? null : this.SelectedCasInfo.DeviceInfo.UniqueId;

                if (currentChannelScanInfo != null)
                {
                    try
                    {
                        // 選局項目切り替え
                        if ((currentChannelScanInfo != null) && (beforeChannelScanInfo != null))
                        {
                            // Only a change of physical channel or broadcast type leaves the
                            // pause; picking the same channel again keeps it.
                            if (currentChannelScanInfo.PhysicalChannel != beforeChannelScanInfo.PhysicalChannel
                                || currentChannelScanInfo.BroadcastTypes != beforeChannelScanInfo.BroadcastTypes)
                            {
                                m_isPausedSignalLevel = false;
                            }
                        }

                        // While paused, a null reading is published once, then each pass skips the
                        // device.
                        if (m_isPausedSignalLevel == true)
                        {
                            if (scanPreferViewModel.SignalParameter != null)
                            {
                                scanPreferViewModel.SignalParameter = null;
                                OnPropertyChanged("SignalParameter");
                            }

                            continue;
                        }

                        // CASカード変更または一つ前でエラーに成ったら停止
                        if (isBeforeError
                            || ((currentUniqueId != null && beforeUniqueId != null && currentUniqueId != beforeUniqueId)
                               || (currentChannelScanInfo != null && beforeChannelScanInfo != null && currentChannelScanInfo.BroadcastTypes != beforeChannelScanInfo.BroadcastTypes)))
                        {
                            // A physical channel change alone does not restart acquisition;
                            // SignalLevelGetSignalParameter retunes for that case. A failed stop
                            // retries on the next pass, because isBeforeError is cleared only on
                            // success.
                            hr = this.SignalLevelStop();

                            if (hr != 0)
                            {
                                AppTrace.Error("受信レベル取得停止失敗", CATEGORY);
                                continue;
                            }

                            isBeforeError = false;
                        }

                        // 受信レベル取得開始
                        if (m_signalLevel.IsStart() == false)
                        {
                            // Acquisition is (re)started only when the device reports it is not
                            // running, for example after the stop above or on the first pass.
                            var broadcastTypes = currentChannelScanInfo.BroadcastTypes;

                            // 受信レベル取得準備
                            hr = this.SiganleLevelReady(currentUniqueId, broadcastTypes);

                            // A nonzero result covers states the switch passes through, such as 33
                            // (scanning), and dialogs abandoned because polling stopped.
                            if (hr != 0)
                            {
                                AppTrace.Debug("受信レベル準備失敗", CATEGORY);
                                isBeforeError = true;
                                continue;
                            }

                            // 受信レベル取得開始
                            hr = this.SignalLevelStart(currentUniqueId, broadcastTypes);

                            if (hr != 0)
                            {
                                AppTrace.Error("受信レベル取得開始失敗", CATEGORY);
                                isBeforeError = true;
                                continue;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions here are only logged and do not set isBeforeError; the pass
                        // still goes on to the read below if the device reports it has started.
                        AppTrace.Debug("ScanPrefer Run:" + ex.Message, CATEGORY);
                    }

                    // 受信レベル取得
                    if (m_signalLevel.IsStart() == true)
                    {
                        SignalParameter signalParameter;

                        // Also retunes when the selection differs from the last tuned channel.
                        hr = this.SignalLevelGetSignalParameter(out signalParameter, currentChannelScanInfo);

                        if (hr == 0)
                        {
                            if (signalParameter != null)
                            {
                                AppTrace.Debug("受信レベル: " + signalParameter.SignalLevel.ToString(), CATEGORY);
                            }

                            // A successful read can still store null, for example when
                            // SignalLevelGetSignalParameter skipped the device because of a pause
                            // set on this pass.
                            scanPreferViewModel.SignalParameter = signalParameter;

                            OnPropertyChanged("SignalParameter");

                        }
                        else
                        {
                            // A failed read clears the display and marks an error, so the next
                            // pass stops and restarts acquisition.
                            AppTrace.Error("受信レベル取得失敗", CATEGORY);
                            scanPreferViewModel.SignalParameter = null;
                            OnPropertyChanged("SignalParameter");
                            isBeforeError = true;
                        }
                    }
                }
            }

            // 受信レベル取得停止
            hr = this.SignalLevelStop();
            // Also resets the pause flag and the last-tuned channel, so the next
            // StartUpdateSignalParameter begins fresh.
            if (hr != 0)
            {
                AppTrace.Error("受信レベル取得停止失敗", CATEGORY);
            }
        }

        /// <summary>
        /// Runs func on the application dispatcher and waits in 100 ms steps, so the polling thread
        /// is not blocked indefinitely. It returns null as soon as polling is cleared; this lets a
        /// StopUpdateSignalParameter that is blocking the dispatcher in Join still complete. If the
        /// operation is aborted, it returns default(TResult), not null.
        /// </summary>
        private TResult? InvokeFuncOnUpdateThread<TResult>(Func<TResult> func) where TResult : struct
        {
            var result = default(TResult);

            var op = Application.Current.Dispatcher.BeginInvoke
            (
                DispatcherPriority.Normal
                , new ThreadStart
                (
                    () =>
                    {
                        result = func();
                    }
                )
            );

            DispatcherOperationStatus status;

            do
            {
                if (!m_isUpdateSignalParameter)
                {
                    return null;
                }

                // Completed and Aborted end the wait; any other status repeats the stop check and
                // waits another 100 ms.
                status = op.Wait(TimeSpan.FromMilliseconds(100));
            }
            while (status != DispatcherOperationStatus.Completed && status != DispatcherOperationStatus.Aborted);

            // When func did not run, result still holds default(TResult).
            return result;
        }

        /// <summary>
        /// Maps the device state from GetDeviceState to a result for Run. 0 passes, 7, 43 and 48
        /// ask the user, and 32 stops and pauses, returning 1. Any other state, such as 33, is
        /// returned unchanged, which Run treats as a failure.
        /// </summary>
        public int SiganleLevelReady(string uniqueId, BroadcastTypes types)
        {
            AppTrace.Debug("受信レベル取得準備", CATEGORY);
            if (m_isPausedSignalLevel)
            {
                return 0;
            }

            // 状態取得
            var hr = this.GetDeviceState(uniqueId, types);

            AppTrace.Debug("SignaleLevel GetDeviceState:" + hr.ToString(), CATEGORY);

            // In cases 7, 43 and 48, a null dialog result (polling stopped while waiting) leaves
            // hr at the state code, so Run records an error.
            switch (hr)
            {
                case 0:
                    {
                        hr = 0;
                        break;
                    }
                case 7:
                    {
                        // Recording blocks the check: after the notice is acknowledged, the device
                        // is stopped and paused, and 0 lets Run keep looping quietly.
                        var res = this.InvokeFuncOnUpdateThread(() => MessageBox.Show(MSG13_24, "", MessageBoxButton.OK));

                        if (res != null)
                        {
                            m_signalLevel.Stop();

                            m_isPausedSignalLevel = true;
                            hr = 0;
                        }

                        break;
                    }
                case 43:
                    {
                        // A recording reservation is near: Yes goes ahead; No, or the default No,
                        // stops and pauses. Both return 0.
                        var res = this.InvokeFuncOnUpdateThread(() => MessageBox.Show(MSG13_25, "", MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.No));

                        if (res != null)
                        {
                            if (res == MessageBoxResult.Yes)
                            {
                                hr = 0;
                            }
                            else
                            {
                                m_signalLevel.Stop();
                                m_isPausedSignalLevel = true;
                                hr = 0;
                            }
                        }

                        break;
                    }
                case 48:
                    {
                        // Yes sends the main window to the task tray and goes ahead; No stops and
                        // pauses.
                        var res = this.InvokeFuncOnUpdateThread(() => MessageBox.Show(MSG13_26, "", MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.No));

                        if (res != null)
                        {
                            if (res == MessageBoxResult.Yes)
                            {
                                MainWindowViewModel.GoToTaskTray();
                                hr = 0;
                            }
                            else
                            {
                                m_signalLevel.Stop();
                                m_isPausedSignalLevel = true;
                                hr = 0;
                            }
                        }
                        break;
                    }
                // The device is busy with something else: it is paused without a dialog, and 1
                // sets isBeforeError in Run.
                case 32:
                    {
                        m_signalLevel.Stop();
                        m_isPausedSignalLevel = true;
                        hr = 1;
                        break;
                    }
            }

            return hr;
        }

        /// <summary>
        /// Returns 0 without starting while paused; otherwise it returns the device result, or 1 if
        /// starting throws.
        /// </summary>
        public int SignalLevelStart(string uniqueId, BroadcastTypes types)
        {
            AppTrace.Debug("SignalLevelStart", CATEGORY);
            if (m_isPausedSignalLevel)
            {
                AppTrace.Debug("SignalLevelStart Through", CATEGORY);
                return 0;
            }

            try
            {
                AppTrace.Debug("SignalLevelStart Execute", CATEGORY);

                var hr = 0;
                // 受信レベル取得開始
                if (String.IsNullOrEmpty(uniqueId))
                {
                    // A null or empty ID uses the overload without a device ID.
                    hr = this.m_signalLevel.Start(types);
                }
                else
                {
                    hr = this.m_signalLevel.Start(uniqueId, types);
                }

                return hr;

            }
            catch (Exception ex)
            {
                AppTrace.Debug("SignalLevelStart Exception:" + ex.Message, CATEGORY);
                return 1;
            }
        }

        /// <summary>
        /// On success the out value comes from the device; in every other path it stays null.
        /// Returns 0 without a reading while paused and 1 if an exception is thrown.
        /// </summary>
        public int SignalLevelGetSignalParameter(out SignalParameter signalParameter, ScanPreferViewModel.ChannelScanInfo selected)
        {
            AppTrace.Debug("SignalLevelGetSignalParameter", CATEGORY);
            signalParameter = null;

            if (m_isPausedSignalLevel == true)
            {
                AppTrace.Debug("SignalLevelGetSignalParameter Through", CATEGORY);
                return 0;
            }

            try
            {
                // hr stays 0 when no retune is needed. Tuning happens when no channel is selected
                // on the device or when the type or channel differs from the last success.
                int hr = 0;

                // 選局
                if (!m_signalLevel.IsSelectChannel()
                    || this.m_lastBroadcastType != selected.BroadcastTypes
                    || this.m_lastPhysicalNumber != selected.PhysicalChannel)
                {
                    //select station
                    hr = this.m_signalLevel.SelectChannel(selected.BroadcastTypes, selected.PhysicalChannel);
                }

                // After a failed tune the last-tuned values are left unchanged, so the next call
                // tries to tune again.
                if (hr != 0)
                {
                    AppTrace.Error("SignalLevelGetSignalParameter Error: " + ScanPreferViewModel.GetInstance().SelectedChannelScanInfo.ServiceName, CATEGORY);
                }
                else
                {
                    // The channel is recorded before reading, so a failed read does not force a
                    // retune on the next call.
                    m_lastBroadcastType = selected.BroadcastTypes;
                    m_lastPhysicalNumber = selected.PhysicalChannel;

                    AppTrace.Error("SignalLevelGetSignalParameter Execute", CATEGORY);
                    hr = this.m_signalLevel.GetSignalParameter(out signalParameter);

                }

                return hr;
            }
            catch (Exception ex)
            {
                AppTrace.Debug("SignalLevelGetSignalParameter Exception:" + ex.Message, CATEGORY);
                return 1;
            }
        }

        /// <summary>
        /// Returns the device stop result, or 1 if Stop throws; in that case the local state is not
        /// reset.
        /// </summary>
        public int SignalLevelStop()
        {
            AppTrace.Debug("SignalLevelStop", CATEGORY);
            try
            {
                AppTrace.Debug("SignalLevelStop Execute", CATEGORY);
                var hr = this.m_signalLevel.Stop();

                // Resets local state so that the next start runs un-paused and retunes.
                m_isPausedSignalLevel = false;
                m_lastBroadcastType = default(BroadcastTypes);
                m_lastPhysicalNumber = uint.MaxValue;

                return hr;
            }
            catch (Exception ex)
            {
                AppTrace.Debug("SignalLevelStop Exception:" + ex.Message, CATEGORY);
                return 1;
            }
        }
        #endregion

        #region private method

        /// <summary>
        /// Classifies what the tuners are doing into the codes handled by SiganleLevelReady: 0
        /// free, 7 recording with no preview, 43 reservation conflict, 48 previewing, 33 scanning,
        /// 32 other. The checks run in that order, so record modes win over PreviewRecord and
        /// ChannelScan.
        /// </summary>
        private int GetDeviceState(string uniqueId, BroadcastTypes types)
        {
            int state;

            var num = 0;
            var totalTunerNumber = 0;
            var reserveNumber = 0;
            var deviceCount = 0;
            var recordCount = 0;
            
            var deviceModes = new Dictionary<uint, DeviceMode>();
            var tabViewState = new Dictionary<uint, TabViewModel.State>();

            // 状態を取得。
            MainWindowViewModel.GetDetailDeviceState(uniqueId, out num, out deviceModes, out tabViewState, out reserveNumber, types);

            // WT-F350A以下の機器では録画可能な地上波チューナが1つしかないため、バックグラウンド録画可否パラメータを参照
            state = 1;
            // When foreground recording is not allowed, only the tab states matter: any preview or
            // preview-stopped tab gives 48, otherwise 0.
            if (!AppConfig.CanRecordForeground)
            {
                if (tabViewState.ContainsValue(TabViewModel.State.PreviewState)
                || tabViewState.ContainsValue(TabViewModel.State.PreviewStopState))
                {
                    state = 48;
                }
                else
                {
                    state = 0;
                }

                return state;
            }

            // Find record mode.
            if (deviceModes.ContainsValue(DeviceMode.Record)
                || deviceModes.ContainsValue(DeviceMode.BackgroundRecord))
            {
                // 録画モードが含まれていたら録画中の数を数える
                foreach (DeviceMode mode in deviceModes.Values)
                {
                    if (mode == DeviceMode.Record
                        || mode == DeviceMode.BackgroundRecord)
                    {
                        deviceCount++;
                    }
                }

                // 録画しているワイヤレスTVユニットの数以上に予約録画数があるとき
                if (deviceCount <= reserveNumber)
                {
                    // Example: two devices recording with two reservations gives 43; with one
                    // reservation it gives 0.
                    state = 43;
                }
                else
                {
                    state = 0;
                }

                AppTrace.Debug(String.Format("GetDeviceState({0}) : Idle", state), "[VM:Settings]");
                AppTrace.Debug(String.Format("GetDEviceState : idle={0}, reserve={1}", deviceCount, reserveNumber), "[VM:Settings]");
            }
            else if (deviceModes.ContainsValue(DeviceMode.PreviewRecord))
            {
                // Check all TabView State.
                // プレビュー状態のタブと録画状態のタブの数を数える。

                foreach (KeyValuePair<uint, TabViewModel.State> state_value in tabViewState)
                {
                    if (state_value.Value == TabViewModel.State.PreviewState
                        || state_value.Value == TabViewModel.State.PreviewStopState)
                    {
                        totalTunerNumber++;
                    }
                    else if (state_value.Value == TabViewModel.State.LiveRecordState
                        || state_value.Value == TabViewModel.State.LiveReserveRecordState
                        || state_value.Value == TabViewModel.State.BackgroundRecordState
                        || state_value.Value == TabViewModel.State.PrepareBackgroundReserveRecordState
                        || state_value.Value == TabViewModel.State.PrepareLiveReserveRecordState)
                    {
                        recordCount++;
                    }
                }

                // Example: one preview tab and one reservation gives 48; one preview tab and three
                // reservations gives 43.
                if (totalTunerNumber > 0)
                {
                    if (totalTunerNumber >= reserveNumber)
                    {
                        state = 48;
                    }
                    else
                    {
                        state = 43;
                    }
                }
                else
                {
                    // PreviewRecord mode with no preview tab gives 7, the state for which
                    // recording blocks the check.
                    state = 7;
                }

                AppTrace.Debug(String.Format("GetDeviceState({0}) : PreviewRecord", state), "[VM:Settings]");
                AppTrace.Debug(String.Format("GetDeviceState : preview={0}, record={1}, reserve={2}", totalTunerNumber, recordCount, reserveNumber), "[VM:Settings]");
            }
            else if (deviceModes.ContainsValue(DeviceMode.ChannelScan))
            {
                // スキャン中として扱う。
                state = 33;

                // SiganleLevelReady has no case for 33, so Run treats it as a failed preparation
                // and tries again on the next pass.
                AppTrace.Debug("GetDeviceState(SCANNING) : BroadScan", "[VM:Settings]");
            }
            else
            {
                // blockedとして扱う。
                state = 32;

                // Also reached when no device reports any of the modes above, including when
                // deviceModes is empty.
                AppTrace.Debug("GetDeviceState(BUSY) : others", "[VM:Settings]");
            }

            return state;
        }

        #endregion
    }
}
