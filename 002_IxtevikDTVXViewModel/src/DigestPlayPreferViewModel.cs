/*
 * Holds the digest playback duration for the preferences workspace as a single DigestPlaySetting
 * value. ReadSettings loads it from AppSetting and notifies the view. The setter flags
 * IsSettingChanged only on a real change, and WriteSettings stores the current value back. The
 * preface adds a note about 4K programs when the main window reports ADTV support.
 */
using Ixtevik.DTV_X.Types;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// ダイジェスト再生設定ビューモデルクラス
    /// </summary>
    public class DigestPlayPreferViewModel : PreferWorkspaceViewModel
    {
        private static DigestPlayPreferViewModel _digestPlayPreferViewModel;

        /// <summary>表示名</summary>
        private const string _displayName = "ダイジェスト再生時間";

        /// <summary>冒頭文</summary>
        private const string _preface = "ダイジェスト再生の再生時間を設定します。";
        /// <summary>
        /// Appended to the preface only when MainWindowViewModel.IsSupportADTV is true; Preface
        /// rebuilds the text on each read.
        /// </summary>
        private const string _prefaceADTV = "\n※BS/CS 4K 番組のダイジェスト再生には対応していません。";
        /// <summary>
        /// Short (the model's default) is the starting value until the stored setting is read.
        /// </summary>
        private DigestPlaySetting m_digestSetting = DigestPlaySetting.Short;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private DigestPlayPreferViewModel()
        {
        }

        /// <summary>
        /// インスタンス取得メソッド
        /// </summary>
        /// <returns>インスタンス</returns>
        public static DigestPlayPreferViewModel GetInstance()
        {
            if (_digestPlayPreferViewModel == null)
            {
                _digestPlayPreferViewModel = new DigestPlayPreferViewModel();
            }

            return _digestPlayPreferViewModel;
        }

        public override string DisplayName
        {
            get { return _displayName; }
        }

        public string Preface
        {
            get 
            {
                string prefaceText = _preface;
                if (this.MainWindowViewModel.IsSupportADTV)
                {
                    prefaceText += _prefaceADTV;
                }
                return prefaceText;
            }
        }

        public WorkspaceViewModel Workspace
        {
            get { return DigestPlayPreferViewModel._digestPlayPreferViewModel; }
        }

        public DigestPlaySetting DigestPlaySetting
        {
            get
            {
                return this.m_digestSetting;
            }
            set
            {
                // An unchanged value returns early, so a binding refresh neither marks the page
                // changed nor raises a notification.
                if (this.m_digestSetting == value)
                {
                    return;
                }

                this.m_digestSetting = value;
                this.IsSettingChanged = true;
                this.OnPropertyChanged("DigestPlaySetting");
            }
        }

        /// <summary>
        /// 設定を書き込む
        /// </summary>
        /// <returns>0:成功, 0以外:エラー</returns>
        protected override int WriteSettings()
        {
            // The field is written whether or not it differs from the stored value.
            AppSetting.DigestPlaySetting = this.m_digestSetting;

            return (int)Result.SUCCESS;
        }

        /// <summary>
        /// 設定を読み込む
        /// </summary>
        /// <returns>0:成功, 0以外:エラー</returns>
        protected override int ReadSettings()
        {
            // Loaded directly into the field rather than through the setter, so reading does not
            // set IsSettingChanged.
            this.m_digestSetting = AppSetting.DigestPlaySetting;
            this.OnPropertyChanged("DigestPlaySetting");
            return (int)Result.SUCCESS;
        }
    }
}
