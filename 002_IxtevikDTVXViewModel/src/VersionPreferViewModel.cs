/*
 * Backs the version-information page with one lazily created shared instance that exposes the
 * driver and application version strings for binding. It keeps no state of its own. Each property
 * read calls ConfigManager again, so every read shows the value ConfigManager returns at that
 * moment.
 */
using Ixtevik.DTV_X.Model;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// バージョン情報のページ (ロゴとライセンス表記はページ自身が表示する)
    /// </summary>
    public class VersionPreferViewModel : PreferWorkspaceViewModel
    {
        private const string _displayName = "バージョン情報";

        private static VersionPreferViewModel _versionPreferViewModel;

        private VersionPreferViewModel()
        {
        }

        public static VersionPreferViewModel GetInstance()
        {
            if (_versionPreferViewModel == null)
            {
                _versionPreferViewModel = new VersionPreferViewModel();
            }
            return _versionPreferViewModel;
        }

        public override string DisplayName
        {
            get { return _displayName; }
        }

        /// <summary>ドライバのバージョン (読めなければ空)</summary>
        public string DriverVersion
        {
            get { return ConfigManager.GetDriverVersion(); }
        }

        /// <summary>アプリケーションのバージョン</summary>
        public string AppVersion
        {
            get { return ConfigManager.GetAppVersion(); }
        }
    }
}
