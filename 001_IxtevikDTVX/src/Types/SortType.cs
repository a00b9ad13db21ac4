namespace Ixtevik.DTV_X.Types
{
    /// <summary>番組リスト取得のソート優先順位種別</summary>
    public enum SortType
    {
        /// <summary>デジタル放送局番(昇順)</summary>
        DigitalNumberAscending = 0,
        /// <summary>デジタル放送局番(降順)</summary>
        DigitalNumberDescending,
        /// <summary>サービスIDの昇順に番組情報を取得する</summary>
        ServiceIDAscending,
        /// <summary>サービスIDの降順に番組情報を取得する</summary>
        ServiceIDDescending,
        /// <summary>リモコン番号の昇順に番組情報を取得する</summary>
        RemoteControlNumberAscending,
        /// <summary>リモコン番号の降順に番組情報を取得する</summary>
        RemoteControlNumberDescending,
        /// <summary>アプリ内リモコン番号の昇順に番組情報を取得する</summary>
        AppRemoteControlNumberAscending,
        /// <summary>アプリ内リモコン番号の降順に番組情報を取得する</summary>
        AppRemoteControlNumberDescending,
        /// <summary>Transport StreamID、サービスIDの昇順に番組情報を取得する</summary>
        TRServiceIDAscending,
        /// <summary>Transport StreamID、サービスIDの降順に番組情報を取得する</summary>
        TRServiceIDDescending
    }
}
