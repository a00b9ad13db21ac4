namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 書込み不可な理由を表す列挙型
    /// </summary>
    public enum NotWritableReason
    {
        /// <summary>DBに収録されていない</summary>
        NotStoredInDB,
        /// <summary>永久保護、コピー残量がなく、かつ移動済み</summary>
        NoCopyRemainAndAlreadyMoved,
        /// <summary>放送終了で配信データ状態</summary>
        ForDelivery,
        /// <summary>インストールされていない機器で録画した録画データ、またはインストールされていない機器に移動した録画データ</summary>
        RecordedByNotInstalledDevice,
        /// <summary>録画が完了していない</summary>
        RecordNotCompleted,
        /// <summary>録画サービスがTVサービスではない（データ放送/ラジオ/ゴミ）</summary>
        ServiceTypeIsNotTV,
        /// <summary>録画先のパーティションが認識できていない</summary>
        PartitionNotConnected,
        /// <summary>永久保護、かつコピー残量が0以外で、移動待ち状態</summary>
        ProtectedAndNeedMove,
        /// <summary>再生中</summary>
        Playing,
        /// <summary>録画中</summary>
        RecordStateProgress,
        /// <summary>DTCP-IPでの配信中</summary>
        UsingDTCPIP,
        /// <summary>他要因の書込み中</summary>
        Writing,
        /// <summary>運用表示用ADTVコンテンツ</summary>
        ADTVContent,
        /// <summary>ムーブされたコンテンツ</summary>
        NoCopyRemainDetachableContent
    }
}
