namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 画面切替要求イベント
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">画面切替要求イベント引数</param>
    public delegate void ShowViewRequestEventHandler(object sender, ShowViewRequestEventArgs e);

    /// <summary>
    /// [DTV_X] 画面切替
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">引数</param>
    public delegate void ShowWindowChangedEventHandler(object sender, ShowWindowChangedEventArgs e);
}
