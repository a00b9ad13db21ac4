/*
 * Supplies the text for a settings page that reruns the initial setup, through one shared
 * instance. GetInstance creates the object on its first call and returns that same object
 * afterwards. The page name and preface are fixed strings, and Workspace hands back the shared
 * instance.
 */
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.Tracer;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Config;


namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// かんたん設定サブワークスペースのViewModelクラス
    /// </summary>
    public class EasyPreferViewModel : PreferWorkspaceViewModel
    {
        private const string _displayName = "かんたん設定";
        private const string _preface = "初回設定の内容をやり直します。\n受信地域の設定、チャンネルスキャン、録画番組の保存先設定などを順番に行います。";

        private static EasyPreferViewModel _easyPreferViewModel;

        private EasyPreferViewModel()
            : base()
        {
        }

        /// <summary>
        /// インスタンスの取得
        /// </summary>
        /// <returns></returns>
        public static EasyPreferViewModel GetInstance()
        {
            // The object is created lazily on the first call, and every later call returns it, so
            // any state set on it carries over between uses.
            if (_easyPreferViewModel == null)
            {
                _easyPreferViewModel = new EasyPreferViewModel();
            }
            return _easyPreferViewModel;
        }

        /// <summary>
        /// サブワークスペース名
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return _displayName;
            }
        }

        /// <summary>
        /// 概要
        /// </summary>
        public string Preface
        {
            get
            {
                return _preface;
            }
        }

        /// <summary>
        /// ワークスペース
        /// </summary>
        public WorkspaceViewModel Workspace
        {
            get
            {
                // This is the same object as this, because the private constructor runs only
                // inside GetInstance.
                return _easyPreferViewModel;
            }
        }
    }
}
