namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 書込み不可な理由とその状態 (コンテンツの書込み可否判定の結果の一件)
    /// </summary>
    public class NotWritableInfo
    {
        /// <summary>書込み不可な理由</summary>
        public NotWritableReason reason;

        /// <summary>一時的か、変わらないか</summary>
        public NotWritableStatus status;
    }
}
