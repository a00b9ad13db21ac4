namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// ViewModel の定数
    /// </summary>
    public static class ViewModelConst
    {
        /// <summary>
        /// おまかせ予約のトレースカテゴリ
        /// </summary>
        public const string cgAutoRecord = "[VM:AutoRecord]";
    }
}
