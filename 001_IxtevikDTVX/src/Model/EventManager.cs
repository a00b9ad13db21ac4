/*
 * Turns SDK events, editor SDK events and events the model raises itself into AppEventArgs, and
 * delivers them through NotifyAppEvent from one background thread. Producers only enqueue under a
 * lock on m_queue and pulse it. DispatchLoop waits on that monitor, takes one item at a time and
 * calls the handler outside the lock. The same lock guards the away-mode timer and the disposed
 * flag. Initialize must run before anything is delivered, because it starts the thread; events
 * enqueued earlier wait in the queue until then. Dispose drains the queue, stops the thread and
 * frees the singleton slot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// SDK と編集 SDK のイベントを AppEvent に変換し、NotifyAppEvent で通知する (シングルトン)
	/// </summary>
	/// <remarks>
	/// Events are queued and raised in order on one dispatch thread, so a handler never runs inside
	/// the SDK call that caused the event (SdkRoot.Initialize runs under LayerManager.s_syncSdk).
	/// </remarks>
	public class EventManager : IDisposable
	{
		/// <summary>
		/// 予約開始の何分前からアウェイモードを要求するか
		/// </summary>
		private static readonly TimeSpan AWAY_MODE_MARGIN = new TimeSpan(0, 10, 0);
		/// <summary>
		/// 仮想メモリの空きがこれを下回るとメモリ不足とする (MB)
		/// </summary>
		private const ulong LOW_VIRTUAL_MEMORY_MB = 200;

		/// <summary>
		/// Singleton slot, filled lazily by GetInstance and cleared by Dispose only if it still
		/// points at the instance being disposed.
		/// </summary>
		private static EventManager s_instance = null;
		private static readonly object s_syncInstance = new object();

		/// <summary>
		/// Pending (sender, args) pairs in arrival order; this queue object is also the monitor for
		/// every lock, Wait and Pulse in the class.
		/// </summary>
		private readonly Queue<KeyValuePair<object, AppEventArgs>> m_queue = new Queue<KeyValuePair<object, AppEventArgs>>();
		private Thread m_dispatchThread;
		private bool m_isDisposed = false;
		/// <summary>
		/// True until Initialize sets it; only a master schedules away-mode requests in
		/// SetTimerForAwayMode.
		/// </summary>
		private bool m_isMaster = true;
		private Timer m_awayModeTimer;

		/// <summary>
		/// アプリケーションイベント通知
		/// </summary>
		public event EventHandler<AppEventArgs> NotifyAppEvent;

		private EventManager()
		{
		}

		public static EventManager GetInstance()
		{
			lock (s_syncInstance)
			{
				if (s_instance == null)
				{
					s_instance = new EventManager();
				}
				return s_instance;
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="isMaster">マスタープロセスなら true</param>
		public void Initialize(bool isMaster)
		{
			// Safe to call more than once: m_isMaster is overwritten on every call, but the
			// dispatch thread is created and started only on the first.
			lock (m_queue)
			{
				m_isMaster = isMaster;
				if (m_dispatchThread == null)
				{
					m_dispatchThread = new Thread(DispatchLoop);
					// A background thread, so it does not keep the process alive when Dispose is
					// never called.
					m_dispatchThread.IsBackground = true;
					m_dispatchThread.Name = "AppEventDispatch";
					m_dispatchThread.Start();
				}
			}
		}

		/// <summary>
		/// SDK イベントハンドラ (SdkRoot.Initialize に渡す)
		/// </summary>
		public void EventHandler(object sender, DtvEventArgs e)
		{
			AppEvent appEvent;
			// A null argument or an SDK event whose name TryConvert cannot map is logged and
			// dropped rather than queued.
			if (e == null || !TryConvert(e.DtvEvent.ToString(), out appEvent))
			{
				AppTrace.Debug("EventHandler: 変換できない SDK イベント " + (e == null ? "null" : e.DtvEvent.ToString()), "[M:event]");
				return;
			}
			EventHandler(sender, new AppEventArgs(appEvent, e.Args));
		}

		/// <summary>
		/// 編集 SDK イベントハンドラ (EditorRoot.Initialize に渡す)
		/// </summary>
		public void EventHandler(object sender, EditorEventArgs e)
		{
			AppEvent appEvent;
			if (e == null || !TryConvert(e.EditorEvent.ToString(), out appEvent))
			{
				AppTrace.Debug("EventHandler: 変換できない編集イベント " + (e == null ? "null" : e.EditorEvent.ToString()), "[M:event]");
				return;
			}
			EventHandler(sender, new AppEventArgs(appEvent, e.Args));
		}

		/// <summary>
		/// アプリケーションイベントを通知キューに積む
		/// </summary>
		public void EventHandler(object sender, AppEventArgs e)
		{
			// After Dispose the event is silently discarded. Pulse wakes the dispatch thread if it
			// is waiting on an empty queue.
			lock (m_queue)
			{
				if (m_isDisposed)
				{
					return;
				}
				m_queue.Enqueue(new KeyValuePair<object, AppEventArgs>(sender, e));
				Monitor.Pulse(m_queue);
			}
		}

		/// <summary>
		/// SDK イベント名 (DEVICE_DETECTION_COMPLETE) を AppEvent (DeviceDetectionComplete) に変換する
		/// </summary>
		internal static bool TryConvert(string sdkEventName, out AppEvent appEvent)
		{
			// These two names do not follow the word-by-word rule (ADDED would give Added, not
			// Add), so they are mapped directly.
			switch (sdkEventName)
			{
				case "RESERVATION_ADDED": appEvent = AppEvent.ReservationAdd; return true;
				case "RESERVATION_UPDATED": appEvent = AppEvent.ReservationUpdate; return true;
			}
			StringBuilder name = new StringBuilder();
			// Each underscore-separated word becomes one capital letter followed by lowercase, so
			// DEVICE_DETECTION_COMPLETE becomes Device + Detection + Complete; empty pieces from
			// doubled or edge underscores are dropped.
			foreach (string word in sdkEventName.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries))
			{
				name.Append(char.ToUpperInvariant(word[0]));
				name.Append(word.Substring(1).ToLowerInvariant());
			}
			// TryParse also accepts numeric text, so IsDefined is needed to reject a number that
			// is not a declared AppEvent member.
			return Enum.TryParse<AppEvent>(name.ToString(), true, out appEvent)
				&& Enum.IsDefined(typeof(AppEvent), appEvent);
		}

		private void DispatchLoop()
		{
			while (true)
			{
				KeyValuePair<object, AppEventArgs> item;
				lock (m_queue)
				{
					// Waits while the queue is empty. After Dispose the loop keeps dequeuing until
					// the queue is empty and only then returns, so events already queued are still
					// delivered.
					while (m_queue.Count == 0 && !m_isDisposed)
					{
						Monitor.Wait(m_queue);
					}
					if (m_queue.Count == 0)
					{
						return;
					}
					item = m_queue.Dequeue();
				}

				// Read once per event; when there is no subscriber the event is dropped, not kept
				// for later.
				EventHandler<AppEventArgs> handler = this.NotifyAppEvent;
				if (handler == null)
				{
					continue;
				}
				// A handler that throws is logged and the loop goes on, so later events are still
				// delivered.
				try
				{
					handler(item.Key, item.Value);
				}
				catch (Exception ex)
				{
					AppTrace.Error("NotifyAppEvent " + item.Value.AppEvent + ": " + ex, "[M:event]");
				}
			}
		}

		/// <summary>
		/// まだ通知していないイベントを破棄する (Inactivate 時)
		/// </summary>
		public void ClearCacheData()
		{
			// Only events still waiting are dropped; one already taken by the dispatch thread is
			// still delivered. The away-mode timer is stopped as well.
			lock (m_queue)
			{
				m_queue.Clear();
			}
			StopAwayModeTimer();
		}

		/// <summary>
		/// 直近の予約に合わせてアウェイモード要求のタイマーを設定する (マスタープロセスだけが要求する)
		/// </summary>
		public void SetTimerForAwayMode()
		{
			if (!m_isMaster)
			{
				return;
			}
			IReserve reserve = LayerManager.GetInstance().IReserve;
			ReservationInfoEx nearest = (reserve == null) ? null : reserve.GetNearestReservation();
			// Any earlier timer is cancelled before the new decision, so at most one timed
			// away-mode request is pending.
			StopAwayModeTimer();
			// With no reservation, or no reserve controller, a cancel request is queued instead.
			if (nearest == null)
			{
				EventHandler(this, new AppEventArgs(AppEvent.RequestCancelAwayMode, null));
				return;
			}

			// Example: a reservation at 21:00, now 20:30, and the 10-minute margin give a
			// 20-minute wait; at 20:55 the wait is negative and the request is queued at once.
			TimeSpan wait = nearest.StartTime - AWAY_MODE_MARGIN - DateTime.Now;
			if (wait <= TimeSpan.Zero)
			{
				EventHandler(this, new AppEventArgs(AppEvent.RequestSetAwayMode, null));
				return;
			}
			lock (m_queue)
			{
				// A period of -1 ms (Timeout.Infinite) makes the timer fire once. The callback
				// only enqueues, so the request reaches subscribers through the dispatch thread
				// like any other event.
				m_awayModeTimer = new Timer(_ => EventHandler(this, new AppEventArgs(AppEvent.RequestSetAwayMode, null)),
					null, wait, new TimeSpan(0, 0, 0, 0, -1));
			}
		}

		private void StopAwayModeTimer()
		{
			lock (m_queue)
			{
				if (m_awayModeTimer != null)
				{
					m_awayModeTimer.Dispose();
					m_awayModeTimer = null;
				}
			}
		}

		/// <summary>
		/// 仮想メモリに余裕があるかどうか
		/// </summary>
		/// <returns>false : 空きが少ない</returns>
		public bool CheckVirtualMemory()
		{
			WinApi.MEMORYSTATUSEX status = new WinApi.MEMORYSTATUSEX();
			// GlobalMemoryStatusEx needs dwLength set to the structure size before the call.
			status.dwLength = (uint)Marshal.SizeOf(typeof(WinApi.MEMORYSTATUSEX));
			try
			{
				if (!WinApi.GlobalMemoryStatusEx(ref status))
				{
					// A failed call is treated the same as the exception below: memory is reported
					// as sufficient.
					return true;
				}
			}
			catch (Exception ex)
			{
				// Without the Windows call the free virtual memory is unknown and is not reported
				// as low.
				AppTrace.Info("CheckVirtualMemory: " + ex.Message, "[M:event]");
				return true;
			}
			// Integer division truncates: 209,715,199 bytes gives 199 MB, which is below 200, so
			// the method returns false.
			ulong availMb = status.ullAvailVirtual / (1024 * 1024);
			AppTrace.Debug("CheckVirtualMemory: 空き仮想メモリ = " + availMb + "MB", "[M:event]");
			return availMb >= LOW_VIRTUAL_MEMORY_MB;
		}

		public void SendRequestAppShutdownforLowMemoryEvent()
		{
			EventHandler(this, new AppEventArgs(AppEvent.RequestAppShutdownforLowMemory, null));
		}

		public void OnFavoriteChannelUpdated()
		{
			EventHandler(this, new AppEventArgs(AppEvent.FavoriteChannelUpdated, null));
		}

		/// <summary>
		/// 積まれたイベントを通知し終えてから通知スレッドを止める。次の GetInstance は新しいインスタンスを返す。
		/// </summary>
		public void Dispose()
		{
			// The timer is stopped first, so it produces no further away-mode request.
			StopAwayModeTimer();
			Thread thread;
			lock (m_queue)
			{
				m_isDisposed = true;
				// The flag and PulseAll, set under the lock, wake the dispatch thread; it then
				// delivers the remaining queue and returns.
				Monitor.PulseAll(m_queue);
				thread = m_dispatchThread;
			}
			// The join is skipped when Dispose runs on the dispatch thread itself (from a
			// handler), where the thread would wait on itself; otherwise it waits at most 5
			// seconds.
			if (thread != null && thread != Thread.CurrentThread)
			{
				thread.Join(5000);
			}
			lock (s_syncInstance)
			{
				// The slot is cleared only if it still holds this instance, so an instance created
				// after it is kept.
				if (s_instance == this)
				{
					s_instance = null;
				}
			}
		}
	}
}
