/*
 * Wraps an SDK ReservationInfo and adds app-side reservation attributes that callers set after
 * construction. Every SDK-backed property returns a fixed fallback (0, null, MinValue, Zero, empty
 * string, Waiting) when Info is null, so reading a wrapper without SDK data does not throw.
 */
using System;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Types;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// SDK の予約情報にアプリの予約属性 (予約種別、繰り返し、画質...) を加えたもの
	/// </summary>
	public class ReservationInfoEx
	{
		public ReservationInfoEx(ReservationInfo info)
		{
			this.Info = info;
			// These are defaults until a caller assigns them; while RepeatType stays Once,
			// RepeatParameter returns null.
			this.AppReservationType = AppReservationType.Unknown;
			this.RepeatType = AppRepeatType.Once;
			this.AutoRecordReserveConditionId = -1;
		}

		/// <summary>
		/// SDK の予約情報
		/// </summary>
		public ReservationInfo Info { get; private set; }

		public uint ReservationId { get { return Info == null ? 0 : Info.ReservationId; } }
		public RecordParameter RecordParameter { get { return Info == null ? null : Info.RecordParameter; } }
		public DateTime StartTime { get { return Info == null ? DateTime.MinValue : Info.StartTime; } }
		public TimeSpan Duration { get { return Info == null ? TimeSpan.Zero : Info.Duration; } }
		/// <summary>
		/// Derived rather than stored, so with a null Info it is MinValue plus Zero, which is
		/// MinValue.
		/// </summary>
		public DateTime EndTime { get { return StartTime + Duration; } }
		public DateTime RegisterTime { get { return Info == null ? DateTime.MinValue : Info.RegisterTime; } }
		public string Title { get { return Info == null ? string.Empty : Info.Title; } }
		public ReservationState ReservationState { get { return Info == null ? ReservationState.Waiting : Info.ReservationState; } }

		public AppReservationType AppReservationType { get; set; }
		public AppRepeatType RepeatType { get; set; }
		public RecordMode RecordMode { get; set; }
		public bool IsDetachable { get; set; }
		public int AutoRecordReserveConditionId { get; set; }
		public long ICommandReservationId { get; set; }
		public bool IsDuplicatedReservation { get; set; }

		/// <summary>
		/// 繰り返しの情報 (単発予約は null)
		/// </summary>
		public RepeatParameter RepeatParameter { get { return (Info == null || RepeatType == AppRepeatType.Once) ? null : new RepeatParameter(this); } }

		/// <summary>
		/// 時間が重なるかどうか
		/// </summary>
		public bool Overlaps(DateTime startTime, TimeSpan duration)
		{
			// Half-open ranges, so touching ends do not count: a reservation 10:00 for 1h ends
			// 11:00, and a query starting at 11:00 gives 11:00 < 11:00 false, so there is no
			// overlap.
			return startTime < this.EndTime && this.StartTime < startTime + duration;
		}
	}
}
