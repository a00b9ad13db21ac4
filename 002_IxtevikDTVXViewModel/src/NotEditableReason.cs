namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 編集不可な理由を表す列挙型
    /// </summary>
    public enum NotEditableReason
    {
        /// <summary>書込み中</summary>
        Writing,
        /// <summary>再生中</summary>
        Playing,
        /// <summary>メタデータなし</summary>
        NotFoundContentMetaData,
        /// <summary>DTCP-IP MOVEでフィンガープリント不一致</summary>
        UsingDTCPIPMOVE,
        /// <summary>録画中</summary>
        RecordStateProgress,
        /// <summary>録画失敗</summary>
        RecordStateFail,
        /// <summary>運用表示用ADTVコンテンツ</summary>
        ADTVContent,
        /// <summary>TunerlessMode, Detachable_Content モード以外</summary>
        TunerlessModeNotDetachable,
        /// <summary>ファイル未存在</summary>
        NotFoundContentFile,
    }
}
