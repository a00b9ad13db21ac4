namespace Ixtevik.DTV_X.Types
{
    /// <summary>録画モード</summary>
    public enum RecordMode
    {
        /// <summary>DR</summary>
        DR,
        /// <summary>AVC-H</summary>
        AVC_H,
        /// <summary>AVC-M</summary>
        AVC_M,
        /// <summary>AVC-L</summary>
        AVC_L,
        /// <summary>AVC-LL</summary>
        AVC_LL,
        /// <summary>DRフォールバック録画</summary>
        DR_FALLBACK,
        /// <summary>録画モードの数 (録画モードではない: 変換できない画質を表す)</summary>
        RECMODE_NUM,
    }
}
