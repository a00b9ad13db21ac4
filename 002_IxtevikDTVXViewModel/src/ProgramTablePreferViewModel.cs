/*
 * Holds the single on/off preference for enlarging the info area when a program is selected,
 * shared through one lazily created instance. ReadSettings fetches the app setting object from the
 * layer manager, copies its value into the field and notifies the view. The property setter marks
 * IsSettingChanged only on a real change. WriteSettings copies the field back into the AppSetting
 * object that ReadSettings assigned.
 */
using System.Windows;
using System.ComponentModel;

namespace Ixtevik.DTV_X.ViewModel
{
    public class ProgramTablePreferViewModel : PreferWorkspaceViewModel
    {

        private const string _displayName = "選択番組の拡大表示";
        private const string _preface = "拡大表示を[ON]にすると、番組選択時に情報表示エリアを拡大して、より多くの情報を表示します。";

        private static ProgramTablePreferViewModel _programTablePreferViewModel;
        /// <summary>
        /// Stays true until ReadSettings loads the stored value.
        /// </summary>
        private bool m_isFocusProgramPopupEnable = true;

        /// <summary>
        /// インスタンス初期化
        /// </summary>
        private ProgramTablePreferViewModel()
        {

        }

        /// <summary>
        /// インスタンス返却
        /// </summary>
        /// <returns>インスタンス</returns>
        public static ProgramTablePreferViewModel GetInstance()
        {
            // The instance is created on the first call, and every later call returns that same
            // object, so all callers share one state.
            if (_programTablePreferViewModel == null)
            {
                _programTablePreferViewModel = new ProgramTablePreferViewModel();
            }

            return _programTablePreferViewModel;
        }

        /// <summary>
        /// 表示名
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return _displayName;
            }
        }

        /// <summary>
        /// 前置き
        /// </summary>
        public string Preface
        {
            get
            {
                return _preface;
            }
        }

        /// <summary>
        /// インスタンス取得
        /// </summary>
        public WorkspaceViewModel Workspace
        {
            get { return _programTablePreferViewModel; }
        }

        /// <summary>
        /// 選択番組の拡大表示の状態
        /// </summary>
        public bool IsFocusProgramPopupEnable
        {
            get { return this.m_isFocusProgramPopupEnable; }
            set
            {
                // Returning on an equal value keeps IsSettingChanged unset and sends no change
                // notification.
                if (this.m_isFocusProgramPopupEnable == value)
                {
                    return;
                }

                this.m_isFocusProgramPopupEnable = value;

                this.IsSettingChanged = true;

                OnPropertyChanged("IsFocusProgramPopupEnable");
            }
        }

        /// <summary>
        /// ViewModelからModelに保存先の情報を反映させる。
        /// </summary>
        /// <returns>0を返却</returns>
        protected override int WriteSettings()
        {
            AppSetting.IsFocusProgramPopup = this.m_isFocusProgramPopupEnable;

            return 0;
        }

        /// <summary>
        /// 保存先の情報をModelからViewModelにコピーする。
        /// </summary>
        /// <returns>0を返却</returns>
        protected override int ReadSettings()
        {
            // Re-fetches the setting object on each read, so later writes go to the object the
            // layer manager currently holds.
            AppSetting = Model.LayerManager.GetInstance().IAppSetting;

            // Writes the field directly instead of using the setter, so loading does not mark the
            // setting as changed; the view is notified below instead.
            this.m_isFocusProgramPopupEnable = AppSetting.IsFocusProgramPopup;

            OnPropertyChanged("IsFocusProgramPopupEnable");

            return 0;
        }
    }
}
