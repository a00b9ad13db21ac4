/*
 * Carries the devices to initialise, a completion event and the calling form into the background
 * clear task, and carries back whether any device failed. The worker sets Failed before it signals
 * CompleteEvent, so a thread waiting on the event can read Failed after the wait.
 */
using System.Collections.Generic;
using System.Threading;

using Ixtevik.DigitalTV;

namespace RecordManageTool
{
    /// <summary>
    /// デバイス初期化(BGTクリア)タスクの情報
    /// </summary>
    public class ClearBadTableTaskInfo
    {
        /// <summary>
        /// Stores the three arguments as given; Failed starts false.
        /// </summary>
        public ClearBadTableTaskInfo(Dictionary<uint, DeviceInfo> bgtList, AutoResetEvent completeEvent, FormRecordManage form)
        {
            this.BgtList = bgtList;
            this.CompleteEvent = completeEvent;
            this.Form = form;
        }

        /// <summary>
        /// 初期化するデバイス(キーはデバイスID)
        /// </summary>
        public Dictionary<uint, DeviceInfo> BgtList { get; private set; }

        /// <summary>
        /// タスク完了時にセットされるイベント
        /// </summary>
        public AutoResetEvent CompleteEvent { get; private set; }

        /// <summary>
        /// タスクを開始したフォーム
        /// </summary>
        public FormRecordManage Form { get; private set; }

        /// <summary>
        /// 初期化できなかったデバイスがあった
        /// </summary>
        public bool Failed { get; set; }
    }
}
