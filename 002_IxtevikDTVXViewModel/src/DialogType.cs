namespace Ixtevik.DTV_X.ViewModel {
    /// <summary>
    /// Ordinal values follow declaration order, so inserting a member shifts every later value.
    /// </summary>
    public enum DialogType {
        Yes,                // はい：ダイアログを消してイベント通知します
        Yes_Modal,          // はい(モーダル)
        YesNo,              // はい/いいえ：イベント通知します。
        YesNo_Modal,        // はい/いいえ(モーダル)
        None,               // なし：ダイアログを表示
        None_TimeOut,
        None_Invoke,        // なし。Invokeします。
        None_TextCenter,    // なし。文字列がセンタリングされる。
        None_TextCenter_Invoke, // なし。Invokeします。文字列がセンタリングされる。
        Close,              // ダイアログを閉じる
        Close_Modal,        // ダイアログを閉じる(モーダル)
        Window,        // サイズ変更枠を閉じる
        YesNo_Text,         // はい/いいえの代わりに、任意の文字列を表示する
        YesNo_Pass,         // パスワード入力ダイアログ(専用)

        /// <summary>
        /// Cancel_Progress and the later members come after the original set, and their positions
        /// change if members are inserted above.
        /// </summary>
        Cancel_Progress,    // 処理中ダイアログ

        Parental,           // ペアレンタルロック解除待ちダイアログ
        CustomLabel,        // カスタムラベル付きのダイアログ
    }
}
