namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// ダイアログの ViewModel で使用する EventArgs 型
    /// </summary>
    public class DialogEventArgs : System.EventArgs
    {
        /// <summary>
        /// DialogEventArgs クラスの新しいインスタンスを初期化します
        /// </summary>
        public DialogEventArgs()
            :
            base()
        {
        }

        /// <summary>
        /// DialogEventArgs クラスの新しいインスタンスを初期化します
        /// </summary>
        /// <param name="isOKCancel">OKボタンが押されたか否か</param>
        public DialogEventArgs(bool isOKCancel)
            :
            base()
        {
            this.IsOKCancel = isOKCancel;
        }

        /// <summary>
        /// OKの場合かつOKを持つダイアログの場合に true
        /// </summary>
        public bool IsOKCancel { get; set; }

        /// <summary>
        /// 入力された文字列
        /// </summary>
        public string InputString { get; set; }

        /// <summary>
        /// UIから伝達されるユーザー情報
        /// </summary>
        public object[] UserInfo { get; set; }
    }
}
