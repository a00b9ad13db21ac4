namespace Ixtevik.DTV_X.ViewModel {
    using System.Windows;

    /// <summary>
    /// 機能選択を表現した VM です
    /// </summary>
    public class SelectFunctionViewModel : WorkspaceViewModel {
        /// <summary>
        /// Records that OnDispose has already run, so cleanup happens once.
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectFunctionViewModel"/> class.
        /// </summary>
        public SelectFunctionViewModel()
            : base() {
        }

        /// <summary>
        /// 破棄時に呼び出す処理を記述します
        /// </summary>
        /// <param name="disposing">直接破棄かどうか</param>
        protected override void OnDispose(bool disposing) {
            // Base disposal always runs first, even on a repeated call.
            base.OnDispose(disposing);

            // Cleanup placed here runs only on the first call.
            if (!this.isDisposed) {
            }

            this.isDisposed = true;
        }

        /// <summary>
        /// 実行ダイアログを表示します
        /// </summary>
        public void ShowSelectFunctionControl() {
        }
    }
}
