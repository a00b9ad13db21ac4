/*
 * Keeps at most one programme search window and one recorded list search window open, reached
 * through a lazily created single instance. Show methods create a window only when none is stored,
 * and otherwise bring the stored one forward. Each window calls its Clear method when it closes,
 * so the next Show creates a fresh one.
 */
using System.Windows;

namespace Ixtevik.DTV_X.View.SearchConditionWindow
{
    using Ixtevik.DTV_X.View.RemoconWindow.ContentsList;
    using Ixtevik.DTV_X.View.RemoconWindow.ProgramSearch;
    using Ixtevik.DTV_X.ViewModel;

    /// <summary>
    /// 詳細検索の検索条件ウインドウ (番組検索、録画一覧検索) を一つずつ開いておく。
    /// 開いているウインドウがあればそれを前に出し、閉じた時は各ウインドウが参照のクリアを呼ぶ。
    /// </summary>
    public class SearchConditionWindowManager
    {
        /// <summary>
        /// Created on the first GetInstance call and never reset here.
        /// </summary>
        private static SearchConditionWindowManager s_instance;

        private ProgramSearchConditionWindow m_programSearchWindow;
        private RecordListSearchConditionWindow m_recordSearchWindow;

        private SearchConditionWindowManager()
        {
        }

        public static SearchConditionWindowManager GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new SearchConditionWindowManager();
            }
            return s_instance;
        }

        /// <summary>
        /// 番組検索の条件ウインドウを表示する (リモコン操作は番組検索パネルのウインドウへ送る)
        /// </summary>
        public void ShowProgramSearchWindow(SearchProgramListViewModel viewModel, ProgramSearchUserControl control, CommonSearchCondition previousSearchCondition, string registKey)
        {
            // When a window already exists, the arguments are not applied to it; it is only
            // activated.
            if (m_programSearchWindow == null)
            {
                m_programSearchWindow = new ProgramSearchConditionWindow(viewModel, control, previousSearchCondition, registKey);
                // The owner is the window that contains the given control.
                m_programSearchWindow.Owner = Window.GetWindow(control);
                m_programSearchWindow.Show();
            }
            m_programSearchWindow.Activate();
        }

        /// <summary>
        /// 録画一覧検索の条件ウインドウを表示する
        /// </summary>
        public void ShowRecSearchWindow(SearchContentsListViewModel viewModel, RemoconContentsList control, CommonSearchCondition previousSearchCondition, string registKey)
        {
            if (m_recordSearchWindow == null)
            {
                m_recordSearchWindow = new RecordListSearchConditionWindow(viewModel, control, previousSearchCondition, registKey);
                m_recordSearchWindow.Owner = Window.GetWindow(control);
                m_recordSearchWindow.Show();
            }
            m_recordSearchWindow.Activate();
        }

        /// <summary>番組検索の条件ウインドウが閉じた</summary>
        public void ClearProgramSearchWindow()
        {
            // Without this call the old reference would stay, and Show would keep reusing the
            // closed window instead of creating one.
            m_programSearchWindow = null;
        }

        /// <summary>録画一覧検索の条件ウインドウが閉じた</summary>
        public void ClearRecordSearchWindow()
        {
            m_recordSearchWindow = null;
        }

        /// <summary>
        /// 開いている条件ウインドウをすべて閉じる (パネルの遷移時)
        /// </summary>
        public void CloseAllSearchWindow()
        {
            // Close raises Closed, whose handler clears the reference.
            if (m_programSearchWindow != null)
            {
                m_programSearchWindow.Close();
            }
            if (m_recordSearchWindow != null)
            {
                m_recordSearchWindow.Close();
            }
        }
    }
}
