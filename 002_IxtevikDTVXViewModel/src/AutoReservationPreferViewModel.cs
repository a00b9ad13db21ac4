/*
 * Holds the two limits for automatically deleting recordings made by automatic reservation (a
 * count and a duration) as one page of the preferences workspace. ReadSettings copies both limits
 * from AppSetting into the fields. The bound properties edit the fields and flag IsSettingChanged.
 * WriteSettings stores each limit that differs from AppSetting and at once asks the auto-record
 * view model to delete by that limit. A single instance is created lazily by GetInstance and
 * shared from then on.
 */
using Ixtevik.DTV_X.ViewModel.Properties;
using System;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 番組自動削除設定ビューモデルクラス
    /// </summary>
    public class AutoReservationPreferViewModel : PreferWorkspaceViewModel
    {
        /// <summary>
        /// The shared instance: created on the first GetInstance call, then returned by every later
        /// call and by Workspace.
        /// </summary>
        private static AutoReservationPreferViewModel _autoReservationPreferViewModel;

        /// <summary>表示名</summary>
        private const string _displayName = "番組自動削除";

        /// <summary>冒頭文</summary>
        private const string _preface = "おまかせ予約で自動的に録画された番組を削除する条件を設定します。\n" +
                                        "いずれかの条件を超えた場合、保護している番組を除いて、古いものから順番に削除されます。\n" +
                                        "設定した条件が適用されるまでに時間がかかる場合があります。";

        /// <summary>
        /// UInt32.MaxValue is only the starting value; ReadSettings replaces it with the stored
        /// count limit.
        /// </summary>
        private UInt32 m_limitCountForAutoRsvContents = UInt32.MaxValue;

        /// <summary>
        /// The duration limit passed to DeleteAutomaticallyAutoRecordByNotPlayPeriod when written.
        /// It starts at UInt32.MaxValue until ReadSettings runs.
        /// </summary>
        private UInt32 m_limitDurationForAutoRsvContents = UInt32.MaxValue;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private AutoReservationPreferViewModel()
        {
        }

        /// <summary>
        /// インスタンス取得メソッド
        /// </summary>
        /// <returns>インスタンス</returns>
        public static AutoReservationPreferViewModel GetInstance()
        {
            if (_autoReservationPreferViewModel == null)
            {
                _autoReservationPreferViewModel = new AutoReservationPreferViewModel();
            }

            return _autoReservationPreferViewModel;
        }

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
            get { return AutoReservationPreferViewModel._autoReservationPreferViewModel; }
        }

        public UInt32 LimitCountForAutoRsvContents
        {
            get
            {
                return this.m_limitCountForAutoRsvContents;
            }
            set
            {
                // Assigning the current value returns early, so a binding refresh neither marks
                // the page changed nor raises a notification.
                if (this.m_limitCountForAutoRsvContents == value)
                {
                    return;
                }

                this.m_limitCountForAutoRsvContents = value;
                this.IsSettingChanged = true;
                this.OnPropertyChanged("LimitCountForAutoRsvContents");
            }
        }

        public UInt32 LimitDurationForAutoRsvContents
        {
            get
            {
                return this.m_limitDurationForAutoRsvContents;
            }
            set
            {
                if (this.m_limitDurationForAutoRsvContents == value)
                {
                    return;
                }

                this.m_limitDurationForAutoRsvContents = value;
                this.IsSettingChanged = true;
                this.OnPropertyChanged("LimitDurationForAutoRsvContents");
            }
        }

        /// <summary>
        /// 設定を書き込む
        /// </summary>
        /// <returns>0:成功, 0以外:エラー</returns>
        protected override int WriteSettings()
        {
            // Looked up once, before both comparisons. The null-conditional call and the null
            // check below let the limits still be saved when AutoRecordReserveViewModel is null.
            AutoRecordReserveViewModel autoReserveViewModel = this.MainWindowViewModel.SubWindowViewModel.ProgramListViewModel.AutoRecordReserveViewModel;

            // 自動削除の設定件数を変更する場合
            if (AppSetting.LimitCountForAutoRsvContents != this.m_limitCountForAutoRsvContents)
            {
                // The stored setting is updated before deletion is requested, and both happen only
                // when the value differs. For example, stored 10 and field 10 skips both steps,
                // while stored 10 and field 5 stores 5 and deletes by a limit of 5.
                AppSetting.LimitCountForAutoRsvContents = this.m_limitCountForAutoRsvContents;

                // 自動削除の設定件数を変更したとき
                autoReserveViewModel?.DeleteAutomaticallyAutoRecordByContentsNumber(this.m_limitCountForAutoRsvContents);
            }

            // 自動削除の設定時間を変更する場合
            if (AppSetting.LimitDurationForAutoRsvContents != this.m_limitDurationForAutoRsvContents)
            {
                // Same order as for the count: store first, then delete by the not-played period,
                // and only when the stored duration differs from the field.
                AppSetting.LimitDurationForAutoRsvContents = this.m_limitDurationForAutoRsvContents;

                if (autoReserveViewModel != null)
                {
                    // 自動削除の設定時間を変更したとき
                    autoReserveViewModel.DeleteAutomaticallyAutoRecordByNotPlayPeriod(this.m_limitDurationForAutoRsvContents);
                }
            }

            return (int)Result.SUCCESS;
        }

        /// <summary>
        /// 設定を読み込む
        /// </summary>
        /// <returns>0:成功, 0以外:エラー</returns>
        protected override int ReadSettings()
        {
            // The fields are set directly rather than through the setters, so loading the stored
            // values does not mark the page changed. The two notifications that follow refresh the
            // bound controls.
            this.m_limitCountForAutoRsvContents = AppSetting.LimitCountForAutoRsvContents;
            this.m_limitDurationForAutoRsvContents = AppSetting.LimitDurationForAutoRsvContents;

            this.OnPropertyChanged("LimitCountForAutoRsvContents");
            this.OnPropertyChanged("LimitDurationForAutoRsvContents");

            return (int)Result.SUCCESS;
        }
    }
}
