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
			if (isWriting == m_isWriting)
			{
				return;
			}
			m_isWriting = isWriting;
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
			return m_process.Start(string.Join(" ", contentIds.Select(id => id.ToString())));
		}

		public void CloseWriter(bool force)
		{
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
