namespace Ixtevik.DTV_X.Types
{
    /// <summary>ウィンドウ種別</summary>
    public enum WindowType
    {
        /// <summary>DTVメインウィンドウ</summary>
        MainWindow = 0,
        /// <summary>DTVサブウィンドウ</summary>
        SubWindow,
        /// <summary>DTV設定画面</summary>
        SettingWindow,
        /// <summary>Writerアプリケーション</summary>
        WritingWindow,
    }
}
