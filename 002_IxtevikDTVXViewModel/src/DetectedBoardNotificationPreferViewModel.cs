/*
 * Preferences page shown when a new capture board is detected; it supplies only its title and
 * preface text and has no settings to read or write.
 */
namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// ビューモデルクラス
    /// </summary>
    public class DetectedBoardNotificationPreferViewModel : PreferWorkspaceViewModel
    {
        /// <summary>
        /// Created by the first GetInstance call; every later call and Workspace return this same
        /// instance.
        /// </summary>
        private static DetectedBoardNotificationPreferViewModel _detectedBoardNotificationPreferViewModel;

        /// <summary>表示名</summary>
        private const string _displayName = "新しいキャプチャーボードを認識しました。";

        /// <summary>冒頭文</summary>
        private const string _preface = "複数のキャプチャーボードを同時利用するために、チャンネルスキャンとB-CASカードの設定を行います。";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private DetectedBoardNotificationPreferViewModel()
        {
        }

        /// <summary>
        /// インスタンス取得メソッド
        /// </summary>
        /// <returns>インスタンス</returns>
        public static DetectedBoardNotificationPreferViewModel GetInstance()
        {
            // Lazy creation: the private constructor is reached only through this check, so
            // Workspace never sees a second instance.
            if (_detectedBoardNotificationPreferViewModel == null)
            {
                _detectedBoardNotificationPreferViewModel = new DetectedBoardNotificationPreferViewModel();
            }

            return _detectedBoardNotificationPreferViewModel;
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
            get { return DetectedBoardNotificationPreferViewModel._detectedBoardNotificationPreferViewModel; }
        }
    }
}
