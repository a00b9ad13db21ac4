/*
 * Sets up the programme-guide window's view model on the given port, with a title built from the
 * application name and a URL from resources.
 */
using Ixtevik.DTV_X.Config;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 番組表のウィンドウ (WindowType.Program) の ViewModel。
    /// </summary>
    public class EpgWindowViewModel : BrowserWindowViewModelBase
    {
        public EpgWindowViewModel(int port) : base(port)
        {
            WindowTitle = string.Format(Properties.Resources.EpgWindowTitle, AppConfig.AppName);
            LoadUrl = Properties.Resources.EpgUrl;
        }
    }
}
