/*
 * A single shared settings page for recording quality. ReadSettings loads the field from the app
 * setting, the RecordMode property edits it and flags IsSettingChanged, and WriteSettings copies
 * it back.
 */
using Ixtevik.DTV_X.Types;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 録画画質の設定ページ
    /// </summary>
    public class CapturePreferViewModel : PreferWorkspaceViewModel
    {
        private const string _displayName = "録画画質";
        private const string _preface = "番組を録画するときの画質を設定します。";

        private static CapturePreferViewModel _capturePreferViewModel;

        private RecordMode m_recordMode;

        private CapturePreferViewModel()
        {
        }

        public static CapturePreferViewModel GetInstance()
        {
            // Creates the instance on the first call and returns the same one after that.
            if (_capturePreferViewModel == null)
            {
                _capturePreferViewModel = new CapturePreferViewModel();
            }
            return _capturePreferViewModel;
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
        /// 録画画質
        /// </summary>
        public RecordMode RecordMode
        {
            get { return m_recordMode; }
            set
            {
                // Setting the same value neither marks the page changed nor raises a notification.
                if (m_recordMode == value)
                {
                    return;
                }
                m_recordMode = value;
                IsSettingChanged = true;
                OnPropertyChanged("RecordMode");
            }
        }

        protected override int ReadSettings()
        {
            // Assigning the field directly means loading does not set IsSettingChanged, so the
            // notification is raised by hand.
            m_recordMode = AppSetting.RecordMode;
            OnPropertyChanged("RecordMode");
            return (int)Result.SUCCESS;
        }

        protected override int WriteSettings()
        {
            AppSetting.RecordMode = m_recordMode;
            return (int)Result.SUCCESS;
        }
    }
}
