namespace Ixtevik.DTV_X.Types
{
    /// <summary>録画状態</summary>
    public enum AppRecordState
    {
        /// <summary>入力されたコンテンツがすべて録画処理され、それぞれ録画に成功した</summary>
        Success = 0,
        /// <summary>録画処理中</summary>
        Progress,
        /// <summary>入力されたコンテンツのうち、一つでも録画に失敗した</summary>
        Partial,
        /// <summary>入力されたコンテンツがすべて録画処理され、すべて録画に失敗した</summary>
        Fail,
        /// <summary>録画状態情報取得に失敗した</summary>
        Unknown = int.MaxValue
    }
}
