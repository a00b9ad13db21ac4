/*
 * Builds a channel-by-time index over a flat list of program metadata so that a program guide grid
 * can be laid out and moved through by key presses. The constructor sizes per-channel storage from
 * the channel list and maps a key made from broadcast type and service ID to each channel's
 * column. AddIndexMap then places programs from the metadata list into those columns, sorts each
 * column by start time, marks which hour slots each program covers, appends the items to one
 * shared flat list and emits a ProgramItem for each. The lookup and navigation methods convert
 * between flat list index, channel index and per-channel time index, and choose the neighbouring
 * program either up or down within a channel or sideways by time overlap. AddIndexMap must run
 * after construction and before any lookup, and a second call appends to the earlier results
 * instead of replacing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;

namespace Ixtevik.TVList
{
    /// <summary>
    /// 番組リストの1行に格納する番組の情報を保持するクラス
    /// </summary>
    public class ProgramIndexItem
    {
        /// <summary>
        /// ProgramIndexItem
        /// </summary>
        public ProgramIndexItem() { }

        /// <summary>
        /// ProgramIndexItem
        /// </summary>
        /// <param name="_chaIndex">チャネルID</param>
        /// <param name="_timeIndex">時刻ID</param>
        /// <param name="_oriIndex">番組の基準情報ID</param>
        /// <param name="_listIndex">番組リストID</param>
        /// <param name="_hourIndex">番組の時間ID</param>
        /// <param name="_sameNum">同一番組数</param>
        /// <param name="_startTime">開始時刻</param>
        /// <param name="_endTime">終了時刻</param>
        /// <param name="_regTime">登録時間</param>
        /// <param name="_eventName">番組名</param>
        public ProgramIndexItem(int _chaIndex, int _timeIndex, int _oriIndex, 
                                 int _listIndex, int _hourIndex, int _sameNum,
                                 DateTime _startTime, DateTime _endTime, 
                                 DateTime _regTime, String _eventName)
        {
            // AddIndexMap passes 0 for the time, list and hour indexes and sets them later, once
            // the channel's items have been sorted.
            this.ChannelIndex = _chaIndex;
            this.TimeIndex = _timeIndex;
            this.OriginalIndex = _oriIndex;
            this.ListIndex = _listIndex;
            this.SameNum = _sameNum;
            this.HourIndex = _hourIndex;
            this.StartTime = _startTime;
            this.EndTime = _endTime;
            this.RegisterTime = _regTime;
            // When _eventName is null, EventName keeps its default null.
            if (_eventName != null)
            {
                this.EventName = _eventName;
            }
        }
    
        /// <summary>
        /// チャネルID
        /// </summary>
        public int ChannelIndex { get; private set; }
        /// <summary>
        /// 時刻ID
        /// </summary>
        public int TimeIndex { get; set; }
        /// <summary>
        /// 番組の基準情報ID
        /// </summary>
        public int OriginalIndex { get; private set; }
        /// <summary>
        /// 番組リストID
        /// </summary>
        public int ListIndex { get; set; }
        /// <summary>
        /// 番組の時間ID
        /// </summary>
        public int HourIndex { get; set; }
        /// <summary>
        /// 同一番組数
        /// </summary>
        public int SameNum { get; private set; }
        /// <summary>
        /// 開始時刻
        /// </summary>
        public DateTime StartTime { get; private set; }
        /// <summary>
        /// 終了時刻
        /// </summary>
        public DateTime EndTime { get; private set; }
        /// <summary>
        /// 登録時間
        /// </summary>
        public DateTime RegisterTime { get; private set; }
        /// <summary>
        /// 番組名
        /// </summary>
        public string EventName { get; private set; }
    }


    /// <summary>
    /// 番組リストの1行の表示に必要な情報を持つクラス
    /// </summary>
    public class ProgramIndexMap
    {
        #region field
        /// <summary>
        /// 番組配置リストの時間方向の要素数
        /// </summary>
        private const int MAP_HOUR_NUM = 192;

        /// <summary>
        /// syncronized
        /// </summary>
        private object s_syncObj = new object();

        /// <summary>
        /// Holds every placed item across all channels; an item's position here equals its
        /// ListIndex, which is the "list index" the lookup methods take and return.
        /// </summary>
        private List<ProgramIndexItem> m_proIndexItemList;
        /// <summary>
        /// Per-channel scratch lists that AddIndexMap clears at the start of each call and fills
        /// before sorting.
        /// </summary>
        private List<ProgramIndexItem>[] m_tempIndexItemList2D;
        /// <summary>
        /// Holds, for each channel, the list indexes of its items in start-time order; an item's
        /// position in its channel's list equals its TimeIndex.
        /// </summary>
        private List<int>[] m_indexList2D;
        /// <summary>
        /// Counts the items placed so far in each channel and supplies the next TimeIndex; it is
        /// not reset between AddIndexMap calls.
        /// </summary>
        private int[] m_programCount;
        /// <summary>
        /// Holds, for each channel and each whole hour after m_listTopTime (0 to 191), the
        /// TimeIndex of the first item that covers that hour, or -1 when the slot is empty.
        /// </summary>
        private int[,] m_proIndexMap;
        /// <summary>
        /// Origin of the hour grid; hour slots and ProgramItem positions are measured from this
        /// time.
        /// </summary>
        private DateTime m_listTopTime;
        private int m_channelNum;
        /// <summary>
        /// Maps the key built by TransID to a channel's position in chaInfoList.
        /// </summary>
        private Dictionary<uint, int> m_channelDictionary;
        #endregion

        #region public method

        /// <summary>
        /// チャネル情報をもとに初期化を行う
        /// </summary>
        /// <param name="chaInfoList">利用可能なチャネル情報リスト</param>
        /// <param name="_listTopTime">番組リスト作成時刻</param>
        public ProgramIndexMap(List<ChannelInfoLocal> chaInfoList, DateTime _listTopTime)
        {
            // 番組リスト作成時刻(番組リスト左上のタイムスタンプ)
            this.m_listTopTime = _listTopTime;

            // 利用可能なチャネル数
            this.m_channelNum = chaInfoList.Count;

            // A single flat list shared by all channels; each channel's items take a run of
            // consecutive positions in it.
            this.m_proIndexItemList = new List<ProgramIndexItem>();

            // 番組リスト作成時の番組一時格納リスト
            this.m_tempIndexItemList2D = new List<ProgramIndexItem>[chaInfoList.Count];

            // 番組リストからの番組参照リスト
            this.m_indexList2D = new List<int>[chaInfoList.Count];
            // Creates an empty list for each channel so that AddIndexMap can Clear and Add without
            // null checks.
            for (int i = 0; i < chaInfoList.Count; i++)
            {
                this.m_tempIndexItemList2D[i] = new List<ProgramIndexItem>();
                this.m_indexList2D[i] = new List<int>();
            }

            // チャネルごとの掲載している番組数
            this.m_programCount = new int[chaInfoList.Count];

            // 番組リスト上から見たときの、番組の配置リスト
            this.m_proIndexMap = new int[chaInfoList.Count, MAP_HOUR_NUM];
            // Marks every hour slot as empty (-1); AddIndexMap writes only slots that are still
            // negative, so the first writer keeps a slot.
            for (int i = 0; i < chaInfoList.Count; i++)
            {
                for (int j = 0; j < MAP_HOUR_NUM; j++)
                {
                    this.m_proIndexMap[i, j] = -1;
                }
            }

            // サービスIDで番組参照リスト上のインデクスを取得するための辞書型
            this.m_channelDictionary = new Dictionary<uint, int>();
            // When two channels produce the same key, only the first one is registered, so
            // programs with that key always go to the earlier column. Types other than the three
            // handled in TransID all give key 0 and collide the same way.
            for (int i = 0; i < chaInfoList.Count; i++)
            {
                uint transID = TransID(chaInfoList[i].type, chaInfoList[i].ServiceId);
                if (!this.m_channelDictionary.ContainsKey(transID))
                {
                    this.m_channelDictionary.Add(transID, i);
                }
            }
        }

        /// <summary>
        /// サービスIDに対する番組参照リスト上での、チャネルのインデクスを渡す
        /// </summary>
        /// <param name="type"></param>
        /// <param name="serviceID"></param>
        /// <returns></returns>
        public int GetChannelIndexByServiceID(BroadcastTypes type, ushort serviceID)
        {
            // Builds the same key that the constructor registered, so the type and service ID must
            // match a channel from chaInfoList.
            uint transID = TransID(type, serviceID);
            if (this.m_channelDictionary.ContainsKey(transID))
            {
                return this.m_channelDictionary[transID];
            }
            else
            {
                // The not-found result is Int32.MaxValue, unlike the -1 that the other lookups in
                // this class return.
                return Int32.MaxValue;
            }
        }

        /// <summary>
        /// インデクスマップを作成する
        /// </summary>
        /// <param name="proItemList">番組情報を格納するリスト</param>
        /// <param name="dataList">番組一覧</param>
        public void AddIndexMap(List<ProgramItem> proItemList, List<ContentMetadata> dataList, int addedStart, bool IsProgramConnect, ILookup<uint,uint> prgRsvIdList, ILookup<uint, uint> autoRsvIdList )
        {
            // Only the scratch lists are cleared; the flat list, the per-channel index lists, the
            // counts and the hour map keep their earlier contents, so each call appends.
            for (int i = 0; i < this.m_channelNum; i++)
            {
                this.m_tempIndexItemList2D[i].Clear();
            }

            // Only entries from addedStart onward are placed, but OriginalIndex still records
            // positions in the full dataList, and the reservation lookups below index dataList
            // with them.
            int programIndex = addedStart;


            //数字系データ検索繋がり(Allチャンネルリスト、楽しみ番組リスト)
            if (IsProgramConnect)
            {
                // Each pass handles one entry or one group of adjacent entries for the same event
                // and then skips past the whole group.
                while (programIndex < dataList.Count)
                {
                    int sameProCnt = 0;

                    //使用するProgramInfo sameProCnt=0:自身のProgramInfo ,sameProCnt!=0:SharedEvents内のもの
                    ProgramInfo programInfo = dataList[programIndex].ProgramInfo;
                    int sharedCount = programInfo.SharedEvents.Count;

                    //自身のEXTについて、SharedEventsを探査する
                    if (sharedCount == 1 && !programInfo.SharedEvents.Any(se => se.ServiceId == programInfo.ServiceId))
                    {
                        // When a program has exactly one shared event and that event is on another
                        // service, the matching entry is searched for in dataList, and its
                        // ProgramInfo drives the grouping test that follows.
                        SharedEvent shared = programInfo.SharedEvents[0];
                        ContentMetadata item;
                        // The linear search over dataList runs under this instance's lock object.
                        lock (s_syncObj)
                        {
                            item = dataList.Where(pi => (pi.ServiceId == shared.ServiceId && pi.EventId == shared.EventId)).FirstOrDefault();
                        }

                        // When no entry matches, sharedCount is set to 0 so that the
                        // adjacent-entry scan below decides the group size.
                        if (item != null)
                        {
                            programInfo = item.ProgramInfo;
                        }
                        else
                        {
                            // serviceidがなかった場合
                            sharedCount = 0;
                        }
                    }

                    // When the chosen ProgramInfo lists its own service among its shared events,
                    // the group size is taken as the other shared services, which are expected to
                    // follow as adjacent entries; for example, shared events on services A, B and
                    // C that include its own give 2. Otherwise the value is -1.
                    sameProCnt = programInfo.SharedEvents.Any(se => se.ServiceId == programInfo.ServiceId) ? programInfo.SharedEvents.Count - 1 : -1;

                    // When there is no usable shared-event data, adjacent entries that repeat the
                    // EventId, EventName and TransportStreamId are counted. Starting from -1, the
                    // first comparison is the entry against itself, which brings the count to 0,
                    // so three matching entries in a row give 2.
                    if (sharedCount == 0 || sameProCnt < 0)
                    {
                        while (programIndex + sameProCnt + 1 < dataList.Count
                               && dataList[programIndex].ProgramInfo.EventId == dataList[programIndex + sameProCnt + 1].ProgramInfo.EventId
                               && dataList[programIndex].ProgramInfo.EventName == dataList[programIndex + sameProCnt + 1].ProgramInfo.EventName
                               && dataList[programIndex].TransportStreamId == dataList[programIndex + sameProCnt + 1].TransportStreamId)
                        {
                            sameProCnt++;
                        }
                    }

                    // A lone entry is placed in its channel with SameNum 0.
                    if (sameProCnt == 0)
                    {
                        uint transID1 = TransID(dataList[programIndex].ProgramInfo.BroadcastTypes, dataList[programIndex].ServiceId);
                        int chaIndex;
                        if (TryGetChaIndex(transID1, out chaIndex))
                        {
                            this.m_tempIndexItemList2D[chaIndex].Add(new ProgramIndexItem(chaIndex, 0, programIndex, 0, 0, 0,
                                                                           dataList[programIndex].ProgramInfo.StartTime,
                                                                           dataList[programIndex].ProgramInfo.StartTime.Add(dataList[programIndex].ProgramInfo.Duration),
                                                                           dataList[programIndex].ProgramInfo.RegisterTime,
                                                                           dataList[programIndex].EventName));
                        }
                    }
                    else
                    {
                        // Keeps the group inside dataList; for example, with Count 10,
                        // programIndex 8 and sameProCnt 4 the group is cut to 1.
                        if (dataList.Count <= programIndex + sameProCnt)
                        {
                            sameProCnt = dataList.Count - 1 - programIndex;
                        }

                        // Cuts the group just before the first member whose EventId differs from
                        // the first entry. If the entry at +1 matches and the one at +2 differs,
                        // sameProCnt becomes 1.
                        if (sameProCnt > 0)
                        {
                            for (int j = 1; j <= sameProCnt; j++)
                            {
                                // 同一番組で放送局名が違い、番組内容が違うというパターンの処理
                                if (dataList[programIndex].ProgramInfo.EventId != dataList[programIndex + j].ProgramInfo.EventId)
                                {
                                    sameProCnt = j - 1;
                                    break;
                                }
                            }
                        }

                        // Each group member goes into its own channel's column. A member whose key
                        // is not registered is logged and skipped, but it is still consumed by the
                        // advance below.
                        for (int hitProgram = 0; hitProgram <= sameProCnt; hitProgram++)
                        {
                            uint transID2 = TransID(dataList[programIndex + hitProgram].ProgramInfo.BroadcastTypes, dataList[programIndex + hitProgram].ServiceId);

                            int chaIndex;
                            if (TryGetChaIndex(transID2, out chaIndex))
                            {
                                programInfo = dataList[programIndex + hitProgram].ProgramInfo;

                                // A member keeps the group size as SameNum only if it has no
                                // shared events or lists its own service among them; otherwise it
                                // gets -1.
                                bool isEnableShared = programInfo.SharedEvents.Count == 0
                                                      || programInfo.SharedEvents.Any(se => se.ServiceId == programInfo.ServiceId);

                                // Every member takes its EventName from the group's first entry,
                                // so all channels in the group show the same title.
                                this.m_tempIndexItemList2D[chaIndex].Add(new ProgramIndexItem(chaIndex, 0, programIndex + hitProgram, 0, 0, isEnableShared ? sameProCnt : -1,
                                                                               programInfo.StartTime,
                                                                               programInfo.StartTime.Add(programInfo.Duration),
                                                                               programInfo.RegisterTime,
                                                                               dataList[programIndex].EventName));

                            }
                        }
                    }
                    // sameProCnt is at least 0 here, so the loop always moves forward by at least
                    // one entry.
                    programIndex = programIndex + sameProCnt + 1;

                }
            }
            else
            {
                // Without grouping, each entry is placed on its own with SameNum 0.
                while (programIndex < dataList.Count)
                {
                    uint transID3 = TransID(dataList[programIndex].ProgramInfo.BroadcastTypes, dataList[programIndex].ServiceId);
                    int chaIndex;
                    if (TryGetChaIndex(transID3, out chaIndex))
                    {
                        this.m_tempIndexItemList2D[chaIndex].Add(new ProgramIndexItem(chaIndex, 0, programIndex, 0, 0, 0,
                                                                           dataList[programIndex].ProgramInfo.StartTime,
                                                                           dataList[programIndex].ProgramInfo.StartTime.Add(dataList[programIndex].ProgramInfo.Duration),
                                                                           dataList[programIndex].ProgramInfo.RegisterTime,
                                                                           dataList[programIndex].EventName));
                    }

                    programIndex++;
                }
            }

            // Finishes each channel in turn: sort it, assign hour and time indexes, then append
            // its items to the flat list and produce ProgramItems.
            for (int i = 0; i < this.m_channelNum; i++)
            {
                // Orders items by start time using the difference in whole seconds. List.Sort is
                // not stable, so items with equal start times keep no fixed order.
                this.m_tempIndexItemList2D[i].Sort(delegate(ProgramIndexItem x, ProgramIndexItem y) {
                    return (int)(x.StartTime - y.StartTime).TotalSeconds;
                });
                for (int j = 0; j < this.m_tempIndexItemList2D[i].Count; j++)
                {
                    TimeSpan spanTime = new TimeSpan();
                    // A program that starts before m_listTopTime gets a zero span and lands in
                    // hour slot 0. For example, with the top at 18:00, a start at 20:30 gives hour
                    // 2.
                    if (this.m_tempIndexItemList2D[i][j].StartTime >= this.m_listTopTime)
                    {
                        spanTime = this.m_tempIndexItemList2D[i][j].StartTime - this.m_listTopTime;
                    }

                    int hourIndex = (int)spanTime.TotalHours;
                    this.m_tempIndexItemList2D[i][j].HourIndex = hourIndex;
                    // TimeIndex continues the channel's running count, which keeps it equal to the
                    // item's position in m_indexList2D[i], because that list is appended in the
                    // same order below.
                    this.m_tempIndexItemList2D[i][j].TimeIndex = this.m_programCount[i];
                    // The end hour is truncated the same way, so 18:00 to 21:00 gives 3, and a
                    // program from 20:30 to 21:00 marks slots 2 and 3. A program that ends exactly
                    // on an hour boundary still marks that hour.
                    TimeSpan sec = this.m_tempIndexItemList2D[i][j].EndTime - this.m_listTopTime;
                    int end = (int)sec.TotalHours;

                    // Hours past the grid are clamped to the last slot, 191.
                    if (MAP_HOUR_NUM <= end) end = MAP_HOUR_NUM - 1;

                    for (int k = hourIndex; k <= end; k++)
                    {
                        // Because items arrive in start order and only empty slots are written,
                        // each hour slot keeps the earliest-starting program that covers it.
                        if (this.m_proIndexMap[i,k] < 0)
                        {
                            this.m_proIndexMap[i, k] = this.m_programCount[i];
                        }
                    }
                    this.m_programCount[i]++;
                }
                
                
                // The channel's items take consecutive list indexes after everything already in
                // the flat list, including items from earlier calls.
                int indexStart = this.m_proIndexItemList.Count;

                for (int j = 0; j < this.m_tempIndexItemList2D[i].Count; j++)
                {
                    int listIndex = indexStart + j;
                    this.m_tempIndexItemList2D[i][j].ListIndex = listIndex;
                    int oriIndex = this.m_tempIndexItemList2D[i][j].OriginalIndex;
                    int sameNum = this.m_tempIndexItemList2D[i][j].SameNum;
                
                    this.m_proIndexItemList.Add(this.m_tempIndexItemList2D[i][j]);
                    this.m_indexList2D[i].Add(indexStart + j);
                   
                    bool isProgramReserved = false;
                    bool isAutoReserved = false;

                    // A program is flagged as reserved when its ProgramId is a key in the given
                    // lookup; a null lookup leaves the flag false.
                    if (prgRsvIdList != null && prgRsvIdList.Contains(dataList[oriIndex].ProgramId))
                       isProgramReserved = true;

                    if (autoRsvIdList != null && autoRsvIdList.Contains(dataList[oriIndex].ProgramId))
                        isAutoReserved = true;

                    // The position j passed here counts from 0 within this call's sorted batch for
                    // the channel, while TimeIndex keeps counting across calls.
                    ProgramItem proItem = new ProgramItem(dataList[oriIndex], this.m_listTopTime, i, j, listIndex,
                                                            oriIndex, sameNum, isProgramReserved, isAutoReserved);

                    proItemList.Add(proItem);
                }
            }
        }
        /// <summary>
        /// 指定したチャネル番号、と指定した時刻の直下にある番組IDを返す
        /// </summary>
        /// <param name="channelIndex">チャネル番号</param>
        /// <param name="timeIndex">タイムインデクス</param>
        /// <returns>該当する番組IDを返す</returns>
        public int GetListIndex(int channelIndex, int timeIndex)
        {
            // Returns -1 when timeIndex is past the end of the channel's list; only the upper
            // bound is checked.
            if (timeIndex >= this.m_indexList2D[channelIndex].Count)
            {
                return -1;
            }

            return this.m_indexList2D[channelIndex][timeIndex];
        }
        /// <summary>
        /// 指定した番組IDに対応する、番組情報ID（番組情報リスト上のインデクス）を返す
        /// </summary>
        /// <param name="listIndex">番組ID</param>
        /// <returns>該当する番組情報IDを返す</returns>
        public int GetOriginalIndex(int listIndex)
        {
            // Returns -1 when listIndex is past the end of the flat list; the same upper-bound
            // check is used by the next two getters.
            if (listIndex >= this.m_proIndexItemList.Count)
            {
                return -1;
            }

            return this.m_proIndexItemList[listIndex].OriginalIndex;
        }
        /// <summary>
        /// 指定した番組IDのチャンネルインデクスを返す
        /// </summary>
        /// <param name="listIndex">番組ID</param>
        /// <returns>該当するチャネルIDを返す</returns>
        public int GetChannelIndex(int listIndex)
        {
            if (listIndex >= this.m_proIndexItemList.Count)
            {
                return -1;
            }

            return this.m_proIndexItemList[listIndex].ChannelIndex;
        }
        /// <summary>
        /// 指定した番組IDの時刻インデクスを返す
        /// </summary>
        /// <param name="listIndex">番組ID</param>
        /// <returns>該当する時刻IDを返す</returns>
        public int GetTimeIndex(int listIndex)
        {
            if (listIndex >= this.m_proIndexItemList.Count)
            {
                return -1;
            }

            return this.m_proIndexItemList[listIndex].TimeIndex;
        }
        /// <summary>
        /// 指定した番組の、上下方向の移動結果となる番組リストインデクスを返す
        /// </summary>
        /// <remarks>移動先が範囲の端を1つ越える場合は、端の時刻番号を返す</remarks>
        /// <param name="listIndex">移動元の番組リストインデクス</param>
        /// <param name="move">移動量（正の値なら +方向、負の値なら -方向）</param>
        /// <returns>移動後の番組リストインデクス</returns>
        public int GetUpOrDownListIndex(int listIndex, int move)
        {
            // Moves within the item's own channel. A result of exactly -1 is clamped to the first
            // item and a result of exactly Count to the last, so a one-step move stays at the
            // edge; for example, TimeIndex 0 with move -1 returns the first item again. Results
            // further out of range are not clamped.
            int channelIndex = this.m_proIndexItemList[listIndex].ChannelIndex;
            int timeIndex = this.m_proIndexItemList[listIndex].TimeIndex;
            int nextTimeIndex = timeIndex + move;

            if (nextTimeIndex == -1)
            {
                nextTimeIndex = 0;
            }
            else if (nextTimeIndex == this.m_indexList2D[channelIndex].Count)
            {
                nextTimeIndex = this.m_indexList2D[channelIndex].Count - 1;
            }

            int nextListIndex = this.m_indexList2D[channelIndex][nextTimeIndex];

            return nextListIndex;
        }

        /// <summary>
        /// 指定した番組の、左右方向の移動結果となる番組リストインデクスを返す
        /// </summary>
        /// <remarks>該当する番組がない場合は、移動元の番組を返す</remarks>
        /// <param name="listIndex">移動元の番組リストインデクス</param>
        /// <param name="move">移動量（正の値なら +方向、負の値なら -方向）</param>
        /// <returns>移動後の番組リストインデクス</returns>
        public int GetLeftOrRightListIndex(int listIndex, int move)
        {
            // Same search as the overloads below, with the skipped-channel count discarded.
            int channelIndex = this.m_proIndexItemList[listIndex].ChannelIndex;
            int timeIndex = this.m_proIndexItemList[listIndex].TimeIndex;
            int skipCount = 0;
            return GetLeftOrRightListIndex(channelIndex, timeIndex, move, out skipCount);
        }

        /// <summary>
        /// 指定した番組の、左右方向の移動結果となる番組リストインデクスを返す
        /// </summary>
        /// <remarks>該当する番組がない場合は、移動元の番組を返す</remarks>
        /// <param name="listIndex">移動元の番組リストインデクス</param>
        /// <param name="move">移動量（正の値なら +方向、負の値なら -方向）</param>
        /// <param name="skipCount">スキップしたチャネル数</param>
        /// <returns>移動後の番組リストインデクス</returns>
        public int GetLeftOrRightListIndex(int listIndex, int move, out int skipCount)
        {
            int channelIndex = this.m_proIndexItemList[listIndex].ChannelIndex;
            int timeIndex = this.m_proIndexItemList[listIndex].TimeIndex;
            return GetLeftOrRightListIndex(channelIndex, timeIndex, move, out skipCount);
        }

        /// <summary>
        /// 指定した番組の、左右方向の移動結果となる番組リストインデクスを返す
        /// </summary>
        /// <remarks>該当する番組がない場合は、移動元の番組を返す</remarks>
        /// <param name="oriChannelIndex">移動元のチャンネルインデクス</param>
        /// <param name="oriTimeIndex">移動元のタイムインデクス</param>
        /// <param name="move">移動量（正の値なら +方向、負の値なら -方向）</param>
        /// <param name="skipCount">スキップしたチャネル数</param>
        /// <returns>移動後の番組リストインデクス</returns>
        public int GetLeftOrRightListIndex(int oriChannelIndex, int oriTimeIndex, int move, out int skipCount)
        {
            // Tries at most m_channelNum channels, stepping by move from the source channel. In
            // each channel it picks the program that best overlaps the source program in time, and
            // it returns the source itself when none is found.
            skipCount = 0;
            int oriListIndex = this.m_indexList2D[oriChannelIndex][oriTimeIndex];
            ProgramIndexItem oriPro = this.m_proIndexItemList[oriListIndex];
            int startChannel = oriChannelIndex;

            // Stepping below 0 wraps to the last channel, and reaching or passing the count wraps
            // to 0. With 5 channels and move +1, channel 4 goes to channel 0. With a move of ±1,
            // the last pass reaches the source channel again.
            for (int i = 0; i < this.m_channelNum; i++)
            {
                startChannel += move;
                if (startChannel < 0)
                {
                    startChannel = this.m_channelNum - 1;
                }
                else if (startChannel >= this.m_channelNum)
                {
                    startChannel = 0;
                }

                // A channel is skipped and counted in skipCount when nothing covers the source
                // program's hour slot or the channel has no items.
                if (this.m_proIndexMap[startChannel, oriPro.HourIndex] < 0
                    || this.m_indexList2D[startChannel].Count == 0)
                {
                    skipCount++;
                    continue;
                }

                // The scan starts at the first program that covers the source's hour slot and
                // walks forward until it finds one that ends after the source starts. If it runs
                // off the end of the channel, the next channel is tried without adding to
                // skipCount.
                int firstSearchTime = this.m_proIndexMap[startChannel, oriPro.HourIndex];
                do
                {
                    int firstListIndex = this.m_indexList2D[startChannel][firstSearchTime];
                    ProgramIndexItem firstPro = this.m_proIndexItemList[firstListIndex];
                    

                    if (firstPro.EndTime > oriPro.StartTime)               
                    {                        
                        // A program with the same start time is chosen at once.
                        if (oriPro.StartTime == firstPro.StartTime)//開始時刻までの時間が違うと別の番組としてブレ防止                            
                            return this.m_indexList2D[startChannel][firstSearchTime];
                            

                        // When a following program exists, whichever of the two overlaps the
                        // source more is chosen.
                        if (firstSearchTime + 1 < this.m_indexList2D[startChannel].Count)
                        {
                            int secondListIndex = this.m_indexList2D[startChannel][firstSearchTime + 1];
                            ProgramIndexItem secondPro = this.m_proIndexItemList[secondListIndex];

                            // When the next program starts after the source ends, it does not
                            // overlap the source, so the current one is chosen.
                            if (secondPro.StartTime > oriPro.EndTime)
                            {
                                return this.m_indexList2D[startChannel][firstSearchTime];
                            }

                            // overlap1 is the time from the source's start to the current
                            // program's end; overlap2 is the next program's time up to the
                            // source's end. With a source from 20:00 to 21:00, a current program
                            // from 19:30 to 20:20 (20 minutes) and a next one from 20:20 to 21:30
                            // (40 minutes), the next one wins; ties go to the current one.
                            TimeSpan overlap1 = firstPro.EndTime - oriPro.StartTime;
                            TimeSpan overlap2;
                            if (secondPro.EndTime <= oriPro.EndTime)
                            {
                                overlap2 = secondPro.EndTime - secondPro.StartTime;
                            }
                            else
                            {
                                overlap2 = oriPro.EndTime - secondPro.StartTime;
                            }

                            if (overlap1 >= overlap2)
                            {
                                return this.m_indexList2D[startChannel][firstSearchTime];
                            }
                            else
                            {
                                return this.m_indexList2D[startChannel][firstSearchTime + 1];
                            }
                            
                        }
                        else
                        {
                            // The last program in the channel is chosen when it overlaps the
                            // source's start.
                            return this.m_indexList2D[startChannel][firstSearchTime];
                        }
                    }

                    // The current program ended at or before the source's start, so the scan moves
                    // to the next program in the channel.
                    firstSearchTime++;

                } while (firstSearchTime != this.m_indexList2D[startChannel].Count);
            }

            // なにもなかったらとりあえず自分自身を返す
            return this.m_indexList2D[oriChannelIndex][oriTimeIndex];
        }
        #endregion

        #region private method

        /// <summary>
        /// 放送種別とサービスIDを合成して返す
        /// </summary>
        /// <param name="type"></param>
        /// <param name="serviceID"></param>
        /// <returns></returns>
        private static uint TransID(BroadcastTypes type, UInt16 serviceID)
        {
            // Puts a type code of 1, 2 or 3 in the upper 16 bits and the service ID in the lower
            // 16 bits; for example, BsDigital with service 101 gives 0x00020065.
            if (type == BroadcastTypes.TerrestrialDtv)
            {
                return 0x00010000 | (uint)serviceID;
            }
            else if (type == BroadcastTypes.BsDigital)
            {
                return 0x00020000 | (uint)serviceID;
            }
            else if (type == BroadcastTypes.CsDigital)
            {
                return 0x00030000 | (uint)serviceID;
            }

            // Any other broadcast type gives 0 whatever the service ID, so such channels all share
            // one key.
            return 0;
        }

        /// <summary>
        /// 取得したチャネルID(放送種別+ServiceID)からProgramIndexMap上のインデクスを取得
        /// </summary>
        /// <param name="id"></param>
        /// <param name="chaIndex"></param>
        /// <returns></returns>
        private bool TryGetChaIndex(uint id, out int chaIndex)
        {
            // On a miss, the key is logged as a warning and false is returned, and the callers in
            // AddIndexMap then leave that program out.
            if (this.m_channelDictionary.TryGetValue(id, out chaIndex))
            {
                return true;
            }
            else
            {
                AppTrace.Warn("Key Not Found in m_channelDictionary : " + id.ToString(), "[V:ProgramList]");
                return false;
            }
        }
        #endregion
    }

    /// <summary>
    /// 番組表を検索する際の
    /// チャネルインデクスと時間インデクスのセット
    /// </summary>
    public class ProgramIndexSet
    {
        /// <summary>
        /// ProgramIndexSetを作成する
        /// </summary>
        /// <param name="_channelIndex">チャネルインデクス</param>
        /// <param name="_timeIndex">時間インデクス</param>
        /// <param name="_listIndex">リストインデクス</param>
        public ProgramIndexSet(int _channelIndex, int _timeIndex, int _listIndex)
        {
            // The three indexes are set only here and are read-only afterward.
            ChannelInex = _channelIndex;
            TimeInex = _timeIndex;
            ListInex = _listIndex;
        }

        /// <summary>
        /// 指定されたチャネルインデクス
        /// </summary>
        public int ChannelInex
        {
            get;
            private set;
        }
        /// <summary>
        /// 指定された時間インデクス
        /// </summary>
        public int TimeInex
        {
            get;
            private set;
        }
        /// <summary>
        /// 指定されたリストインデクス
        /// </summary>
        public int ListInex
        {
            get;
            private set;
        }
    }
    /// <summary>
    /// プライオリティ番組の情報が含まれているEITp[1]以降の情報
    /// </summary>
    public class ProgramInfoLocal
    {
        /// <summary>
        /// Set only by the ContentMetadata constructor; the other constructors leave it 0.
        /// </summary>
        private uint ID;

        /// <summary>
        /// Copies the given values directly, with no clamping of NibbleLevel1.
        /// </summary>
        public ProgramInfoLocal(UInt16 _serviceId, DateTime _startTime, TimeSpan _duration, string _eventName, string _EventDescription, byte _NibbleLevel1)
        {
            ServiceId = _serviceId;
            StartTime = _startTime;
            Duration = _duration;
            EventName = _eventName;
            EventDescription = _EventDescription;
            NibbleLevel1 = _NibbleLevel1;
        }

        public ProgramInfoLocal(ContentMetadata data)
        {
            // Copies the fields from data.ProgramInfo and takes ID from data.ProgramId.
            this.ID = data.ProgramId;
            this.ServiceId = data.ProgramInfo.ServiceId;
            this.StartTime = data.ProgramInfo.StartTime;
            this.Duration = data.ProgramInfo.Duration;
            this.EventName = data.ProgramInfo.EventName;
            this.EventDescription = data.ProgramInfo.EventDescription;
            if (data.ProgramInfo.EventContent != null)
            {
                // Takes the first NibbleLevel1 value and caps it at 13; when EventContent is null,
                // the value is also 13.
                this.NibbleLevel1 = data.ProgramInfo.EventContent.NibbleLevel1[0];
                if (NibbleLevel1 > 13)
                {
                    this.NibbleLevel1 = 13;
                }
            }
            else
            {
                this.NibbleLevel1 = 13;
            }
        }

        public ProgramInfoLocal(ProgramInfo data)
        {
            this.ServiceId = data.ServiceId;
            this.StartTime = data.StartTime;
            this.Duration = data.Duration;
            this.EventName = data.EventName;
            this.EventDescription = data.EventDescription;
            
            if (data.EventContent != null)
            {
                // This constructor caps the first NibbleLevel1 value at 15 and uses 15 when
                // EventContent is null, unlike the cap of 13 used in the ContentMetadata
                // constructor.
                this.NibbleLevel1 = data.EventContent.NibbleLevel1[0];
                if (this.NibbleLevel1 > 15)
                {
                    this.NibbleLevel1 = 15;
                }
            }
            else
            {
                this.NibbleLevel1 = 15;
            }
        }

        /// <summary>
        /// サービスID
        /// </summary>
        public UInt16 ServiceId { get; private set; }

        /// <summary>
        /// 開始時間
        /// </summary>
        public DateTime StartTime { get; private set; }
        /// <summary>
        /// 持続時間
        /// </summary>
        public TimeSpan Duration { get; private set; }
        /// <summary>
        /// 終了時間
        /// </summary>
        public DateTime EndTime
        {
            // Computed on each read from StartTime and Duration, so it always follows both values.
            get { return this.StartTime + this.Duration; }
        }
        /// <summary>
        /// イベント名
        /// </summary>
        public String EventName { get; private set; }
        /// <summary>
        /// セット名
        /// </summary>
        public String EventDescription { get; private set; }
        public Byte NibbleLevel1 { get; private set; }
        /// <summary>
        /// 同一番組判定
        /// </summary>
        public int SameID { get; private set; }
    }
}
