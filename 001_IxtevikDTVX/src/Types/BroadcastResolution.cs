namespace Ixtevik.DTV_X.Types
{
    /// <summary>放送解像度 (プレイヤーを作る受信デバイス、予約の検索範囲の区別)</summary>
    public enum BroadcastResolution
    {
        /// <summary>解像度の区別なし (すべて)</summary>
        S__,
        /// <summary>高度BS/CS (4K) の放送</summary>
        S_HIGH,
        /// <summary>高度BS/CS 以外の放送 (地デジ、BS、CS)</summary>
        S_ALL,
        /// <summary>放送によらない (ファイル再生など)</summary>
        Unknown,
    }
}
