/*
 * Settings page model for the realtime scene analysis switch, a single instance created by
 * GetInstance. RealtimeExtractEnabled holds the edited value; ReadSettings copies it in from
 * AppSetting and WriteSettings copies it back.
 */
namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// リアルタイム解析 (視聴・録画中のシーン解析) の設定ページ
    /// </summary>
    public class RealtimeExtractPreferViewModel : PreferWorkspaceViewModel
    {
        private const string _displayName = "リアルタイム解析";

        /// <summary>
        /// Null until the first GetInstance call.
        /// </summary>
        private static RealtimeExtractPreferViewModel _realtimeExtractPreferViewModel;

        private bool m_realtimeExtractEnabled;

        private RealtimeExtractPreferViewModel()
        {
        }

        public static RealtimeExtractPreferViewModel GetInstance()
        {
            if (_realtimeExtractPreferViewModel == null)
            {
                _realtimeExtractPreferViewModel = new RealtimeExtractPreferViewModel();
            }
            return _realtimeExtractPreferViewModel;
        }

        public override string DisplayName
        {
            get { return _displayName; }
        }

        /// <summary>
        /// リアルタイム解析を行う
        /// </summary>
        public bool RealtimeExtractEnabled
        {
            get { return m_realtimeExtractEnabled; }
            set
            {
                if (m_realtimeExtractEnabled == value)
                {
                    return;
                }
                // Reached only when the value differs, so IsSettingChanged marks a real edit.
                m_realtimeExtractEnabled = value;
                IsSettingChanged = true;
                OnPropertyChanged("RealtimeExtractEnabled");
            }
        }

        protected override int ReadSettings()
        {
            // Set on the field rather than the property, so reading settings is not counted as an
            // edit.
            m_realtimeExtractEnabled = AppSetting.RealtimeExtractEnabled;
            OnPropertyChanged("RealtimeExtractEnabled");
            return (int)Result.SUCCESS;
        }

        protected override int WriteSettings()
        {
            AppSetting.RealtimeExtractEnabled = m_realtimeExtractEnabled;
            return (int)Result.SUCCESS;
        }
    }
}
