/*
 * Tracks channel-scan progress as one shared instance. It turns scan events into the bar's
 * minimum, maximum and value, and into the enabled state of the cancel button. ReceiveEvent reads
 * a total and a current count from each progress event. When ScanPreferViewModel has no single
 * broadcast type selected, each phase (TR, BS, CS, ADTV) is scaled to a fixed share of one
 * combined bar and the shares are added. Otherwise the event counts are shown directly. The bar
 * value only moves up, so InitProgress must reset the per-type parts and the bar before a new
 * scan.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Ixtevik.Common;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// チャンネルスキャン中の表示を操作するビューモデルを提供します。
    /// このクラスはシングルトンパターンで実装されています。
    /// ビューモデルはGetInstanceメソッドから参照して下さい。
    /// </summary>
    public class ScanPreferProgressViewModel : PreferWorkspaceViewModel
    {
        #region メンバ変数
        private static ScanPreferProgressViewModel _scanPreferProgressViewModel;

        private int m_scanningProgress;
        private int m_progressMinimum;
        /// <summary>
        /// Default maximum, also restored by InitProgress.
        /// </summary>
        private int m_progressMaximum = 100;
        /// <summary>
        /// Stored without change notification. The progress logic reads the scan type from
        /// ScanPreferViewModel, not from here.
        /// </summary>
        private BroadcastTypes _currentScanBroadcastType;

        /// <summary>
        /// 番組継続中なら trueが入り、ボタンが有効になる
        /// </summary>
        private bool m_isEnableScanReady;

        /// <summary>
        /// Each type's share of the combined bar: 117 + 10 + 10 + 10 gives a maximum of 147. The
        /// matching PROGRESS_MAX entry is the divisor applied to that phase's event count.
        /// </summary>
        private readonly Dictionary<BroadcastTypes, int> PROGRESS_RATE = new Dictionary<BroadcastTypes, int> {
            { BroadcastTypes.TR, 117 },
            { BroadcastTypes.BS, 001 * 10 },
            { BroadcastTypes.CS, 001 * 10 },
            { BroadcastTypes.ADTV, 1 * 10 }
        };

        /// <summary>
        /// 放送種別ごとの進捗具合
        /// </summary>
        private Dictionary<BroadcastTypes, int> m_progress = new Dictionary<BroadcastTypes, int> {
            { BroadcastTypes.TR, 0 },
            { BroadcastTypes.BS, 0 },
            { BroadcastTypes.CS, 0 },
            { BroadcastTypes.ADTV, 0 }
        };

        /// <summary>
        /// 放送種別ごとの総数
        /// </summary>
        private readonly Dictionary<BroadcastTypes, int> PROGRESS_MAX = new Dictionary<BroadcastTypes, int> {
            { BroadcastTypes.TR, 117 },
            { BroadcastTypes.BS, 1 },
            { BroadcastTypes.CS, 2 },
            { BroadcastTypes.ADTV, 1 }
        };
        #endregion

        #region 生成・破棄処理

        private ScanPreferProgressViewModel() : base() { }

        public static ScanPreferProgressViewModel GetInstance()
        {
            if (_scanPreferProgressViewModel == null)
            {
                _scanPreferProgressViewModel = new ScanPreferProgressViewModel();
            }

            return _scanPreferProgressViewModel;
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// 現在のプログレスバーの値
        /// </summary>
        public int ScanningProgress
        {
            get
            {
                return m_scanningProgress;
            }
            set
            {
                // Equal values are ignored without notification. This is why ReceiveEvent and
                // InitProgress raise the changes again themselves.
                if (m_scanningProgress == value) { return; }
                m_scanningProgress = value;
                OnPropertyChanged("ScanningProgress");
            }
        }

        /// <summary>
        /// プログレスバーの最大
        /// </summary>
        public int ProgressMaximum
        {
            get
            {
                return m_progressMaximum;
            }
            set
            {
                if (m_progressMaximum == value) { return; }
                m_progressMaximum = value;
                OnPropertyChanged("ProgressMaximum");
            }
        }

        /// <summary>
        /// プログレスバーの最小
        /// </summary>
        public int ProgressMinimum
        {
            get
            {
                return m_progressMinimum;
            }
            set
            {
                if (m_progressMinimum == value) { return; }
                m_progressMinimum = value;
                OnPropertyChanged("ProgressMinimum");
            }
        }

        /// <summary>
        /// 現在走査進捗を行なっている放送波(地デジ、BS、CS、ADTV)
        /// </summary>
        public BroadcastTypes CurrentScanBroadcastType
        {
            get
            {
                return _currentScanBroadcastType;
            }
            set
            {
                _currentScanBroadcastType = value;
            }
        }

        /// <summary>
        /// チャンネルスキャン中の中断メッセージを複数ボードの場合は変更する
        /// </summary>
        public bool IsMultiBoards
        {
            get
            {
                // Read live from LayerManager on every get.
                return LayerManager.GetInstance().IsMultiBoards;
            }
        }

        /// <summary>
        /// JumpWorkspaceでワークスペースを非表示にして通常のワークスペースに戻るために使ってる。
        /// 走査進捗用 ワークスペース
        /// </summary>
        public WorkspaceViewModel Workspace
        {
            get
            {
                return _scanPreferProgressViewModel;
            }
        }

        /// <summary>
        /// 走査中の中断ボタンを表現するコマンド
        /// </summary>
        public ICommand CancelChannelScanCommand
        {
            get
            {
                AppTrace.Debug("CancelChannelScanCommandの取得(実行はしていない)", CATEGORY);
                // Hands out the scan pane's own command, so cancelling here runs the same logic as
                // there. Each get is traced.
                return ScanPreferViewModel.GetInstance().CancelChannelScanCommand;
            }
        }

        /// <summary>
        /// 走査中の中断ボタンの活性／非活性を表現するフラグ
        /// </summary>
        public bool IsEnableScanReady
        {
            get
            {
                return m_isEnableScanReady;
            }
            set
            {
                // Unlike the bar properties, this notifies on every assignment, even when
                // unchanged.
                m_isEnableScanReady = value;
                OnPropertyChanged("IsEnableScanReady");
            }
        }

        #endregion

        #region メソッド(プロパティバインド、コマンド)

        /// <summary>
        /// 走査の通知を受けて、走査中かどうかを判定してプログレスバーを動かしていく
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void EventHandler(object sender, AppEventArgs e)
        {
            try
            {
                // Any exception from ReceiveEvent is caught and logged, so it never reaches the
                // event source. Examples are an argument that is not a boxed uint or a missing
                // dictionary key. Updates made before the exception remain.
                ReceiveEvent(e);
            }
            catch (Exception)
            {
                AppTrace.Error("ChannelScanProgress", CATEGORY);
            }
        }

        public void ReceiveEvent(AppEventArgs e)
        {
            switch (e.AppEvent)
            {
                case AppEvent.ChannelScanProgress:
                    // Args[1] is the total and Args[2] the current count. Unboxing requires both
                    // to be uint.
                    uint MaxProgress = (uint)e.Args[1];
                    uint CurrentProgress = (uint)e.Args[2];

                    ProgressMinimum = 0;

                    ScanPreferViewModel scanPreferViewModel = ScanPreferViewModel.GetInstance();
                    // With no single type selected, the phase comes from GetAllScanState and the
                    // bar combines every type.
                    if (scanPreferViewModel.ScanBroadcastType == BroadcastTypes.None)
                    {
                        // The combined maximum of 147 is set only during the TR phase. Later
                        // phases keep whatever maximum was set last.
                        if (scanPreferViewModel.GetAllScanState() == ScanPreferViewModel.AllScanState.TR)
                        {
                            // [SD_DTV_05] 地デジ、BS、CS、広帯域CSの合計値をプログレス バーのMaximumに設定する。
                            ProgressMaximum = this.PROGRESS_RATE[BroadcastTypes.TR] +
                                this.PROGRESS_RATE[BroadcastTypes.BS] +
                                this.PROGRESS_RATE[BroadcastTypes.CS] +
                                this.PROGRESS_RATE[BroadcastTypes.ADTV];
                        }

                        switch (scanPreferViewModel.GetAllScanState())
                        {
                            case ScanPreferViewModel.AllScanState.NotScanning:
                                break;
                            // Scaling runs in long arithmetic (uint times int) and is then cast to
                            // int. TR uses 117/117, so a count of 58 stays 58.
                            case ScanPreferViewModel.AllScanState.TR:
                                // [SD_DTV_05] 総数をプログレス バーのMaximumに設定する。
                                this.m_progress[BroadcastTypes.TR] = (int)(CurrentProgress * this.PROGRESS_RATE[BroadcastTypes.TR] / this.PROGRESS_MAX[BroadcastTypes.TR]);
                                // Only raises the bar, never lowers it.
                                if (ScanningProgress < this.m_progress[BroadcastTypes.TR])
                                {
                                    ScanningProgress = this.m_progress[BroadcastTypes.TR];
                                }
                                break;
                            // BS: a count of 1 gives 1 × 10 / 1 = 10, added on top of the TR part.
                            // With TR at 117 the bar reaches 127.
                            case ScanPreferViewModel.AllScanState.BS:
                                this.m_progress[BroadcastTypes.BS] = (int)(CurrentProgress * this.PROGRESS_RATE[BroadcastTypes.BS] / this.PROGRESS_MAX[BroadcastTypes.BS]);
                                if (ScanningProgress < this.m_progress[BroadcastTypes.TR] + this.m_progress[BroadcastTypes.BS])
                                {
                                    ScanningProgress = this.m_progress[BroadcastTypes.TR] + this.m_progress[BroadcastTypes.BS];
                                }
                                break;
                            // CS divides by 2, and integer division truncates. A count of 1 gives
                            // 5, a count of 2 gives 10.
                            case ScanPreferViewModel.AllScanState.CS:
                                this.m_progress[BroadcastTypes.CS] = (int)(CurrentProgress * this.PROGRESS_RATE[BroadcastTypes.CS] / this.PROGRESS_MAX[BroadcastTypes.CS]);
                                if (ScanningProgress < this.m_progress[BroadcastTypes.TR] + this.m_progress[BroadcastTypes.BS] + this.m_progress[BroadcastTypes.CS])
                                {
                                    ScanningProgress = this.m_progress[BroadcastTypes.TR] + this.m_progress[BroadcastTypes.BS] + this.m_progress[BroadcastTypes.CS];
                                }
                                break;
                            // ADTV completes the sum. With every part full, 117 + 10 + 10 + 10 =
                            // 147, which matches the combined maximum.
                            case ScanPreferViewModel.AllScanState.ADTV:
                                this.m_progress[BroadcastTypes.ADTV] = (int)(CurrentProgress * this.PROGRESS_RATE[BroadcastTypes.ADTV] / this.PROGRESS_MAX[BroadcastTypes.ADTV]);
                                if (ScanningProgress < this.m_progress[BroadcastTypes.TR] + this.m_progress[BroadcastTypes.BS] + this.m_progress[BroadcastTypes.CS] + this.m_progress[BroadcastTypes.ADTV])
                                {
                                    ScanningProgress = this.m_progress[BroadcastTypes.TR] + this.m_progress[BroadcastTypes.BS] + this.m_progress[BroadcastTypes.CS] + this.m_progress[BroadcastTypes.ADTV];
                                }
                                break;
                            // Any other phase is logged as an error and leaves the bar unchanged.
                            default:
                                AppTrace.Error("ChannelScanProgress", CATEGORY);
                                break;
                        }
                    }
                    else
                    {
                        // A single-type scan uses the event's own counts. For example, a total of
                        // 40 and a current count of 12 set the maximum to 40 and the value to 12.
                        ProgressMaximum = (int)MaxProgress;

                        // The same upward-only rule applies here.
                        if (ScanningProgress < (int)CurrentProgress)
                        {
                            ScanningProgress = (int)CurrentProgress;
                        }
                    }

                    // Any progress event enables the cancel button.
                    IsEnableScanReady = true;
                    // Raised again because the setters skip equal values. This forces the bound
                    // bar to refresh on every event.
                    OnPropertyChanged("ProgressMinimum");
                    OnPropertyChanged("ProgressMaximum");
                    OnPropertyChanged("ScanningProgress");
                    AppTrace.Info("ChannelScanProgress: " + ScanningProgress + "/" + (ProgressMaximum - ProgressMinimum), CATEGORY);
                    break;

                case AppEvent.ChannelScanComplete:
                case AppEvent.ChannelScanAbort:
                    // Completion and abort both disable the cancel button. The bar keeps its last
                    // value until InitProgress.
                    IsEnableScanReady = false;
                    break;

                default:
                    break;
            }
        }
        #endregion

        #region メソッド

        /// <summary>
        /// Prepares for a new scan. This is needed because ScanningProgress only rises and the
        /// per-type parts accumulate across events.
        /// </summary>
        public void InitProgress()
        {
            foreach (BroadcastTypes broadcastType in new BroadcastTypes[] { BroadcastTypes.TR, BroadcastTypes.BS, BroadcastTypes.CS, BroadcastTypes.ADTV })
            {
                this.m_progress[broadcastType] = 0;
            }
            this.ProgressMinimum = 0;
            // Restores the default maximum. A combined scan replaces it with 147 during its TR
            // phase.
            this.ProgressMaximum = 100;
            this.ScanningProgress = 0;
            this.IsEnableScanReady = false;
            // Raised explicitly because the setters stay silent when a value is already equal.
            this.OnPropertyChanged("ProgressMinimum");
            this.OnPropertyChanged("ProgressMaximum");
            this.OnPropertyChanged("ScanningProgress");
            AppTrace.Info("InitProgress: " + ScanningProgress + "/" + (ProgressMaximum - ProgressMinimum), CATEGORY);
        }
        #endregion
    }
}
