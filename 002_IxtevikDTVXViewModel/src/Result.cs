namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 設定ページの処理結果 (ReadSettings / WriteSettings の戻り値。0 以外はエラー)
    /// </summary>
    public enum Result
    {
        /// <summary>成功</summary>
        SUCCESS = 0,
    }
}
