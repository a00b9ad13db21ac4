/*
 * Adapts an EditorProcess to IChapterEditor: every call goes straight to the wrapped process, and
 * this object also disposes it, so it owns the process for its whole lifetime.
 */
using System;
using System.Threading.Tasks;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// チャプター編集プログラムの管理
	/// </summary>
	class EditorController : IChapterEditor, IDisposable
	{
		private readonly EditorProcess m_process;

		public EditorController(EditorProcess process)
		{
			m_process = process;
		}

		/// <summary>
		/// 編集プログラムを閉じる (閉じなければ強制終了)
		/// </summary>
		public Task CloseEditor()
		{
			return m_process.Close(false);
		}

		/// <summary>
		/// 編集プログラムを起動する (引数は編集する録画のID。起動・終了の通知も、そのIDを添える)
		/// </summary>
		public int StartEditor(uint contentId)
		{
			// The content id goes in twice, once as the text argument for the process and once as
			// the numeric id; Start's int is returned unchanged.
			return m_process.Start(contentId.ToString(), contentId);
		}

		public bool IsEditorActive()
		{
			return m_process.IsRunning;
		}

		public void Dispose()
		{
			m_process.Dispose();
		}
	}
}
