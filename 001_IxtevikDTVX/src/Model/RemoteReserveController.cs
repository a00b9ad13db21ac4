/*
 * Sends remote reservation commands to an optional command-control object and keeps an in-memory
 * table of dummy sync reservations. Every command goes through Call, which returns a not-supported
 * code when no control was supplied or after Dispose has cleared it. Dummy reservations live only
 * in a sorted dictionary keyed by ID, and their IDs start at DUMMY_RESERVATION_ID_MIN. Every
 * method that touches that dictionary locks it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Types;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// リモート予約 (iEPG サーバーとの同期、ICommandControl を使う) と、
	/// 同期のために PC を起こしておくダミー予約
	/// </summary>
	class RemoteReserveController : IRemoteReserve, IDisposable
	{
		/// <summary>
		/// ダミー同期予約の ID の範囲 (SDK の予約 ID と重ならない)
		/// </summary>
		public const uint DUMMY_RESERVATION_ID_MIN = 0xFFFF0000;

		private ICommandControl m_commandControl;
		/// <summary>
		/// Because the dictionary is sorted by key, Keys.First and Keys.Last give the smallest and
		/// largest dummy ID.
		/// </summary>
		private readonly SortedDictionary<uint, ReservationInfoEx> m_dummyReservations = new SortedDictionary<uint, ReservationInfoEx>();

		public RemoteReserveController(ICommandControl commandControl)
		{
			m_commandControl = commandControl;
		}

		public void Dispose()
		{
			m_commandControl = null;
		}

		private int Call(string name, Action<ICommandControl> action)
		{
			// Reading the field into a local means the null check and the call use the same
			// reference, even if Dispose clears the field in between.
			ICommandControl control = m_commandControl;
			// Without iEPG the controller is created with no command control.
			return (control == null) ? AppConst.kProcNotSupported : SdkInvoker.Invoke(name, () => action(control));
		}

		public int StartSync(bool isForce)
		{
			return Call("StartSync", c => c.StartSync(isForce));
		}

		/// <summary>
		/// 設定をサーバーと同期する
		/// </summary>
		public int StartSettingSync()
		{
			return Call("StartSettingSync", c => c.StartSettingSync());
		}

		public int GetNextSyncTime(out DateTime nextSyncTime)
		{
			DateTime next = DateTime.MinValue;
			// The lambda assigns the captured local. If Call returns early because there is no
			// control, next stays DateTime.MinValue.
			int result = Call("GetNextSyncTime", c => next = c.GetNextSyncTime());
			nextSyncTime = next;
			return result;
		}

		/// <summary>
		/// 次から syncTimeNum 回分の同期時刻 (同期時刻の設定が無ければ同期間隔ごと)
		/// </summary>
		public int GetNearSyncTimeList(int syncTimeNum, out List<DateTime> nearSyncTimeList)
		{
			// The list is created before any early return, so a caller gets an empty list rather
			// than null when the next sync time cannot be read.
			nearSyncTimeList = new List<DateTime>();
			DateTime next;
			int result = GetNextSyncTime(out next);
			if (!PixResult.IsSuccess(result))
			{
				return result;
			}
			ICommandParameter parameter = null;
			IAppSetting setting = LayerManager.GetInstance().IAppSetting;
			if (setting != null)
			{
				setting.GetICommandParameter(out parameter);
			}
			if (parameter != null && parameter.TimeSetTimeList.Count > 0)
			{
				// Walks day by day from the date of the next sync. Each day it adds every
				// configured time of day at or after next, in ascending order, until syncTimeNum
				// entries exist. Example: times 06:00 and 18:00, next at 10:00 on day D,
				// syncTimeNum 3: day D adds 18:00, then day D+1 adds 06:00 and 18:00.
				for (DateTime day = next.Date; nearSyncTimeList.Count < syncTimeNum; day = day.AddDays(1))
				{
					nearSyncTimeList.AddRange(parameter.TimeSetTimeList.OrderBy(t => t).Select(t => day + t)
						.Where(t => t >= next).Take(syncTimeNum - nearSyncTimeList.Count));
				}
			}
			else
			{
				// Without a positive interval setting, one day is used. Example: next at 03:00
				// with a 6 h interval and syncTimeNum 3 gives 03:00, 09:00 and 15:00.
				TimeSpan interval = (parameter == null || parameter.IntervalSpan <= TimeSpan.Zero) ? TimeSpan.FromDays(1) : parameter.IntervalSpan;
				for (int i = 0; i < syncTimeNum; i++)
				{
					nearSyncTimeList.Add(next + TimeSpan.FromTicks(interval.Ticks * i));
				}
			}
			return PixResult.EDTV_SUCCESS;
		}

		public int SetDummySyncReservation(DateTime startTime, TimeSpan duration, out uint reservationId)
		{
			lock (m_dummyReservations)
			{
				// A new ID is one above the current largest, so the gaps left by deletions are not
				// reused. UpdateDummySyncReservationId packs the IDs together again.
				reservationId = (m_dummyReservations.Count == 0) ? DUMMY_RESERVATION_ID_MIN : m_dummyReservations.Keys.Max() + 1;
				ReservationInfo info = new ReservationInfo();
				info.ReservationId = reservationId;
				info.ReservationType = ReservationType.Preview;
				info.StartTime = startTime;
				info.Duration = duration;
				ReservationInfoEx ex = new ReservationInfoEx(info);
				ex.AppReservationType = AppReservationType.TempReservation;
				m_dummyReservations[reservationId] = ex;
			}
			return PixResult.EDTV_SUCCESS;
		}

		public int GetDummySyncReservationInfo(uint reservationId, out ReservationInfoEx reservationInfo)
		{
			lock (m_dummyReservations)
			{
				// An unknown ID gives the invalid-argument code, and reservationInfo is left null.
				return m_dummyReservations.TryGetValue(reservationId, out reservationInfo)
					? PixResult.EDTV_SUCCESS : PixResult.EDTV_ERR_INVALID_ARGUMENT;
			}
		}

		public int GetDummySyncReservationList(out List<ReservationInfoEx> reservationList)
		{
			lock (m_dummyReservations)
			{
				// Returns a new list built under the lock, ordered by start time rather than by
				// ID.
				reservationList = m_dummyReservations.Values.OrderBy(r => r.StartTime).ToList();
			}
			return PixResult.EDTV_SUCCESS;
		}

		public int DeleteDummySyncReservation(uint reservationId)
		{
			lock (m_dummyReservations)
			{
				return m_dummyReservations.Remove(reservationId) ? PixResult.EDTV_SUCCESS : PixResult.EDTV_ERR_INVALID_ARGUMENT;
			}
		}

		/// <summary>
		/// ダミー予約の ID を開始時刻順に振り直す
		/// </summary>
		public int UpdateDummySyncReservationId()
		{
			lock (m_dummyReservations)
			{
				List<ReservationInfoEx> list = m_dummyReservations.Values.OrderBy(r => r.StartTime).ToList();
				// Clearing the dictionary and reinserting the entries renumbers both the key and
				// Info.ReservationId, so the two stay equal. Example: entries 0xFFFF0002 and
				// 0xFFFF0005, where the later ID starts first, become 0xFFFF0000 and 0xFFFF0001 in
				// start-time order.
				m_dummyReservations.Clear();
				uint id = DUMMY_RESERVATION_ID_MIN;
				foreach (ReservationInfoEx r in list)
				{
					r.Info.ReservationId = id;
					m_dummyReservations[id++] = r;
				}
			}
			return PixResult.EDTV_SUCCESS;
		}

		public ReservationInfoEx GetNearestDummySyncReservation()
		{
			lock (m_dummyReservations)
			{
				DateTime now = DateTime.Now;
				// Returns the earliest-starting entry whose end time is still in the future, or
				// null if there is none.
				return m_dummyReservations.Values.Where(r => r.EndTime > now).OrderBy(r => r.StartTime).FirstOrDefault();
			}
		}

		public uint GetMinimumDummySyncReservationId()
		{
			lock (m_dummyReservations)
			{
				// Returns 0 when the table is empty. 0 lies below the dummy ID range, so it cannot
				// be confused with a real dummy ID.
				return m_dummyReservations.Count == 0 ? 0 : m_dummyReservations.Keys.First();
			}
		}

		public uint GetMaximumDummySyncReservationId()
		{
			lock (m_dummyReservations)
			{
				return m_dummyReservations.Count == 0 ? 0 : m_dummyReservations.Keys.Last();
			}
		}
	}
}
