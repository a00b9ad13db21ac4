/*
 * Follows a writer process and mirrors its running state into IsWriting. On each change it raises
 * PropertyChanged and sets the DB writing flag of the contents last handed to the writer.
 * StartWriter stores the content ids before starting, so the running notification flags them, and
 * restores the earlier ids if the start fails. The close methods wait for the process to close and
 * then re-read its state.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// 書込プログラムの管理
	/// </summary>
	class WriterController : IWriter, IDisposable
	{
		private readonly WriterProcess m_process;
		private bool m_isWriting;
		/// <summary>
		/// Empty at first so SetWriting does nothing before any start.
		/// </summary>
		private uint[] m_writingContentIds = new uint[0];

		public event PropertyChangedEventHandler PropertyChanged;

		public WriterController(WriterProcess process)
		{
			m_process = process;
			m_process.RunningChanged += (s, e) => UpdateIsWriting();
			m_isWriting = m_process.IsRunning;
		}

		public bool IsWriting
		{
			get { return m_isWriting; }
		}

		private void UpdateIsWriting()
		{
			bool isWriting = m_process.IsRunning;
			// Only real transitions act, so a repeated notification does not rewrite the DB or
			// raise events again.
			if (isWriting == m_isWriting)
			{
				return;
			}
			m_isWriting = isWriting;
			SetWriting(isWriting);
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs("IsWriting"));
			}
		}

		public bool IsWriterActive()
		{
			return m_process.IsRunning;
		}

		/// <summary>
		/// 書込プログラムを起動し、コンテンツIDを渡す
		/// </summary>
		public int StartWriter(uint[] contentIds)
		{
			if (contentIds == null || contentIds.Length == 0)
			{
				return PixResult.EDTV_ERR_ARGUMENT;
			}
			// 起動の通知 (UpdateIsWriting) で書込中フラグを付けるコンテンツ
			uint[] previous = m_writingContentIds;
			m_writingContentIds = contentIds;
			// The ids are passed as one space-separated argument string, for example {12, 34}
			// becomes "12 34".
			int result = m_process.Start(string.Join(" ", contentIds.Select(id => id.ToString())));
			if (!PixResult.IsSuccess(result))
			{
				m_writingContentIds = previous;
			}
			return result;
		}

		/// <summary>
		/// 書込中のコンテンツの書込中フラグを DB に書く
		/// </summary>
		private void SetWriting(bool isWriting)
		{
			foreach (uint contentId in m_writingContentIds)
			{
				ContentController.SetDBValue(contentId, DB.Record.IsWriting, isWriting);
			}
		}

		public void CloseWriter(bool force)
		{
			// Blocks the calling thread until the close task finishes.
			m_process.Close(force).Wait();
			UpdateIsWriting();
		}

		public async Task CloseWriterAsync(bool force)
		{
			await m_process.Close(force).ConfigureAwait(false);
			UpdateIsWriting();
		}

		public void Dispose()
		{
			m_process.Dispose();
		}
	}
}
