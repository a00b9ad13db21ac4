/*
 * Wraps a DispatcherTimer so the handler runs once per Start and the timer then stops, unless the
 * handler itself calls Restart to wait one more interval.
 */
using System;
using System.Windows.Threading;

namespace Ixtevik.DTV_X.View
{
	/// <summary>
	/// 一度だけ発火するタイマー。発火したら止まる (Restart でもう一度待つ)
	/// </summary>
	public class FireOnceTimer
	{
		private readonly DispatcherTimer m_timer;

		private readonly EventHandler m_handler;

		/// <summary>発火中に Restart されたか</summary>
		private bool m_isRestarted;

		/// <param name="interval">発火までの時間</param>
		/// <param name="handler">発火したとき呼ぶ</param>
		/// <param name="dispatcher">handler を呼ぶスレッドのディスパッチャ</param>
		public FireOnceTimer(TimeSpan interval, EventHandler handler, Dispatcher dispatcher)
		{
			m_handler = handler;
			m_timer = new DispatcherTimer(DispatcherPriority.Normal, dispatcher);
			m_timer.Interval = interval;
			m_timer.Tick += Timer_Tick;
		}

		/// <summary>待っている間 (handler の中でも) true</summary>
		public bool IsEnabled
		{
			get { return m_timer.IsEnabled; }
		}

		public void Start()
		{
			m_timer.Start();
		}

		public void Stop()
		{
			m_timer.Stop();
		}

		/// <summary>はじめから待ち直す</summary>
		public void Restart()
		{
			// The flag is set before restarting so that Timer_Tick can see the handler asked for
			// another round. A flag set outside a tick has no effect, because the next tick clears
			// it before calling the handler.
			m_isRestarted = true;
			m_timer.Stop();
			m_timer.Start();
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			m_isRestarted = false;
			m_handler(this, e);
			// The timer is stopped only after the handler returns, which is why IsEnabled is still
			// true inside the handler.
			if (!m_isRestarted)
			{
				m_timer.Stop();
			}
		}
	}
}
