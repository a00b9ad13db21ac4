using System;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 表示ウィンドウ切り替えイベント用イベント引数。
    /// </summary>
    public class ShowWindowChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 表示ウィンドウ切り替えタイプ。
        /// </summary>
        public enum ShowWindowMode
        {
            /// <summary>
            /// タスクトレイ。
            /// </summary>
            TaskTray, 

            /// <summary>
            /// 視聴ウィンドウ。
            /// </summary>
            Viewer, 

            /// <summary>
            /// 録画番組一覧ウィンドウ (録画番組一覧ウィンドウで、録画番組一覧を選択すると録画番組一覧を持っているアプリに切り替わる)。
            /// </summary>
            ContentsList, 

            /// <summary>
            /// 追加録画設定中の番組一覧ウィンドウ (追加録画設定中の番組一覧ウィンドウで、追加録画設定中の番組一覧を選択すると追加録画設定中の番組一覧を持っているアプリに切り替わる)。
            /// </summary>
            ReserveList, 

            /// <summary>
            /// テレビ番組一覧ウィンドウ (テレビ番組一覧ウィンドウで、テレビ番組一覧を選択するとテレビ番組一覧を持っているアプリに切り替わる)。
            /// </summary>
            ProgramList,

            /// <summary>
            /// 視聴ウィンドウをデフォルトの位置表示 (アプリケーション切り替えのみで、ウィンドウ処理はしない)
            /// </summary>
            FirstPrefer,

            /// <summary>
            /// Normal/Mini プレビューの切り替え
            /// </summary>
            SwitchPreviewMode,

            /// <summary>
            /// アプリケーションの終了
            /// </summary>
            FinishApp,

            /// <summary>
            /// 優先ウィンドウ。
            /// ウィンドウ処理は行わない
            /// </summary>
            Prefer,
        };

        /// <summary>
        /// メインウィンドウ切り替えイベント引数のコンストラクタ。
        /// </summary>
        public ShowWindowChangedEventArgs()
        {
        }

        /// <summary>
        /// 切り替え後の表示ウィンドウ種別。
        /// </summary>
        public ShowWindowMode WindowMode { get; set; }

        /// <summary>
        /// フルスクリーンで表示するかどうか。
        /// </summary>
        public bool IsFullscreen { get; set; }

        /// <summary>
        /// プレビュー再生するための情報
        /// (WindowMode が Viewer 時に 引き使用する)
        /// </summary>
        private PreviewParameter m_previewParameter;
        /// <summary>
        /// Set only when WindowMode is Viewer for live preview; stays null unless assigned.
        /// </summary>
        public PreviewParameter PreviewParameter
        {
            get { return m_previewParameter; }
            set { this.m_previewParameter = value; }
        }

        /// <summary>
        /// 録画再生するための情報
        /// (WindowMode が Viewer 時に 引き使用する)
        /// </summary>
        private FilePlayParameter m_filePlayParameter;
        /// <summary>
        /// Set only when WindowMode is Viewer for recorded playback; stays null unless assigned.
        /// </summary>
        public FilePlayParameter FilePlayParameter
        {
            get { return m_filePlayParameter; }
            set { this.m_filePlayParameter = value; }
        }

        /// <summary>
        /// Extra launch options that travel with the window switch request.
        /// </summary>
        public bool LaunchRecordManageTool { get; set; }
        public PreferWorkspace StartupPreferWorkspace { get; set; }
    }
}
