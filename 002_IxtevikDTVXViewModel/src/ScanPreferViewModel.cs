/*
 * Runs channel scans for one broadcast wave or, when ScanBroadcastType is None, for every wave the
 * attached devices support, one after another. StartChannelScan builds a queue of waves under
 * m_sync, subscribes OnNotifyAppEvent, raises StartScan and starts the first wave. Each
 * ChannelScanComplete notification starts the next queued wave until the queue is empty, an abort
 * is flagged or a start fails. FinishChannelScan then unsubscribes, reloads the registered channel
 * list and raises StopScan. Progress notifications are passed on to ScanPreferProgressViewModel,
 * and the page is one shared instance obtained through GetInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;

using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// チャンネルスキャン設定ページ (初回設定と設定画面の両方から使う)
    /// スキャンは IScan に指示し、進捗と終了は NotifyAppEvent の ChannelScan* で受ける。
    /// </summary>
    public class ScanPreferViewModel : PreferWorkspaceViewModel
    {
        /// <summary>
        /// 全放送波スキャン (ScanBroadcastType が None) の進行状態
        /// </summary>
        public enum AllScanState
        {
            /// <summary>
            /// This value also stays in place during a single-wave scan, because StartNextScan only
            /// updates the state when ScanBroadcastType is None; FinishChannelScan resets it to
            /// this value.
            /// </summary>
            NotScanning,
            TR,
            BS,
            CS,
            ADTV,
        }

        /// <summary>
        /// スキャンで見つかったチャンネル (一覧と受信レベル確認の選択肢)
        /// </summary>
        public class ChannelScanInfo
        {
            /// <summary>
            /// The wrapper keeps a reference to the given ChannelInfo and every property reads
            /// through it on each access, so the values always follow the wrapped object; a null
            /// channelInfo fails only when a property is read.
            /// </summary>
            public ChannelScanInfo(ChannelInfo channelInfo)
            {
                ChannelInfo = channelInfo;
            }

            public ChannelInfo ChannelInfo { get; private set; }
            public uint ChannelServiceId { get { return ChannelInfo.ChannelServiceId; } }
            public BroadcastTypes BroadcastTypes { get { return ChannelInfo.BroadcastTypes; } }
            public string ServiceName { get { return ChannelInfo.ServiceName; } }
            public uint DigitalNumber { get { return ChannelInfo.DigitalNumber; } }
            public uint BranchNumber { get { return ChannelInfo.BranchNumber; } }
            public uint PhysicalChannel { get { return ChannelInfo.PhysicalChannel; } }
        }

        /// <summary>
        /// DisplayName and Preface return these constants unchanged; the three MSG_ texts are shown
        /// in OK-only message boxes with an empty caption.
        /// </summary>
        private const string _displayName = "チャンネルスキャン";
        private const string _preface = "放送局をスキャンして、視聴できるチャンネルを設定します。\n受信地域を設定してから[スキャン開始]を押してください。";
        private const string MSG_CANNOT_SCAN = "チャンネルスキャンを実行できません。録画などの他の操作を停止してから実行してください。";
        private const string MSG_SCAN_FAILED = "チャンネルスキャンに失敗しました。";
        private const string MSG_NO_CARD = "B-CASカードが確認できません。有料放送を視聴するには、B-CASカードの挿入状態を確認してください。";

        /// <summary>次の放送波のスキャンを始め直す回数と間隔 (合わせて 1 秒)</summary>
        private const int SCAN_RETRY_COUNT = 50;
        /// <summary>
        /// With these values, StartNextScan calls IScan.StartChannelScan at most 51 times for one
        /// wave: the first try and up to 50 retries.
        /// </summary>
        private const int SCAN_RETRY_INTERVAL_MS = 20;

        /// <summary>
        /// Created on the first GetInstance call and never replaced afterwards, so the first-run
        /// setup and the settings screen share the same scan state and channel list.
        /// </summary>
        private static ScanPreferViewModel s_scanPreferViewModel;

        /// <summary>
        /// Guards m_isScanning, m_isAborted, m_remainingTypes and m_allScanState, because the
        /// commands and OnNotifyAppEvent read and change them from different call paths.
        /// </summary>
        private readonly object m_sync = new object();
        private BroadcastTypes m_scanBroadcastType = BroadcastTypes.None;
        private AllScanState m_allScanState = AllScanState.NotScanning;
        /// <summary>
        /// Holds the waves that have not been started yet. StartNextScan takes them from the front,
        /// and AbortChannelScan and FinishChannelScan empty the queue so that no further wave
        /// starts.
        /// </summary>
        private Queue<BroadcastTypes> m_remainingTypes = new Queue<BroadcastTypes>();
        private bool m_isScanning = false;
        /// <summary>
        /// Set by AbortChannelScan and cleared by every StartChannelScan. ChannelScanComplete
        /// checks it, so a completion that arrives after an abort does not start the next wave.
        /// </summary>
        private bool m_isAborted = false;
        private SignalParameter m_signalParameter;
        private List<ChannelScanInfo> m_channelScanInfoList = new List<ChannelScanInfo>();
        private ChannelScanInfo m_selectedChannelScanInfo;

        private RelayCommand m_startChannelScanCommand;
        private RelayCommand m_cancelChannelScanCommand;
        private RelayCommand m_startUpdateSignalParameterCommand;
        private RelayCommand m_stopUpdateSignalParameterCommand;

        /// <summary>スキャンを始めた</summary>
        public event EventHandler StartScan;

        /// <summary>スキャンが終わった (完了・中断・失敗)</summary>
        public event EventHandler StopScan;

        /// <summary>
        /// The constructor is private, so GetInstance is the only way to get the page.
        /// </summary>
        private ScanPreferViewModel()
        {
        }

        public static ScanPreferViewModel GetInstance()
        {
            // There is no lock here, so the single instance relies on GetInstance being called
            // from one thread.
            if (s_scanPreferViewModel == null)
            {
                s_scanPreferViewModel = new ScanPreferViewModel();
            }
            return s_scanPreferViewModel;
        }

        #region プロパティ

        public override string DisplayName
        {
            get { return _displayName; }
        }

        public string Preface
        {
            get { return _preface; }
        }

        public WorkspaceViewModel Workspace
        {
            // This returns the static instance, which is this object, because the private
            // constructor is only called from GetInstance.
            get { return s_scanPreferViewModel; }
        }

        /// <summary>
        /// スキャンする放送波 (None: 地上・BS・CS・BS/CS 4K を順にすべて)
        /// </summary>
        public BroadcastTypes ScanBroadcastType
        {
            get { return m_scanBroadcastType; }
            set
            {
                // Assigning the same wave again raises no PropertyChanged.
                if (m_scanBroadcastType == value)
                {
                    return;
                }
                m_scanBroadcastType = value;
                OnPropertyChanged("ScanBroadcastType");
            }
        }

        /// <summary>
        /// スキャン中か
        /// </summary>
        public bool IsScanning
        {
            get { return m_isScanning; }
            // Unlike ScanBroadcastType, this raises PropertyChanged on every assignment, even when
            // the value does not change.
            private set
            {
                m_isScanning = value;
                OnPropertyChanged("IsScanning");
            }
        }

        /// <summary>
        /// 受信レベル (ScanPreferSignalViewModel の更新スレッドが設定する)
        /// </summary>
        public SignalParameter SignalParameter
        {
            get { return m_signalParameter; }
            set
            {
                m_signalParameter = value;
                OnPropertyChanged("SignalParameter");
            }
        }

        /// <summary>
        /// 登録済みのチャンネル
        /// </summary>
        public List<ChannelScanInfo> ChannelScanInfoList
        {
            // UpdateChannelScanInfoList replaces this list instead of changing it in place and
            // raises PropertyChanged for it, so a caller that kept the old reference still sees
            // the old contents.
            get { return m_channelScanInfoList; }
        }

        /// <summary>
        /// 受信レベルを確認するチャンネル
        /// </summary>
        public ChannelScanInfo SelectedChannelScanInfo
        {
            get { return m_selectedChannelScanInfo; }
            set
            {
                m_selectedChannelScanInfo = value;
                OnPropertyChanged("SelectedChannelScanInfo");
            }
        }

        public ICommand StartChannelScanCommand
        {
            get
            {
                if (m_startChannelScanCommand == null)
                {
                    // Each command is created once, on the first read, and the same instance is
                    // returned after that.
                    m_startChannelScanCommand = new RelayCommand(param => OnStartChannelScanCommand());
                }
                return m_startChannelScanCommand;
            }
        }

        public ICommand CancelChannelScanCommand
        {
            get
            {
                if (m_cancelChannelScanCommand == null)
                {
                    m_cancelChannelScanCommand = new RelayCommand(param => AbortChannelScan());
                }
                return m_cancelChannelScanCommand;
            }
        }

        /// <summary>
        /// 受信レベルの更新開始 (ページ表示時)
        /// </summary>
        public ICommand StartUpdateSignalParameterCommand
        {
            get
            {
                if (m_startUpdateSignalParameterCommand == null)
                {
                    m_startUpdateSignalParameterCommand = new RelayCommand(param => StartUpdateSignalParameter());
                }
                return m_startUpdateSignalParameterCommand;
            }
        }

        /// <summary>
        /// 受信レベルの更新停止 (ページ非表示時)
        /// </summary>
        public ICommand StopUpdateSignalParameterCommand
        {
            get
            {
                if (m_stopUpdateSignalParameterCommand == null)
                {
                    // This calls the signal view model directly and does not check IsScanning,
                    // unlike the start command.
                    m_stopUpdateSignalParameterCommand = new RelayCommand(param => ScanPreferSignalViewModel.GetInstance().StopUpdateSignalParameter());
                }
                return m_stopUpdateSignalParameterCommand;
            }
        }

        #endregion

        #region スキャン

        /// <summary>
        /// 全放送波スキャン中の放送波
        /// </summary>
        public AllScanState GetAllScanState()
        {
            return m_allScanState;
        }

        /// <summary>
        /// スキャン開始ボタン
        /// </summary>
        private void OnStartChannelScanCommand()
        {
            // ALREADY_PROCESSING (a scan is already running) and kProcNotDetect both show
            // MSG_CANNOT_SCAN; any other failure shows MSG_SCAN_FAILED; success shows nothing.
            int result = StartChannelScan();
            if (result == AppConst.kProcNotDetect || result == AppResult.ALREADY_PROCESSING)
            {
                MessageBox.Show(MSG_CANNOT_SCAN, string.Empty, MessageBoxButton.OK);
            }
            else if (!PixResult.IsSuccess(result))
            {
                MessageBox.Show(MSG_SCAN_FAILED, string.Empty, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// ScanBroadcastType のチャンネルスキャンを受信地域 (IAppSetting.AreaCode) で始める
        /// </summary>
        /// <returns>0:開始した, 0以外:開始できなかった (IScan の戻り値)</returns>
        public int StartChannelScan()
        {
            // The check and the setup happen under m_sync, so two starts cannot both pass the
            // IsScanning test. Everything after the lock runs outside it, and a failed first wave
            // still ends in FinishChannelScan, so every StartScan is followed by a StopScan.
            LayerManager layerManager = LayerManager.GetInstance();
            lock (m_sync)
            {
                if (IsScanning)
                {
                    return AppResult.ALREADY_PROCESSING;
                }
                // If the model refuses the scan, the method returns before any state changes, and
                // no StartScan is raised.
                int result = layerManager.IScan.CanChannelScan();
                if (!PixResult.IsSuccess(result))
                {
                    AppTrace.Error("StartChannelScan: CanChannelScan = " + result, CATEGORY);
                    return result;
                }

                // Example: with None and devices that support TR and BS, the queue holds TR, then
                // BS. If no device supports any wave, the queue is empty, StartNextScan returns
                // kProcNoData and the scan ends at once.
                m_remainingTypes = new Queue<BroadcastTypes>(GetScanTypes(m_scanBroadcastType));
                m_isAborted = false;
                IsScanning = true;
            }

            // スキャンにはチューナーを使うので受信レベルの更新を止める
            ScanPreferSignalViewModel.GetInstance().StopUpdateSignalParameter();
            ScanPreferProgressViewModel.GetInstance().InitProgress();
            // The handler is subscribed before the first wave starts, so notifications from that
            // wave reach OnNotifyAppEvent.
            layerManager.NotifyAppEvent += OnNotifyAppEvent;
            // The delegate is copied to a local before the null check, so a subscriber removed in
            // between does not cause a null call.
            EventHandler handler = StartScan;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }

            int ret = StartNextScan();
            if (!PixResult.IsSuccess(ret))
            {
                FinishChannelScan();
            }
            return ret;
        }

        /// <summary>
        /// スキャンを中断する (終わりは ChannelScanAbort で受ける)
        /// </summary>
        public int AbortChannelScan()
        {
            // Calling this when no scan runs returns success and does nothing. Otherwise the
            // result of the model's abort is returned, but FinishChannelScan runs whatever that
            // result is.
            lock (m_sync)
            {
                if (!IsScanning)
                {
                    return PixResult.EDTV_SUCCESS;
                }
                m_isAborted = true;
                // The queue is emptied under the lock, so a ChannelScanComplete that arrives in
                // the meantime finds nothing left to start.
                m_remainingTypes.Clear();
            }
            AppTrace.Debug("チャンネルスキャン中断", CATEGORY);
            int result = LayerManager.GetInstance().IScan.AbortCahnnelScan();
            // モデルは中断を指示したスキャンを手放すので、中断通知を待たずにここで終える
            FinishChannelScan();
            return result;
        }

        /// <summary>
        /// 残っている放送波のうち次のものをスキャンする
        /// </summary>
        private int StartNextScan()
        {
            // Reads the area code again for every wave, so each wave uses the setting that is
            // current when that wave starts.
            BroadcastTypes type;
            lock (m_sync)
            {
                if (m_remainingTypes.Count == 0)
                {
                    // An empty queue is reported as kProcNoData. Both callers treat any
                    // non-success result as the end of the scan.
                    return AppConst.kProcNoData;
                }
                type = m_remainingTypes.Dequeue();
                if (m_scanBroadcastType == BroadcastTypes.None)
                {
                    m_allScanState = ToAllScanState(type);
                }
                // The progress page is told which wave is running before the model is asked to
                // start it.
                ScanPreferProgressViewModel.GetInstance().CurrentScanBroadcastType = type;
            }
            AreaCode areaCode = LayerManager.GetInstance().IAppSetting.AreaCode;
            AppTrace.Debug("チャンネルスキャン開始: " + type + ", " + areaCode, CATEGORY);
            int result = LayerManager.GetInstance().IScan.StartChannelScan(type, areaCode, true);
            // 前の放送波のスキャンが終わり切る (完了通知の直後) まで少し待って始め直す
            for (int retry = 0; result == AppResult.ALREADY_PROCESSING && retry < SCAN_RETRY_COUNT; retry++)
            {
                Thread.Sleep(SCAN_RETRY_INTERVAL_MS);
                result = LayerManager.GetInstance().IScan.StartChannelScan(type, areaCode, true);
            }
            if (!PixResult.IsSuccess(result))
            {
                AppTrace.Error("StartChannelScan(" + type + "): " + result, CATEGORY);
            }
            return result;
        }

        /// <summary>
        /// スキャンの通知
        /// </summary>
        private void OnNotifyAppEvent(object sender, AppEventArgs e)
        {
            // Notifications other than the three ChannelScan events are ignored.
            switch (e.AppEvent)
            {
                case AppEvent.ChannelScanProgress:
                    ScanPreferProgressViewModel.GetInstance().EventHandler(sender, e);
                    break;

                case AppEvent.ChannelScanComplete:
                    bool isNext;
                    lock (m_sync)
                    {
                        // The decision is taken under the lock, but StartNextScan is called
                        // outside it, because StartNextScan takes the lock itself and may sleep.
                        isNext = !m_isAborted && m_remainingTypes.Count > 0;
                    }
                    // When the next wave starts, this completion is not passed on, so the progress
                    // page only receives the completion of the last wave. A next wave that fails
                    // to start also falls through, and the scan ends as completed.
                    if (isNext && PixResult.IsSuccess(StartNextScan()))
                    {
                        break;
                    }
                    ScanPreferProgressViewModel.GetInstance().EventHandler(sender, e);
                    FinishChannelScan();
                    break;

                case AppEvent.ChannelScanAbort:
                    ScanPreferProgressViewModel.GetInstance().EventHandler(sender, e);
                    FinishChannelScan();
                    break;
            }
        }

        /// <summary>
        /// スキャンの後始末: 通知を外し、チャンネル一覧を読み直して StopScan を通知する
        /// </summary>
        private void FinishChannelScan()
        {
            // The IsScanning check under the lock lets only the first caller do the cleanup; a
            // later call, for example after an abort, returns at once.
            lock (m_sync)
            {
                if (!IsScanning)
                {
                    return;
                }
                IsScanning = false;
                m_allScanState = AllScanState.NotScanning;
                m_remainingTypes.Clear();
            }
            // The handler is removed outside the lock, after the flags are reset.
            LayerManager.GetInstance().NotifyAppEvent -= OnNotifyAppEvent;
            ScanPreferProgressViewModel.GetInstance().IsEnableScanReady = false;
            AppTrace.Debug("チャンネルスキャン終了" + (m_isAborted ? " (中断)" : string.Empty), CATEGORY);
            // The channel list is reloaded whether the scan completed, was aborted or failed, and
            // StopScan is raised only after that.
            UpdateChannelScanInfoList();
            EventHandler handler = StopScan;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// スキャンする放送波の順番 (None は受信機が受信できるすべて)
        /// </summary>
        private static IEnumerable<BroadcastTypes> GetScanTypes(BroadcastTypes scanBroadcastType)
        {
            // A specific wave is returned as it is, even if no attached device supports it.
            if (scanBroadcastType != BroadcastTypes.None)
            {
                return new BroadcastTypes[] { scanBroadcastType };
            }
            // The SupportBroadcast bits of all attached devices are combined with OR. Example: one
            // device with TR and another with BS and CS give TR, BS, CS, in the fixed order below.
            // The Where filter is evaluated when StartChannelScan copies the result into the
            // queue.
            uint supported = 0;
            foreach (DeviceInfo device in LayerManager.GetInstance().AttachedDeviceInfoList)
            {
                supported |= device.SupportBroadcast;
            }
            return new BroadcastTypes[] { BroadcastTypes.TR, BroadcastTypes.BS, BroadcastTypes.CS, BroadcastTypes.ADTV }
                .Where(type => (supported & (uint)type) != 0);
        }

        private static AllScanState ToAllScanState(BroadcastTypes type)
        {
            switch (type)
            {
                case BroadcastTypes.TR: return AllScanState.TR;
                case BroadcastTypes.BS: return AllScanState.BS;
                case BroadcastTypes.CS: return AllScanState.CS;
                case BroadcastTypes.ADTV: return AllScanState.ADTV;
                // A wave outside the four known ones maps to NotScanning.
                default: return AllScanState.NotScanning;
            }
        }

        /// <summary>
        /// 登録済みチャンネルの一覧を読み直す
        /// </summary>
        public void UpdateChannelScanInfoList()
        {
            List<ChannelInfo> channelInfoList;
            // A failed call or a null list gives an empty list and an error trace, so the page
            // shows no channels instead of the stale ones.
            int result = LayerManager.GetInstance().IProgram.GetServiceList(out channelInfoList);
            List<ChannelScanInfo> list = new List<ChannelScanInfo>();
            if (PixResult.IsSuccess(result) && channelInfoList != null)
            {
                list = channelInfoList.Select(info => new ChannelScanInfo(info)).ToList();
            }
            else
            {
                AppTrace.Error("GetServiceList: " + result, CATEGORY);
            }
            m_channelScanInfoList = list;
            OnPropertyChanged("ChannelScanInfoList");
            // The selection is matched by ChannelServiceId. If its channel is still listed, the
            // existing object stays selected, even though the new list holds new wrapper objects.
            // Otherwise the first entry is selected, or null when the list is empty.
            if (m_selectedChannelScanInfo == null
                || !list.Any(info => info.ChannelServiceId == m_selectedChannelScanInfo.ChannelServiceId))
            {
                SelectedChannelScanInfo = list.FirstOrDefault();
            }
        }

        #endregion

        #region 受信レベル・カード

        /// <summary>
        /// 受信レベルの更新を始める (スキャン中は始めない)
        /// </summary>
        private void StartUpdateSignalParameter()
        {
            // Signal polling needs the tuner, so it is not started during a scan.
            if (IsScanning)
            {
                return;
            }
            UpdateChannelScanInfoList();
            // The list is reloaded first, so the second argument tells the signal page whether any
            // channel is registered.
            ScanPreferSignalViewModel.GetInstance().StartUpdateSignalParameter(GetCasInfoList(), m_channelScanInfoList.Count > 0);
        }

        /// <summary>
        /// 接続されているチューナーごとのカード情報
        /// </summary>
        private IList<CasInfoViewModel> GetCasInfoList()
        {
            // One entry per attached device, in AttachedDeviceInfoList order; a device without a
            // usable card gets an empty id and isInserted false.
            List<CasInfoViewModel> list = new List<CasInfoViewModel>();
            foreach (DeviceInfo device in LayerManager.GetInstance().AttachedDeviceInfoList)
            {
                CasInfo casInfo;
                CasState casState;
                int result = LayerManager.GetInstance().IAppSetting.GetCasInfo(device.DeviceId, out casInfo, out casState);
                // A card counts as inserted only if the call succeeded, the state is not
                // NotInsert, and both casInfo and CasId are present.
                bool isInserted = PixResult.IsSuccess(result) && casState != CasState.NotInsert && casInfo != null && casInfo.CasId != null;
                // The id is the MakerType code turned into a character, then Version as three
                // digits, a space, and Body grouped by the custom format. Example: Version 5 and
                // Body 123456789012345 give "005 1234 5678 9012 345" after the character.
                string casId = isInserted
                    ? Convert.ToChar(casInfo.CasId.MakerType) + casInfo.CasId.Version.ToString("000") + " " + casInfo.CasId.Body.ToString("0000 0000 0000 000")
                    : string.Empty;
                list.Add(new CasInfoViewModel(device, casId, isInserted));
            }
            return list;
        }

        /// <summary>
        /// 有効なカードが挿されているか確かめ、無ければ知らせる (初回設定でスキャンページを進む時)
        /// </summary>
        /// <returns>有効なカードがある</returns>
        public bool CheckValidInsertedBCASCard()
        {
            CasInfo casInfo;
            CasState casState;
            // This GetCasInfo call takes no device id, unlike the per-device call in
            // GetCasInfoList.
            int result = LayerManager.GetInstance().IAppSetting.GetCasInfo(out casInfo, out casState);
            AppTrace.Debug("CheckValidInsertedBCASCard: " + result + ", " + casState, CATEGORY);
            // Only CasState.Valid passes. A failed call, or any other state, shows MSG_NO_CARD and
            // returns false.
            if (PixResult.IsSuccess(result) && casState == CasState.Valid)
            {
                // 複数ボードでは契約状態が未設定のカードを通知する (契約情報ページで設定する)
                LayerManager.GetInstance().IAppSetting.CheckExistUnknownCasContractInfo();
                return true;
            }
            MessageBox.Show(MSG_NO_CARD, string.Empty, MessageBoxButton.OK);
            return false;
        }

        #endregion

        #region PreferWorkspaceViewModel

        /// <summary>
        /// Reading the page settings only reloads the channel list, and it always reports SUCCESS,
        /// even if the list could not be read.
        /// </summary>
        protected override int ReadSettings()
        {
            UpdateChannelScanInfoList();
            return (int)Result.SUCCESS;
        }

        #endregion
    }
}
