/*
 * Manages recording reservations on top of the SDK reservation control. Attributes that exist only
 * in the app (reservation type, repeat type, record mode, detachability, auto-record condition,
 * overlap flag) are kept in a dictionary keyed by reservation ID. Every reservation read from the
 * SDK passes through ToEx, which merges the stored attributes onto a fresh ReservationInfoEx. New
 * registrations and timer-reservation updates follow the same steps: validate the time, call the
 * SDK, store the attributes, recompute overlap flags across all reservations, then arm a one-shot
 * timer. Five minutes before the start, that timer deletes extra reservations with the same target
 * and start time. Deleting a reservation drops its attributes and its timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;
using RecordMode = Ixtevik.DTV_X.Types.RecordMode;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// 予約 (IReservationControl を使い、アプリの予約属性をあわせて持つ)
	/// </summary>
	class ReservationController : IReserve, IDisposable
	{
		/// <summary>
		/// 番組情報が取れていない予約のタイトルの末尾
		/// </summary>
		public const string UNTAKEN_PROGRAM_INFO_SUFFIX = "(番組情報未取得)";

		/// <summary>
		/// 予約開始の何分前に二重実行をチェックするか
		/// </summary>
		private static readonly TimeSpan CHECK_DUPLICATION_BEFORE = new TimeSpan(0, 5, 0);

		private IReservationControl m_reservationControl;
		/// <summary>
		/// Holds attributes the SDK does not store. Entries are written by SetAttributes and
		/// RefreshDuplication and removed by DeleteReservation. Access is guarded by locking this
		/// dictionary.
		/// </summary>
		private readonly Dictionary<uint, ReservationInfoEx> m_appAttributes = new Dictionary<uint, ReservationInfoEx>();
		/// <summary>
		/// Holds at most one pending duplicate-check timer per reservation ID. Access is guarded by
		/// locking this dictionary.
		/// </summary>
		private readonly Dictionary<uint, Timer> m_checkTimers = new Dictionary<uint, Timer>();

		public ReservationController(IReservationControl reservationControl)
		{
			m_reservationControl = reservationControl;
		}

		public void Dispose()
		{
			// Disposes every pending check timer before dropping the control reference, so no new
			// checks are scheduled to fire later.
			lock (m_checkTimers)
			{
				foreach (Timer timer in m_checkTimers.Values)
				{
					timer.Dispose();
				}
				m_checkTimers.Clear();
			}
			m_reservationControl = null;
		}

		/// <summary>
		/// This reservation ID is skipped by the bulk timer-to-program switch.
		/// </summary>
		public uint BlockingSwitchReservationId { get; set; }

		private int Call(string name, Action<IReservationControl> action)
		{
			return SdkInvoker.Invoke(m_reservationControl, name, action);
		}

		private int Call<T>(string name, Func<IReservationControl, T> func, out T value)
		{
			return SdkInvoker.Invoke(m_reservationControl, name, func, out value);
		}

		/// <summary>
		/// SDK の予約にアプリの属性を付ける
		/// </summary>
		private ReservationInfoEx ToEx(ReservationInfo info)
		{
			// Attributes are copied only when stored. Otherwise the type is derived: an Event
			// record becomes ProgramRecord, and anything else, including a missing record
			// parameter, becomes TimerRecord. The contract ID is always read from the SDK record
			// parameter, and is 0 when that parameter is absent.
			ReservationInfoEx ex = new ReservationInfoEx(info);
			ReservationInfoEx attr;
			lock (m_appAttributes)
			{
				m_appAttributes.TryGetValue(info.ReservationId, out attr);
			}
			if (attr != null)
			{
				ex.AppReservationType = attr.AppReservationType;
				ex.RepeatType = attr.RepeatType;
				ex.RecordMode = attr.RecordMode;
				ex.IsDetachable = attr.IsDetachable;
				ex.AutoRecordReserveConditionId = attr.AutoRecordReserveConditionId;
				ex.IsDuplicatedReservation = attr.IsDuplicatedReservation;
			}
			else
			{
				ex.AppReservationType = (info.RecordParameter != null && info.RecordParameter.RecordType == RecordType.Event)
					? AppReservationType.ProgramRecord : AppReservationType.TimerRecord;
			}
			ex.ICommandReservationId = (info.RecordParameter == null) ? 0 : info.RecordParameter.ICommandReservationId;
			return ex;
		}

		private void SetAttributes(uint reservationId, AppReservationType type, AppRepeatType repeatType, RecordMode recordMode,
			bool isDetachable, int autoRecordReserveConditionId)
		{
			// The new holder replaces any earlier entry as a whole, so fields not passed in, such
			// as IsDuplicatedReservation, are not carried over until the next RefreshDuplication.
			ReservationInfoEx attr = new ReservationInfoEx(null);
			attr.AppReservationType = type;
			attr.RepeatType = repeatType;
			attr.RecordMode = recordMode;
			attr.IsDetachable = isDetachable;
			attr.AutoRecordReserveConditionId = autoRecordReserveConditionId;
			lock (m_appAttributes)
			{
				m_appAttributes[reservationId] = attr;
			}
		}

		private int GetAll(out List<ReservationInfoEx> list)
		{
			ReadOnlyCollection<ReservationInfo> infos;
			int result = Call("GetReservationList", c => c.GetReservationList(), out infos);
			// A null SDK list becomes an empty list, so callers can filter without a null check
			// even on failure. The list is sorted by start time, so callers that take the first
			// match get the earliest one.
			list = (infos == null) ? new List<ReservationInfoEx>() : infos.Select(ToEx).OrderBy(r => r.StartTime).ToList();
			return result;
		}

		/// <summary>
		/// SDK の繰り返し種別 (単発、毎週、毎日、月～金、日曜以外の順で同じ値)
		/// </summary>
		private static RepeatType ToRepeatType(AppRepeatType repeatType)
		{
			// Relies on both enums sharing numeric values. Casting through int passes any value on
			// unchanged.
			return (RepeatType)(int)repeatType;
		}

		private static int CheckTime(DateTime startTime, TimeSpan duration)
		{
			// Rejects a zero or negative length, and any reservation that has already ended.
			// Example: start 10:00, length 30 min. Checked at 10:45 it gives the end-time error;
			// checked at 10:20 it passes, so a reservation already in progress can still be
			// registered.
			if (duration <= TimeSpan.Zero)
			{
				return PixResult.EDTV_ERR_ARGUMENT;
			}
			if (startTime + duration <= DateTime.Now)
			{
				return PixResult.E_PIXERROR_INVALID_ENDTIME;
			}
			return PixResult.EDTV_SUCCESS;
		}

		/// <summary>
		/// 登録後の共通処理: 時間の重なりを記録し、二重実行チェックのタイマーを設定する
		/// </summary>
		private void AfterRegister(uint reservationId)
		{
			CheckAddedReservation(reservationId);
			SetTimerForCheckDuplication(reservationId);
		}

		#region 登録、変更
		public int SetTimerReservation(AppReservationType reservationType, uint channelServiceId, DateTime startTime, TimeSpan duration,
			AppRepeatType repeatType, RecordMode recordMode, bool isDetachable, string title, bool trackEvent, long iCommandReservationId, out uint reservationId)
		{
			reservationId = 0;
			// Validation runs before any SDK call, so nothing is registered when it fails.
			int result = CheckTime(startTime, duration);
			if (!PixResult.IsSuccess(result))
			{
				return result;
			}
			ReservationInfo info = new ReservationInfo();
			info.ReservationType = ReservationType.Record;
			info.RepeatType = ToRepeatType(repeatType);
			info.StartTime = startTime;
			info.Duration = duration;
			info.Title = title;
			info.RecordParameter = new RecordParameter();
			info.RecordParameter.RecordType = RecordType.DateTime;
			info.RecordParameter.TargetId = channelServiceId;
			info.RecordParameter.TrackingEvent = trackEvent;
			info.RecordParameter.ICommandReservationId = iCommandReservationId;
			result = Call("AddReservation", c => c.AddReservation(info), out reservationId);
			if (PixResult.IsSuccess(result))
			{
				// Timer reservations are stored with condition ID -1. This is the same value used
				// when an auto reservation is turned into a normal one.
				SetAttributes(reservationId, reservationType, repeatType, recordMode, isDetachable, -1);
				AfterRegister(reservationId);
			}
			return result;
		}

		/// <summary>
		/// 待機中の予約を取得する (実行中、終了した予約はエラー)
		/// </summary>
		private int GetWaiting(uint reservationId, out ReservationInfo info)
		{
			int result = Call("GetReservationInfo", c => c.GetReservationInfo(reservationId), out info);
			if (!PixResult.IsSuccess(result))
			{
				return result;
			}
			// Waiting succeeds, CompleteExecute maps to the finished error, and every other state
			// is treated as running.
			switch (info.ReservationState)
			{
				case ReservationState.Waiting:
					return PixResult.EDTV_SUCCESS;
				case ReservationState.CompleteExecute:
					return PixResult.E_PIXERROR_FINISH_RESERVATION;
				default:
					return PixResult.E_PIXERROR_DURING_RESERVATION;
			}
		}

		public int SetTimerReservation(uint reservationId, uint channelServiceId, DateTime startTime, TimeSpan duration,
			AppRepeatType repeatType, RecordMode recordMode, bool isDetachable, string title, bool trackEvent, bool enableAutoChange)
		{
			ReservationInfo info;
			int result = GetWaiting(reservationId, out info);
			if (PixResult.IsSuccess(result))
			{
				// The time is checked only when the state check passed, so the first error found
				// is the one returned.
				result = CheckTime(startTime, duration);
			}
			if (!PixResult.IsSuccess(result))
			{
				return result;
			}
			info.RepeatType = ToRepeatType(repeatType);
			info.StartTime = startTime;
			info.Duration = duration;
			info.Title = title;
			// Reservations without a record parameter get a new one here, so the assignments below
			// cannot hit null.
			if (info.RecordParameter == null)
			{
				info.RecordParameter = new RecordParameter();
			}
			info.RecordParameter.RecordType = RecordType.DateTime;
			info.RecordParameter.TargetId = channelServiceId;
			// 番組切り替わり予想 (自動切替) は番組追従として渡す
			info.RecordParameter.TrackingEvent = trackEvent || enableAutoChange;
			result = Call("UpdateReservation", c => c.UpdateReservation(info));
			if (PixResult.IsSuccess(result))
			{
				// Keeps the stored reservation type and condition ID while replacing repeat type,
				// record mode and detachability. ToEx must run before SetAttributes, because
				// SetAttributes overwrites the entry that ToEx reads.
				ReservationInfoEx current = ToEx(info);
				SetAttributes(reservationId, current.AppReservationType, repeatType, recordMode, isDetachable, current.AutoRecordReserveConditionId);
				// The start time may have moved, so overlap flags are recomputed and the
				// duplicate-check timer is re-armed.
				CheckUpdatedReservation(reservationId);
				SetTimerForCheckDuplication(reservationId);
			}
			return result;
		}

		public int SetProgramReservation(AppReservationType reservationType, ProgramInfo programInfo, AppRepeatType repeatType,
			RecordMode recordMode, bool isCheckDuplication, bool isDetachable, int autoRecordReserveConditionId, long iCommandReservationId, out uint reservationId)
		{
			// Contract reservations always follow relay programs.
			return SetProgramReservation(reservationType, programInfo, repeatType, recordMode, isCheckDuplication, isDetachable,
				autoRecordReserveConditionId, true, iCommandReservationId, out reservationId);
		}

		public int SetProgramReservation(AppReservationType reservationType, ProgramInfo programInfo, AppRepeatType repeatType,
			RecordMode recordMode, bool isCheckDuplication, bool isDetachable, int autoRecordReserveConditionId, bool isFollowRelayProgram, out uint reservationId)
		{
			// This overload carries no contract ID, so 0 is passed.
			return SetProgramReservation(reservationType, programInfo, repeatType, recordMode, isCheckDuplication, isDetachable,
				autoRecordReserveConditionId, isFollowRelayProgram, 0, out reservationId);
		}

		private int SetProgramReservation(AppReservationType reservationType, ProgramInfo programInfo, AppRepeatType repeatType,
			RecordMode recordMode, bool isCheckDuplication, bool isDetachable, int autoRecordReserveConditionId, bool isFollowRelayProgram,
			long iCommandReservationId, out uint reservationId)
		{
			reservationId = 0;
			if (programInfo == null)
			{
				return PixResult.EDTV_ERR_ARGUMENT;
			}
			// The program's own start time and length are validated the same way as timer
			// reservations.
			int result = CheckTime(programInfo.StartTime, programInfo.Duration);
			if (!PixResult.IsSuccess(result))
			{
				return result;
			}
			if (isCheckDuplication)
			{
				List<ReservationInfoEx> all;
				result = GetAll(out all);
				if (!PixResult.IsSuccess(result))
				{
					return result;
				}
				// An existing Event reservation with the same program ID counts as a duplicate. In
				// that case its ID is returned with the already-exists code, and nothing is added.
				ReservationInfoEx same = all.FirstOrDefault(r => r.RecordParameter != null
					&& r.RecordParameter.RecordType == RecordType.Event && r.RecordParameter.TargetId == programInfo.ProgramId);
				if (same != null)
				{
					AppTrace.Debug("SetProgramReservation: 同じ番組の予約がある reservationId = " + same.ReservationId, "[M:Reservation]");
					reservationId = same.ReservationId;
					return PixResult.E_RESERVATION_ALREADY_EXISTS;
				}
			}
			ReservationInfo info = new ReservationInfo();
			info.ReservationType = ReservationType.Record;
			info.RepeatType = ToRepeatType(repeatType);
			info.StartTime = programInfo.StartTime;
			info.Duration = programInfo.Duration;
			info.Title = programInfo.EventName;
			info.RecordParameter = new RecordParameter();
			info.RecordParameter.RecordType = RecordType.Event;
			info.RecordParameter.TargetId = programInfo.ProgramId;
			info.RecordParameter.TrackingEvent = isFollowRelayProgram;
			info.RecordParameter.ICommandReservationId = iCommandReservationId;
			result = Call("AddReservation", c => c.AddReservation(info), out reservationId);
			if (PixResult.IsSuccess(result))
			{
				SetAttributes(reservationId, reservationType, repeatType, recordMode, isDetachable, autoRecordReserveConditionId);
				AfterRegister(reservationId);
			}
			return result;
		}

		public int SetProgramReservation(uint reservationId, AppRepeatType repeatType, RecordMode recordMode, bool isDetachable)
		{
			// Passing null leaves the relay-follow flag as it is.
			return SetProgramReservation(reservationId, repeatType, recordMode, isDetachable, null);
		}

		public int SetProgramReservation(uint reservationId, AppRepeatType repeatType, RecordMode recordMode, bool isDetachable, bool isFollowRelayProgram)
		{
			return SetProgramReservation(reservationId, repeatType, recordMode, isDetachable, (bool?)isFollowRelayProgram);
		}

		/// <summary>
		/// 番組予約の繰り返し、画質などを変える (isFollowRelayProgram が null ならリレー追従はそのまま)
		/// </summary>
		private int SetProgramReservation(uint reservationId, AppRepeatType repeatType, RecordMode recordMode, bool isDetachable, bool? isFollowRelayProgram)
		{
			ReservationInfo info;
			int result = GetWaiting(reservationId, out info);
			if (!PixResult.IsSuccess(result))
			{
				return result;
			}
			// The relay flag is ignored when the reservation has no record parameter.
			if (isFollowRelayProgram.HasValue && info.RecordParameter != null)
			{
				info.RecordParameter.TrackingEvent = isFollowRelayProgram.Value;
			}
			// Only the repeat type is sent to the SDK; record mode and detachability live only in
			// the app attributes. Start and length do not change here, so neither the overlaps nor
			// the timer are refreshed.
			info.RepeatType = ToRepeatType(repeatType);
			result = Call("UpdateReservation", c => c.UpdateReservation(info));
			if (PixResult.IsSuccess(result))
			{
				ReservationInfoEx current = ToEx(info);
				SetAttributes(reservationId, current.AppReservationType, repeatType, recordMode, isDetachable, current.AutoRecordReserveConditionId);
			}
			return result;
		}

		/// <summary>
		/// 繰り返し予約の次の１回を飛ばす
		/// </summary>
		public int SkipRepeatReservation(uint reservationId)
		{
			return Call("SkipReservation", c => c.SkipReservation(reservationId));
		}
		#endregion

		#region 取得
		public int GetReservationInfo(uint reservationId, out ReservationInfoEx reservationInfo)
		{
			ReservationInfo info;
			int result = Call("GetReservationInfo", c => c.GetReservationInfo(reservationId), out info);
			// A failed lookup with no info yields null. Otherwise the stored app attributes are
			// merged in.
			reservationInfo = (info == null) ? null : ToEx(info);
			return result;
		}

		/// <summary>
		/// 検索条件に合う予約の一覧 (並べ替え条件が無ければ開始時刻順)
		/// </summary>
		public int GetReservationList(Collection<SearchItem> searchItems, Collection<SortItem> sortItems, out List<ReservationInfoEx> reservationList)
		{
			ReadOnlyCollection<ReservationInfo> infos;
			int result = Call("GetReservationList", c => c.GetReservationList(searchItems, sortItems), out infos);
			// Unlike GetAll, no local sort is applied. The order is whatever the SDK returns for
			// the given sort items.
			reservationList = (infos == null) ? new List<ReservationInfoEx>() : infos.Select(ToEx).ToList();
			return result;
		}

		/// <summary>
		/// 期間に一部でもかかる予約
		/// </summary>
		public int GetReservationList(DateTime startTime, DateTime endTime, out List<ReservationInfoEx> list)
		{
			int result = GetAll(out list);
			// The window is passed to Overlaps as a start plus a length (endTime - startTime). If
			// the fetch fails, list is still empty, not null.
			list = list.Where(r => r.Overlaps(startTime, endTime - startTime)).ToList();
			return result;
		}

		/// <summary>
		/// 期間内に開始する予約
		/// </summary>
		public int GetStartReservationList(DateTime startTime, DateTime endTime, out List<ReservationInfoEx> list)
		{
			int result = GetAll(out list);
			// The window is half-open: a reservation starting exactly at startTime is kept, and
			// one starting at endTime is left out.
			list = list.Where(r => r.StartTime >= startTime && r.StartTime < endTime).ToList();
			return result;
		}

		/// <summary>
		/// まだ終わっていない予約のうち最も早く始まるもの
		/// </summary>
		public ReservationInfoEx GetNearestReservation()
		{
			List<ReservationInfoEx> list;
			// The fetch result is ignored. A failure yields an empty list, so this method returns
			// null.
			GetAll(out list);
			DateTime now = DateTime.Now;
			// The list is sorted by start time, so the first reservation that has not ended and is
			// not completed is the earliest-starting one.
			return list.FirstOrDefault(r => r.EndTime > now && r.ReservationState != ReservationState.CompleteExecute);
		}

		/// <summary>
		/// 現在実行時間中の予約
		/// </summary>
		public ReservationInfoEx[] GetCurrentReservation()
		{
			List<ReservationInfoEx> list;
			GetAll(out list);
			DateTime now = DateTime.Now;
			// The start is inclusive and the end is exclusive, so a reservation counts at its
			// start time but not at its end time.
			return list.Where(r => r.StartTime <= now && now < r.EndTime).ToArray();
		}

		/// <summary>
		/// 次の番組情報取得予約 (予約種別 Preview の予約) の開始時刻
		/// </summary>
		public DateTime? GetProgramScanReservation()
		{
			List<ReservationInfoEx> list;
			GetAll(out list);
			// Picks the earliest Preview reservation whose end is still ahead; returns null when
			// there is none.
			ReservationInfoEx scan = list.FirstOrDefault(r => r.Info.ReservationType == ReservationType.Preview && r.EndTime > DateTime.Now);
			return (scan == null) ? (DateTime?)null : scan.StartTime;
		}

		/// <summary>
		/// 時間が重なる他の予約
		/// </summary>
		public int GetDuplicatedReservation(uint reservationId, out List<uint> duplicatedReservation)
		{
			duplicatedReservation = new List<uint>();
			List<ReservationInfoEx> list;
			int result = GetAll(out list);
			ReservationInfoEx target = list.FirstOrDefault(r => r.ReservationId == reservationId);
			if (target == null)
			{
				// If the target is missing after a successful fetch, the no-duplicate code is
				// returned; if the fetch failed, its error is returned instead.
				return PixResult.IsSuccess(result) ? PixResult.E_NO_DUPLICATED_RESERVATION_EXISTS : result;
			}
			// The target itself is excluded, so a reservation is never listed as overlapping
			// itself.
			duplicatedReservation = list.Where(r => r.ReservationId != reservationId && r.Overlaps(target.StartTime, target.Duration))
				.Select(r => r.ReservationId).ToList();
			return result;
		}

		public bool IsDuplicatedContractReservationId(uint reservationId)
		{
			ReservationInfoEx target;
			// A failed lookup, or a reservation with contract ID 0, is never reported as
			// duplicated.
			if (!PixResult.IsSuccess(GetReservationInfo(reservationId, out target)) || target.ICommandReservationId == 0)
			{
				return false;
			}
			List<ReservationInfoEx> list;
			GetAll(out list);
			// Returns true when any other reservation carries the same non-zero contract ID.
			return list.Any(r => r.ReservationId != reservationId && r.ICommandReservationId == target.ICommandReservationId);
		}

		public string RemoveUntakenProgramInfoSuffix(string reservationTitle)
		{
			// Only one trailing suffix is removed, and a null title comes back unchanged.
			if (reservationTitle != null && reservationTitle.EndsWith(UNTAKEN_PROGRAM_INFO_SUFFIX))
			{
				return reservationTitle.Substring(0, reservationTitle.Length - UNTAKEN_PROGRAM_INFO_SUFFIX.Length);
			}
			return reservationTitle;
		}
		#endregion

		#region 削除
		public int DeleteReservation(uint reservationId)
		{
			// Attributes and the timer are cleared only after the SDK delete succeeds. A failed
			// delete leaves local state as it was.
			int result = Call("DeleteReservation", c => c.DeleteReservation(reservationId));
			if (PixResult.IsSuccess(result))
			{
				lock (m_appAttributes)
				{
					m_appAttributes.Remove(reservationId);
				}
				StopCheckTimer(reservationId);
				// Removing a reservation can clear the overlap flag on others, so the flags are
				// recomputed for the remaining reservations.
				RefreshDuplication();
			}
			return result;
		}

		public int DeleteReservations(uint[] reservationIds)
		{
			int result = PixResult.EDTV_SUCCESS;
			// Keeps going after failures and returns the last error, or success if every delete
			// succeeded. Example: with IDs 1, 2 and 3, where only 2 fails, the method returns the
			// error for 2.
			foreach (uint id in reservationIds)
			{
				int err = DeleteReservation(id);
				if (!PixResult.IsSuccess(err))
				{
					result = err;
				}
			}
			return result;
		}
		#endregion

		#region 重なり、二重実行
		public void CheckAddedReservation(uint reservationId)
		{
			// The flags are recomputed for all reservations, not only the given one.
			RefreshDuplication();
		}

		public void CheckUpdatedReservation(uint reservationId)
		{
			RefreshDuplication();
		}

		/// <summary>
		/// 時間が重なる予約に IsDuplicatedReservation を付ける
		/// </summary>
		private void RefreshDuplication()
		{
			List<ReservationInfoEx> list;
			if (!PixResult.IsSuccess(GetAll(out list)))
			{
				return;
			}
			lock (m_appAttributes)
			{
				foreach (ReservationInfoEx r in list)
				{
					ReservationInfoEx attr;
					// A reservation with no stored attributes gets the fetched object itself
					// stored. Later ToEx calls then copy its derived type and other fields.
					if (!m_appAttributes.TryGetValue(r.ReservationId, out attr))
					{
						attr = r;
						m_appAttributes[r.ReservationId] = attr;
					}
					// Flags a reservation when any other reservation overlaps it. Every pair is
					// compared, so the cost grows with the square of the reservation count.
					attr.IsDuplicatedReservation = list.Any(o => o.ReservationId != r.ReservationId && o.Overlaps(r.StartTime, r.Duration));
				}
			}
		}

		/// <summary>
		/// 予約開始５分前に二重実行をチェックするタイマーを設定する
		/// </summary>
		public int SetTimerForCheckDuplication(uint reservationId)
		{
			ReservationInfoEx info;
			int result = GetReservationInfo(reservationId, out info);
			if (!PixResult.IsSuccess(result))
			{
				return result;
			}
			// The timer fires five minutes before the start. Example: start 21:00, now 20:50, so
			// the wait is 5 minutes. At 20:57 the wait is negative, no timer is set, and success
			// is still returned.
			TimeSpan wait = info.StartTime - CHECK_DUPLICATION_BEFORE - DateTime.Now;
			if (wait < TimeSpan.Zero)
			{
				return PixResult.EDTV_SUCCESS;
			}
			// Any earlier timer for this reservation is disposed first, so only the newest start
			// time is checked.
			StopCheckTimer(reservationId);
			lock (m_checkTimers)
			{
				// A period of -1 ms disables repeating, so the callback runs once on a thread-pool
				// thread. The timer stays in the dictionary until StopCheckTimer removes it.
				m_checkTimers[reservationId] = new Timer(_ => CheckDuplicatedReservation(reservationId), null, wait, new TimeSpan(0, 0, 0, 0, -1));
			}
			return PixResult.EDTV_SUCCESS;
		}

		private void StopCheckTimer(uint reservationId)
		{
			lock (m_checkTimers)
			{
				Timer timer;
				if (m_checkTimers.TryGetValue(reservationId, out timer))
				{
					timer.Dispose();
					m_checkTimers.Remove(reservationId);
				}
			}
		}

		/// <summary>
		/// 同じ録画対象、同じ時刻の予約が複数あれば、最初の１件を残して削除する
		/// </summary>
		public int CheckDuplicatedReservation(uint reservationId)
		{
			List<ReservationInfoEx> list;
			int result = GetAll(out list);
			ReservationInfoEx target = list.FirstOrDefault(r => r.ReservationId == reservationId);
			if (target == null || target.RecordParameter == null)
			{
				return result;
			}
			// Reservations with the same record type, target and start time count as copies. They
			// are ordered by ID, so the smallest ID survives and every later one is deleted.
			// Example: IDs 7 and 12 for the same program at 21:00 leave only 7, even when the
			// check was armed for 12.
			List<ReservationInfoEx> same = list.Where(r => r.RecordParameter != null
				&& r.RecordParameter.RecordType == target.RecordParameter.RecordType
				&& r.RecordParameter.TargetId == target.RecordParameter.TargetId
				&& r.StartTime == target.StartTime).OrderBy(r => r.ReservationId).ToList();
			foreach (ReservationInfoEx extra in same.Skip(1))
			{
				AppTrace.Info("CheckDuplicatedReservation: 二重の予約を削除 reservationId = " + extra.ReservationId, "[M:Reservation]");
				// Each delete goes through DeleteReservation, so attributes, timers and overlap
				// flags are updated too. The result of each delete is not checked.
				DeleteReservation(extra.ReservationId);
			}
			return result;
		}
		#endregion

		#region 予約の切り替え
		/// <summary>
		/// 番組予約の開始時刻、長さを番組情報に合わせる
		/// </summary>
		public int RescanSeriesReservation()
		{
			List<ReservationInfoEx> list;
			int result = GetAll(out list);
			IProgram program = LayerManager.GetInstance().IProgram;
			// A failed fetch returns its own error. A successful fetch with no program service
			// returns the generic failure code.
			if (!PixResult.IsSuccess(result) || program == null)
			{
				return PixResult.IsSuccess(result) ? AppConst.kProcFailed : result;
			}
			// Only waiting Event reservations are touched; running or finished ones keep their
			// times.
			foreach (ReservationInfoEx r in list.Where(r => r.RecordParameter != null && r.RecordParameter.RecordType == RecordType.Event
				&& r.ReservationState == ReservationState.Waiting))
			{
				ProgramInfo programInfo;
				if (PixResult.IsSuccess(program.GetProgramInfo(r.RecordParameter.TargetId, out programInfo))
					&& (programInfo.StartTime != r.StartTime || programInfo.Duration != r.Duration))
				{
					// The fetched SDK object is changed in place and sent back. The result of each
					// update is ignored, so one failure does not stop the loop.
					r.Info.StartTime = programInfo.StartTime;
					r.Info.Duration = programInfo.Duration;
					Call("UpdateReservation", c => c.UpdateReservation(r.Info));
				}
			}
			// All updates finish before the overlap flags are recomputed once for the new times.
			RefreshDuplication();
			return PixResult.EDTV_SUCCESS;
		}

		public int SwitchTimerReservationToProgramReservation()
		{
			List<ReservationInfoEx> list;
			int result = GetAll(out list);
			// Tries every TimerRecord reservation except the blocked ID. The per-reservation
			// results are ignored, and only the list fetch result is returned.
			foreach (ReservationInfoEx r in list.Where(r => r.AppReservationType == AppReservationType.TimerRecord
				&& r.ReservationId != this.BlockingSwitchReservationId))
			{
				uint after;
				SwitchTimerReservationToProgramReservation(r.ReservationId, out after);
			}
			return result;
		}

		/// <summary>
		/// 時刻予約と同じチャンネル、開始時刻、長さの番組があれば番組予約に切り替える
		/// </summary>
		public int SwitchTimerReservationToProgramReservation(uint preReservationId, out uint afterReservationId)
		{
			// The reservation keeps its ID when switched, so the out value always equals the input
			// ID.
			afterReservationId = preReservationId;
			ReservationInfo info;
			int result = GetWaiting(preReservationId, out info);
			IProgram program = LayerManager.GetInstance().IProgram;
			if (!PixResult.IsSuccess(result) || program == null || info.RecordParameter == null
				|| info.RecordParameter.RecordType != RecordType.DateTime)
			{
				// A reservation that is not waiting returns its state error. Every other
				// unswitchable case returns the no-data code.
				return PixResult.IsSuccess(result) ? AppConst.kProcNoData : result;
			}
			ProgramInfo programInfo;
			result = program.GetProgramInfoIncludingTime(info.StartTime, info.RecordParameter.TargetId, out programInfo);
			// Switches only on an exact match of start and length. Example: a timer reservation at
			// 21:00 for 54 min matches a program at 21:00 for 54 min; a start of 20:59 would not.
			if (!PixResult.IsSuccess(result) || programInfo.StartTime != info.StartTime || programInfo.Duration != info.Duration)
			{
				return PixResult.IsSuccess(result) ? AppConst.kProcNoData : result;
			}
			info.Title = programInfo.EventName;
			// The reservation becomes an Event reservation keyed on the program ID, and its title
			// is replaced by the program name.
			info.RecordParameter.RecordType = RecordType.Event;
			info.RecordParameter.TargetId = programInfo.ProgramId;
			result = Call("UpdateReservation", c => c.UpdateReservation(info));
			if (PixResult.IsSuccess(result))
			{
				ReservationInfoEx current = ToEx(info);
				// Repeat type, record mode, detachability and condition ID are kept; only the
				// reservation type changes to ProgramRecord.
				SetAttributes(preReservationId, AppReservationType.ProgramRecord, current.RepeatType, current.RecordMode,
					current.IsDetachable, current.AutoRecordReserveConditionId);
			}
			return result;
		}

		/// <summary>
		/// 自動予約を通常の番組予約にする
		/// </summary>
		public int SwitchAutoRecordReservationToProgramReservation(ReservationInfoEx reservationInfo)
		{
			if (reservationInfo == null)
			{
				return PixResult.EDTV_ERR_ARGUMENT;
			}
			ReservationInfoEx current;
			int result = GetReservationInfo(reservationInfo.ReservationId, out current);
			if (PixResult.IsSuccess(result))
			{
				// Sets the condition ID to -1, which unlinks the auto-record condition, while
				// keeping the current repeat type, mode and detachability. The SDK reservation
				// itself is not updated.
				SetAttributes(current.ReservationId, AppReservationType.ProgramRecord, current.RepeatType, current.RecordMode,
					current.IsDetachable, -1);
			}
			return result;
		}
		#endregion
	}
}
