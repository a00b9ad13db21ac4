/*
 * Browser ViewModel for the viewer window: the port goes to the base class, and the page URL comes
 * from resources.
 */
namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 視聴ウィンドウに重ねる共通ブラウザ(ViewerBrowserWindow)の ViewModel。
    /// </summary>
    public class ViewerBrowserWindowViewModel : BrowserWindowViewModelBase
    {
        public ViewerBrowserWindowViewModel(int port) : base(port)
        {
            LoadUrl = Properties.Resources.ViewerBrowserUrl;
        }
    }
}
