namespace Ixtevik.DTV_X.ViewModel {
    using Ixtevik.Common;
    using Ixtevik.DigitalTV;

    /// <summary>
    /// 環境設定画面を表現した VM です
    /// </summary>
    public class PreferenceViewModel : WorkspaceViewModel {
        /// <summary>
        /// Latches the first OnDispose call so later calls can tell that disposal has already run.
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="PreferenceViewModel"/> class.
        /// </summary>
        public PreferenceViewModel ()
            : base() {
        }

        /// <summary>
        /// 破棄時に呼び出す処理を記述します
        /// </summary>
        /// <param name="disposing">直接破棄かどうか</param>
        protected override void OnDispose(bool disposing) {
            // The base class is disposed first, on every call, whether or not this instance was
            // already disposed.
            base.OnDispose(disposing);

            // Cleanup placed here runs only on the first call; repeated calls skip it.
            if (!this.isDisposed) {
            }

            this.isDisposed = true;
        }

        /// <summary>
        /// 環境設定ウインドウを表示します
        /// </summary>
        public void show() {
        }

        /// <summary>
        /// 初期設定画面を表示する
        /// </summary>
        public void InitialSetting() {
        }
    }
}
