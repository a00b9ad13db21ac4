namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// ﾌｧｲﾙ再生起動に必要な情報を保持する
    /// </summary>
    public class FilePlayParameter
    {
        /// <summary>
        /// 再生する番組のコンテンツID
        /// </summary>
        public uint ContentId { get; set; }

        /// <summary>
        /// 再開再生を行うフラグ
        /// (ResumePoint が保持する再開位置から再生する)
        /// </summary>
        public bool ResumePlay { get; set; }

        /// <summary>
        /// 再生ビューのタイプ
        /// </summary>
        public PlayType PlayType { get; set; }
    }
}
