namespace Ixtevik.DTV_X.Types
{
    /// <summary>
    /// 立体視の見せ方
    /// </summary>
    public enum AppSolidMode
    {
        /// <summary>
        /// SideBySide（横に並んだ表示）
        /// </summary>
        SideBySide = 0,

        /// <summary>
        /// TopAndBottom（下に並んだ表示)
        /// </summary>
        TopAndBottom = 1,

        /// <summary>
        /// 自動（SolidPolicyDataにより変更)
        /// </summary>
        Auto = 2,

        /// <summary>
        /// 2D (立体視の映像をそのまま平面で表示)
        /// </summary>
        FlatMode = 3,

        /// <summary>
        /// 2D (立体視の映像の片側だけを表示)
        /// </summary>
        HalfMode = 4
    };

    /// <summary>
    /// 画像をキャプチャする際に、
    /// どの状態(メニュー／放送波／録画番組一覧)か
    /// </summary>
    public enum StopPreviewMode
    {
        /// <summary>
        /// メニューが開いている状態
        /// </summary>
        Menu = 0,

        /// <summary>
        /// 放送波プレビューが再生中の状態
        /// </summary>
        Preview = 1,

        /// <summary>
        /// 録画番組一覧が開いている状態
        /// </summary>
        RecordedList = 2,
    }
}
