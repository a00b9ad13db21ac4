namespace Ixtevik.DTV_X.Types
{
    /// <summary>スキップの種別</summary>
    public enum SkipType
    {
        /// <summary>チャプタ</summary>
        Chapter,
        /// <summary>時間</summary>
        Time
    }
}
