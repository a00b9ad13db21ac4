/*
 * One tab that combines a live viewer/recorder, created only in MainApplicationMode, with a file
 * player that is always present. The tab's State is not set from outside: methods that change a
 * player call NotifyTabViewModelStateChanged, which recomputes the state from both players under
 * MainWindowViewModel.s_syncModel and raises the state-dependent properties. Output properties and
 * data-broadcast keys go to CurrentPlayViewModel, which is the file player while it plays or when
 * there is no viewer. Closing goes through CloseTabViewModel, which finishes the players once, and
 * OnDispose then disposes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 1つのタブ (視聴・録画のプレーヤと再生のプレーヤ) の ViewModel。
    /// 視聴・録画は ViewRecPlayViewModel、録画番組の再生は FilePlayViewModel が行い、
    /// タブはその状態をまとめて View と MainWindowViewModel に見せる。
    /// </summary>
    public class TabViewModel : WorkspaceViewModel
    {
        private const string CATEGORY = "[VM:Tab]";

        /// <summary>チャンネル切り換え中の結果: 録画中のため切り換えられない</summary>
        private const int ERR_RECORDING = 32;

        /// <summary>タブの状態</summary>
        public enum State
        {
            /// <summary>視聴・再生していない</summary>
            IdleState,
            /// <summary>視聴中</summary>
            PreviewState,
            /// <summary>視聴停止中 (プレーヤはある)</summary>
            PreviewStopState,
            /// <summary>視聴しながら録画中</summary>
            LiveRecordState,
            /// <summary>視聴中の予約録画の準備中</summary>
            PrepareLiveReserveRecordState,
            /// <summary>視聴しながら予約録画中</summary>
            LiveReserveRecordState,
            /// <summary>裏での予約録画の準備中</summary>
            PrepareBackgroundReserveRecordState,
            /// <summary>裏で録画中</summary>
            BackgroundRecordState,
            /// <summary>録画を追いかけ再生中 (録画は止まり、視聴プレーヤは視聴中)</summary>
            TimeShiftPreviewState,
            /// <summary>録画を追いかけ再生中 (録画は止まり、視聴プレーヤは停止中)</summary>
            TimeShiftPreviewStopState,
            /// <summary>録画しながら追いかけ再生中</summary>
            TimeShiftRecordState,
            /// <summary>録画番組の再生中</summary>
            FilePlayState,
        }

        /// <summary>
        /// Incremented with Interlocked in the constructor, so the first tab gets id 1. Ids stay
        /// unique within the process and are not reused after a tab closes.
        /// </summary>
        private static int s_nextTabId = 0;

        private readonly MainWindowViewModel m_mainWindowViewModel;
        private readonly ApplicationMode m_applicationMode;
        private readonly uint m_tabId;
        /// <summary>
        /// Null outside MainApplicationMode; the methods that need it return APL_ERR_INVALID_STATE,
        /// or skip their work, when it is null.
        /// </summary>
        private ViewRecPlayViewModel m_viewRecPlayViewModel;
        private FilePlayViewModel m_filePlayViewModel;
        private readonly ScreenViewModel m_screenViewModel;
        private readonly DisplayTimer m_displayTimer;
        private ContentMetadata m_contentMetadata;
        private ContentMetadata m_contentMetadataOSD;
        /// <summary>
        /// Only NotifyTabViewModelStateChanged writes this field, so it can lag behind the players
        /// until that method runs.
        /// </summary>
        private State m_state = State.IdleState;
        /// <summary>
        /// A raw flag: IsTimeShift reports it only while the file player plays. StartPlay sets it,
        /// and it is cleared by a failed StartPlay, the finish paths, and any state recomputation
        /// while nothing plays.
        /// </summary>
        private bool m_isTimeShift = false;
        /// <summary>
        /// StartLiveRecord applies this value. StartBackgroundRecord and SetRecordOffTimer
        /// overwrite it.
        /// </summary>
        private RecOffTimerType m_recOffTimerType = RecOffTimerType.EndOfEvent;
        private TrickPlayMode m_trickPlayMode;
        private PlayRateType m_filePlayRate = PlayRateType.Normal;
        /// <summary>
        /// Set once by CloseTabViewModel. After that, further close calls do nothing, and
        /// ProcessAfterSelectChannelComplete returns true.
        /// </summary>
        private bool m_isClosed = false;

        private RelayCommand m_pausePlayCommand;
        private RelayCommand m_rePlayCommand;
        private RelayCommand m_stopPlayCommand;
        private RelayCommand m_fastFowardPlayCommand;
        private RelayCommand m_fastReversePlayCommand;
        private RelayCommand m_forwardTimeSkipCommand;
        private RelayCommand m_backwardTimeSkipCommand;
        private RelayCommand m_gotoHeadPositionCommand;
        private RelayCommand m_gotoTailPositionCommand;
        private RelayCommand m_chapterSkipForwardCommand;
        private RelayCommand m_chapterSkipBackCommand;
        private RelayCommand m_channelUpCommand;
        private RelayCommand m_channelDownCommand;
        private RelayCommand m_recButtonCommand;
        private RelayCommand m_stopRecButtonCommand;

        public TabViewModel(MainWindowViewModel mainWindowViewModel, ApplicationMode applicationMode)
        {
            m_mainWindowViewModel = mainWindowViewModel;
            m_applicationMode = applicationMode;
            // Example: the third tab created in the process gets TabId 3 and DisplayName "Tab3".
            m_tabId = (uint)Interlocked.Increment(ref s_nextTabId);
            DisplayName = "Tab" + m_tabId;

            m_screenViewModel = new ScreenViewModel();
            m_displayTimer = new DisplayTimer(this);
            m_contentMetadata = new ContentMetadata();
            m_contentMetadataOSD = new ContentMetadata();

            // 視聴・録画はメインのアプリケーションだけ (編集アプリは再生だけ)
            if (applicationMode == ApplicationMode.MainApplicationMode)
            {
                m_viewRecPlayViewModel = new ViewRecPlayViewModel(this);
            }
            // The file player is always created, so the members that use m_filePlayViewModel do
            // not check it for null.
            m_filePlayViewModel = new FilePlayViewModel(this, applicationMode);
            AppTrace.Debug("TabViewModel created: TabId=" + m_tabId + ", ApplicationMode=" + applicationMode, CATEGORY);
        }

        #region プロパティ

        public MainWindowViewModel MainWindowViewModel
        {
            get { return m_mainWindowViewModel; }
        }

        public ApplicationMode ApplicationMode
        {
            get { return m_applicationMode; }
        }

        public uint TabId
        {
            get { return m_tabId; }
        }

        public State TabViewModelState
        {
            get { return m_state; }
        }

        public ViewRecPlayViewModel ViewRecPlayViewModel
        {
            get { return m_viewRecPlayViewModel; }
        }

        public FilePlayViewModel FilePlayViewModel
        {
            get { return m_filePlayViewModel; }
        }

        /// <summary>今のプレーヤ (再生中なら再生、それ以外は視聴・録画)</summary>
        public CommonPlayViewModel CurrentPlayViewModel
        {
            get
            {
                // During time-shift the file player is the current player, even while the viewer
                // keeps recording in the background.
                if (IsPlaying || m_viewRecPlayViewModel == null)
                {
                    return m_filePlayViewModel;
                }
                return m_viewRecPlayViewModel;
            }
        }

        public uint ViewRecPlayViewModelDeviceId
        {
            // uint.MaxValue stands for "no viewer". The file-player id uses the same rule.
            get { return m_viewRecPlayViewModel != null ? m_viewRecPlayViewModel.DeviceId : uint.MaxValue; }
        }

        public uint FilePlayViewModelDeviceId
        {
            get { return m_filePlayViewModel != null ? m_filePlayViewModel.DeviceId : uint.MaxValue; }
        }

        public ScreenViewModel ScreenViewModel
        {
            get { return m_screenViewModel; }
        }

        public DisplayTimer DisplayTimer
        {
            get { return m_displayTimer; }
        }

        public ContentMetadata ContentMetadata
        {
            get { return m_contentMetadata; }
            // Replacing the metadata object raises no notification; NotifyContentMetadata and
            // NotifyContentMetadataOSD raise the changes.
            set { m_contentMetadata = value; }
        }

        public ContentMetadata ContentMetadataOSD
        {
            get { return m_contentMetadataOSD; }
            set { m_contentMetadataOSD = value; }
        }

        public IntervalsListViewModel IntervalsListViewModel
        {
            // This is passed straight to the file player without a notification;
            // NotifyIntervalsListViewModelChanged raises it.
            get { return m_filePlayViewModel.IntervalsListViewModel; }
            set { m_filePlayViewModel.IntervalsListViewModel = value; }
        }

        public RecOffTimerType RecOffTimerType
        {
            get { return m_recOffTimerType; }
            set
            {
                // The three setters below raise PropertyChanged only when the value changes.
                if (m_recOffTimerType != value)
                {
                    m_recOffTimerType = value;
                    OnPropertyChanged("RecOffTimerType");
                }
            }
        }

        public TrickPlayMode TrickPlayMode
        {
            get { return m_trickPlayMode; }
            set
            {
                if (m_trickPlayMode != value)
                {
                    m_trickPlayMode = value;
                    OnPropertyChanged("TrickPlayMode");
                }
            }
        }

        public PlayRateType FilePlayRate
        {
            get { return m_filePlayRate; }
            set
            {
                if (m_filePlayRate != value)
                {
                    m_filePlayRate = value;
                    OnPropertyChanged("FilePlayRate");
                }
            }
        }

        public ReservationInfoEx ReservationInfo
        {
            get { return m_viewRecPlayViewModel != null ? m_viewRecPlayViewModel.ReservationInfo : null; }
        }

        public bool IsDMSRecording
        {
            get { return m_viewRecPlayViewModel != null && m_viewRecPlayViewModel.IsDMSRecording; }
        }

        /// <summary>録画中 (準備中の予約録画を含まない)</summary>
        public bool IsRecording
        {
            // The prepare states are not counted, so a tab that is preparing a reserved recording
            // is not recording; CanSelectChannel checks PrepareLiveReserveRecordState on its own
            // for that reason.
            get
            {
                if (m_viewRecPlayViewModel == null)
                {
                    return false;
                }
                switch (m_viewRecPlayViewModel.ViewRecPlayViewModelState)
                {
                    case ViewRecPlayViewModel.State.LiveRecordState:
                    case ViewRecPlayViewModel.State.LiveReserveRecordState:
                    case ViewRecPlayViewModel.State.BackgroundRecordState:
                    case ViewRecPlayViewModel.State.BackgroundReserveRecordState:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public bool IsPreview
        {
            get { return m_viewRecPlayViewModel != null && m_viewRecPlayViewModel.IsPreview; }
        }

        public bool IsPlaying
        {
            get
            {
                // Only FilePlayerCreatedState counts as playing.
                return m_filePlayViewModel != null &&
                    m_filePlayViewModel.FilePlayViewModelState == FilePlayViewModel.State.FilePlayerCreatedState;
            }
        }

        public bool IsPreviewingOrPlaying
        {
            get { return IsPreview || IsPlaying; }
        }

        /// <summary>このタブの録画を追いかけ再生しているか</summary>
        public bool IsTimeShift
        {
            // The getter combines the flag with IsPlaying. The setter recomputes the tab state,
            // and that recomputation clears the flag again when nothing plays.
            get { return m_isTimeShift && IsPlaying; }
            set
            {
                if (m_isTimeShift != value)
                {
                    m_isTimeShift = value;
                    NotifyTabViewModelStateChanged();
                }
            }
        }

        /// <summary>視聴・録画が MPEG2 のままか</summary>
        public bool IsMPEG2Mode
        {
            get { return m_viewRecPlayViewModel != null && m_viewRecPlayViewModel.IsMPEG2Mode; }
        }

        /// <summary>編集アプリで編集結果をプレビュー再生しているか</summary>
        public bool IsEditPreviewing { get; set; }

        public bool IsIgnoreVideoProtectionError
        {
            // This follows CurrentPlayViewModel, so the value read changes when the current player
            // switches between viewer and file player.
            get { return CurrentPlayViewModel != null && CurrentPlayViewModel.IsIgnoreVideoProtectionError; }
            set
            {
                if (CurrentPlayViewModel != null)
                {
                    CurrentPlayViewModel.IsIgnoreVideoProtectionError = value;
                }
            }
        }

        public BroadcastingType SelectedBroadCastingType
        {
            // When there is no metadata, this reports Other.
            get { return m_contentMetadata != null ? m_contentMetadata.BroadcastingType : BroadcastingType.Other; }
        }

        public bool CanStopRecord
        {
            get { return IsRecording; }
        }

        public bool CanStartLiveRecord
        {
            // A live recording can start only from the viewer's PreviewState, so it cannot start
            // while the viewer is stopped, already recording or not created.
            get { return m_viewRecPlayViewModel != null && m_viewRecPlayViewModel.ViewRecPlayViewModelState == ViewRecPlayViewModel.State.PreviewState; }
        }

        public bool IsLiveRecording
        {
            // This reads the tab state, so it changes only after NotifyTabViewModelStateChanged;
            // IsRecording reads the viewer directly.
            get { return m_state == State.LiveRecordState || m_state == State.LiveReserveRecordState; }
        }

        #endregion

        #region 今のプレーヤの出力 (View が結び付ける)

        /// <summary>
        /// Volume, IsMute and VideoWideModeType raise PropertyChanged in their setters. The track
        /// selections below do not; they rely on the Notify... methods.
        /// </summary>
        public int Volume
        {
            get { return CurrentPlayViewModel.Volume; }
            set { CurrentPlayViewModel.Volume = value; OnPropertyChanged("Volume"); }
        }

        public bool IsMute
        {
            get { return CurrentPlayViewModel.IsMute; }
            set { CurrentPlayViewModel.IsMute = value; OnPropertyChanged("IsMute"); }
        }

        public VideoWideModeType VideoWideModeType
        {
            get { return CurrentPlayViewModel.VideoWideModeType; }
            set { CurrentPlayViewModel.VideoWideModeType = value; OnPropertyChanged("VideoWideModeType"); }
        }

        public List<SubtitleType> Subtitles
        {
            get { return CurrentPlayViewModel.Subtitles; }
        }

        public SubtitleType ActiveSubtitle
        {
            get { return CurrentPlayViewModel.ActiveSubtitle; }
            set { CurrentPlayViewModel.ActiveSubtitle = value; }
        }

        public List<AudioTypeInfo> AudioTypeInfos
        {
            get { return CurrentPlayViewModel.AudioTypeInfos; }
        }

        public AudioTypeInfo ActiveAudioTypeInfo
        {
            get { return CurrentPlayViewModel.ActiveAudioTypeInfo; }
            set { CurrentPlayViewModel.ActiveAudioTypeInfo = value; }
        }

        public List<byte> VideoComponentTags
        {
            get { return CurrentPlayViewModel.VideoComponentTags; }
        }

        public byte ActiveVideoComponentTag
        {
            get { return CurrentPlayViewModel.ActiveVideoComponentTag; }
            set { CurrentPlayViewModel.ActiveVideoComponentTag = value; }
        }

        /// <summary>データ放送のキーを今のプレーヤに送る</summary>
        public int SetBmlKey(BmlKeyCode bmlKeyCode, bool isKeyDown)
        {
            // The player is chosen by the same rule as CurrentPlayViewModel, but the call goes to
            // the concrete type.
            if (IsPlaying || m_viewRecPlayViewModel == null)
            {
                return m_filePlayViewModel.SetBmlKey(bmlKeyCode, isKeyDown);
            }
            return m_viewRecPlayViewModel.SetBmlKey(bmlKeyCode, isKeyDown);
        }

        #endregion

        #region コマンド

        public ICommand PausePlayCommand
        {
            // Each command is created on first read with ??= and reused afterwards. The playback
            // commands act on the file player whatever the tab state is.
            get { return m_pausePlayCommand ?? (m_pausePlayCommand = new RelayCommand(param => PausePlay())); }
        }

        public ICommand RePlayCommand
        {
            get { return m_rePlayCommand ?? (m_rePlayCommand = new RelayCommand(param => m_filePlayViewModel.Normalplay())); }
        }

        public ICommand StopPlayCommand
        {
            get { return m_stopPlayCommand ?? (m_stopPlayCommand = new RelayCommand(param => StopPlay())); }
        }

        public ICommand FastFowardPlayCommand
        {
            get { return m_fastFowardPlayCommand ?? (m_fastFowardPlayCommand = new RelayCommand(param => m_filePlayViewModel.QuickPlay_FastForward())); }
        }

        public ICommand FastReversePlayCommand
        {
            get { return m_fastReversePlayCommand ?? (m_fastReversePlayCommand = new RelayCommand(param => m_filePlayViewModel.FastReverse())); }
        }

        public ICommand ForwardTimeSkipCommand
        {
            get { return m_forwardTimeSkipCommand ?? (m_forwardTimeSkipCommand = new RelayCommand(param => m_filePlayViewModel.ForwardTimeSkip())); }
        }

        public ICommand BackwardTimeSkipCommand
        {
            get { return m_backwardTimeSkipCommand ?? (m_backwardTimeSkipCommand = new RelayCommand(param => m_filePlayViewModel.BackwardTimeSkip())); }
        }

        public ICommand GotoHeadPositionCommand
        {
            get { return m_gotoHeadPositionCommand ?? (m_gotoHeadPositionCommand = new RelayCommand(param => m_filePlayViewModel.GotoHeadPosition(true))); }
        }

        public ICommand GotoTailPositionCommand
        {
            get { return m_gotoTailPositionCommand ?? (m_gotoTailPositionCommand = new RelayCommand(param => m_filePlayViewModel.GotoTailPosition(true))); }
        }

        public ICommand ChapterSkipForwardCommand
        {
            get { return m_chapterSkipForwardCommand ?? (m_chapterSkipForwardCommand = new RelayCommand(param => m_filePlayViewModel.SkipChapter(true))); }
        }

        public ICommand ChapterSkipBackCommand
        {
            get { return m_chapterSkipBackCommand ?? (m_chapterSkipBackCommand = new RelayCommand(param => m_filePlayViewModel.SkipChapter(false))); }
        }

        public ICommand ChannelUpCommand
        {
            // Up passes +1 and down passes -1 to SelectUpDownChannel.
            get { return m_channelUpCommand ?? (m_channelUpCommand = new RelayCommand(param => SelectUpDownChannel(1))); }
        }

        public ICommand ChannelDownCommand
        {
            get { return m_channelDownCommand ?? (m_channelDownCommand = new RelayCommand(param => SelectUpDownChannel(-1))); }
        }

        public ICommand RecButtonCommand
        {
            get { return m_recButtonCommand ?? (m_recButtonCommand = new RelayCommand(param => StartLiveRecord())); }
        }

        public ICommand StopRecButtonCommand
        {
            get { return m_stopRecButtonCommand ?? (m_stopRecButtonCommand = new RelayCommand(param => StopRecord(false))); }
        }

        #endregion

        #region 状態の通知

        /// <summary>
        /// プレーヤの状態からタブの状態を決め直して通知する
        /// </summary>
        public void NotifyTabViewModelStateChanged()
        {
            State newState;
            // The lock is shared with MainWindowViewModel, so a state computation does not overlap
            // with other work guarded by s_syncModel. The notifications are raised after the lock
            // is released.
            lock (MainWindowViewModel.s_syncModel)
            {
                newState = ComputeState();
                // When the computed state is unchanged, nothing is raised, not even IsPreview or
                // IsPlaying.
                if (newState == m_state)
                {
                    return;
                }
                AppTrace.Debug("TabViewModelState: TabId=" + m_tabId + ", " + m_state + " -> " + newState, CATEGORY);
                m_state = newState;
                // Clearing the flag here keeps the time-shift flag from outliving the file
                // playback it belonged to.
                if (!IsPlaying)
                {
                    m_isTimeShift = false;
                }
            }
            OnPropertyChanged("TabViewModelState");
            OnPropertyChanged("IsRecording");
            OnPropertyChanged("IsPreview");
            OnPropertyChanged("IsPlaying");
            // Makes WPF query CanExecute again for the commands, because their availability
            // depends on the new state.
            CommandManager.InvalidateRequerySuggested();
        }

        private State ComputeState()
        {
            // A tab without a viewer is treated as one whose viewer player was not created.
            ViewRecPlayViewModel.State recState = m_viewRecPlayViewModel != null
                ? m_viewRecPlayViewModel.ViewRecPlayViewModelState
                : ViewRecPlayViewModel.State.ViewRecPlayerNotCreatedState;

            // File playback takes priority over the viewer's state. Example: file playing with
            // time-shift while the viewer is in LiveReserveRecordState gives TimeShiftRecordState;
            // without time-shift it gives FilePlayState whatever the viewer does.
            if (IsPlaying)
            {
                if (!m_isTimeShift)
                {
                    return State.FilePlayState;
                }
                switch (recState)
                {
                    case ViewRecPlayViewModel.State.LiveRecordState:
                    case ViewRecPlayViewModel.State.BackgroundRecordState:
                    case ViewRecPlayViewModel.State.LiveReserveRecordState:
                    case ViewRecPlayViewModel.State.BackgroundReserveRecordState:
                        return State.TimeShiftRecordState;
                    case ViewRecPlayViewModel.State.PreviewState:
                        return State.TimeShiftPreviewState;
                    default:
                        // Every other viewer state, including the prepare states, counts as
                        // time-shift with the viewer stopped.
                        return State.TimeShiftPreviewStopState;
                }
            }

            switch (recState)
            {
                case ViewRecPlayViewModel.State.PreviewState:
                    return State.PreviewState;
                // A viewer that is created but not previewing is shown as a stopped preview.
                case ViewRecPlayViewModel.State.ViewRecPlayerCreatedState:
                case ViewRecPlayViewModel.State.PreviewStopState:
                    return State.PreviewStopState;
                case ViewRecPlayViewModel.State.LiveRecordState:
                    return State.LiveRecordState;
                case ViewRecPlayViewModel.State.PrepareLiveReserveRecordState:
                    return State.PrepareLiveReserveRecordState;
                case ViewRecPlayViewModel.State.LiveReserveRecordState:
                    return State.LiveReserveRecordState;
                case ViewRecPlayViewModel.State.PrepareBackgroundReserveRecordState:
                    return State.PrepareBackgroundReserveRecordState;
                case ViewRecPlayViewModel.State.BackgroundRecordState:
                // Both background recording states map to the single BackgroundRecordState.
                case ViewRecPlayViewModel.State.BackgroundReserveRecordState:
                    return State.BackgroundRecordState;
                default:
                    return State.IdleState;
            }
        }

        public void NotifyContentMetadata()
        {
            // SelectedBroadCastingType is derived from ContentMetadata, so it is raised together
            // with it.
            OnPropertyChanged("ContentMetadata");
            OnPropertyChanged("SelectedBroadCastingType");
        }

        public void NotifyIsMPEG2ModeChanged()
        {
            OnPropertyChanged("IsMPEG2Mode");
        }

        public void NotifyContentMetadataOSD()
        {
            OnPropertyChanged("ContentMetadataOSD");
        }

        /// <summary>
        /// These Notify methods change no state; they only raise PropertyChanged for the named
        /// property.
        /// </summary>
        public void NotifyCurrentPlayTypeChanged()
        {
            OnPropertyChanged("CurrentPlayType");
        }

        public void NotifyGopSkipStateChanged()
        {
            OnPropertyChanged("GopSkipState");
        }

        public void NotifyIntervalsListViewModelChanged()
        {
            OnPropertyChanged("IntervalsListViewModel");
        }

        public void NotifyLinkStateChanged()
        {
            OnPropertyChanged("IsUnlink");
        }

        public void NotifyReceivingBmlDataFlagChanged()
        {
            OnPropertyChanged("IsReceivingBmlData");
        }

        public void NotifyAudioTypeInfosChanged()
        {
            OnPropertyChanged("AudioTypeInfos");
        }

        public void NotifyActiveAudioTypeInfoChanged()
        {
            OnPropertyChanged("ActiveAudioTypeInfo");
        }

        public void NotifySubtitlesChanged()
        {
            OnPropertyChanged("Subtitles");
        }

        public void NotifyActiveSubtitleChanged()
        {
            OnPropertyChanged("ActiveSubtitle");
        }

        public void NotifyVideoComponentTagsChanged()
        {
            OnPropertyChanged("VideoComponentTags");
        }

        public void NotifyActiveVideoComponentChanged()
        {
            OnPropertyChanged("ActiveVideoComponentTag");
        }

        #endregion

        #region 視聴・選局

        /// <summary>
        /// 視聴を始める。プレーヤがなければ作って視聴し、あれば選局し直す。再生中なら再生を終える。
        /// </summary>
        public int StartPreview(uint channelServiceId, HowToSkipChannelAtServiceSuspend howToSkip)
        {
            AppTrace.Debug("Enter StartPreview: TabId=" + m_tabId + ", channelServiceId=" + channelServiceId + ", State=" + m_state, CATEGORY);
            if (m_viewRecPlayViewModel == null)
            {
                return PixEnum.APL_ERR_INVALID_STATE;
            }
            // When file playback cannot be finished, its error is returned, and preview does not
            // start.
            if (IsPlaying)
            {
                int errFinish = m_filePlayViewModel.FinishPlay(false);
                if (!PixResult.IsSuccess(errFinish))
                {
                    AppTrace.Debug("StartPreview: FinishPlay=" + errFinish, CATEGORY);
                    return errFinish;
                }
            }

            m_viewRecPlayViewModel.SetFlagToSkipChannelAtServiceSuspend(howToSkip);
            int result;
            // The viewer's state decides the call: no player starts a fresh preview; an existing
            // player, or a background recording or its preparation, restarts preview on the
            // requested channel; any other state switches channel directly.
            switch (m_viewRecPlayViewModel.ViewRecPlayViewModelState)
            {
                case ViewRecPlayViewModel.State.ViewRecPlayerNotCreatedState:
                    result = m_viewRecPlayViewModel.StartPreview(channelServiceId, false);
                    break;
                case ViewRecPlayViewModel.State.ViewRecPlayerCreatedState:
                case ViewRecPlayViewModel.State.BackgroundRecordState:
                case ViewRecPlayViewModel.State.BackgroundReserveRecordState:
                case ViewRecPlayViewModel.State.PrepareBackgroundReserveRecordState:
                    result = m_viewRecPlayViewModel.RestartPreviewWithUpdateContentMetadataAndChannelServiceId(true, channelServiceId);
                    break;
                default:
                    result = m_viewRecPlayViewModel.SelectDirectChannel(channelServiceId, true);
                    break;
            }
            // The state is recomputed whether or not the preview call succeeded.
            NotifyTabViewModelStateChanged();
            AppTrace.Debug("Exit StartPreview: result=" + result + ", State=" + m_state, CATEGORY);
            return result;
        }

        /// <summary>
        /// チャンネルを切り換えられるか (録画中・再生中は不可)
        /// </summary>
        public int CanSelectChannel()
        {
            // The checks run in order: no viewer or file playback gives APL_ERR_INVALID_STATE
            // first, then a recording, or a live reserved recording being prepared, gives
            // ERR_RECORDING.
            if (m_viewRecPlayViewModel == null || IsPlaying)
            {
                return PixEnum.APL_ERR_INVALID_STATE;
            }
            if (IsRecording || m_state == State.PrepareLiveReserveRecordState)
            {
                return ERR_RECORDING;
            }
            return PixEnum.APL_SUCCESS;
        }

        /// <summary>
        /// チャンネルサービスIDで選局する。視聴していなければ視聴を始める。
        /// </summary>
        /// <param name="doSendAppEvent">選局後に番組情報の変更を通知するか</param>
        /// <param name="doKeepCurrentlyContentValid">今の番組情報を選局完了まで残すか</param>
        public int SelectDirectChannel(uint channelServiceId, HowToSkipChannelAtServiceSuspend howToSkip, bool doSendAppEvent, bool doKeepCurrentlyContentValid)
        {
            AppTrace.Debug("SelectDirectChannel: TabId=" + m_tabId + ", channelServiceId=" + channelServiceId + ", State=" + m_state, CATEGORY);
            int canSelect = CanSelectChannel();
            if (!PixResult.IsSuccess(canSelect))
            {
                return canSelect;
            }
            m_viewRecPlayViewModel.SetFlagToSkipChannelAtServiceSuspend(howToSkip);
            int result;
            // The second argument is the inverse of doKeepCurrentlyContentValid. With no viewer
            // player yet, the channel is reached by starting preview.
            if (m_viewRecPlayViewModel.ViewRecPlayViewModelState == ViewRecPlayViewModel.State.ViewRecPlayerNotCreatedState)
            {
                result = m_viewRecPlayViewModel.StartPreviewWithUpdateContentMetadata(channelServiceId, !doKeepCurrentlyContentValid, false);
            }
            else
            {
                result = m_viewRecPlayViewModel.SelectDirectChannel(channelServiceId, !doKeepCurrentlyContentValid);
            }
            // Metadata notifications are sent only on success and only when asked for; the state
            // is recomputed in any case.
            if (PixResult.IsSuccess(result) && doSendAppEvent)
            {
                NotifyContentMetadata();
                NotifyContentMetadataOSD();
            }
            NotifyTabViewModelStateChanged();
            return result;
        }

        /// <summary>
        /// 前後のチャンネルに切り換える
        /// </summary>
        public int SelectUpDownChannel(int count)
        {
            if (m_viewRecPlayViewModel == null)
            {
                return PixEnum.APL_ERR_INVALID_STATE;
            }
            ChannelInfo channelInfo;
            // A success result with a null channel is returned as it is, without switching
            // channel.
            int result = m_viewRecPlayViewModel.GetUpDownChannel(count, out channelInfo);
            if (!PixResult.IsSuccess(result) || channelInfo == null)
            {
                return result;
            }
            // A positive count skips suspended services upward; zero or a negative count skips
            // downward.
            HowToSkipChannelAtServiceSuspend howToSkip = count > 0 ? HowToSkipChannelAtServiceSuspend.ChannelUp : HowToSkipChannelAtServiceSuspend.ChannelDown;
            return SelectDirectChannel(channelInfo.ChannelServiceId, howToSkip, true, false);
        }

        /// <summary>
        /// リモコンのワンタッチボタンのチャンネルに切り換える
        /// </summary>
        public int SelectOneTouchChannel(ushort remoteControlNumber)
        {
            if (m_viewRecPlayViewModel == null)
            {
                return PixEnum.APL_ERR_INVALID_STATE;
            }
            ChannelInfo channelInfo;
            int result = m_viewRecPlayViewModel.GetOneTouchChannel(remoteControlNumber, out channelInfo);
            if (!PixResult.IsSuccess(result) || channelInfo == null)
            {
                return result;
            }
            // Selecting a one-touch button does not skip suspended services.
            return SelectDirectChannel(channelInfo.ChannelServiceId, HowToSkipChannelAtServiceSuspend.NotSkipChannel, true, false);
        }

        /// <summary>
        /// 選局完了をタブが引き受けるか (true のとき視聴・録画側は選局完了の処理をしない)
        /// </summary>
        public bool ProcessAfterSelectChannelComplete()
        {
            // 選局中にタブが閉じられた、または再生に移ったときは、選局完了で視聴の表示をしない
            return m_isClosed || IsPlaying;
        }

        /// <summary>今のチャンネルの情報</summary>
        public int GetChannelInfo(out ChannelInfo channelInfo)
        {
            // uint.MaxValue as a channel id means no channel; this returns APL_ERR_NOT_FOUND with
            // a null out value.
            channelInfo = null;
            if (m_contentMetadata == null || m_contentMetadata.ChannelServiceId == uint.MaxValue)
            {
                return PixEnum.APL_ERR_NOT_FOUND;
            }
            return LayerManager.GetInstance().IProgram.GetChannelInfo(m_contentMetadata.ChannelServiceId, out channelInfo);
        }

        public int GetSiganalParameter(out SignalParameter signalParameter)
        {
            // The out value is set to null first, so callers get null on the early-return path.
            signalParameter = null;
            if (m_viewRecPlayViewModel == null)
            {
                return PixEnum.APL_ERR_INVALID_STATE;
            }
            return m_viewRecPlayViewModel.GetSignalParameter(out signalParameter);
        }

        /// <summary>
        /// 予約録画の開始に向けて、このタブのプレーヤを予約のデバイスで作り直す
        /// </summary>
        public int PrepareReservation(uint deviceId, uint reservationId, IntPtr videoWindowHandle)
        {
            AppTrace.Debug("PrepareReservation: TabId=" + m_tabId + ", deviceId=" + deviceId + ", reservationId=" + reservationId, CATEGORY);
            if (m_viewRecPlayViewModel == null)
            {
                return PixEnum.APL_ERR_INVALID_STATE;
            }
            // The state is recomputed whatever the result of creating the player.
            int result = m_viewRecPlayViewModel.CreateViewRecPlayer(deviceId, reservationId, videoWindowHandle);
            NotifyTabViewModelStateChanged();
            return result;
        }

        /// <summary>
        /// 視聴に使っているデバイスが予約録画に使われるので、視聴を別のデバイスに移す
        /// </summary>
        public int ChangePreviewDevice(uint reservationId)
        {
            AppTrace.Debug("ChangePreviewDevice: TabId=" + m_tabId + ", reservationId=" + reservationId + ", State=" + m_state, CATEGORY);
            // This only works while the viewer is previewing. The current DeviceId is passed as
            // the device that preview has to leave.
            if (m_viewRecPlayViewModel == null || m_viewRecPlayViewModel.ViewRecPlayViewModelState != ViewRecPlayViewModel.State.PreviewState)
            {
                return PixEnum.APL_ERR_INVALID_STATE;
            }
            int result = m_viewRecPlayViewModel.RestartPreviewToDeletePreviewRecordDevice(m_viewRecPlayViewModel.DeviceId);
            NotifyTabViewModelStateChanged();
            return result;
        }

        public void DeleteResumingPlayTimer()
        {
            if (m_viewRecPlayViewModel != null)
            {
                m_viewRecPlayViewModel.DeleteResumingPlayTimer();
            }
        }

        /// <summary>
        /// 録画の開始・停止のイベントを待っている間は待つ
        /// </summary>
        public void WaitUntilTransitionStateFinished()
        {
            if (m_viewRecPlayViewModel == null)
            {
                return;
            }
            // The start event is awaited first, then the stop event, each without a timeout, so
            // this returns only after both are signalled.
            m_viewRecPlayViewModel.WaitClearAfterStartRecordEvent.WaitOne();
            m_viewRecPlayViewModel.WaitClearAfterStopRecordEvent.WaitOne();
        }

        /// <summary>
        /// 他のタブで、このタブと同じチャンネルを録画しているタブ
        /// </summary>
        public TabViewModel FindSameChannelRecordingTab()
        {
            if (m_contentMetadata == null)
            {
                return null;
            }
            uint channelServiceId = m_contentMetadata.ChannelServiceId;
            // This compares this tab's current ChannelServiceId with the other recording tabs and
            // returns the first match in TabViewModels order. Tabs that are preparing a reserved
            // recording are not counted.
            return m_mainWindowViewModel.TabViewModels.FirstOrDefault(tab =>
                tab != this && tab.IsRecording &&
                tab.ContentMetadata != null && tab.ContentMetadata.ChannelServiceId == channelServiceId);
        }

        public static BroadcastTypes ConvertBroadcastingTypeToBroadcastTypes(BroadcastingType broadcastingType)
        {
            return Utility.Convert.ToBroadcastTypesFromBroadcastingType(broadcastingType);
        }

        #endregion

        #region 録画

        /// <summary>
        /// 視聴中の番組の録画を始める
        /// </summary>
        public int StartLiveRecord()
        {
            AppTrace.Debug("StartLiveRecord: TabId=" + m_tabId + ", State=" + m_state, CATEGORY);
            if (!CanStartLiveRecord)
            {
                return PixEnum.APL_ERR_INVALID_STATE;
            }
            // Only on success is the tab's off-timer type applied to the new recording. This
            // method does not call NotifyTabViewModelStateChanged itself.
            int result = m_viewRecPlayViewModel.StartLiveRecord();
            if (PixResult.IsSuccess(result))
            {
                m_viewRecPlayViewModel.SetRecordOffTimer(m_recOffTimerType);
            }
            return result;
        }

        /// <summary>
        /// このタブで、視聴せずに録画を始める
        /// </summary>
        public int StartBackgroundRecord(uint channelServiceId, IntPtr videoWindowHandle, RecOffTimerType recOffTimerType)
        {
            AppTrace.Debug("StartBackgroundRecord: TabId=" + m_tabId + ", channelServiceId=" + channelServiceId + ", recOffTimerType=" + recOffTimerType, CATEGORY);
            if (m_viewRecPlayViewModel == null)
            {
                return PixEnum.APL_ERR_INVALID_STATE;
            }
            // The property is stored, with a notification, before the recording starts, so it
            // keeps the new value even if the start fails.
            RecOffTimerType = recOffTimerType;
            int result = m_viewRecPlayViewModel.StartRecord(channelServiceId, videoWindowHandle, false);
            if (PixResult.IsSuccess(result))
            {
                m_viewRecPlayViewModel.SetRecordOffTimer(recOffTimerType);
            }
            NotifyTabViewModelStateChanged();
            return result;
        }

        /// <summary>
        /// 配信用の録画を始める
        /// </summary>
        public int StartDMSRecord(uint channelServiceId, IntPtr videoWindowHandle)
        {
            AppTrace.Debug("StartDMSRecord: TabId=" + m_tabId + ", channelServiceId=" + channelServiceId, CATEGORY);
            if (m_viewRecPlayViewModel == null)
            {
                return PixEnum.APL_ERR_INVALID_STATE;
            }
            // The last argument true marks this as a DMS recording. No off-timer is set for it.
            int result = m_viewRecPlayViewModel.StartRecord(channelServiceId, videoWindowHandle, true);
            NotifyTabViewModelStateChanged();
            return result;
        }

        /// <summary>
        /// 録画を止める
        /// </summary>
        /// <param name="isEmergency">緊急停止 (確認なし)</param>
        public int StopRecord(bool isEmergency)
        {
            AppTrace.Debug("StopRecord: TabId=" + m_tabId + ", isEmergency=" + isEmergency + ", State=" + m_state, CATEGORY);
            if (m_viewRecPlayViewModel == null)
            {
                return PixEnum.APL_ERR_INVALID_STATE;
            }
            // The viewer's result is returned as it is, without recomputing the tab state here.
            return m_viewRecPlayViewModel.StopRecord(isEmergency);
        }

        public int StopDMSRecord()
        {
            if (!IsDMSRecording)
            {
                return PixEnum.APL_ERR_INVALID_STATE;
            }
            // Only a DMS recording is stopped here, always as an emergency stop.
            return StopRecord(true);
        }

        public int SetRecordOffTimer(RecOffTimerType recOffTimerType)
        {
            if (m_viewRecPlayViewModel == null)
            {
                return PixEnum.APL_ERR_INVALID_STATE;
            }
            // The property is updated before the viewer call, so it keeps the new value even if
            // the viewer rejects it.
            RecOffTimerType = recOffTimerType;
            return m_viewRecPlayViewModel.SetRecordOffTimer(recOffTimerType);
        }

        #endregion

        #region 再生

        /// <summary>
        /// 録画番組を再生する。視聴中なら視聴を止め、録画中の番組なら追いかけ再生にする。
        /// </summary>
        public int StartPlay(uint contentId, bool resumePlay, PlayType playType, bool isCreateIntervalsList, IntPtr videoWindowHandle, bool isPause)
        {
            AppTrace.Debug("StartPlay: TabId=" + m_tabId + ", contentId=" + contentId + ", playType=" + playType + ", State=" + m_state, CATEGORY);
            // A zero handle keeps the current target window.
            if (videoWindowHandle != IntPtr.Zero)
            {
                m_screenViewModel.VideoWindowHandle = videoWindowHandle;
            }
            if (IsPlaying)
            {
                int errFinish = m_filePlayViewModel.FinishPlay(false);
                if (!PixResult.IsSuccess(errFinish))
                {
                    return errFinish;
                }
            }
            // Time-shift is decided before preview is stopped: it needs a viewer that is recording
            // the same ContentId. Example: the tab records content 17 and the user plays 17, which
            // sets time-shift; playing any other content clears it.
            m_isTimeShift = m_viewRecPlayViewModel != null && IsRecording && m_viewRecPlayViewModel.ContentId == contentId;
            // Preview is stopped before playback starts, so live video and file video do not run
            // in the same tab together.
            if (m_viewRecPlayViewModel != null && m_viewRecPlayViewModel.IsPreview)
            {
                m_viewRecPlayViewModel.StopPreview();
            }
            int result = m_filePlayViewModel.StartPlay(contentId, resumePlay, playType, isCreateIntervalsList, isPause);
            if (!PixResult.IsSuccess(result))
            {
                m_isTimeShift = false;
            }
            NotifyTabViewModelStateChanged();
            return result;
        }

        public int StopPlay()
        {
            int result = m_filePlayViewModel.StopPlay();
            NotifyTabViewModelStateChanged();
            return result;
        }

        private int PausePlay()
        {
            // Toggles: a paused player resumes playing, and any other pause state pauses it.
            if (m_filePlayViewModel.PauseState == PauseState.Pause)
            {
                return m_filePlayViewModel.Play();
            }
            return m_filePlayViewModel.Pause();
        }

        /// <summary>
        /// 再生を止める (録画番組の書き出し・削除などの前)
        /// </summary>
        public int SuspendPlay()
        {
            // When nothing is playing, this returns success without recomputing the state.
            if (!IsPlaying)
            {
                return PixEnum.APL_SUCCESS;
            }
            int result = m_filePlayViewModel.FinishPlay(false);
            NotifyTabViewModelStateChanged();
            return result;
        }

        /// <summary>
        /// SuspendPlay で止めた再生を続きから始め直す (parameter が null なら今の再生の種類で)。
        /// 区間一覧は作り直さず、編集中のものを使う
        /// </summary>
        public int RestartPlay(FilePlayParameter parameter)
        {
            // A null parameter means resume from the last position, using the file player's
            // current PlayType.
            bool resumePlay = parameter == null || parameter.ResumePlay;
            PlayType playType = parameter == null ? m_filePlayViewModel.PlayType : parameter.PlayType;
            int result = m_filePlayViewModel.RestartPlay(resumePlay, playType, false, false);
            NotifyTabViewModelStateChanged();
            return result;
        }

        /// <summary>
        /// 追いかけ再生を終えて視聴に戻る
        /// </summary>
        public int StartPreviewAfterFilePlay(bool isFinishPlay)
        {
            AppTrace.Debug("StartPreviewAfterFilePlay: TabId=" + m_tabId + ", isFinishPlay=" + isFinishPlay, CATEGORY);
            if (isFinishPlay && IsPlaying)
            {
                // The result of finishing playback is ignored here; preview is attempted anyway.
                m_filePlayViewModel.FinishPlay(false);
            }
            m_isTimeShift = false;
            int result = PixEnum.APL_SUCCESS;
            // No viewer, or a viewer that is already previewing, leaves result at APL_SUCCESS.
            // Otherwise preview starts on the channel in m_contentMetadata when no player exists,
            // or restarts on the existing player.
            if (m_viewRecPlayViewModel != null && !m_viewRecPlayViewModel.IsPreview)
            {
                if (m_viewRecPlayViewModel.ViewRecPlayViewModelState == ViewRecPlayViewModel.State.ViewRecPlayerNotCreatedState)
                {
                    result = m_viewRecPlayViewModel.StartPreview(m_contentMetadata.ChannelServiceId, false);
                }
                else
                {
                    result = m_viewRecPlayViewModel.RestartPreview();
                }
            }
            NotifyTabViewModelStateChanged();
            return result;
        }

        /// <summary>
        /// 再生を終えて録画番組一覧を出す
        /// </summary>
        public int ShowContentListAfterFilePlay(bool isFinishPlay)
        {
            AppTrace.Debug("ShowContentListAfterFilePlay: TabId=" + m_tabId + ", isFinishPlay=" + isFinishPlay, CATEGORY);
            if (isFinishPlay && IsPlaying)
            {
                m_filePlayViewModel.FinishPlay(false);
            }
            m_isTimeShift = false;
            // The tab state is recomputed before the contents list window is shown. The method
            // always returns success.
            NotifyTabViewModelStateChanged();
            m_mainWindowViewModel.ShowContentsListWindow();
            return PixEnum.APL_SUCCESS;
        }

        public void SetPauseState(DisplayTimer.PauseState pauseState)
        {
            // The DisplayTimer pause state is passed to the file player as its integer value.
            m_filePlayViewModel.SetPauseState((int)pauseState);
        }

        public void SetSeekPosition(uint position)
        {
            // Seeking is ignored when nothing is playing.
            if (IsPlaying)
            {
                m_filePlayViewModel.SetSeekPosition(position);
            }
        }

        #endregion

        #region 出力の設定 (今のプレーヤへ)

        public int AudioVideoProtectionError(MessageID messageId)
        {
            return CurrentPlayViewModel.AudioVideoProtectionError(messageId);
        }

        /// <summary>
        /// These setters go to the current player and always report APL_SUCCESS.
        /// </summary>
        public int SetTextSuper(TextSuperType textSuperType)
        {
            CurrentPlayViewModel.TextSuper = textSuperType;
            return PixEnum.APL_SUCCESS;
        }

        public int SetDownMix(bool isDownMix)
        {
            CurrentPlayViewModel.IsDownMix = isDownMix;
            return PixEnum.APL_SUCCESS;
        }

        public int SetAudioDecodeMode(AudioDecodeModeType audioDecodeModeType)
        {
            CurrentPlayViewModel.AudioDecodeModeType = audioDecodeModeType;
            return PixEnum.APL_SUCCESS;
        }

        public int SetPermitBrowserConnect(bool isPermitBrowserConnect)
        {
            CurrentPlayViewModel.IsPermitBrowserConnect = isPermitBrowserConnect;
            return PixEnum.APL_SUCCESS;
        }

        #endregion

        /// <summary>
        /// 再生・視聴・録画を終える (プレーヤの ViewModel は残す: SDK を止めるとき、タブを閉じるとき)
        /// </summary>
        public int FinishPlayers(bool isFatalError)
        {
            // The file player's result is kept unless finishing the viewer fails; then the
            // viewer's error wins. Example: both fail, and the viewer's error is returned.
            int result = PixEnum.APL_SUCCESS;
            if (IsPlaying)
            {
                result = m_filePlayViewModel.FinishPlay(isFatalError);
            }
            if (m_viewRecPlayViewModel != null &&
                m_viewRecPlayViewModel.ViewRecPlayViewModelState != ViewRecPlayViewModel.State.ViewRecPlayerNotCreatedState)
            {
                int err = m_viewRecPlayViewModel.FinishPreviewRecord(true, isFatalError);
                if (!PixResult.IsSuccess(err))
                {
                    result = err;
                }
            }
            m_isTimeShift = false;
            NotifyTabViewModelStateChanged();
            return result;
        }

        /// <summary>
        /// 視聴を終える (デバイスも消す: ボードの設定を変えるとき)
        /// </summary>
        public int FinishPreviewRecord()
        {
            // No viewer, or no created player, returns success without recomputing the state.
            if (m_viewRecPlayViewModel == null ||
                m_viewRecPlayViewModel.ViewRecPlayViewModelState == ViewRecPlayViewModel.State.ViewRecPlayerNotCreatedState)
            {
                return PixEnum.APL_SUCCESS;
            }
            int result = m_viewRecPlayViewModel.FinishPreviewRecord(true, false);
            NotifyTabViewModelStateChanged();
            return result;
        }

        /// <summary>
        /// タブを閉じる: 再生・視聴・録画を終え、プレーヤの ViewModel を閉じる
        /// </summary>
        public int CloseTabViewModel(bool isFatalError)
        {
            AppTrace.Debug("Enter CloseTabViewModel: TabId=" + m_tabId + ", isFatalError=" + isFatalError + ", State=" + m_state, CATEGORY);
            // A closed tab returns success at once, so a second close does not finish or close the
            // players again.
            if (m_isClosed)
            {
                return PixEnum.APL_SUCCESS;
            }
            // The players are finished before their view models are closed. The tab is marked
            // closed after that, and the result of FinishPlayers is returned.
            int result = FinishPlayers(isFatalError);
            if (m_filePlayViewModel != null)
            {
                m_filePlayViewModel.CloseFilePlayViewModel();
            }
            if (m_viewRecPlayViewModel != null)
            {
                m_viewRecPlayViewModel.CloseViewRecPlayViewModel();
            }
            m_isClosed = true;
            NotifyTabViewModelStateChanged();
            AppTrace.Debug("Exit CloseTabViewModel: TabId=" + m_tabId + ", result=" + result, CATEGORY);
            return result;
        }

        protected override void OnDispose(bool disposing)
        {
            // The player view models are disposed only on an explicit dispose, before the base
            // class runs its own cleanup.
            if (disposing)
            {
                if (m_viewRecPlayViewModel != null)
                {
                    m_viewRecPlayViewModel.Dispose();
                }
                if (m_filePlayViewModel != null)
                {
                    m_filePlayViewModel.Dispose();
                }
            }
            base.OnDispose(disposing);
        }
    }
}
