namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 番組一覧の検索メニューの行 (値は SearchConditionListHelper.Division の分類)
    /// </summary>
    public enum MenuType : byte
    {
        /// <summary>区切り線</summary>
        ID_GROUP = 0,
        /// <summary>検索条件クリア (すべて)</summary>
        ID_CLEAR = 1,
        /// <summary>詳細検索</summary>
        ID_BROADCASTINGSTATION = 11,
        /// <summary>ユーザ登録の検索条件</summary>
        ID_REGISTER = 12,
        /// <summary>詳細検索/おまかせ予約</summary>
        ID_BROADCASTING = 16,
    }
}
