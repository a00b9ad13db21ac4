/*
 * Settings page model for the program thumbnail option, kept as one instance that GetInstance
 * creates on its first call. IsProgramThumbnailEnable holds the edited value. ReadSettings loads
 * it from AppSetting and WriteSettings stores it back, while the inherited IsSettingChanged flag
 * marks edits made through the setter.
 */
namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 番組サムネイル表示の設定ページ
    /// </summary>
    public class ProgramThumbnailPreferViewModel : PreferWorkspaceViewModel
    {
        private const string _displayName = "番組サムネイル";
        private const string _preface = "録画番組一覧などに番組のサムネイル (縮小画像) を表示するかを設定します。";

        /// <summary>
        /// Created lazily by GetInstance; because the constructor is private, GetInstance is the
        /// only way to get an instance.
        /// </summary>
        private static ProgramThumbnailPreferViewModel _programThumbnailPreferViewModel;

        private bool m_isProgramThumbnailEnable;

        private ProgramThumbnailPreferViewModel()
        {
        }

        public static ProgramThumbnailPreferViewModel GetInstance()
        {
            if (_programThumbnailPreferViewModel == null)
            {
                _programThumbnailPreferViewModel = new ProgramThumbnailPreferViewModel();
            }
            return _programThumbnailPreferViewModel;
        }

        public override string DisplayName
        {
            get { return _displayName; }
        }

        public string Preface
        {
            get { return _preface; }
        }

        /// <summary>
        /// サムネイルを表示する
        /// </summary>
        public bool IsProgramThumbnailEnable
        {
            get { return m_isProgramThumbnailEnable; }
            set
            {
                // Assigning the current value returns early, so IsSettingChanged is set only by a
                // real change.
                if (m_isProgramThumbnailEnable == value)
                {
                    return;
                }
                m_isProgramThumbnailEnable = value;
                IsSettingChanged = true;
                OnPropertyChanged("IsProgramThumbnailEnable");
            }
        }

        protected override int ReadSettings()
        {
            // Writes the field rather than the property, so loading a value does not set
            // IsSettingChanged; the notification still refreshes the binding.
            m_isProgramThumbnailEnable = AppSetting.IsProgramThumbnailEnable;
            OnPropertyChanged("IsProgramThumbnailEnable");
            return (int)Result.SUCCESS;
        }

        protected override int WriteSettings()
        {
            AppSetting.IsProgramThumbnailEnable = m_isProgramThumbnailEnable;
            return (int)Result.SUCCESS;
        }
    }
}
