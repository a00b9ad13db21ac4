/*
 * Holds one serializable search for the program, recording and reservation lists. Each nested enum
 * starts with All as the no-filter value. Property defaults set station, genre, partition and
 * auto-reservation condition to their not-specified values.
 */
using System;
using System.Collections.Generic;
using Ixtevik.DigitalTV;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 番組一覧・録画一覧・予約一覧の検索条件
    /// 名前を付けて DB に保存する (BinaryFormatter) ため、値は直列化できる型で持つ
    /// </summary>
    [Serializable]
    public class CommonSearchCondition
    {
        /// <summary>
        /// 名前を付けずに行った最後の検索条件を保存するキー
        /// </summary>
        public const string NotSelectedKey = "---";

        /// <summary>
        /// 放送波
        /// </summary>
        public enum BroadcastType
        {
            /// <summary>
            /// All is 0, the enum default, so a new condition filters on nothing. Serialized values
            /// are stored by number, so reordering members would change the meaning of saved
            /// conditions.
            /// </summary>
            All,
            TR,
            BS,
            CS,
            ADTV,
        }

        /// <summary>
        /// 時間帯
        /// </summary>
        public enum TimeZone
        {
            /// <summary>
            /// All is 0, so an unset time zone means any time.
            /// </summary>
            All,
            Earlymorning,
            Morning,
            Noon,
            Evening,
            Night,
            Midnight,
        }

        /// <summary>
        /// 曜日
        /// </summary>
        public enum WeekDay
        {
            /// <summary>
            /// Because All takes 0, Sunday is 1 and Saturday is 7, one higher than
            /// System.DayOfWeek.
            /// </summary>
            All,
            Sunday,
            Monday,
            Tuesday,
            Wednesday,
            Thursday,
            Friday,
            Saturday,
        }

        /// <summary>
        /// 有料・無料
        /// </summary>
        public enum IsFreeCAMode
        {
            /// <summary>
            /// The default is All (0), not NotSelect.
            /// </summary>
            All,
            Free,
            Pay,
            NotSelect,
        }

        /// <summary>
        /// 視聴済み・未視聴
        /// </summary>
        public enum IsWatchingType
        {
            All,
            BeforeWatch,
            AfterWatch,
        }

        /// <summary>
        /// 保護の有無
        /// </summary>
        public enum IsProtectedType
        {
            All,
            Protected,
            NotProtected,
        }

        /// <summary>
        /// 録画結果
        /// </summary>
        public enum RecordResultType
        {
            All,
            Success,
            Partial,
            Fail,
        }

        /// <summary>
        /// 予約の種類
        /// </summary>
        public enum ReservationType
        {
            /// <summary>
            /// PROGRAM, CUSTOM and AUTO follow All as 1, 2 and 3.
            /// </summary>
            All,
            PROGRAM,
            CUSTOM,
            AUTO,
        }

        /// <summary>
        /// 重複予約
        /// </summary>
        public enum DuplicatedReservation
        {
            /// <summary>
            /// TRUE and FALSE are enum members, 1 and 2, not bool values.
            /// </summary>
            All,
            TRUE,
            FALSE,
        }

        /// <summary>
        /// 放送局 (ServiceId 0 または 65535 は指定なし)
        /// </summary>
        [Serializable]
        public class BroadCastStation
        {
            public ushort ServiceId { get; set; }
            public string ServiceName { get; set; }
        }

        /// <summary>
        /// 新しい名前で登録するときの名前
        /// </summary>
        public string NewKey { get; set; }

        /// <summary>
        /// キーワード
        /// </summary>
        public List<string> KeyWords { get; set; } = new List<string>();

        /// <summary>
        /// No initializer, so the default is All.
        /// </summary>
        public BroadcastType Broadcasttype { get; set; }

        /// <summary>
        /// The default station has ServiceId 0 (not specified) and an empty name rather than null.
        /// </summary>
        public BroadCastStation BroadcastStaionEx { get; set; } = new BroadCastStation { ServiceId = 0, ServiceName = string.Empty };

        /// <summary>
        /// ジャンル (GenreCode 255: 指定なし、SubGenreCode 255: ジャンル全体)
        /// </summary>
        public Genre Genre { get; set; } = new Genre(255, 255);

        /// <summary>
        /// Defaults to All, meaning any time zone.
        /// </summary>
        public TimeZone Timezone { get; set; }

        /// <summary>
        /// Defaults to All, meaning any weekday.
        /// </summary>
        public WeekDay Weekday { get; set; }

        /// <summary>
        /// 期間 (開始と終了の 2 つ、それ以外は指定なし)
        /// </summary>
        public List<DateTime> DaySpan { get; set; } = new List<DateTime>();

        /// <summary>
        /// Defaults to All.
        /// </summary>
        public IsFreeCAMode IsFreeCAmode { get; set; }

        public IsWatchingType IsWatchingtype { get; set; }

        /// <summary>
        /// Defaults to All, so protected and unprotected recordings both match.
        /// </summary>
        public IsProtectedType IsProtectedtype { get; set; }

        /// <summary>
        /// Defaults to All, so every recording result matches.
        /// </summary>
        public RecordResultType RecordResulttype { get; set; }

        /// <summary>
        /// Defaults to All, so every reservation type matches.
        /// </summary>
        public ReservationType Reservationtype { get; set; }

        /// <summary>
        /// Defaults to All, so both duplicated and non-duplicated reservations match.
        /// </summary>
        public DuplicatedReservation Duplicatedreservation { get; set; }

        /// <summary>
        /// パーティション (uint.MaxValue: 指定なし)
        /// </summary>
        public uint PartitionId { get; set; } = uint.MaxValue;

        /// <summary>
        /// おまかせ予約条件 (0: 指定なし)
        /// </summary>
        public int AutoRecordReserveConditionId { get; set; }

        /// <summary>
        /// あらかじめ用意された条件か
        /// </summary>
        public bool IsPreset { get; set; }

        /// <summary>
        /// チューナーなしで再生できるものに絞るか
        /// </summary>
        public bool IsAvailableInTunerlessMode { get; set; }
    }
}
