namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 書込み不可な状態を表す列挙型
    /// <para>一時的な |書込み不可| とパーマネントな |書込み不可| としていますが、状況に合わせて列挙名は適時変更していただいて結構です。</para>
    /// <para>今回はあくまで書込み可能不可を判定する時に、一情報として使用できればいいものです。</para>
    /// </summary>
    public enum NotWritableStatus
    {
        /// <summary>一時的な書込み不可</summary>
        Temporary,
        /// <summary>変更される可能性がない書込み不可</summary>
        Permanent,
    }
}
