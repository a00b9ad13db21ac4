/*
 * Receives two kinds of notifications and re-raises them as typed events for subscribers: SDK
 * events, which carry a DtvEvent code, and XML messages, whose root element name selects the kind.
 * Each receiving entry point hands the work to a thread-pool task, so the caller's thread returns
 * at once. The Dispatch methods then choose a private handler that reads the first matching
 * element, parses it and raises one event. No state is shared apart from the event subscriptions.
 * Because dispatch runs on pool threads, subscribers can be called concurrently and not
 * necessarily in arrival order.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Ixtevik.DigitalTV;
using Ixtevik.Tracer;

namespace Ixtevik.STVXCognitive.Model.Adapters
{
    /// <summary>
    /// TVXイベントを受けて処理するクラス
    /// </summary>
    internal class EventDispatcher
    {
        #region イベント
        /// <summary>
        /// 番組情報更新イベント
        /// </summary>
        public event EventHandler<ProgramUpdateEventArgs> ProgramUpdated;
        /// <summary>
        /// ビューモード変更イベント
        /// </summary>
        public event EventHandler<ViewModeChangedEventArgs> ViewModeChanged;
        /// <summary>
        /// ファイル再生変更イベント
        /// </summary>
        public event EventHandler<FilePlayChangedEventArgs> FilePlayChanged;
        /// <summary>
        /// 予約情報更新イベント
        /// </summary>
        public event EventHandler<ReservationEventArgs> ReservationUpdated;
        /// <summary>
        /// デバイス検出完了イベント
        /// </summary>
        public event EventHandler<EventArgs> DeviceDetectionComplete;
        /// <summary>
        /// 認知処理サーバ受信開始イベント
        /// </summary>
        public event EventHandler<EventArgs> ReceiveApplicationMessageStarted;
        /// <summary>
        /// 認知処理サーバ受信停止イベント
        /// </summary>
        public event EventHandler<EventArgs> ReceiveApplicationMessageStopped;
        /// <summary>
        /// 認知処理有効状態変更イベント
        /// </summary>
        public event EventHandler<BooleanEventArgs> CognitiveEnableChanged;
        #endregion

        #region SDKイベント受信
        /// <summary>
        /// SDKイベント受信用デリゲートイベントハンドラ
        /// </summary>
        /// <remarks>SDK用スレッドと分けるために転送するシグネチャ</remarks>
        /// <param name="sender">呼出元</param>
        /// <param name="e">SDKイベント情報</param>
        public void SdkEventHandler(Object sender, DtvEventArgs e)
        {
            // Task.Run returns at once, so subscriber work never runs on the SDK's thread. The
            // task is not awaited, so an exception rethrown by DispatchSdkEvent is stored on the
            // task and never reaches this caller.
            Task.Run(() => DispatchSdkEvent(sender, e));
        }

        /// <summary>
        /// SDKイベント受信
        /// </summary>
        /// <remarks>SDKイベント受信用デリゲートイベントから呼出される</remarks>
        /// <param name="sender">呼出元</param>
        /// <param name="e">SDKイベント情報</param>
        public void DispatchSdkEvent(Object sender, DtvEventArgs e)
        {
            // Every incoming code is logged, including codes that the switch below ignores.
            AppTrace.Info(e.DtvEvent.ToString(), "M :Event");
            try
            {
                // Only device detection and the three reservation codes raise an event. Any other
                // code leaves the switch without doing anything.
                switch (e.DtvEvent)
                {
                    case DtvEvent.DEVICE_DETECTION_COMPLETE:
                        // デバイス検出完了
                        if (DeviceDetectionComplete != null)
                        {
                            // The original sender is forwarded unchanged, with an empty EventArgs
                            // because this event carries no data.
                            DeviceDetectionComplete(sender, new EventArgs());
                        }
                        break;

                    // The three reservation codes share one branch, and Convert records which of
                    // them arrived.
                    case DtvEvent.RESERVATION_ADDED:
                    case DtvEvent.RESERVATION_UPDATED:
                    case DtvEvent.RESERVATION_DELETED:
                        // 予約リスト変化システムメッセージ
                        if (ReservationUpdated != null)
                        {
                            // The cast unboxes Args[0] as UInt32. An empty Args array, or a boxed
                            // value of another type such as Int32, throws. The catch below logs
                            // that exception and rethrows it.
                            var args = new ReservationEventArgs(
                                Convert(e.DtvEvent), (UInt32)e.Args[0]); // 第１パラメータは更新予約ID
                            ReservationUpdated(sender, args);
                        }
                        break;

                }
            }
            catch (Exception ex)
            {
                AppTrace.Fatal("Exception:" + ex.Message + ",\n" + ex.StackTrace, "Event");
                // A bare throw keeps the original stack trace. Unlike DispatchStvxMessage, this
                // method rethrows instead of swallowing the exception.
                throw;
            }
        }
        #endregion

        #region StationTVXメッセージ受信
        /// <summary>
        /// StationTVXメッセージ受信用デリゲートイベントハンドラ
        /// </summary>
        /// <remarks>SDK用スレッドと分けるために転送するシグネチャ</remarks>
        /// <param name="sender">呼出元</param>
        /// <param name="e">StationTVXメッセージ</param>
        public void StationTVX_MessageReciever(Object sender, XmlDocument e)
        {
            // This follows the same hand-off pattern as SdkEventHandler, so XML parsing and
            // subscribers run on a pool thread.
            Task.Run(() => DispatchStvxMessage(sender, e));
        }

        /// <summary>
        /// StationTVXメッセージ受信処理
        /// </summary>
        /// <remarks>StationTVXメッセージ受信用デリゲートイベントから呼出される</remarks>
        /// <param name="sender">呼出元</param>
        /// <param name="e">StationTVXメッセージ</param>
        public void DispatchStvxMessage(Object sender, XmlDocument e)
        {
            try
            {
                // The root element name alone selects the handler, compared by String.Equals,
                // which is ordinal and case-sensitive. A root named "eventupdate" or any unlisted
                // name is ignored. A document without a root leaves DocumentElement null, and the
                // resulting exception is caught below.
                String nodeName = e.DocumentElement.Name;
                // EventUpdate
                if (nodeName.Equals("EventUpdate"))
                {
                    StvxMessageHandler_EventUpdate(e);
                }
                // StartViewMode
                else if (nodeName.Equals("StartViewMode"))
                {
                    StvxMessageHandler_ViewModeChanged(ViewModeChangedType.Start, e);
                }
                // StopViewMode
                else if (nodeName.Equals("StopViewMode"))
                {
                    StvxMessageHandler_ViewModeChanged(ViewModeChangedType.Stop, e);
                }
                // StartFilePlay
                else if (nodeName.Equals("StartFilePlay"))
                {
                    StvxMessageHandler_FilePlayChanged(FilePlayChangedType.Start, e);
                }
                // StopFilePlay
                else if (nodeName.Equals("StopFilePlay"))
                {
                    StvxMessageHandler_FilePlayChanged(FilePlayChangedType.Stop, e);
                }
                // CognitiveEnableChanged
                else if (nodeName.Equals("CognitiveEnableChanged"))
                {
                    StvxMessageHandler_CognitiveEnableChanged(e);
                }
                // ApplicationClose
                else if (nodeName.Equals("ApplicationClose"))
                {
                    StvxMessageHandler_ApplicationClose(e);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown. A malformed message, such as one with
                // non-numeric ID text, is dropped on its own without ending later dispatch.
                AppTrace.Fatal("Exception:" + ex.Message + ",\n" + ex.StackTrace, "Event");
            }
        }
        #endregion

        #region 認知受信
        /// <summary>
        /// 認知受信開始処理
        /// </summary>
        /// <param name="sender">呼出元</param>
        /// <param name="e">認知受信開始イベント情報</param>
        public void OnReceiveApplicationMessageStarted(Object sender, EventArgs e)
        {
            // This relays sender and args unchanged. With no subscribers it does nothing.
            if (ReceiveApplicationMessageStarted != null)
            {
                ReceiveApplicationMessageStarted(sender, e);
            }
        }
        /// <summary>
        /// 認知受信停止処理
        /// </summary>
        /// <param name="sender">呼出元</param>
        /// <param name="e">認知受信停止イベント情報</param>
        public void OnReceiveApplicationMessageStopped(Object sender, EventArgs e)
        {
            if (ReceiveApplicationMessageStopped != null)
            {
                ReceiveApplicationMessageStopped(sender, e);
            }
        }
        #endregion

        #region メッセージ変換
        /// <summary>
        /// <see cref="DtvEvent"/>を<see cref="ReservationEventType"/>に変換する
        /// </summary>
        /// <param name="e">変換する<see cref="DtvEvent"/></param>
        /// <returns><see cref="ReservationEventType"/></returns>
        private ReservationEventType Convert(DtvEvent e)
        {
            // None is returned for any code other than the three reservation codes.
            // DispatchSdkEvent only calls this with those three.
            var result = ReservationEventType.None;

            switch (e)
            {
                case DtvEvent.RESERVATION_ADDED:
                    result = ReservationEventType.Add;
                    break;

                case DtvEvent.RESERVATION_UPDATED:
                    result = ReservationEventType.Update;
                    break;

                case DtvEvent.RESERVATION_DELETED:
                    result = ReservationEventType.Delete;
                    break;
            }
            return result;
        }
        #endregion

        #region StationTVXメッセージ処理
        /// <summary>
        /// StationTVXファイル再生変更イベント処理
        /// </summary>
        /// <remarks>
        /// StationTVXからのファイル再生変更(Start/Stop)メッセージ受信時の
        /// 処理(ファイル再生開始、ファイル再生停止)を行う
        /// </remarks>
        /// <param name="type">ファイル再生開始/停止種別</param>
        /// <param name="e">ファイル再生変更メッセージ</param>
        private void StvxMessageHandler_FilePlayChanged(FilePlayChangedType type, XmlDocument e)
        {
            var root = e.DocumentElement;
            // GetElementsByTagName searches all descendants, not only direct children. The first
            // ContentID found anywhere under the root is therefore the one used.
            var contentidlist = root.GetElementsByTagName("ContentID");
            var streamtimelist = root.GetElementsByTagName("StreamTime");
            // If either element is missing, the method returns silently and no FilePlayChanged is
            // raised.
            if (0 >= contentidlist.Count)
            {
                return;
            }
            if (0 >= streamtimelist.Count)
            {
                return;
            }
            // UInt32.Parse throws for text such as "-1" or "abc" and for values above 4294967295.
            // DispatchStvxMessage catches and logs these exceptions.
            var param_contentId = UInt32.Parse(contentidlist.Item(0).InnerText);
            // DateTime.Parse reads the text using the current thread culture, so the accepted date
            // formats follow that culture.
            var param_StreamTime = DateTime.Parse(streamtimelist.Item(0).InnerText);

            if (FilePlayChanged != null)
            {
                // The sender passed on is this dispatcher, not the original message sender, unlike
                // the SDK events, which forward their sender.
                FilePlayChanged.Invoke(this, new FilePlayChangedEventArgs(type, param_contentId, param_StreamTime));
            }
        }

        /// <summary>
        /// StationTVXビューモード変更イベント処理
        /// </summary>
        /// <remarks>
        /// StationTVXからのビューモード変更(Start/Stop)メッセージ受信時の
        /// 処理(ビューモード開始、ビューモード停止)を行う
        /// </remarks>
        /// <param name="type">ビューモード開始/停止種別</param>
        /// <param name="e">ビューモード変更メッセージ</param>
        private void StvxMessageHandler_ViewModeChanged(ViewModeChangedType type, XmlDocument e)
        {
            var root = e.DocumentElement;
            var eventidlist = root.GetElementsByTagName("EventID");
            var deviceidlist = root.GetElementsByTagName("DeviceID");
            // Both EventID and DeviceID must be present; if either is missing, the message is
            // ignored.
            if (0 >= eventidlist.Count)
            {
                return;
            }
            if (0 >= deviceidlist.Count)
            {
                return;
            }
            var deviceidelm = deviceidlist.Item(0);
            var eventidelm = eventidlist.Item(0);
            var param_EventID = UInt32.Parse(eventidelm.InnerText);
            var param_DeviceID = UInt32.Parse(deviceidelm.InnerText);
 
            if (ViewModeChanged != null)
            {
                // The constructor takes the device ID before the event ID, which is the reverse of
                // the order they were parsed in.
                ViewModeChanged.Invoke(this, new ViewModeChangedEventArgs(type, param_DeviceID, param_EventID));
            }
        }

        /// <summary>
        /// StationTVX認知有効状態変更通知(CognitiveEnableChanged)処理
        /// </summary>
        /// <param name="e">認知有効状態変更通知メッセージ</param>
        private void StvxMessageHandler_CognitiveEnableChanged(XmlDocument e)
        {
            var root = e.DocumentElement;
            var enableList = root.GetElementsByTagName("Enable");
            if (0 >= enableList.Count)
            {
                return;
            }
            var enableElm = enableList.Item(0);
            // Only a value that parses to exactly 1 gives true. For example, "1" gives true, "0"
            // or "2" give false, and "-1" or "yes" throw.
            var enable = UInt32.Parse(enableElm.InnerText) == 1;
 
            if (CognitiveEnableChanged != null)
            {
                CognitiveEnableChanged.Invoke(this, new BooleanEventArgs(enable));
            }
        }

        /// <summary>
        /// StationTVXアプリ終了通知
        /// </summary>
        /// <param name="e">アプリ終了通知メッセージ</param>
        private void StvxMessageHandler_ApplicationClose(XmlDocument e)
        {
            // ApplicationClose is reported to subscribers as cognitive processing being disabled.
            // The message contents are not read, and no separate close event exists.
            if (CognitiveEnableChanged != null)
            {
                CognitiveEnableChanged.Invoke(this, new BooleanEventArgs(false));
            }
        }
        /// <summary>
        /// StationTVXイベント情報更新通知（EventUpdate）処理
        /// </summary>
        /// <remarks>
        /// StationTVXからのイベント情報更新通知受信時の処理(番組情報更新イベントの発火、番組情報の
        /// 番組情報更新イベント引数への設定）を行う
        /// </remarks>
        /// <param name="e">イベント情報更新通知メッセージ</param>
        private void StvxMessageHandler_EventUpdate(XmlDocument e)
        {
            var root = e.DocumentElement;
            // This repeats the root-name check from DispatchStvxMessage, so the method has no
            // effect if it is given another message kind.
            if (!root.Name.Equals("EventUpdate"))
            {
                return;
            }
            // イベント名
            var eventName = root.GetElementsByTagName("EventName");
            // All four elements are required. If any one is missing, the whole update is dropped
            // without raising ProgramUpdated.
            if (0 >= eventName.Count)
            {
                return;
            }
            // イベント番組解説
            var eventDescription = root.GetElementsByTagName("EventDescription");
            if (0 >= eventDescription.Count)
            {
                return;
            }
            // 番組ID
            var programIDlist = root.GetElementsByTagName("ProgramID");
            if (0 >= programIDlist.Count)
            {
                return;
            }
            // デバイスID
            var deviceidlist = root.GetElementsByTagName("DeviceID");
            if (0 >= deviceidlist.Count)
            {
                return;
            }
            var deviceidelm = deviceidlist.Item(0);
            var eventNameElm = eventName.Item(0);
            var eventDescriptionElm = eventDescription.Item(0);
            var programIDElm = programIDlist.Item(0);
            // Only the two IDs are parsed as numbers. Name and description are passed as raw
            // InnerText, so empty text is accepted for them.
            var param_programId = UInt32.Parse(programIDElm.InnerText);
            var param_DeviceID = UInt32.Parse(deviceidelm.InnerText);

            if (ProgramUpdated != null)
            {
                // The device ID comes first in the constructor, followed by the program ID, name
                // and description.
                ProgramUpdated.Invoke(this, new ProgramUpdateEventArgs(
                    param_DeviceID, param_programId, eventNameElm.InnerText, eventDescriptionElm.InnerText));
            }
        }
        #endregion

    }
}
