/*
 * Builds a read-only view of one repeating reservation. The ID, the SDK repeat type, the start
 * time and the duration are copied from the reservation. The list of recording weekdays is derived
 * from its app-side repeat type. SearchString, RepeatMaxCount and RepeatCount are never assigned,
 * so they keep null and 0.
 */
using System;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Types;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// 繰り返し予約の情報 (予約とその繰り返し種別から作る)
	/// </summary>
	public class RepeatParameter
	{
		public RepeatParameter(ReservationInfoEx reservation)
		{
			this.RepeatId = reservation.ReservationId;
			this.RepeatType = reservation.Info.RepeatType;
			this.StartTime = reservation.StartTime;
			this.Duration = reservation.Duration;
			// The weekday list is chosen from the app-side repeat type on the wrapper, not from
			// the SDK value stored in RepeatType above.
			switch (reservation.RepeatType)
			{
				case AppRepeatType.EveryDay:
					// Enum.GetValues returns all seven days, starting with Sunday.
					this.ReserveDayOfWeek = (DayOfWeek[])Enum.GetValues(typeof(DayOfWeek));
					break;
				case AppRepeatType.Weekday:
					this.ReserveDayOfWeek = new[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday };
					break;
				case AppRepeatType.ExceptSunday:
					this.ReserveDayOfWeek = new[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday };
					break;
				default:
					// Any other repeat type yields only the weekday of the start time; for
					// example, a Tuesday start gives { Tuesday }.
					this.ReserveDayOfWeek = new[] { reservation.StartTime.DayOfWeek };
					break;
			}
		}

		/// <summary>繰り返しの ID (受信機の予約 ID)</summary>
		public uint RepeatId { get; private set; }
		public RepeatType RepeatType { get; private set; }
		/// <summary>次に録画する開始日時</summary>
		public DateTime StartTime { get; private set; }
		public TimeSpan Duration { get; private set; }
		/// <summary>録画する曜日</summary>
		public DayOfWeek[] ReserveDayOfWeek { get; private set; }
		/// <summary>キーワードの繰り返し (自動予約の条件) ではないので null</summary>
		public string SearchString { get; private set; }
		/// <summary>受信機は回数を限らずに繰り返すので 0 (制限なし)</summary>
		public uint RepeatMaxCount { get; private set; }
		/// <summary>受信機は録画した回数を数えないので 0</summary>
		public uint RepeatCount { get; private set; }
	}
}
