namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 編集不可な状態を表す列挙型
    /// <para>一時的な |編集不可| とパーマネントな |編集不可| としていますが、状況に合わせて列挙名は適時変更していただいて結構です。</para>
    /// <para>今回はあくまで編集可能不可を判定する時に、一情報として使用できればいいものです。</para>
    /// </summary>
    public enum NotEditableStatus
    {
        /// <summary>一時的な編集不可</summary>
        Temporary,
        /// <summary>変更される可能性がない編集不可</summary>
        Permanent,
    }
}
