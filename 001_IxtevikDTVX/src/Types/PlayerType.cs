namespace Ixtevik.DTV_X.Types
{
    /// <summary>プレイヤー種別</summary>
    public enum PlayerType
    {
        /// <summary>ビューレック機能の再生機能</summary>
        ViewRec,
        /// <summary>DMS連携機能の再生機能</summary>
        DMSRec,
        /// <summary>ファイル再生機能</summary>
        FilePlay
    }
}
