using System;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// ブラウザウィンドウ(HTML の画面)の ViewModel の基底クラス。
    /// 画面の HTML はプログラムのフォルダにあり、WebSocket サーバーのポート番号をクエリ port で受け取る。
    /// </summary>
    public abstract class BrowserWindowViewModelBase : ViewModelBase
    {
        /// <summary>WebSocket サーバーのポート番号</summary>
        private readonly int port_;

        /// <summary>表示する画面(HTML ファイル名と引数)</summary>
        private string page_;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="port">画面が接続する WebSocket サーバーのポート番号</param>
        protected BrowserWindowViewModelBase(int port)
        {
            port_ = port;
        }

        /// <summary>ビューにブラウザの再読み込みを要求する</summary>
        public event EventHandler ReloadRequest;

        /// <summary>ビューにウィンドウモードの切り替えを拒否したことを知らせる</summary>
        public event EventHandler DenyWindowModeChange;

        /// <summary>
        /// ブラウザに読み込む URL。設定するのは画面(HTML ファイル名と引数)で、読むとプログラムのフォルダの
        /// その画面を指し、WebSocket サーバーのポート番号を port に持つ URL になる。未設定のときは null。
        /// </summary>
        public string LoadUrl
        {
            get
            {
                if (page_ == null)
                {
                    return null;
                }
                string folder = new Uri(AppDomain.CurrentDomain.BaseDirectory).AbsoluteUri.TrimEnd('/');
                return string.Format("{0}/{1}{2}port={3}", folder, page_, page_.Contains("?") ? "&" : "?", port_);
            }
            protected set
            {
                if (page_ == value)
                {
                    return;
                }
                page_ = value;
                OnPropertyChanged("LoadUrl");
            }
        }

        /// <summary>ウィンドウのタイトル</summary>
        public string WindowTitle { get; protected set; }

        /// <summary>ウィンドウの最小幅</summary>
        public double WindowMinWidth { get; protected set; }

        /// <summary>ウィンドウの最小高さ</summary>
        public double WindowMinHeight { get; protected set; }

        /// <summary>
        /// ブラウザの再読み込みを要求する
        /// </summary>
        protected void OnReloadRequest()
        {
            ReloadRequest?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// ウィンドウモードの切り替えを拒否したことを知らせる
        /// </summary>
        protected void OnDenyWindowModeChange()
        {
            DenyWindowModeChange?.Invoke(this, EventArgs.Empty);
        }
    }
}
