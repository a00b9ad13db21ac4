namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 現在強制表示すべき画面種別
    /// </summary>
    public enum PreferWorkspace
    {
        /// <summary>
        /// 優先表示なし
        /// </summary>
        None,
        /// <summary>
        /// スキャン実行中
        /// </summary>
        Scan,
        /// <summary>
        /// CAS契約情報
        /// </summary>
        CasContractInfo,
    }
}
