/*
 * A single settings page that holds one flag for also saving recordings as detachable contents.
 * ReadSettings copies the flag from AppSetting and WriteSettings copies it back. Edits through
 * IsDetachableContents change only the local field and set IsSettingChanged, so AppSetting is
 * unchanged until WriteSettings runs.
 */
namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 分離型コンテンツ (持ち出し用の録画番組) の設定ページ
    /// </summary>
    public class DetachableContentsPreferViewModel : PreferWorkspaceViewModel
    {
        private const string _displayName = "持ち出し番組";
        private const string _preface = "録画番組を持ち出し (分離型コンテンツ) 用にも保存するかを設定します。";

        private static DetachableContentsPreferViewModel _detachableContentsPreferViewModel;

        private bool m_isDetachableContents;

        /// <summary>
        /// The private constructor makes GetInstance the only way to get the page, which is created
        /// on its first call.
        /// </summary>
        private DetachableContentsPreferViewModel()
        {
        }

        public static DetachableContentsPreferViewModel GetInstance()
        {
            if (_detachableContentsPreferViewModel == null)
            {
                _detachableContentsPreferViewModel = new DetachableContentsPreferViewModel();
            }
            return _detachableContentsPreferViewModel;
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
        /// 分離型コンテンツを作る
        /// </summary>
        public bool IsDetachableContents
        {
            get { return m_isDetachableContents; }
            set
            {
                if (m_isDetachableContents == value)
                {
                    // Assigning the same value returns early, so a no-op never marks the page as
                    // changed.
                    return;
                }
                m_isDetachableContents = value;
                IsSettingChanged = true;
                OnPropertyChanged("IsDetachableContents");
            }
        }

        protected override int ReadSettings()
        {
            // Sets the field directly instead of using the setter, so loading does not set
            // IsSettingChanged; the change is then raised by hand.
            m_isDetachableContents = AppSetting.IsDetachableContents;
            OnPropertyChanged("IsDetachableContents");
            return (int)Result.SUCCESS;
        }

        protected override int WriteSettings()
        {
            AppSetting.IsDetachableContents = m_isDetachableContents;
            return (int)Result.SUCCESS;
        }
    }
}
