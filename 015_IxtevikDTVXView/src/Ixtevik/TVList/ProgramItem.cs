/*
 * Turns one program's metadata into a positioned box for a program-guide canvas, along with the
 * text and brushes the box shows. The constructor does the work. It measures the program against
 * the time at the top of the view, scaling minutes by ListVar's MINUTE_HEIGHT to get y and height.
 * It places the box 200 units across per channel index, and copies names, IDs, times, genre and
 * reservation flags into fields. After construction only the times, OriginalIndex and the three
 * flags can be set. Hover size, text width, background brush and reserve type are recomputed from
 * the fields on every read.
 */
using IxtevikCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.TVList
{
    /// <summary>番組アイテム</summary>
    public class ProgramItem
    {
        /// <summary>予約種別</summary>
        public enum ReserveType
        {
            /// <summary>
            /// None is the zero value, and RsvType returns it when neither reservation flag is set.
            /// </summary>
            None = 0,
            Program,
            Auto
        }

        /// <summary>X座標</summary>
        int x = 0;

        /// <summary>Y座標</summary>
        int y = 0;

        /// <summary>幅</summary>
        int width = 0;

        /// <summary>高さ</summary>
        int height = 0;

        /// <summary>番組名</summary>
        string eventName;

        /// <summary>番組詳細</summary>
        string eventDes;

        /// <summary>リストインデックス</summary>
        int tag;

        /// <summary>番組ID</summary>
        uint id = 0;

        /// <summary>イベントID</summary>
        ushort eventId;
        /// <summary>
        /// Filled from data.TransportStreamId and read back, widened to uint, through
        /// TransportStreamId.
        /// </summary>
        ushort transportStreamId;

        /// <summary>ジャンルインデックス</summary>
        int genreIndex;

        /// <summary>X座標取得</summary>
        public int X
        {
            get { return x; }
        }
        /// <summary>Y座標取得</summary>
        public int Y
        {
            get { return y; }
        }
        /// <summary>番組ID取得</summary>
        public uint ID
        {
            get { return id; }
        }
        /// <summary>
        /// Widens the stored ushort event ID to uint.
        /// </summary>
        public uint EventId
        {
            get { return eventId; }
        }
        public uint TransportStreamId
        {
            get { return transportStreamId; }
        }

        /// <summary>Canvas場所(左)</summary>
        public int CanvasLeft
        {
            get { return x; }
        }
        /// <summary>Canvas場所(上)</summary>
        public int CanvasTop
        {
            get { return y; }
        }
        /// <summary>マウスオンCanvas場所(左)</summary>
        public int CANVAS_LEFT_ON
        {
            // Returns the same x as CanvasLeft, so the hover box keeps its top-left corner and
            // only grows through WIDTH_ON and HEIGHT_ON.
            get { return x; }
        }
        /// <summary>マウスオンCanvas場所(上)</summary>
        public int CANVAS_TOP_ON
        {
            get { return y; }
        }
        /// <summary>枠幅</summary>
        public int WIDTH
        {
            get { return width; }
        }
        /// <summary>枠高み</summary>
        public int HEIGHT
        {
            get { return height; }
        }
        /// <summary>マウスオン時の枠幅</summary>
        public int WIDTH_ON
        {
            // The hover box is 10 wider than the normal box, so a 200-wide box becomes 210.
            get { return width + 10; }
        }
        /// <summary>マウスオン時の枠高み</summary>
        public int HEIGHT_ON
        {
            get
            {
                // Grows by 10 but never below ListVar's HOUR_HEIGHT, so a short program still
                // opens to at least one hour's height on hover; this local shadows the field,
                // which stays unchanged.
                int height = this.height + 10;
                if ( height < ListVar.GetInstance().HOUR_HEIGHT )
                {
                    height = ListVar.GetInstance().HOUR_HEIGHT;
                }
                return height;
            }
        }
        /// <summary>枠のX座標</summary>
        public int RECT_X
        {
            get { return x; }
        }
        /// <summary>枠のY座標</summary>
        public int RECT_Y
        {
            get { return y; }
        }
        /// <summary>番組名のフォントを表示可能な幅</summary>
        public int FONT_NAME_WIDTH
        {
            get
            {
                // Text width is the box width minus 30, or minus 53 when either reservation
                // exists; a 200-wide box gives 170 or 147.
                if ( RsvType != ReserveType.None)
                {
                    return width - 15 - 38;
                }
                return width - 15 - 15;
            }
        }
        /// <summary>番組名のフォントを表示可能な高さ</summary> 
        public int FONT_NAME_HEIGHT
        {
            get { return 20; }
        }

        /// <summary>開始時間</summary>
        public DateTime StartTime { get; set; }

        /// <summary>終了時間</summary>
        public DateTime EndTime { get; set; }

        /// <summary>開始時刻(分)取得</summary>
        public string START_TIME_STR
        {
            // Only the two-digit minute is returned, for example 05 for a 21:05 start.
            get { return StartTime.Minute.ToString("00"); }
        }

        /// <summary>開始～終了時刻</summary>
        public string DURATION
        {
            get
            {
                string startHour = StartTime.Hour.ToString();
                string startMinute = StartTime.Minute.ToString("00");
                string endHour = EndTime.Hour.ToString();
                string endMinute = EndTime.Minute.ToString("00");
                // Hours are unpadded and minutes two digits, joined with a full-width tilde, so
                // 21:05 to 22:00 gives 21:05～22:00.
                return startHour + ":" + startMinute + "～" + endHour + ":" + endMinute;
            }
        }
        ///<summary>番組名</summary>
        public string EVENT_NAME
        {
            get { return eventName; }
        }
        /// <summary>番組詳細</summary>
        public string EVENT_DES
        {
            get { return eventDes; }
        }

        /// <summary>日時</summary>
        public string DATE
        {
            get
            {
                String strDate = StartTime.Month.ToString() + "月" + StartTime.Day.ToString() + "日";

                String week = "日月火水木金土";
                // DayOfWeek formatted with d is its number, 0 for Sunday up to 6 for Saturday,
                // which indexes the seven-character day string; a Monday start ends with (月).
                String dayWeek = week.Substring(int.Parse(StartTime.DayOfWeek.ToString("d")), 1);
                strDate += "(" + dayWeek + ")";

                return strDate;
            }
        }

        /// <summary>リストインデックス取得</summary>
        public int TAG
        {
            get { return tag; }
        }

        /// <summary>ジャンルブラシ取得</summary>
        public System.Windows.Media.Brush GenBrush
        {
            // genreIndex is -1 when the metadata has no genre, and GenreBrush.GetBrush receives
            // that value as is.
            get { return GenreBrush.GetBrush(genreIndex); }
        }

        /// <summary>背景ブラシ取得</summary>
        public System.Windows.Media.Brush BackBrush
        {
            get
            {
                // Reserved programs of either kind get a light red background and all others light
                // grey; a new brush object is built on every read.
                if ( RsvType != ReserveType.None)
                {
                    // 予約ありの色
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 235, 235));
                }
                // 通常色
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(236, 238, 240));
            }
        }

        /// <summary>オリジナルインデックス取得</summary>
        public int OriginalIndex { get; set; }


        /// <summary>予約種別取得</summary> 
        public ReserveType RsvType
        {
            get
            {
                ReserveType type = ReserveType.None;

                // A program reservation takes precedence when both flags are set.
                if ( IsProgramRsv )
                {
                    type = ReserveType.Program;
                }
                else if( IsAutoRsv )
                {
                    type = ReserveType.Auto;
                }
                return type;
            }
        }

        public bool IsVisible { get; set; }
        public bool IsProgramRsv { get; set; }
        public bool IsAutoRsv { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="data">番組情報</param>
        /// <param name="topTime">表示されている時刻上部</param>
        /// <param name="channelIndex">チャンネルのインデックス</param>
        /// <param name="timeIndex">タイムのオリジナルインデックス</param>
        /// <param name="listIndex">リストのインデックス</param>
        /// <param name="oriIndex">同一チャンネル番組のインデックス</param>
        /// <param name="sameNum">同時間枠の数</param>
        public ProgramItem(ViewModel.ContentMetadata data, DateTime topTime, int channelIndex, int timeIndex, int listIndex, int oriIndex, int sameNum, bool isPrgReserve, bool isAutoReserve)
        {
            id = data.ProgramId;

            // Layout uses ProgramInfo's start and duration, while the displayed StartTime and
            // EndTime come from ProgramStartTime and ProgramEndTime further down.
            DateTime startTime = data.ProgramInfo.StartTime;
            DateTime endTime = startTime.Add(data.ProgramInfo.Duration);

            // 上部表示時刻の判定の前に
            if ( data.ProgramInfo.StartTime > topTime)
            {
                // Minutes from topTime to the start are rounded to nearest by adding 0.5 before
                // truncating, so 29.6 minutes becomes 30.
                int durationHour = (int)((data.ProgramInfo.StartTime - topTime).TotalMinutes + 0.5);

                // Height is the full duration in rounded minutes times MINUTE_HEIGHT. With a
                // MINUTE_HEIGHT of 2, a start 30 minutes below topTime and a 60-minute length give
                // y 60 and height 120. The box is not cut at the bottom of the view.
                this.height = (int)(ListVar.GetInstance().MINUTE_HEIGHT * (int)(data.ProgramInfo.Duration.TotalMinutes  + 0.5));
                this.y = (int)(ListVar.GetInstance().MINUTE_HEIGHT * durationHour);
            }
            else if( endTime > topTime)
            {
                // 表示時刻から表示を始める
                double s = (endTime - topTime).TotalMinutes;
                this.height = (int)(ListVar.GetInstance().MINUTE_HEIGHT * (int)(s + 0.5));
                this.y = 0;
            }
            else
            {
                // 表示時刻より前のため表示しない
                this.height = 0;
                // A program that ended before topTime gets zero height, and a y of -100 keeps it
                // outside the canvas.
                this.y = -100;
            }

            // Each channel column is 200 wide, and sameNum adds columns, so sameNum 1 spans 400.
            this.x = 200 * channelIndex;
            this.width = 200 * (sameNum+1);

            this.StartTime = data.ProgramStartTime;
            this.EndTime = data.ProgramEndTime;
            this.eventName = data.ProgramInfo.EventName;
            this.eventDes = data.ProgramInfo.EventDescription;
            this.tag = listIndex;
            this.OriginalIndex = oriIndex;
            this.eventId = data.ProgramInfo.EventId;
            this.transportStreamId = data.TransportStreamId;

            // Genre is the first byte of NibbleLevel1; a missing EventContent, a null collection
            // or an empty one all give -1.
            IReadOnlyCollection<byte> data1 = data.EventContent == null ? null : data.EventContent.NibbleLevel1;
            if (data1 != null && 0 < data1.Count)
            {
                this.genreIndex = data1.ElementAt(0);
            }
            else
            {
                genreIndex = -1;
            }

            IsProgramRsv = isPrgReserve;
            IsAutoRsv = isAutoReserve;

            // A negative sameNum marks the item hidden, while sameNum 0 or more shows it.
            if ( sameNum >= 0 )
            {
                IsVisible = true;
            }
            else
            {
                IsVisible = false;
            }
            if (sameNum >= 0)
            {
                IsVisible = true;
            }
            else
            {
                IsVisible = false;
            }
        }


    }
}
