namespace Ixtevik.STVXCognitive.Model
{
    /// <summary>
    /// STV-X Cognitive アプリケーションの起動状態
    /// </summary>
    public enum BootState
    {
        /// <summary>未初期化</summary>
        Uninitialized,
        /// <summary>初期化中</summary>
        Initializing,
        /// <summary>初期化済み</summary>
        Initialized
    }

    /// <summary>
    /// 視聴録画一覧モデルの変更ステート
    /// </summary>
    public enum ViewModeChangedType
    {
        /// <summary>無効な値</summary>
        None,
        /// <summary>視聴開始</summary>
        Start,
        /// <summary>視聴停止</summary>
        Stop
    }

    /// <summary>
    /// 視聴録画一覧モデルの変更ステート
    /// </summary>
    public enum FilePlayChangedType
    {
        /// <summary>無効な値</summary>
        None,
        /// <summary>録画再生開始</summary>
        Start,
        /// <summary>録画再生停止</summary>
        Stop
    }

    /// <summary>
    /// 予約モデルの変更ステート
    /// </summary>
    public enum ReservationEventType
    {
        /// <summary>無効な値</summary>
        None,
        /// <summary>予約追加</summary>
        Add,
        /// <summary>予約更新</summary>
        Update,
        /// <summary>予約削除</summary>
        Delete,
    }
}
