namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 編集不可な理由とその状態 (コンテンツの編集可否判定の結果の一件)
    /// </summary>
    public class NotEditableInfo
    {
        /// <summary>編集不可な理由</summary>
        public NotEditableReason reason;

        /// <summary>一時的か、変わらないか</summary>
        public NotEditableStatus status;
    }
}
